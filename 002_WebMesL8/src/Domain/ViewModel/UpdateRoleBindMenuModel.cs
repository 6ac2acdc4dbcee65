/*
 * Pairs one role id with an array of menu ids.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class UpdateRoleBindMenuModel
    {
        public int RoleId { get; set; }

        public int[] MenuId { get; set; }
    }
}
