/*
 * Manufacturer details made of an id, name, tier, home page, support value and last modification
 * date, all nullable, plus a map of custom string attributes.
 */
using System.Runtime.Serialization;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog;

public class ManufacturerMatch
{
    /// <summary>
    /// Without a Name, this member keeps its property name, CustomAttributes, when serialized.
    /// </summary>
    [DataMember]
    public Dictionary<string, string> CustomAttributes { get; set; }

    [DataMember(Name = "manufacturerId")]
    public Guid? ManufacturerId { get; set; }

    [DataMember(Name = "name")]
    public string? Name { get; set; }

    [DataMember(Name = "tier")]
    public string? Tier { get; set; }

    [DataMember(Name = "homePage")]
    public string? Homepage { get; set; }

    [DataMember(Name = "support")]
    public string? Support { get; set; }

    [DataMember(Name = "lastModificationDate")]
    public DateTime? LastModificationDate { get; set; }
}
