/*
 * Request models for binding part types to processes, and for reading, deleting and flag-updating
 * entries of a source list. A source entry is described by its group name and description, with an
 * integer id and flag.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class AddMaterialBindStationModel
    {
        public string ProcessCode { get; set; }
        public string PartTypeCode { get; set; }
        public string CreateUser { get; set; }
    }
    public class GetSourceModel
    {
        public string GroupName { get; set; }
        public string SourceDesc { get; set; }
        public int Flag { get; set; }
        public int id { get; set; }
    }
    public class DeleteSourceModel
    {
        public string GroupName { get; set; }
        public string SourceDesc { get; set; }
        public string SourceValue { get; set; }
        public int SourceId { get; set; }
    }
    public class UpdateSourceModel
    {
        public int Id { get; set; }
        public int Flag { get; set; }
    }
}
