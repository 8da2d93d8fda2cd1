/*
 * Shared constants: two integer paging defaults and a set of string keys.
 */
namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Constants
{
    public class TaskConfigs
    {
        /// <summary>
        /// The general paging default is 100, and the hardware default below is 5000, fifty times
        /// larger.
        /// </summary>
        public const int PagingOffsetDefault = 100;
        public const int PagingOffsetDefaultForHardware = 5000;
        /// <summary>
        /// Each key's text is its string value, not its field name, so renaming a field keeps the
        /// key while editing a value changes it.
        /// </summary>
        public const string FingerPrintsBatchSize = "fingerprintBatchSize";
        public const string RelationsBatchSize = "relationsBatchSize";
        public const string RelationsHardwareBatchSize = "relationsHardwareBatchSize";
        public const string UploadFingerprints = "uploadFingerprints";
        public const string UploadHardwareFingerprints = "uploadHardwareFingerprints";
        public const string CollectVulnerabilities = "collectVulnerabilities";
        public const string Type = "type";
        public const string Threshold = "threshold";
    }
}
