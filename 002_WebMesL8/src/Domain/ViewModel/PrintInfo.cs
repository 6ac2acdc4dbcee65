/*
 * Holds the values gathered for printing one item: three outcome flags, identifiers, grades,
 * measurement fields, module properties, template names, an error message and label strings. Every
 * flag starts true and every string starts empty, so a fresh instance holds no nulls.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class PrintInfo
    {
        /// <summary>
        /// Result, El_Result and Barcode_Result each default to true, so any flag that code never
        /// sets to false reads as passed.
        /// </summary>
        public bool Result { get; set; } = true;

        public bool El_Result { get; set; } = true;

        public bool Barcode_Result { get; set; } = true;

        public string LotNumber { get; set; } = "";

        public string SerialStatus { get; set; } = "";
        public string FamilyCode { get; set; } = "";


        public string Workorder { get; set; } = "";

        public string PowerGrade { get; set; } = "";

        public string CurrentGrade { get; set; } = "";
        /// <summary>
        /// ISC, IPM, VOC and VPM are stored as text, not numbers, so their format is whatever the
        /// code that fills them writes.
        /// </summary>
        public string ISC { get; set; } = "";
        public string IPM { get; set; } = "";
        public string VOC { get; set; } = "";

        public string VPM { get; set; } = "";

            /// <summary>
            /// reserved1 to reserved19 are nineteen spare string fields whose names give no
            /// meaning, and each starts as an empty string.
            /// </summary>
            public string reserved1 { get; set; } = "";
            public string reserved2 { get; set; } = "";
            public string reserved3 { get; set; } = "";
            public string reserved4 { get; set; } = "";
            public string reserved5 { get; set; } = "";
            public string reserved6 { get; set; } = "";
            public string reserved7 { get; set; } = "";
            public string reserved8 { get; set; } = "";
            public string reserved9 { get; set; } = "";
            public string reserved10 { get; set; } = "";
            public string reserved11 { get; set; } = "";
            public string reserved12 { get; set; } = "";
            public string reserved13 { get; set; } = "";
            public string reserved14 { get; set; } = "";
            public string reserved15 { get; set; } = "";
            public string reserved16 { get; set; } = "";
            public string reserved17 { get; set; } = "";
            public string reserved18 { get; set; } = "";
            public string reserved19 { get; set; } = "";
            public string ModuleWeight { get; set; } = "";

            public string ModuleSize { get; set; } = "";

            public string FinalGrade { get; set; } = "";

            public string powerChoose { get; set; } = "";
        public string maxsysVol { get; set; } = "";
        public string fusCurrent { get; set; } = "";
        public string safetyGrade { get; set; } = "";
        public string nameplate_template { get; set; } = "";
        public string border_template { get; set; } = "";

        /// <summary>
        /// ErrMsg defaults to an empty string, so an empty check, not a null check, shows that no
        /// error text was set.
        /// </summary>
        public string ErrMsg { get; set; } = "";

        public string qrcode_string { get; set; } = "";

        public string lrmq { get; set; } = "";

        public string nameplate { get; set; } = "";
}
}
