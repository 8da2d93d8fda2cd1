/*
 * Lists hardware fingerprint match outcomes, whose values differ from FingerprintMatchStatus:
 * Unknown is 2 here but 1 there.
 */
namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Hardware
{
    public enum HardwareFingerprintMatchStatus
    {
        Product = 0,
        Model = 1,
        Unknown = 2,
        Pending = 3,
        Ignore = 4,
        Normalize = 5,
    }
}
