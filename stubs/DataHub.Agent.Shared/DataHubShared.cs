// Stand-in for the DataHub shared library (Calsafen.GalbeFen.DataHub.Shared): settings look-up, the embedded
// settings schemas, and the CSV writer that turns a collector's records into the files the agent uploads.
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using Calsafen.ETL.Lib.Definition.DataTable;
using Calsafen.GalbeFen.DataHub.Shared.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Calsafen.GalbeFen.DataHub.Shared.Enums
{
    public enum EAsperaPropertyCategory
    {
        Catalog,
        Connection,
        Job
    }
}

namespace Calsafen.GalbeFen.DataHub.Shared.Helpers
{
    public static class JsonHelper
    {
        private static JToken Find(JObject json, string key)
        {
            var token = json?.GetValue(key, StringComparison.OrdinalIgnoreCase);
            return token == null || token.Type == JTokenType.Null ? null : token;
        }

        public static string GetString(JObject json, string key, string defaultValue) => Find(json, key)?.ToString() ?? defaultValue;

        public static int GetInt(JObject json, string key, int defaultValue)
        {
            var token = Find(json, key);
            return token != null && int.TryParse(token.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        public static bool GetBool(JObject json, string key, bool defaultValue)
        {
            var token = Find(json, key);
            return token != null && bool.TryParse(token.ToString(), out var value) ? value : defaultValue;
        }

        /// <summary>Reads a setting into <paramref name="value"/>; an enum is read by name or by number.</summary>
        public static bool TryGet<T>(JObject json, string key, ref T value)
        {
            var token = Find(json, key);
            if (token == null)
                return false;
            try
            {
                if (typeof(T).IsEnum)
                {
                    if (!Enum.TryParse(typeof(T), token.ToString(), true, out var parsed) || !Enum.IsDefined(typeof(T), parsed))
                        return false;
                    value = (T)parsed;
                }
                else
                {
                    value = token.ToObject<T>();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Reads the embedded schema <paramref name="schemaName"/> of T's assembly and keeps the properties of the given categories.</summary>
        public static JObject GetConfigurationSchemaByCategory<T>(EAsperaPropertyCategory[] categories, string schemaName)
        {
            var assembly = typeof(T).Assembly;
            var resource = assembly.GetManifestResourceNames().Single(n => n.EndsWith("." + schemaName + ".json", StringComparison.OrdinalIgnoreCase));
            using var reader = new StreamReader(assembly.GetManifestResourceStream(resource));
            var schema = JObject.Parse(reader.ReadToEnd());
            var names = categories.Select(c => c.ToString()).ToList();
            var properties = (JObject)schema["properties"];
            foreach (var property in properties.Properties().ToList())
            {
                if (!names.Contains(property.Value.Value<string>("category"), StringComparer.OrdinalIgnoreCase))
                    property.Remove();
            }
            return schema;
        }
    }

    public static class CsvWriterReaderHelper
    {
        /// <summary>
        /// Writes the records as rows of a CSV file, one column per public property. The first call (append false) makes
        /// a new folder under the temporary directory with the header, and beside it the column definitions that
        /// <paramref name="configureColumn"/> set; later calls (append true) add rows to the file at <paramref name="path"/>.
        /// </summary>
        public static async Task<FileInfo> WriteRecordsAsync<T>(this IEnumerable<T> records, string tableName, bool append, string path,
            CancellationToken cancellationToken, string temporaryDirectory, Action<EtlDataTable, EtlDataColumn> configureColumn)
        {
            var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToList();
            var text = new StringBuilder();

            if (!append || string.IsNullOrEmpty(path))
            {
                var directory = Directory.CreateDirectory(Path.Combine(temporaryDirectory, $"{tableName}_{Guid.NewGuid():N}"));
                path = Path.Combine(directory.FullName, tableName + ".csv");

                var table = new EtlDataTableWithIndex(tableName);
                foreach (var property in properties)
                {
                    var column = new EtlDataColumn(property.Name);
                    table.Columns.Add(column);
                    configureColumn?.Invoke(table, column);
                }

                var definitions = new JArray(table.Columns.Select(c => new JObject
                {
                    ["ColumnName"] = c.ColumnName,
                    ["DataType"] = c.DataType?.ToString(),
                    ["IsPrimaryKey"] = c.IsPrimaryKey,
                    ["IsUnique"] = c.IsUnique,
                    ["IsNullable"] = c.IsNullable,
                    ["IsIndexed"] = c.IsIndexed || table.IndexColumns.Contains(c)
                }));
                await File.WriteAllTextAsync(Path.Combine(directory.FullName, tableName + ".columns.json"), definitions.ToString(), cancellationToken).ConfigureAwait(false);

                text.AppendLine(string.Join(",", properties.Select(p => Escape(p.Name))));
            }

            foreach (var record in records)
            {
                cancellationToken.ThrowIfCancellationRequested();
                text.AppendLine(string.Join(",", properties.Select(p => Escape(Format(p.GetValue(record))))));
            }

            await File.AppendAllTextAsync(path, text.ToString(), new UTF8Encoding(false), cancellationToken).ConfigureAwait(false);
            return new FileInfo(path);
        }

        private static string Format(object value) => value switch
        {
            null => string.Empty,
            DateTime date => date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
            bool flag => flag ? "true" : "false",
            Enum name => name.ToString(),
            IDictionary dictionary => JsonConvert.SerializeObject(dictionary),
            IFormattable formattable => formattable.ToString(null, CultureInfo.InvariantCulture),
            _ => value.ToString()
        };

        private static string Escape(string value) =>
            value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
    }
}
