using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Hardware;
namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Tables.Hardware;

/// <summary>
/// JSON names come from nameof, so renaming a property also renames its serialized member.
/// </summary>
public class HardwareRecord
{
    /// <summary>
    /// HardwareId is the only key; the other identifiers and all text fields may be null.
    /// </summary>
    [DataMember(Name = nameof(HardwareId))]
    [Key]
    public Guid HardwareId { get; set; }

    [DataMember(Name = nameof(ManufacturerId))]
    public Guid? ManufacturerId { get; set; }

    [DataMember(Name = nameof(ProductId))]
    public Guid? ProductId { get; set; }

    [DataMember(Name = nameof(ModelId))]
    public Guid? ModelId { get; set; }

    [DataMember(Name = nameof(Name))]
    public string? Name { get; set; }

    /// <summary>
    /// Not nullable, so a value missing from the input reads as the enum's zero value.
    /// </summary>
    [DataMember(Name = nameof(Status))]
    public HardwareFingerprintMatchStatus Status { get; set; }

    [DataMember(Name = nameof(Model))]
    public string? Model { get; set; }

    [DataMember(Name = nameof(Form))]
    public string? Form { get; set; }

    [DataMember(Name = nameof(HomePage))]
    public string? HomePage { get; set; }

    [DataMember(Name = nameof(Family))]
    public string? Family { get; set; }

    [DataMember(Name = nameof(ReleaseDate))]
    public DateTime? ReleaseDate { get; set; }

    [DataMember(Name = nameof(EndOfLifeDate))]
    public DateTime? EndOfLifeDate { get; set; }

    [DataMember(Name = nameof(Support))]
    public string? Support { get; set; }

    /// <summary>
    /// A short here, while Software.Confidence is a ushort.
    /// </summary>
    [DataMember(Name = nameof(Confidence))]
    public short? Confidence { get; set; }

    [DataMember(Name = nameof(ModelLastModificationDate))]
    public DateTime? ModelLastModificationDate { get; set; }

    [DataMember(Name = nameof(ProductLastModificationDate))]
    public DateTime? ProductLastModificationDate { get; set; }
}
