/*
 * Builds the SQL Server query text for the catalog scan's paged reads of software, software
 * relations, software hashes and hardware, with COUNT queries alongside them. Table and column
 * names are copied from SqlServerCatalogScanConstants into private static fields. Each query
 * string is assembled once, when the class is first used, by escaping those names through the SQL
 * Server syntax. In the list queries, @starts is the number of rows to skip and @ends is the
 * number of rows to return.
 */
using Calsafen.ETL.Lib.Database;
using Calsafen.ETL.Lib.Database.Sql;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Constants;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Constants;

public static class SqlServerQueries
{
    /// <summary>
    /// Names are read once, at type initialization, into the fields below.
    /// </summary>
    private static readonly string _softwareNameColumn = SqlServerCatalogScanConstants.SoftwareRelation.Name;
    private static readonly string _computerIdColumn = SqlServerCatalogScanConstants.SoftwareRelation.ComputerId;
    private static readonly string _softwareVersionColumn = SqlServerCatalogScanConstants.SoftwareRelation.Version;
    private static readonly string _softwarePublisherColumn = SqlServerCatalogScanConstants.SoftwareRelation.Publisher;
    private static readonly string _softwareIdColumn = SqlServerCatalogScanConstants.SoftwareRelationsQueryName.Id;
    private static readonly string _softwareHashTable = SqlServerCatalogScanConstants.SoftwareHash.OpenQuery;
    private static readonly string _softwareTable = SqlServerCatalogScanConstants.Software.OpenQuery;
    private static readonly string _devicesTable = SqlServerCatalogScanConstants.DevicesTableName;
    private static readonly string _hashColumn = SqlServerCatalogScanConstants.SoftwareHash.Hash;
    private static readonly string _relationDeviceIdColumn = SqlServerCatalogScanConstants.SoftwareRelation.DeviceId;
    private static readonly string _relationIdentityColumn = SqlServerCatalogScanConstants.SoftwareRelation.SoftwareIdentityId;
    private static readonly string _relationSoftwareColumn = SqlServerCatalogScanConstants.SoftwareRelationsQueryName.Software;
    private static readonly string _manageStatusColumn = SqlServerCatalogScanConstants.Hardware.ManageStatus;
    private static readonly string _softwareRelationsTable = SqlServerCatalogScanConstants.SoftwareRelationsQueryName.Name;
    private static readonly string _softwareIdentityColumn = SqlServerCatalogScanConstants.Software.SoftwareIdentityId;
    private static readonly string _transformDeviceIdColumn = SqlServerCatalogScanConstants.Hardware.TransformRelations.DeviceID;
    private static readonly string _deviceManageStatusColumn = SqlServerCatalogScanConstants.Hardware.Categories.ManageStatus;
    private static readonly string _transformIdColumn = SqlServerCatalogScanConstants.Hardware.TransformRelations.Id;
    private static readonly string _hardwareTable = SqlServerCatalogScanConstants.Hardware.Name;
    private static readonly string _assetIdColumn = SqlServerCatalogScanConstants.Software.AssetId;
    private static readonly string _installationsColumn = SqlServerCatalogScanConstants.Hardware.Categories.Installations;
    private static readonly string _deviceIdColumn = SqlServerCatalogScanConstants.Hardware.Categories.DeviceID;
    private static readonly string _excludedColumn = SqlServerCatalogScanConstants.Hardware.Categories.Excluded;
    private static readonly string _mobilePhoneColumn = SqlServerCatalogScanConstants.Hardware.Categories.MobilePhone;
    private static readonly string _serialNumberColumn = SqlServerCatalogScanConstants.Hardware.Categories.SerialNumber;
    private static readonly string _supplierTable = SqlServerCatalogScanConstants.Hardware.SupplierName;
    private static readonly string _vendorTable = SqlServerCatalogScanConstants.Hardware.VendorName;
    private static readonly string _statusTable = SqlServerCatalogScanConstants.Hardware.StatusName;
    private static readonly string _transformRelationsTable = SqlServerCatalogScanConstants.Hardware.TransformRelations.OpenQuery;

    /// <summary>
    /// Static initializers run in declaration order, so this field and the name fields above must
    /// stay above the query fields; otherwise those queries would be built from default values.
    /// </summary>
    private static readonly Syntax _sqlSyntax = Syntax.SqlServer;

    /// <summary>
    /// Counts the same rows that SoftwareListWithOffset pages through, since both apply the same
    /// two NOT NULL filters to the software source.
    /// </summary>
    public static readonly string SoftwareCount = $@"SELECT 
    COUNT(*) 
    FROM {_sqlSyntax.GetEscapedName((SqlName)_softwareTable)} 
    WHERE {_sqlSyntax.GetEscapedName((SqlName)_softwareIdColumn)} IS NOT NULL 
    AND {_sqlSyntax.GetEscapedName((SqlName)_computerIdColumn)} IS NOT NULL";

