/*
 * Lists hardware tiers; Inherit takes 0, so each TierN has the value N plus one.
 */
namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Hardware
{
    public enum EnumTier
    {
        Inherit = 0,
        Tier0 = 1,
        Tier1 = 2,
        Tier2 = 3
    }
}
