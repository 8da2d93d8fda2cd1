/*
 * Holds the outcome of matching a device against the hardware catalog as a data contract. It
 * carries the fingerprints that were matched on, the model and product matches, a status and an
 * optional ignore reason.
 */
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Hardware;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Hardware
{
    /// <summary>
    /// Internal, so only code in this assembly can create or use the type directly.
    /// </summary>
    [DataContract]
    internal class  HardwareMatchResult 
    {
        [DataMember(Name = "ignoreReason")]
        public byte? IgnoreReason { get; set; }

        [DataMember(Name = "fingerprints")]
        public List<HardwareFingerprint> Fingerprints { get; set; }

        [DataMember(Name = "modelMatch")]
        public HardwareModelMatch ModelMatch { get; set; }

        [DataMember(Name = "productMatch")]
        public HardwareProductMatch ProductMatch { get; set; }

        [DataMember(Name = "status")]
        public HardwareFingerprintMatchStatus Status { get; set; }

        public HardwareMatchResult()
        {

        }
    }
}
