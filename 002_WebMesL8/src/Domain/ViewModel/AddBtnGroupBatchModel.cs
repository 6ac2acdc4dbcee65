/*
 * Pairs one integer button group id with an array of user names in a single batch request.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class AddBtnGroupBatchModel
    {
        public int BtnGroupId { get; set; }

        public string[] UserName { get; set; }
    }
}
