/*
 * Data contracts for a CVE record and its optional CWE entry. The CVE nests a CweEntity under
 * "cwe", so one object graph carries both.
 */
using System.Runtime.Serialization;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software;

[DataContract]
public class CveEntity
{
    [DataMember(Name = "id")]
    public string Id { get; set; }

    [DataMember(Name = "summary")]
    public string Summary { get; set; }

    /// <summary>
    /// PublishDate and Scoring are not nullable, so a record missing them keeps DateTime.MinValue
    /// and zero instead of null.
    /// </summary>
    [DataMember(Name = "publishDate")]
    public DateTime PublishDate { get; set; }

    [DataMember(Name = "scoring")]
    public double Scoring { get; set; }

    [DataMember(Name = "references")]
    public List<string> References { get; set; }

    [DataMember(Name = "status")]
    public string Status { get; set; }

    /// <summary>
    /// Nullable, so a CVE without a weakness entry leaves this null.
    /// </summary>
    [DataMember(Name = "cwe")]
    public CweEntity? Cwe { get; set; }
}

/// <summary>
///     CWE - Common Weakness Enumeration
/// </summary>
[DataContract]
public class CweEntity
{
    [DataMember(Name = "id")]
    public string Id { get; set; }

    [DataMember(Name = "name")]
    public string Name { get; set; }

    [DataMember(Name = "description")]
    public string Description { get; set; }
}
