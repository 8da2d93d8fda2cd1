/*
 * Lists the outcomes of matching a fingerprint, with explicit values from Success at 0 to Guess at
 * 4.
 */
namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Interfaces.Catalog.Model
{
    public enum FingerprintMatchStatus
    {
        Success = 0,
        Unknown = 1,
        Pending = 2,
        Ignore = 3,
        Guess = 4
    }
}
