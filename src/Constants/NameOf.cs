namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Constants
{
    public static class NameOf
    {
        /// <summary>
        /// Columns of the inventory hardware table
        /// </summary>
        public static class HardwareColumns
        {
            /// <summary>
            /// InventoryHardware is the table name itself, not a column. The other entries are its
            /// column names.
            /// </summary>
            public const string InventoryHardware = "hardware";
            public const string Uuid = "id";
            public const string RawUuid = "rawUuid";
            public const string Manufacturer = "manufacturer";
            public const string Model = "model";
            public const string TypeHint = "typeHint";
        }
    }
}
