/*
 * Result of matching fingerprints: the fingerprints involved, the version matches found, a status,
 * an optional ignore reason id and a map of string lists keyed by Guid.
 */
using System.Runtime.Serialization;
using FingerprintModels;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Interfaces.Catalog.Model;
using VersionMatching;

namespace SoftwareEntities
{
    [DataContract]
    internal class FingerprintMatch : FingerprintMatching.IFingerprintMatch
    {
        [DataMember(Name = "vulnerabilities")]
        public Dictionary<Guid, List<string>> Vulnerabilities { get; set; }

        /// <summary>
        /// Nullable byte, the same type as IgnoreReasonModel.Id.
        /// </summary>
        [DataMember(Name = "ignoreReason")]
        public byte? IgnoreReason { get; set; }

        [DataMember(Name = "fingerprints")]
        public IReadOnlyList<Fingerprint> Fingerprints { get; set; }

        [DataMember(Name = "matches")]
        public IReadOnlyList<VersionMatch> Matches { get; set; }

        [DataMember(Name = "status")]
        public FingerprintMatchStatus Status { get; set; }
    }
}
