/*
 * Models a nested route tree in which each node carries a path, a name, Meta display settings and
 * an array of child nodes.
 */
namespace WebMes_L8.Infrastructure.Model
{
    public class RountConfigModel
    {
        public string path { get; set; }

        public string name { get; set; }

        public Meta meta { get; set; }

        public RountConfigModel[] children { get; set; }
    }

    public class Meta
    {
        public string title { get; set; }

        public int lang_id { get; set; }

        public bool keepAlive { get; set; }

        public string icon { get; set; }
    }
}
