/*
 * Date details that share a nullable claim type. Release details add a released date, and support
 * details add an until date and an until-version id.
 */
using System.Runtime.Serialization;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Interfaces.Catalog.Model;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software;

/// <summary>
/// Abstract, so it is only instantiated through a subclass.
/// </summary>
public abstract class DateDetails
{
    [DataMember(Name = "claimType")]
    public EnumClaimSource? ClaimType { get; set; }
}

public class ReleaseDateDetails : DateDetails
{
    [DataMember(Name = "releasedDate")]
    public DateTime? ReleasedDate { get; set; }
}

public class SupportDateDetails : DateDetails
{
    [DataMember(Name = "untilDate")]
    public DateTime? UntilDate { get; set; }

    [DataMember(Name = "untilVersion")]
    public Guid? UntilVersion { get; set; }
}