    /// <summary>
    /// Counts relation rows where both the software id and computer id columns are non-null, using
    /// the relations source alone with no join.
    /// </summary>
    public static readonly string SoftwareRelationsCount = $@"SELECT 
    COUNT(*) 
    FROM {_sqlSyntax.GetEscapedName((SqlName)_softwareRelationsTable)} 
    WHERE {_sqlSyntax.GetEscapedName((SqlName)_softwareIdColumn)} IS NOT NULL 
    AND {_sqlSyntax.GetEscapedName((SqlName)_computerIdColumn)} IS NOT NULL ";

    public static readonly string SoftwareListWithOffset = $@"SELECT * 
FROM {_sqlSyntax.GetEscapedName((SqlName)_softwareTable)} AS [swTable] 
WHERE {_sqlSyntax.GetEscapedName((SqlName)_softwareIdColumn)} IS NOT NULL 
AND {_sqlSyntax.GetEscapedName((SqlName)_computerIdColumn)} IS NOT NULL 
ORDER BY {_sqlSyntax.GetEscapedName((SqlName)_assetIdColumn)} 
OFFSET @starts ROWS FETCH NEXT @ends ROWS ONLY";

    /// <summary>
    /// The inner join drops relations whose identity id has no software row. It repeats a relation
    /// once for each software row sharing that identity id, and pages are ordered by the software
    /// id column.
    /// </summary>
    public static readonly string SoftwareRelationsListWithOffset = $@"SELECT 
    rel.{_sqlSyntax.GetEscapedName((SqlName)_relationDeviceIdColumn)}, 
    rel.{_sqlSyntax.GetEscapedName((SqlName)_relationSoftwareColumn)}, 
    sw.{_sqlSyntax.GetEscapedName((SqlName)_softwareIdColumn)}, 
    sw.{_sqlSyntax.GetEscapedName((SqlName)_computerIdColumn)}, 
    sw.{_sqlSyntax.GetEscapedName((SqlName)_softwareNameColumn)}, 
    sw.{_sqlSyntax.GetEscapedName((SqlName)_softwareVersionColumn)}, 
    sw.{_sqlSyntax.GetEscapedName((SqlName)_softwarePublisherColumn)} 
FROM {_sqlSyntax.GetEscapedName((SqlName)_softwareRelationsTable)} AS rel 
INNER JOIN {_sqlSyntax.GetEscapedName((SqlName)_softwareTable)} AS sw 
ON rel.{_sqlSyntax.GetEscapedName((SqlName)_relationIdentityColumn)} = sw.{_sqlSyntax.GetEscapedName((SqlName)_softwareIdentityColumn)} 
ORDER BY sw.{_sqlSyntax.GetEscapedName((SqlName)_softwareIdColumn)} 
OFFSET @starts ROWS FETCH NEXT @ends ROWS ONLY";

    /// <summary>
    /// DISTINCT applies to all six selected columns together, so two rows with the same hash but a
    /// different version are both returned.
    /// </summary>
    public static readonly string SoftwareHashAndDeviceIdWithOffset = $@"SELECT 
    DISTINCT {_hashColumn}, 
    {_sqlSyntax.GetEscapedName((SqlName)_softwareIdColumn)}, 
    {_sqlSyntax.GetEscapedName((SqlName)_computerIdColumn)}, 
    {_sqlSyntax.GetEscapedName((SqlName)_softwareNameColumn)}, 
    {_sqlSyntax.GetEscapedName((SqlName)_softwareVersionColumn)}, 
    {_sqlSyntax.GetEscapedName((SqlName)_softwarePublisherColumn)}
FROM {_sqlSyntax.GetEscapedName((SqlName)_softwareHashTable)}
ORDER BY {_sqlSyntax.GetEscapedName((SqlName)_softwareIdColumn)}
OFFSET @starts ROWS FETCH NEXT @ends ROWS ONLY";

    /// <summary>
    /// Counts every row of the hash source, with no DISTINCT and no filter.
    /// </summary>
    public static readonly string SoftwareHashAndDeviceIdCount = @"SELECT
    COUNT(*) 
FROM " + _sqlSyntax.GetEscapedName((SqlName)_softwareHashTable) + ";";

    /// <summary>
    /// Uses the same WHERE clause as HardwareListWithOffset, so the count covers the rows those
    /// pages return.
    /// </summary>
    public static readonly string HardwareCount = $@"SELECT 
    COUNT(*) 
FROM {_sqlSyntax.GetEscapedName((SqlName)_devicesTable)} WHERE ManageStatus = {_sqlSyntax.GetEscapedName((SqlName)_manageStatusColumn)}";

