/*
 * Describes one licensed function with typed validity dates, and converts implicitly to bool so a
 * lookup result can be tested directly.
 */
using System;

namespace One.MesPortal.License
{
    public sealed class LicenseFunction
    {
        public string AppName { get; set; }
        public string Profile { get; set; }
        public string FunctionName { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidTo { get; set; }

        /// <summary>
        /// Returns true for any non-null instance, even one whose ValidTo has passed.
        /// </summary>
        public static implicit operator bool(LicenseFunction instance)
        {
            return !(instance is null);
        }
    }
}
