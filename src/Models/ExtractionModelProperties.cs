using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Constants;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models
{
    /// <summary>
    /// Task settings read by the collector itself
    /// </summary>
    public static class ExtractionModelProperties
    {
        /// <summary>
        /// Same value as TaskConfigs.Type; being const, it is compiled into each caller.
        /// </summary>
        public const string TaskType = TaskConfigs.Type;
    }
}