    public static readonly string HardwareListWithOffset = $@"SELECT * 
FROM {_sqlSyntax.GetEscapedName((SqlName)_devicesTable)} 
WHERE ManageStatus = {_sqlSyntax.GetEscapedName((SqlName)_manageStatusColumn)}  
ORDER BY {_sqlSyntax.GetEscapedName((SqlName)_assetIdColumn)}  
OFFSET @starts ROWS FETCH NEXT @ends ROWS ONLY";

    /// <summary>
    /// Counts all rows of the transform relations source, with no device filter.
    /// </summary>
    public static readonly string HardwareTransformationRelationsCount = @"SELECT 
COUNT(*) FROM " + _sqlSyntax.GetEscapedName((SqlName)_transformRelationsTable);

    /// <summary>
    /// Keeps only hardware rows with manage status 0, a non-null asset id and excluded 0. A phone
    /// (mobile phone = 1) passes only with installations above 0 or NULL, so a phone with 0
    /// installations is dropped, while a non-phone passes regardless. If the mobile phone column is
    /// NULL and installations is set, every branch of the OR is unknown or false, so the device is
    /// dropped. A serial of '' is dropped while NULL passes, and because SQL Server ignores
    /// trailing spaces, an all-space serial is dropped too. The left joins never remove a device,
    /// but they repeat it once for each matching supplier, vendor or status row.
    /// </summary>
    public static readonly string HardwareRelationsListWithOffset = $@"SELECT 
    trfm.{_sqlSyntax.GetEscapedName((SqlName)_transformDeviceIdColumn)}, 
    trfm.{_sqlSyntax.GetEscapedName((SqlName)_transformIdColumn)}, 
    devices.* 
FROM {_sqlSyntax.GetEscapedName((SqlName)_transformRelationsTable)} AS trfm 
INNER JOIN ( 
    SELECT * 
    FROM {_sqlSyntax.GetEscapedName((SqlName)_hardwareTable)} AS dev
    WHERE dev.{_sqlSyntax.GetEscapedName((SqlName)_deviceManageStatusColumn)} = 0
    AND dev.{_sqlSyntax.GetEscapedName((SqlName)_assetIdColumn)} IS NOT NULL
    AND dev.{_sqlSyntax.GetEscapedName((SqlName)_excludedColumn)} = 0
    AND (
        dev.{_sqlSyntax.GetEscapedName((SqlName)_mobilePhoneColumn)} = 0
        OR dev.{_sqlSyntax.GetEscapedName((SqlName)_installationsColumn)} IS NULL
        OR 
        (dev.{_sqlSyntax.GetEscapedName((SqlName)_mobilePhoneColumn)} = 1
            AND dev.{_sqlSyntax.GetEscapedName((SqlName)_installationsColumn)} > 0)
    )
    AND (dev.{_sqlSyntax.GetEscapedName((SqlName)_serialNumberColumn)} IS NULL OR dev.{_sqlSyntax.GetEscapedName((SqlName)_serialNumberColumn)} <> '')
) AS devices 
ON devices.{_sqlSyntax.GetEscapedName((SqlName)_deviceIdColumn)} = trfm.DeviceID 
LEFT JOIN {_sqlSyntax.GetEscapedName((SqlName)_supplierTable)} ON devices.{_sqlSyntax.GetEscapedName((SqlName)_deviceIdColumn)} = {_sqlSyntax.GetEscapedName((SqlName)_supplierTable)}.{_sqlSyntax.GetEscapedName((SqlName)_deviceIdColumn)} 
LEFT JOIN {_sqlSyntax.GetEscapedName((SqlName)_vendorTable)} ON devices.{_sqlSyntax.GetEscapedName((SqlName)_deviceIdColumn)} = {_sqlSyntax.GetEscapedName((SqlName)_vendorTable)}.{_sqlSyntax.GetEscapedName((SqlName)_deviceIdColumn)} 
LEFT JOIN {_sqlSyntax.GetEscapedName((SqlName)_statusTable)} ON devices.{_sqlSyntax.GetEscapedName((SqlName)_deviceIdColumn)} = {_sqlSyntax.GetEscapedName((SqlName)_statusTable)}.{_sqlSyntax.GetEscapedName((SqlName)_deviceIdColumn)} 
ORDER BY {_sqlSyntax.GetEscapedName((SqlName)_transformIdColumn)} 
OFFSET @starts ROWS FETCH NEXT @ends ROWS ONLY";
}
