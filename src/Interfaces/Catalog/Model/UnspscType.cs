/*
 * Names the four UNSPSC hierarchy levels, from Segment at 0 to Commodity at 3.
 */
namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Interfaces.Catalog.Model
{
    public enum UnspscType
    {
        Segment = 0,
        Family = 1,
        Class = 2,
        Commodity = 3
    }
}
