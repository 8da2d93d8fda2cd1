namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Constants
{
    /// <summary>
    /// Both names must match the placeholders used by the offset queries.
    /// </summary>
    public static class WellKnownNames
    {
        /// <summary>
        /// Paging parameters of the inventory queries
        /// </summary>
        public const string SqlParameterLimit = "@ends";
        public const string SqlParameterOffset = "@starts";
    }
}
