/*
 * Builds MariaDB SQL text once, in the static constructor, for counting and paging software rows,
 * software-to-device relations, hash rows, plain hardware rows and hardware-to-transformation
 * matches. Identifiers go through the MariaDb syntax's name escaping, while keywords and string
 * literals are written inline. Count queries return one total_count column. List queries page in a
 * fixed ORDER BY, with @ends as the LIMIT and @starts as the OFFSET.
 */
using Calsafen.ETL.Lib.Database;
using Calsafen.ETL.Lib.Database.Sql;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Constants
{
    /// <summary>
    /// MariaDB queries
    /// </summary>
    public static class MariaDbQueries
    {
        /// <summary>
        /// Raw table and column names, cast to SqlName and escaped at each use.
        /// </summary>
        private const string _tbl = "tbl";
        private const string _relationsTbl = "relations";
        private const string _hashTbl = "hashes";
        private const string _hash = "hash";
        private const string _name = "name";
        private const string _deviceId = "deviceId";
        private const string _value = "value";
        private const string _fileSize = "fileSize";
        private const string _publisherName = "publisherName";
        private const string _publisherHint = "publisherHint";
        private const string _gUID = "gUID";
        private const string _softwareGuid = "softwareGUID";
        /// <summary>
        /// A SQL keyword, inserted unescaped rather than through GetEscapedName.
        /// </summary>
        private const string _distinct = "DISTINCT";
        private const string _id = "id";
        private const string _hardwareTbl = "hardware";
        private const string _ovaId = "ovaId";
        private const string _transformationTbl = "transformation";
        private const string _devicesTbl = "devices";
        private const string _category = "category";
        private const string _model = "model";
        private const string _categoryId = "categoryId";
        private const string _type = "type";
        private const string _vendor = "vendor";
        private const string _manufacturer = "manufacturer";
        private const string _version = "version";
        private const string _attributeValue = "attributeValue";
        private const string _equals = "equals";
        private const string _startsWith = "startsWith";
        private const string _contains = "contains";

        /// <summary>
        /// Static field initializers run before the static constructor body, so this is set before
        /// any query below is built.
        /// </summary>
        private static readonly Syntax _syntax = Syntax.MariaDb;

        /// <summary>
        /// All of these are assigned in the static constructor, which runs before the class is
        /// first used.
        /// </summary>
        public static string SoftwareCount;
        public static string SoftwareRelationsCount;
        public static string SoftwareListWithOffset;
        public static string SoftwareRelationsListWithOffset;
        public static string SoftwareHashAndDeviceIdWithOffset;
        public static string SoftwareHashAndDeviceIdCount;
        public static string HardwareTransformationRelationsCount;
        public static string HardwareRelationsListWithOffset;
        public static string HardwareCount;
        public static string HardwareListWithOffset;

        static MariaDbQueries()
        {
            // Rows with NULL in deviceId or hash are excluded too, since NULL != '' is not true in
            // SQL.
            SoftwareCount = $"SELECT COUNT(*) AS total_count FROM {_syntax.GetEscapedName((SqlName)_tbl)} WHERE {_syntax.GetEscapedName((SqlName)_deviceId)} != '' AND {_syntax.GetEscapedName((SqlName)_hash)} != ''";
            SoftwareRelationsCount = $"SELECT COUNT(*) AS total_count FROM {_syntax.GetEscapedName((SqlName)_relationsTbl)} WHERE {_syntax.GetEscapedName((SqlName)_deviceId)} != '' AND {_syntax.GetEscapedName((SqlName)_hash)}!=''";
            // @ends fills LIMIT, so it is a page size, not an end index. For example, @ends=500
            // and @starts=1000 return the 1001st to 1500th rows by id.
            SoftwareListWithOffset = $"SELECT * FROM {_syntax.GetEscapedName((SqlName)_tbl)} WHERE {_syntax.GetEscapedName((SqlName)_deviceId)} != '' AND {_syntax.GetEscapedName((SqlName)_hash)} != '' ORDER BY {_syntax.GetEscapedName((SqlName)_id)} LIMIT @ends OFFSET @starts";
            // The inner join drops relation rows whose softwareGUID has no matching gUID in tbl.
            // SoftwareRelationsCount applies only the relations filter, without this join. The
            // aliases give the id and hash columns distinct names in the result.
            SoftwareRelationsListWithOffset = $"SELECT s.{_syntax.GetEscapedName((SqlName)_id)} AS SoftwareId, s.{_syntax.GetEscapedName((SqlName)_publisherName)}, s.{_syntax.GetEscapedName((SqlName)_publisherHint)}, r.{_syntax.GetEscapedName((SqlName)_deviceId)}, r.{_syntax.GetEscapedName((SqlName)_hash)} AS SoftwareMd5Hash, r.{_syntax.GetEscapedName((SqlName)_name)}, r.{_syntax.GetEscapedName((SqlName)_value)}, r.{_syntax.GetEscapedName((SqlName)_fileSize)} FROM {_syntax.GetEscapedName((SqlName)_relationsTbl)} AS r JOIN {_syntax.GetEscapedName((SqlName)_tbl)} AS s ON s.{_syntax.GetEscapedName((SqlName)_gUID)} = r.{_syntax.GetEscapedName((SqlName)_softwareGuid)} WHERE r.{_syntax.GetEscapedName((SqlName)_deviceId)} != '' AND r.{_syntax.GetEscapedName((SqlName)_hash)} != '' ORDER BY r.{_syntax.GetEscapedName((SqlName)_deviceId)} LIMIT @ends OFFSET @starts";
            // DISTINCT applies to the whole selected tuple of deviceId, hash, name, value and
            // fileSize.
            SoftwareHashAndDeviceIdWithOffset = $"SELECT {_distinct} {_syntax.GetEscapedName((SqlName)_deviceId)}, {_syntax.GetEscapedName((SqlName)_hash)} AS SoftwareMd5Hash, {_syntax.GetEscapedName((SqlName)_name)}, {_syntax.GetEscapedName((SqlName)_value)}, {_syntax.GetEscapedName((SqlName)_fileSize)} FROM {_syntax.GetEscapedName((SqlName)_hashTbl)} ORDER BY {_syntax.GetEscapedName((SqlName)_deviceId)} LIMIT @ends OFFSET @starts";
            // Counts every row in hashes, with no filter and no DISTINCT.
            SoftwareHashAndDeviceIdCount = "SELECT COUNT(*) AS total_count FROM " + _syntax.GetEscapedName((SqlName)_hashTbl) + ";";

            // Shared FROM and WHERE clause used by both the count and the list query. A device
            // matches a transformation when its categoryId equals the transformation id, its type
            // is set and its version is at least the transformation's. A NULL vendor, equals,
            // startsWith or contains places no constraint on the match. LOCATE returns a 1-based
            // position, or 0 if the text is absent, so startsWith 'ab' passes 'abc' (1) but not
            // 'xabc' (2).
            var hardwareRelationsFromWhere = $"FROM {_syntax.GetEscapedName((SqlName)_transformationTbl)} AS t JOIN {_syntax.GetEscapedName((SqlName)_devicesTbl)} AS d ON d.{_syntax.GetEscapedName((SqlName)_categoryId)} = t.{_syntax.GetEscapedName((SqlName)_id)} WHERE d.{_syntax.GetEscapedName((SqlName)_type)} IS NOT NULL AND (t.{_syntax.GetEscapedName((SqlName)_vendor)} IS NULL OR d.{_syntax.GetEscapedName((SqlName)_manufacturer)} IS NULL OR t.{_syntax.GetEscapedName((SqlName)_vendor)} = d.{_syntax.GetEscapedName((SqlName)_manufacturer)}) AND t.{_syntax.GetEscapedName((SqlName)_version)} <= d.{_syntax.GetEscapedName((SqlName)_version)} AND d.{_syntax.GetEscapedName((SqlName)_attributeValue)} != '' AND (t.{_syntax.GetEscapedName((SqlName)_equals)} IS NULL OR d.{_syntax.GetEscapedName((SqlName)_attributeValue)} IS NULL OR t.{_syntax.GetEscapedName((SqlName)_equals)} = d.{_syntax.GetEscapedName((SqlName)_attributeValue)}) AND (t.{_syntax.GetEscapedName((SqlName)_startsWith)} IS NULL OR d.{_syntax.GetEscapedName((SqlName)_attributeValue)} IS NULL OR LOCATE(t.{_syntax.GetEscapedName((SqlName)_startsWith)}, d.{_syntax.GetEscapedName((SqlName)_attributeValue)}) = 1) AND (t.{_syntax.GetEscapedName((SqlName)_contains)} IS NULL OR d.{_syntax.GetEscapedName((SqlName)_attributeValue)} IS NULL OR LOCATE(t.{_syntax.GetEscapedName((SqlName)_contains)}, d.{_syntax.GetEscapedName((SqlName)_attributeValue)}) > 0)";
            HardwareTransformationRelationsCount = "SELECT COUNT(*) AS total_count " + hardwareRelationsFromWhere;
            // Sorting by transformation id, then device model, keeps page order repeatable. The
            // category is returned as HardwareId and the model as DeviceId.
            HardwareRelationsListWithOffset = $"SELECT t.{_syntax.GetEscapedName((SqlName)_category)} AS HardwareId, d.{_syntax.GetEscapedName((SqlName)_model)} AS DeviceId {hardwareRelationsFromWhere} ORDER BY t.{_syntax.GetEscapedName((SqlName)_id)}, d.{_syntax.GetEscapedName((SqlName)_model)} LIMIT @ends OFFSET @starts";
            // Counts only hardware rows whose ovaId is NULL.
            HardwareCount = $"SELECT COUNT(*) AS total_count FROM {_syntax.GetEscapedName((SqlName)_hardwareTbl)} WHERE {_syntax.GetEscapedName((SqlName)_ovaId)} IS NULL";
            // Uses the same ovaId filter as HardwareCount, ordered by id for stable paging.
            HardwareListWithOffset = $"SELECT * FROM {_syntax.GetEscapedName((SqlName)_hardwareTbl)} WHERE {_syntax.GetEscapedName((SqlName)_ovaId)} IS NULL ORDER BY {_syntax.GetEscapedName((SqlName)_id)} LIMIT @ends OFFSET @starts";
        }
    }
}
