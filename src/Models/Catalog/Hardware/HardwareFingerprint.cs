using System;
using System.Runtime.Serialization;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Hardware
{
    /// <summary>
    /// Fingerprint of a detected hardware device. Every member is nullable or a reference type, so
    /// any of them may be absent after deserialization.
    /// </summary>
    [DataContract]
    public class HardwareFingerprint
    {
        /// <summary>
        /// Sets nothing, so every member starts out null.
        /// </summary>
        public HardwareFingerprint()
        {

        }

        /// <summary>
        /// Hardware model fingerprint identifier
        /// </summary>
        [DataMember(Name = "hardwareFingerprintId")]
        public Guid? HardwareFingerprintId { get; set; }

        /// <summary>
        /// Type of the fingerprint as 16-bit unsigned integer
        /// </summary>
        [DataMember(Name = "typeHint")]
        public ushort? TypeHint { get; set; }

        /// <summary>
        /// Manufacturer of detected device model
        /// </summary>
        [DataMember(Name = "manufacturer")]
        public string Manufacturer { get; set; }

        /// <summary>
        /// Device model
        /// </summary>
        [DataMember(Name = "model")]
        public string Model { get; set; }

        /// <summary>
        /// Reference key
        /// </summary>
        [DataMember(Name = "refKey")]
        public string RefKey { get; set; }

        /// <summary>
        /// Full fingerprint
        /// </summary>
        [DataMember(Name = "fullChecksum")]
        public string FullChecksum { get; set; }

    }
}
