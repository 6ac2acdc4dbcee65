/*
 * Groups three small storage-config shapes: an insert request naming database, creator and manager
 * id; a value and type option pair; and pallet and container lists for a container detail view.
 */
namespace WebMes_L8.Infrastructure.Model
{
    public class InsertSelectModel
    {
        /// <summary>
        /// 数据库名称
        /// </summary>
        public string DbName { get; set; }
        /// <summary>
        /// 创建人
        ///</summary>
        public string Name { get; set; }
        /// <summary>
        /// 用户ID
        ///</summary>
        public int ManagerId { get; set; }
    }

    public class SettingOption
    {
        public string value { get; set; }
        public string type { get; set; }
    }

    public class GetContainerDetailModel
    {
        /// <summary>
        /// Both lists hold L8 pack entities directly instead of separate view models.
        /// </summary>
        public System.Collections.Generic.List<WebMes_L8.Infrastructure.Entity.L8.pack_pallets> plist { get; set; }

        public System.Collections.Generic.List<WebMes_L8.Infrastructure.Entity.L8.pack_containers> clist { get; set; }
    }
}
