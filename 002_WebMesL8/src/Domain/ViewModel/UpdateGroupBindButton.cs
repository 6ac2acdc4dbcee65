/*
 * Pairs a group id, held as text, with an array of button names.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class UpdateGroupBindButton 
    {
        public string GroupId { get; set; }
        public string[] BtnName { get; set; }
    }
}
