// Stand-in for the DataHub Agent's ETL library (Calsafen.ETL.Lib): column types, in-memory data tables,
// row enumerators over MariaDB and SQL Server readers, and SQL name escaping.
using System.Data;
using System.Data.Common;
using Calsafen.ETL.Lib.Database.Sql;
using Calsafen.ETL.Lib.Definition.DataTable;
using Calsafen.ETL.Lib.Types;
using Microsoft.Data.SqlClient;
using MySqlConnector;

namespace Calsafen.ETL.Lib.Types
{
    public class EtlColumnDataType
    {
        public EtlColumnDataType(DbType dbType, params int[] sizes)
        {
            DbType = dbType;
            Sizes = sizes;
        }

        public DbType DbType { get; }

        public int[] Sizes { get; }

        public override string ToString() => Sizes.Length == 0 ? DbType.ToString() : $"{DbType}({string.Join(",", Sizes)})";
    }
}

namespace Calsafen.ETL.Lib.Definition.DataTable
{
    public class EtlDataColumn
    {
        public EtlDataColumn(string columnName, EtlColumnDataType dataType = null)
        {
            ColumnName = columnName;
            DataType = dataType;
            IsNullable = true;
        }

        public string ColumnName { get; set; }
        public EtlColumnDataType DataType { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool IsUnique { get; set; }
        public bool IsNullable { get; set; }
        public bool IsIndexed { get; set; }
    }

    public class EtlDataRow
    {
        private readonly EtlDataTable table;
        private readonly object[] values;

        public EtlDataRow(EtlDataTable table, object[] values)
        {
            this.table = table;
            this.values = values;
        }

        public object this[string columnName]
        {
            get
            {
                var index = table.Columns.FindIndex(column => string.Equals(column.ColumnName, columnName, table.Comparison));
                if (index < 0)
                    throw new ArgumentException($"Column '{columnName}' does not belong to table '{table.TableName}'.");
                return values[index];
            }
        }

        public EtlDataRow Clone(EtlDataTable target) => new EtlDataRow(target, (object[])values.Clone());
    }

    public class EtlDataTable
    {
        public EtlDataTable(string name, StringComparison comparison = StringComparison.Ordinal)
        {
            TableName = name;
            Comparison = comparison;
        }

        public string TableName { get; set; }
        public StringComparison Comparison { get; }
        public List<EtlDataColumn> Columns { get; } = new();
        public List<EtlDataRow> Rows { get; } = new();
    }

    public class EtlDataTableWithIndex : EtlDataTable
    {
        public EtlDataTableWithIndex(string name, StringComparison comparison = StringComparison.Ordinal) : base(name, comparison)
        {
        }

        public List<EtlDataColumn> IndexColumns { get; } = new();
    }
}

namespace Calsafen.ETL.Lib.Adapters
{
    public interface IDataRowEnumerator
    {
        IEnumerable<EtlDataColumn> Columns { get; }
        EtlDataRow CurrentRow { get; }
        Task<bool> ReadAsync(CancellationToken cancellationToken);
    }

    /// <summary>Reads the rows of an open data reader; a database NULL reads as null.</summary>
    public abstract class DbDataRowReaderEnumerator : IDataRowEnumerator
    {
        private readonly DbDataReader reader;
        private readonly EtlDataTable table;

        protected DbDataRowReaderEnumerator(DbDataReader reader)
        {
            this.reader = reader;
            table = new EtlDataTable("Reader", StringComparison.OrdinalIgnoreCase);
            for (var i = 0; i < reader.FieldCount; i++)
                table.Columns.Add(new EtlDataColumn(reader.GetName(i)));
        }

        public IEnumerable<EtlDataColumn> Columns => table.Columns;

        public EtlDataRow CurrentRow { get; private set; }

        public async Task<bool> ReadAsync(CancellationToken cancellationToken)
        {
            if (!await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                return false;
            var values = new object[reader.FieldCount];
            for (var i = 0; i < values.Length; i++)
                values[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
            CurrentRow = new EtlDataRow(table, values);
            return true;
        }
    }
}

namespace Calsafen.ETL.Lib.Adapters.Implementation.MariaDb
{
    public class MariaDbDataRowReaderEnumerator : Adapters.DbDataRowReaderEnumerator
    {
        public MariaDbDataRowReaderEnumerator(MySqlCommand softwareCommand, MySqlDataReader reader, bool transformToEtlDataTypes)
            : base(reader)
        {
        }
    }
}

namespace Calsafen.ETL.Lib.Adapters.Implementation.SqlServer
{
    public class SqlServerDataRowReaderEnumerator : Adapters.DbDataRowReaderEnumerator
    {
        public SqlServerDataRowReaderEnumerator(SqlCommand softwareCommand, SqlDataReader reader, bool transformToEtlDataTypes)
            : base(reader)
        {
        }
    }
}

namespace Calsafen.ETL.Lib.Database.Sql
{
    public readonly struct SqlName
    {
        private SqlName(string name) => Name = name;

        public string Name { get; }

        public static explicit operator SqlName(string name) => new SqlName(name);
    }
}

namespace Calsafen.ETL.Lib.Database
{
    public class Syntax
    {
        public static readonly Syntax MariaDb = new Syntax('`', '`');
        public static readonly Syntax SqlServer = new Syntax('[', ']');

        private readonly char open;
        private readonly char close;

        private Syntax(char open, char close)
        {
            this.open = open;
            this.close = close;
        }

        public string GetEscapedName(SqlName name) => open + name.Name.Replace(close.ToString(), new string(close, 2)) + close;
    }
}
