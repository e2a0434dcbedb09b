namespace NorneVan.Dicom.Adapter
{
    /// <summary>C-FIND SCU connection configuration.</summary>
    public sealed class MwlConnectionConfig
    {
        /// <summary>
        /// Both query branches pass these four values unchanged to their engine, and Port as a
        /// ushort is limited to 0 through 65535.
        /// </summary>
        public string CallingAe { get; set; }
        public string CalledAe { get; set; }
        public string Host { get; set; }
        public ushort Port { get; set; }

        /// <summary>Thai culture name, e.g. <c>th-TH</c>.</summary>
        public string Culture { get; set; } = "th-TH";

        /// <summary>
        /// DICOM character set; configurable but defaults to <c>ISO_IR 192</c> (UTF-8).
        /// </summary>
        public string CharacterSet { get; set; } = "ISO_IR 192";
    }
}
