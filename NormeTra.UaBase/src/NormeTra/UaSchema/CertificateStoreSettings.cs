namespace NormeTra.UaSchema
{
    #region CertificateStoreSettings Class
    /// <summary>
    /// The settings of one certificate store. The configuration file holds only
    /// MaxRejectedCertificatesCount; the members below describe the store an application opens
    /// and are not written to the file.
    /// </summary>
    public partial class CertificateStoreSettings {

        /// <summary>
        /// The path of the store.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string StorePath { get; set; }

        /// <summary>
        /// Whether the store refuses private keys.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NoPrivateKeys { get; set; }

        /// <summary>
        /// Whether the store refuses changes.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReadOnly { get; set; }

        /// <summary>
        /// The largest number of certificates the store keeps (0 for no limit).
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public uint MaxCertificates { get; set; }
    }
    #endregion
}
