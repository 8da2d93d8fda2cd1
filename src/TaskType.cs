/*
 * Lists task kinds (software, hardware and two merge kinds), valued 0 to 3.
 */
namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG
{
    public enum TaskType
    {
        Software = 0,
        Hardware = 1,
        Merge = 2,
        MergeHardware = 3,
    }
}
