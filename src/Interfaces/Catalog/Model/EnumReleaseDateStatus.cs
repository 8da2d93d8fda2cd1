/*
 * Classifies a release date's state; Unknown is 0, so NoInformation is 1 and ReleasedOn is 2.
 */
namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Interfaces.Catalog.Model
{
    public enum EnumReleaseDateStatus
    {
        Unknown = 0,
        NoInformation,
        ReleasedOn
    }
}
