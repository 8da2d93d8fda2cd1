/*
 * Exposes a read-only match status taken from the catalog's FingerprintMatchStatus values.
 */
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Interfaces.Catalog.Model;

namespace FingerprintMatching
{
    internal interface IFingerprintMatch
    {
        FingerprintMatchStatus Status { get; }

    }
}
