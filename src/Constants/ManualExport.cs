namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Constants
{
    /// <summary>
    /// The exact spelling matters wherever these strings are compared or stored.
    /// </summary>
    public static class ManualExport
    {
        public const string ValNotRecognized = "Not recognized";
        public const string ValNotApplicable = "Not applicable";
    }
}
