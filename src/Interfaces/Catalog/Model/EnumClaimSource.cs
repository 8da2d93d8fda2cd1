/*
 * Lists where a claim comes from (vendor, other or AI), with explicit values 0 to 2.
 */
namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Interfaces.Catalog.Model
{
    public enum EnumClaimSource
    {
        Vendor = 0,
        Other = 1,
        AI = 2
    }
}
