namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Constants
{
    /// <summary>
    /// Tables and columns of the SQL Server inventory database
    /// </summary>
    public static class SqlServerCatalogScanConstants
    {
        public const string DevicesTableName = "Hardware";

        /// <summary>
        /// Each nested class groups a table or view name with the column names read from it.
        /// </summary>
        public static class Software
        {
            public const string OpenQuery = "Software";
            public const string SoftwareIdentityId = "SoftwareIdentityId";
            public const string AssetId = "Id";
        }

        public static class SoftwareRelation
        {
            public const string Name = "Name";
            /// <summary>
            /// ComputerId and DeviceId both resolve to the same DeviceId column.
            /// </summary>
            public const string ComputerId = "DeviceId";
            public const string Version = "Version";
            public const string Publisher = "Publisher";
            public const string DeviceId = "DeviceId";
            public const string SoftwareIdentityId = "SoftwareIdentityId";
        }

        public static class SoftwareRelationsQueryName
        {
            public const string Name = "SoftwareRelations";
            /// <summary>
            /// Software here has the same value as SoftwareHash.Hash, so both queries read one
            /// column name.
            /// </summary>
            public const string Id = "SoftwareId";
            public const string Software = "SoftwareMd5Hash";
        }

        public static class SoftwareHash
        {
            public const string OpenQuery = "SoftwareHashes";
            public const string Hash = "SoftwareMd5Hash";
        }

        public static class Hardware
        {
            public const string Name = "Devices";
            /// <summary>
            /// The same value appears again in Categories.ManageStatus.
            /// </summary>
            public const string ManageStatus = "ManageStatus";
            public const string SupplierName = "DeviceSuppliers";
            public const string VendorName = "DeviceVendors";
            public const string StatusName = "DeviceStatus";

            public static class TransformRelations
            {
                /// <summary>
                /// Source joined to devices on DeviceId. HardwareId is the value the relations
                /// query returns.
                /// </summary>
                public const string OpenQuery = "HardwareTransformations";
                public const string DeviceID = "DeviceId";
                public const string Id = "HardwareId";
            }

            public static class Categories
            {
                public const string ManageStatus = "ManageStatus";
                public const string Installations = "Installations";
                public const string DeviceID = "DeviceId";
                public const string Excluded = "Excluded";
                public const string MobilePhone = "MobilePhone";
                public const string SerialNumber = "SerialNumber";
            }
        }
    }
}
