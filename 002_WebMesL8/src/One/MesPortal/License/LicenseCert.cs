/*
 * Holds a license certificate's fields as plain strings, including validity dates and a signature;
 * nothing here parses or checks them.
 */
namespace One.MesPortal.License
{
    public sealed class LicenseCert
    {
        public string AppName { get; set; }

        public string Profile { get; set; }

        public string Machine { get; set; }

        public string Functions { get; set; }

        public string ValidFrom { get; set; }

        public string ValidTo { get; set; }

        public string Signature { get; set; }
    }
}
