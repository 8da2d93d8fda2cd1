/*
 * Describes one catalog software record: its own id, optional manufacturer, version and product
 * ids, descriptive text, and lifecycle dates. Each serialized name comes from nameof, so renaming
 * a property renames its data member too, except EndOfLifeDate, whose name is a fixed literal.
 * Most dates are kept as strings, while ExtendedSupportDate and the two parent modification dates
 * are DateTime values.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Tables.Software;

public class Software
{
    [DataMember(Name = nameof(SoftwareId))]
    [Key]
    public Guid SoftwareId { get; set; }

    [DataMember(Name = nameof(ManufacturerId))]
    public Guid? ManufacturerId {  get; set; }

    [DataMember(Name= nameof(Status))]
    public string? Status {  get; set; }

    [DataMember(Name = nameof(VersionId))]
    public Guid? VersionId {  get; set; }

    [DataMember(Name = nameof(ProductId))]
    public Guid? ProductId {  get; set; }

    [DataMember(Name = nameof(Name))]
    public string? Name {  get; set; }

    [DataMember(Name = nameof(Vendor))]
    public string? Vendor {  get; set; }

    [DataMember(Name = nameof(Version))]
    public string? Version {  get; set; }

    [DataMember(Name = nameof(Description))]
    public string? Description {  get; set; }

    [DataMember(Name = nameof(Architecture))]
    public string? Architecture {  get; set; }

    [DataMember(Name = nameof(Language))]
    public string? Language {  get; set; }

    [DataMember(Name = nameof(Website))]
    public string? Website {  get; set; }

    [DataMember(Name = nameof(ProductFamily))]
    public string? ProductFamily {  get; set; }

    /// <summary>
    /// Release, end-of-life and extended-support dates each come as a trio of status, claim and
    /// date value.
    /// </summary>
    [DataMember(Name = nameof(ReleaseDateStatus))]
    public string? ReleaseDateStatus {  get; set; }

    [DataMember(Name = nameof(ReleaseDateClaim))]
    public string? ReleaseDateClaim {  get; set; }

    [DataMember(Name = nameof(ReleaseDate))]
    public string? ReleaseDate {  get; set; }

    [DataMember(Name = nameof(EndOfLifeDateStatus))]
    public string? EndOfLifeDateStatus {  get; set; }

    [DataMember(Name = nameof(EndOfLifeDateClaim))]
    public string? EndOfLifeDateClaim {  get; set; }

    /// <summary>
    /// The literal EndOfLife makes the serialized name differ from the property name and stay the
    /// same if the property is renamed.
    /// </summary>
    [DataMember(Name = "EndOfLife")]
    public string? EndOfLifeDate {  get; set; }

    [DataMember (Name = nameof(ExtendedSupportDateStatus))]
    public string? ExtendedSupportDateStatus { get; set; }

    [DataMember(Name = nameof(ExtendedSupportDateClaim))]
    public string? ExtendedSupportDateClaim { get; set; }

    /// <summary>
    /// Unlike ReleaseDate and EndOfLifeDate, typed as DateTime?, so it holds a parsed date rather
    /// than free text.
    /// </summary>
    [DataMember(Name = nameof(ExtendedSupportDate))]
    public DateTime? ExtendedSupportDate { get; set; }

    [DataMember(Name = nameof(Edition))]
    public string? Edition { get; set; }

    [DataMember(Name = nameof(ProductPlatform))]
    public string? ProductPlatform { get; set; }

    [DataMember(Name = nameof(Support))]
    public string? Support { get; set; }

    [DataMember(Name = nameof(License))]
    public string? License {  get; set; }


    /// <summary>
    /// Nullable, so code reading it must handle a missing dictionary as well as an empty one.
    /// </summary>
    [DataMember(Name = nameof(CustomAttributes))]
    public Dictionary<string,string>? CustomAttributes { get; set; }

    [DataMember(Name = nameof(LatestReleaseDate))]
    public string? LatestReleaseDate { get; set; }

    [DataMember(Name = nameof(LatestVersion))]
    public string? LatestVersion { get; set; }

    /// <summary>
    /// Nullable ushort, so a set value lies in 0 to 65535.
    /// </summary>
    [DataMember(Name = nameof(Confidence))]
    public ushort? Confidence { get; set; }

    [DataMember(Name = nameof(CommercialModel))]
    public string? CommercialModel { get; set; }


    // Last modification dates of the parent objects
    [DataMember(Name = nameof(VersionLastModificationDate))]
    public DateTime? VersionLastModificationDate { get; set; }
    [DataMember(Name = nameof(ProductLastModificationDate))]
    public DateTime? ProductLastModificationDate { get; set; }

}
