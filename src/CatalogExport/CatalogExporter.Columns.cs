/*
 * Sets the key, nullability, index and data-type settings of export table columns, turns the
 * catalog's software into batches for export, and gathers UNSPSC codes for matched software.
 * ConfigureColumn picks a branch by table name and then by column name, comparing both against
 * strings from ResourceDecryptor.LoadEmbeddedString. CollectUnspscEntries uses the
 * highest-confidence fingerprint match. It shares ProcessedUnspscKeys and SoftwareUnspscRecords
 * across calls, so each UNSPSC key is returned once per exporter while links are recorded for
 * every software item.
 */
using App.Etl.ColumnTypes;
using EmbeddedResources.Decoding;
using Calsafen.ETL.Lib.Definition.DataTable;
using Calsafen.ETL.Lib.Types;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters.Model;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software;
using SoftwareEntities;
using SoftwareUnspscLinks;
using System.Collections.Generic;
using System.Linq;
using UnspscCatalog;

namespace CatalogExport
{
	internal partial class CatalogExporter
	{
		/// <summary>
		/// Only the first table branch whose name matches runs, and within it only the first
		/// matching column test runs. Columns that match no test keep the flags they already had,
		/// and a table name that matches nothing leaves dataTypes null, so the column is returned
		/// unchanged.
		/// </summary>
		private static void ConfigureColumn(EtlDataTable table, EtlDataColumn column)
		{
			// Stays null for the table branch that sets no type map, so that branch changes only
			// key, nullability and index flags and never DataType.
			IDictionary<string, EtlColumnDataType> dataTypes = null;
			string tableName = table.TableName;
			string columnName = column.ColumnName;
			if (tableName == ResourceDecryptor.LoadEmbeddedString(unchecked(-1735251849 + -2089353525) ^ 470363474))
			{
				dataTypes = ColumnTypeMaps.SoftwareLicense;
				if (columnName == ResourceDecryptor.LoadEmbeddedString(1249068218 >> 4 ^ 78067829))
				{
					// A single-column key is marked primary, unique and non-nullable together.
					column.IsUnique = true;
					column.IsPrimaryKey = true;
					column.IsNullable = false;
				}
				else if (columnName == ResourceDecryptor.LoadEmbeddedString(-209565258 ^ -209566238))
				{
					column.IsNullable = false;
				}
			}
			else if (tableName == ResourceDecryptor.LoadEmbeddedString(1532167178 ^ 1532169784))
			{
				dataTypes = ColumnTypeMaps.SoftwareLicenseRelation;
				// Both columns become part of the primary key but have IsUnique false, since
				// either one alone may repeat across rows.
				if (columnName == ResourceDecryptor.LoadEmbeddedString(-1813208317 ^ -1676303951 ^ 267980428) || columnName == ResourceDecryptor.LoadEmbeddedString(-681995684 >> 5 ^ -21311542))
				{
					column.IsUnique = false;
					column.IsPrimaryKey = true;
					column.IsNullable = false;
				}
			}
			else if (tableName == ResourceDecryptor.LoadEmbeddedString(unchecked(-(1117721470)) ^ -1117722906))
			{
				dataTypes = ColumnTypeMaps.SoftwareManufacturer;
				if (columnName == ResourceDecryptor.LoadEmbeddedString(1036221724 << 6 ^ 1893679484))
				{
					column.IsUnique = true;
					column.IsPrimaryKey = true;
					column.IsNullable = false;
				}
				else if (columnName == ResourceDecryptor.LoadEmbeddedString(unchecked(1093337043 + -351071884) ^ 742266505))
				{
					column.IsNullable = false;
				}
			}
			else if (tableName == ResourceDecryptor.LoadEmbeddedString(417103275 ^ 417101591))
			{
				dataTypes = ColumnTypeMaps.SoftwareVulnerabilityRelation;
				if (columnName == ResourceDecryptor.LoadEmbeddedString(817030638 ^ 817031574) || columnName == ResourceDecryptor.LoadEmbeddedString(-1191242686 ^ -1191241958))
				{
					column.IsPrimaryKey = true;
					column.IsUnique = false;
					column.IsNullable = false;
				}
			}
			else if (tableName == ResourceDecryptor.LoadEmbeddedString(987776648 >> 5 ^ 30869710))
			{
				dataTypes = ColumnTypeMaps.SoftwareVulnerability;
				if (columnName == ResourceDecryptor.LoadEmbeddedString(1249068218 >> 4 ^ 78067763))
				{
					column.IsPrimaryKey = true;
					column.IsUnique = true;
					column.IsNullable = false;
				}
				else if (columnName == ResourceDecryptor.LoadEmbeddedString(1223664001 >> 1 ^ 611834950) || columnName == ResourceDecryptor.LoadEmbeddedString(-124562132 >> 4 ^ -7783994))
				{
					// These columns are added to IndexColumns only when the table is an
					// EtlDataTableWithIndex; on any other table type this branch has no effect.
					if (table is EtlDataTableWithIndex indexedTable)
					{
						indexedTable.IndexColumns.Add(column);
					}
				}
			}
			else if (tableName == ResourceDecryptor.LoadEmbeddedString(unchecked(-(-1086706778)) ^ 1086709618))
			{
				dataTypes = ColumnTypeMaps.Software;
				if (columnName == ResourceDecryptor.LoadEmbeddedString(-248719136 << 1 ^ -497438056))
				{
					column.IsPrimaryKey = true;
					column.IsUnique = true;
					column.IsNullable = false;
				}
				else if (columnName == ResourceDecryptor.LoadEmbeddedString(unchecked(836647290 + 1879077578) ^ -1579242862))
				{
					// Unlike the index-list branches, this column is flagged through IsIndexed,
					// which works whatever the table type.
					column.IsIndexed = true;
				}
				else if (columnName == ResourceDecryptor.LoadEmbeddedString(2008413902 ^ 2008412654)
					|| columnName == ResourceDecryptor.LoadEmbeddedString(-1758212914 ^ -1758216092)
					|| columnName == ResourceDecryptor.LoadEmbeddedString(unchecked(-968693703 - 1113235207) ^ -2081929750)
					|| columnName == ResourceDecryptor.LoadEmbeddedString(1951243659 ^ 1951240365)
					|| columnName == ResourceDecryptor.LoadEmbeddedString(unchecked(2057934663 - -97866934) ^ -2139165497)
					|| columnName == ResourceDecryptor.LoadEmbeddedString(-1991897079 ^ -697783559 ^ 1596896842)
					|| columnName == ResourceDecryptor.LoadEmbeddedString(1108721240 << 2 ^ 139916386)
					|| columnName == ResourceDecryptor.LoadEmbeddedString(-47001543 >> 1 ^ -23501560)
					|| columnName == ResourceDecryptor.LoadEmbeddedString(-1138541155 ^ -1138541823)
					|| columnName == ResourceDecryptor.LoadEmbeddedString(-1721383706 ^ 1319344840 ^ -674868382))
				{
					// Adds any of the ten listed columns to the table's index list, again only for
					// an EtlDataTableWithIndex.
					if (table is EtlDataTableWithIndex indexedTable)
					{
						indexedTable.IndexColumns.Add(column);
					}
				}
			}
			else if (tableName == ResourceDecryptor.LoadEmbeddedString(2008413902 ^ 2008415730))
			{
				dataTypes = ColumnTypeMaps.SoftwareFunction;
				if (columnName == ResourceDecryptor.LoadEmbeddedString(~226693431 ^ -226696278))
				{
					column.IsPrimaryKey = true;
					column.IsNullable = false;
					column.IsUnique = true;
				}
			}
			else if (tableName == ResourceDecryptor.LoadEmbeddedString(unchecked(866666893 + -1910620575) ^ -1043952498))
			{
				dataTypes = ColumnTypeMaps.SoftwareCwe;
				if (columnName == ResourceDecryptor.LoadEmbeddedString(unchecked(866666893 + -1910620575) ^ -1043952792))
				{
					column.IsPrimaryKey = true;
					column.IsUnique = true;
					column.IsNullable = false;
				}
			}
			else if (tableName == ResourceDecryptor.LoadEmbeddedString(-124562132 >> 4 ^ -7782872))
			{
				dataTypes = ColumnTypeMaps.SoftwareUnspsc;
				if (columnName == ResourceDecryptor.LoadEmbeddedString(1852444779 ^ 1005633311 ^ 1436198956))
				{
					column.IsPrimaryKey = true;
					column.IsUnique = true;
					column.IsNullable = false;
				}
			}
			else if (tableName == ResourceDecryptor.LoadEmbeddedString(2011998192 ^ 35457995 ^ 1978771361))
			{
				dataTypes = ColumnTypeMaps.SoftwareUnspscRelation;
				if (columnName == ResourceDecryptor.LoadEmbeddedString(741152849 ^ 741154569) || columnName == ResourceDecryptor.LoadEmbeddedString(unchecked(866666893 + -1910620575) ^ -1043954506))
				{
					column.IsPrimaryKey = true;
					column.IsUnique = false;
					column.IsNullable = false;
				}
			}
			else if (tableName == ResourceDecryptor.LoadEmbeddedString(unchecked(-(1174581481)) ^ -1174584099))
			{
				dataTypes = ColumnTypeMaps.SoftwareCatalogSoftwareMapping;
				// Two-column primary key, where neither column is unique on its own.
				if (columnName == ResourceDecryptor.LoadEmbeddedString(718436658 ^ 718435400) || columnName == ResourceDecryptor.LoadEmbeddedString(966853037 ^ 966855693))
				{
					column.IsPrimaryKey = true;
					column.IsUnique = false;
					column.IsNullable = false;
				}
				else if (columnName == ResourceDecryptor.LoadEmbeddedString(-1360350254 >> 5 ^ -42511862))
				{
					// Explicitly allows nulls here, overriding any earlier setting on the column.
					column.IsNullable = true;
				}
				else if (columnName == ResourceDecryptor.LoadEmbeddedString(834177733 ^ 834178423))
				{
					// This column is both nullable and indexed, so lookups on it work while rows
					// without a value are still accepted.
					column.IsNullable = true;
					if (table is EtlDataTableWithIndex indexedTable)
					{
						indexedTable.IndexColumns.Add(column);
					}
				}
			}
			else if (tableName == ResourceDecryptor.LoadEmbeddedString(-1835256881 ^ -1835253819))
			{
				// This table branch sets no data-type map. Its two key columns form a composite
				// primary key, and the third column is made non-nullable and indexed.
				if (columnName == ResourceDecryptor.LoadEmbeddedString(-648084320 ^ -648083464) || columnName == ResourceDecryptor.LoadEmbeddedString(-54574640 << 3 ^ -436599838))
				{
					column.IsPrimaryKey = true;
					column.IsUnique = false;
					column.IsNullable = false;
				}
				else if (columnName == ResourceDecryptor.LoadEmbeddedString(1809550003 ^ 1809549173))
				{
					column.IsNullable = false;
					if (table is EtlDataTableWithIndex indexedTable)
					{
						indexedTable.IndexColumns.Add(column);
					}
				}
			}
			else if (tableName == ResourceDecryptor.LoadEmbeddedString(-1082722564 ^ -1082721172))
			{
				dataTypes = ColumnTypeMaps.IgnoreReason;
				if (columnName == ResourceDecryptor.LoadEmbeddedString(unchecked(-1735251849 + -2089353525) ^ 470363990))
				{
					column.IsPrimaryKey = true;
					column.IsUnique = true;
					column.IsNullable = false;
				}
				else if (columnName == ResourceDecryptor.LoadEmbeddedString(834177733 ^ 834175705))
				{
					column.IsNullable = false;
				}
			}
			// The type map is looked up by column.ColumnName. If the column has no entry, DataType
			// keeps its existing value and no error is raised.
			if (dataTypes != null && dataTypes.TryGetValue(column.ColumnName, out var value))
			{
				column.DataType = value;
			}
		}

