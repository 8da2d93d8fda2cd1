/*
 * Version match holding a confidence value, the matched version and the latest version. The alias
 * selects the catalog Version type rather than System.Version.
 */
using System.Runtime.Serialization;
using Version = Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software.Version;

namespace VersionMatching
{
    [DataContract]
    internal class VersionMatch
    {
        [DataMember(Name = "confidence")]
        public ushort Confidence { get; set; }

        [DataMember(Name = "version")]
        public Version Version { get; set; }

        [DataMember(Name = "latestVersion")]
        public Version LatestVersion { get; set; }
    }
}
