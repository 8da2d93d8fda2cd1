/*
 * Serializable fingerprint record holding a fingerprint id, finger type, publisher, name, version,
 * language code, product code, path, ref key and operating system. Each value is written under the
 * camel-case name given in its DataMember attribute.
 */
using System.Runtime.Serialization;

namespace FingerprintModels
{
    [DataContract]
    internal class Fingerprint
    {
        [DataMember(Name = "fingerPrintId")]
        public Guid? FingerprintId { get; set; }

        /// <summary>
        /// Nullable, so a fingerprint without a finger type holds null rather than zero.
        /// </summary>
        [DataMember(Name = "fingerType")]
        public ushort? FingerType { get; set; }

        [DataMember(Name = "publisher")]
        public string Publisher { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "version")]
        public string Version { get; set; }

        [DataMember(Name = "languageCode")]
        public string LanguageCode { get; set; }

        [DataMember(Name = "productCode")]
        public Guid? ProductCode { get; set; }

        [DataMember(Name = "path")]
        public string Path { get; set; }

        [DataMember(Name = "refKey")]
        public string RefKey { get; set; }

        [DataMember(Name = "os")]
        public string OS { get; set; }
    }
}
