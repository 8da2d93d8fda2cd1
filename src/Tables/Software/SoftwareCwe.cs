/*
 * Describes one CWE entry, keyed by its string CweId, with an optional name and description.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Tables.Software
{
    public class SoftwareCwe
    {
        /// <summary>
        /// Non-nullable string key, unlike the optional Name and Description.
        /// </summary>
        [DataMember(Name = nameof(CweId))]
        [Key]
        public string CweId { get; set; }

        [DataMember(Name = nameof(Name))]
        public string? Name { get; set; }

        [DataMember(Name = nameof(Description))]
        public string? Description { get; set; }

    }
}
