using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Constants;

namespace DeviceHardwareCsvExport
{
    /// <summary>
    /// Settings read by the device hardware relations export
    /// </summary>
    internal static class ParameterNames
    {
        /// <summary>
        /// ConnectionString and SQLTimeout are read from job parameters, the other two keys from
        /// task parameters.
        /// </summary>
        public const string ConnectionString = "ConnectionString";
        public const string SqlTimeoutSec = "SQLTimeout";
        public const string FileExportMaxRecordCount = "max_batchsize";
        public const string FileExportMaxSizeMb = TaskConfigs.Threshold;
    }

    /// <summary>
    /// Tables written by the device hardware relations export
    /// </summary>
    internal static class FileNameColumns
    {
        public const string DeviceHardware = "DeviceHardwareRelationsRow";
    }
}
