/*
 * Carries the pallet list as text, an integer status and a user name.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class OptionChangeRequst
    {
        public string palletList { set; get; }
        public int status { set; get; }

        public string userName { set; get; }
    }
}
