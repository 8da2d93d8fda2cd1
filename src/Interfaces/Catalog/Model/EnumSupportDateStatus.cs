/*
 * Classifies support information; values count up from Unknown at 0, so SupportedUntilDate is 5.
 */
namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Interfaces.Catalog.Model
{
    public enum EnumSupportDateStatus
    {
        Unknown = 0,
        NoInformation,
        Supported,
        NotSupported,
        SupportedUntilVersion,
        SupportedUntilDate

    }
}
