/*
 * Holds a menu's name, its path and an integer manager id.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class AddMenuModel
    {
        public string Name { get; set; }

        public string Path { get; set; }

        public int ManagerId { get; set; }
    }
}