		/// <summary>
		/// Logs when called, then passes the connection string, driver type, batch limit, batch
		/// size and cancel token from this exporter to SoftwareExporter. Each element of the
		/// returned sequence is one batch of Software.
		/// </summary>
		private IAsyncEnumerable<IEnumerable<Software>> PrepareSoftwareExport()
		{
			Log.Debug(ResourceDecryptor.LoadEmbeddedString(2145790642 ^ 2145789796));
			return SoftwareExporter.PrepareDataForExportAsync(GetConnectionString(), GetDriverType(), GetBatchLimit(), GetBatchSize(), CancelToken);
		}

		/// <summary>
		/// Returns only the UNSPSC entries whose keys were not seen in earlier calls. It also
		/// appends one link per class or commodity found to SoftwareUnspscRecords unless
		/// skipSoftwareLink is true.
		/// </summary>
		private IEnumerable<UnspscEntry> CollectUnspscEntries(Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Tables.Software.Software software, FingerprintMatch matchResult, bool skipSoftwareLink)
		{
			List<UnspscEntry> list = new List<UnspscEntry>();
			// A null Matches collection gives a null bestMatch through the null-conditional. A
			// null Version or Product then leaves productMatch null, and the method returns an
			// empty list.
			var bestMatch = matchResult.Matches?.MaxBy(versionMatch => versionMatch.Confidence);
			ProductMatch productMatch = bestMatch?.Version?.Product;

			if (productMatch != null)
			{
				if (productMatch.UnspscClass != null)
				{
					// ProcessedUnspscKeys outlives this call. For example, if two software items
					// share class key K, the first call returns an entry for K, the second returns
					// none for it, and both still get a link to K.
					if (!ProcessedUnspscKeys.Contains(productMatch.UnspscClass.Key))
					{
						list.Add(new UnspscEntry
						{
							Type = productMatch.UnspscClass.Type,
							Definition = productMatch.UnspscClass.Definition,
							UnspscKey = productMatch.UnspscClass.Key,
							Title = productMatch.UnspscClass.Title
						});
						// The key is recorded right after the entry is added. This keeps the
						// commodity check below from adding it a second time when class and
						// commodity share the same key.
						ProcessedUnspscKeys.Add(productMatch.UnspscClass.Key);
					}
					// skipSoftwareLink suppresses only the link record. New UNSPSC entries are
					// still returned and marked as processed.
					if (!skipSoftwareLink)
					{
						SoftwareUnspscRecords.Add(new SoftwareUnspscLink
						{
							SoftwareId = software.SoftwareId,
							UnspscKey = productMatch.UnspscClass.Key
						});
					}
				}
				// Handled on its own, apart from the class block, so one software item can yield
				// up to two entries and two links, or only one of each when just one of class or
				// commodity is set.
				if (productMatch.UnspscCommodity != null)
				{
					if (!ProcessedUnspscKeys.Contains(productMatch.UnspscCommodity.Key))
					{
						list.Add(new UnspscEntry
						{
							Type = productMatch.UnspscCommodity.Type,
							Definition = productMatch.UnspscCommodity.Definition,
							UnspscKey = productMatch.UnspscCommodity.Key,
							Title = productMatch.UnspscCommodity.Title
						});
						ProcessedUnspscKeys.Add(productMatch.UnspscCommodity.Key);
					}
					if (!skipSoftwareLink)
					{
						SoftwareUnspscRecords.Add(new SoftwareUnspscLink
						{
							SoftwareId = software.SoftwareId,
							UnspscKey = productMatch.UnspscCommodity.Key
						});
					}
				}
			}
			// Holds zero, one or two entries, one for each key first seen in this call.
			return list;
		}
	}
}
