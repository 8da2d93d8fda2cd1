using System.Collections.Generic;
using Calsafen.ETL.Lib.Types;

namespace App.Etl.ColumnTypes;

/// <summary>
/// Column-name to ETL type lookups, one per table shape. Every map is built with
/// StringComparer.OrdinalIgnoreCase, so looking up a column name ignores case, and two keys that
/// differ only in case count as the same key.
/// </summary>
internal static class ColumnTypeMaps
{
    /// <summary>
    /// These fields are neither readonly nor set inline. The static constructor fills all of them
    /// before any member of the class is first used, so readers never see null unless something
    /// assigns one later. The dictionaries are shared instances: an entry added or removed through
    /// one is seen by every later caller.
    /// </summary>
    internal static Dictionary<string, EtlColumnDataType> Manufacturer;

    internal static Dictionary<string, EtlColumnDataType> Hardware;

    internal static Dictionary<string, EtlColumnDataType> UnusedHardwareMapping;

    internal static Dictionary<string, EtlColumnDataType> HardwareHardwareProperty;

    internal static Dictionary<string, EtlColumnDataType> HardwareProperty;

    internal static Dictionary<string, EtlColumnDataType> Unspsc;

    internal static Dictionary<string, EtlColumnDataType> HardwareUnspsc;

    internal static Dictionary<string, EtlColumnDataType> SoftwareCatalogSoftwareMapping;

    internal static Dictionary<string, EtlColumnDataType> DeviceHardwareRelationsRow;

    internal static Dictionary<string, EtlColumnDataType> SoftwareUnspsc;

    internal static Dictionary<string, EtlColumnDataType> SoftwareUnspscRelation;

    internal static Dictionary<string, EtlColumnDataType> DeviceSoftwareRelationsRow;

    internal static Dictionary<string, EtlColumnDataType> SoftwareVulnerabilityRelation;

    internal static Dictionary<string, EtlColumnDataType> SoftwareVulnerability;

    internal static Dictionary<string, EtlColumnDataType> SoftwareFunction;

    internal static Dictionary<string, EtlColumnDataType> SoftwareCwe;

    internal static Dictionary<string, EtlColumnDataType> SoftwareLicense;

    internal static Dictionary<string, EtlColumnDataType> IgnoreReason;

    internal static Dictionary<string, EtlColumnDataType> SoftwareManufacturer;

    internal static Dictionary<string, EtlColumnDataType> SoftwareLicenseRelation;

    internal static Dictionary<string, EtlColumnDataType> Software;

    /// <summary>
    /// A collection initializer calls Add, so a repeated key in any map throws ArgumentException
    /// here. Because this is a static constructor, that becomes a TypeInitializationException on
    /// every later use of ColumnTypeMaps, not just the first. The same happens if
    /// LoadEmbeddedString throws for any key.
    /// </summary>
    static ColumnTypeMaps()
    {
        // Five columns: one Guid, three strings sized 256, 1024 and 1024, and one DateTime.
        Manufacturer = new Dictionary<string, EtlColumnDataType>(System.StringComparer.OrdinalIgnoreCase)  { 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-1301840630 ^ -1614778108 ^ 765921906), new EtlColumnDataType(System.Data.DbType.Guid) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(671496927 - -481104081 ^ 1152601446), new EtlColumnDataType(System.Data.DbType.String, 256) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(987776648 >> 5 ^ 30868680), new EtlColumnDataType(System.Data.DbType.String, 1024) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(834177733 ^ 834178315), new EtlColumnDataType(System.Data.DbType.String, 1024) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(~-2040709061 ^ 2040701734), new EtlColumnDataType(System.Data.DbType.DateTime) }
        };
        // Sixteen columns, four of them Guid. Date and DateTime both appear here. The Date columns
        // hold no time of day and the DateTime columns do, so moving a column between them changes
        // what is stored.
        Hardware = new Dictionary<string, EtlColumnDataType>(System.StringComparer.OrdinalIgnoreCase)  { 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1036221724 << 6 ^ 1893680550), new EtlColumnDataType(System.Data.DbType.Guid) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1837305044 ^ 1837304488), new EtlColumnDataType(System.Data.DbType.Guid) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(unchecked(-1438215429 + -1244818693) ^ 1611932522), new EtlColumnDataType(System.Data.DbType.Guid) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1809550003 ^ 1809550337), new EtlColumnDataType(System.Data.DbType.Guid) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-347211039 - -732128087 ^ 384915694), new EtlColumnDataType(System.Data.DbType.String, 2048) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(2145790642 ^ 2145793980), new EtlColumnDataType(System.Data.DbType.String, 10) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-1011433363 ^ -1011431805), new EtlColumnDataType(System.Data.DbType.String, 256) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-1301840630 ^ -1614778108 ^ 765922028), new EtlColumnDataType(System.Data.DbType.String, 256) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(718436658 ^ 718438350), new EtlColumnDataType(System.Data.DbType.String, 1024) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(136723712 ^ 136722960), new EtlColumnDataType(System.Data.DbType.String, 256) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-1082722564 ^ -1082723876), new EtlColumnDataType(System.Data.DbType.Date) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-1813208317 ^ -1676303951 ^ 267978120), new EtlColumnDataType(System.Data.DbType.Date) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1611016290 << 1 ^ -1072933376), new EtlColumnDataType(System.Data.DbType.String, 1024) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-1138541155 ^ -1138541575), new EtlColumnDataType(System.Data.DbType.SByte, 1024) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-209565258 ^ -209562456), new EtlColumnDataType(System.Data.DbType.DateTime) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-(1792356016) ^ -1792357372), new EtlColumnDataType(System.Data.DbType.DateTime) }
        };
        // Has the same shape as SoftwareCatalogSoftwareMapping: three Guid columns and then one
        // Byte column. ConfigureColumn only refers to the software map.
        UnusedHardwareMapping = new Dictionary<string, EtlColumnDataType>(System.StringComparer.OrdinalIgnoreCase)  { 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(2011998192 ^ 35457995 ^ 1978773149), new EtlColumnDataType(System.Data.DbType.Guid) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-1407605051 ^ -1407606357), new EtlColumnDataType(System.Data.DbType.Guid) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(2145790642 ^ 2145791270), new EtlColumnDataType(System.Data.DbType.Guid) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1126668022 ^ 1126666564), new EtlColumnDataType(System.Data.DbType.Byte) }
        };
        // The last entry passes no length, unlike the sized strings in most other maps.
        HardwareHardwareProperty = new Dictionary<string, EtlColumnDataType>(System.StringComparer.OrdinalIgnoreCase)  { 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-681995684 >> 5 ^ -21311948), new EtlColumnDataType(System.Data.DbType.Guid) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1249068218 >> 4 ^ 78066615), new EtlColumnDataType(System.Data.DbType.Guid) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-822217836 ^ -822219238), new EtlColumnDataType(System.Data.DbType.String) }
        };
        // One Guid and one string of up to 8192 characters.
        HardwareProperty = new Dictionary<string, EtlColumnDataType>(System.StringComparer.OrdinalIgnoreCase)  { 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1576095211 + -1418145575 ^ 157948216), new EtlColumnDataType(System.Data.DbType.Guid) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(unchecked(-1735251849 + -2089353525) ^ 470366958), new EtlColumnDataType(System.Data.DbType.String, 8192) }
        };
        // Has the same four types, in the same order, as SoftwareUnspsc: strings of 2048, fixed
        // length 8, 256 and 32. If both tables are meant to carry the same rows, a size change
        // here needs the same change there.
        Unspsc = new Dictionary<string, EtlColumnDataType>(System.StringComparer.OrdinalIgnoreCase)  { 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(405460189 ^ 405457173), new EtlColumnDataType(System.Data.DbType.String, 2048) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(unchecked(2057934663 - -97866934) ^ -2139165531), new EtlColumnDataType(System.Data.DbType.StringFixedLength, 8) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-1327401628 ^ -1327399560), new EtlColumnDataType(System.Data.DbType.String, 256) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(2011998192 ^ 35457995 ^ 1978773979), new EtlColumnDataType(System.Data.DbType.String, 32) }
        };
        // A fixed-length 8 string and a Guid, the same pair as SoftwareUnspscRelation.
        HardwareUnspsc = new Dictionary<string, EtlColumnDataType>(System.StringComparer.OrdinalIgnoreCase)  { 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-387840347 ^ -387841539), new EtlColumnDataType(System.Data.DbType.StringFixedLength, 8) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-971966972 ^ -971967326), new EtlColumnDataType(System.Data.DbType.Guid) }
        };
        SoftwareCatalogSoftwareMapping = new Dictionary<string, EtlColumnDataType>(System.StringComparer.OrdinalIgnoreCase)  { 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-860369767 ^ -860372679), new EtlColumnDataType(System.Data.DbType.Guid) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-2042517518 ^ -2042516856), new EtlColumnDataType(System.Data.DbType.Guid) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(2008413902 ^ 2008412506), new EtlColumnDataType(System.Data.DbType.Guid) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-1082722564 ^ -1082724018), new EtlColumnDataType(System.Data.DbType.Byte) }
        };
        // A string of 255 and a Guid, the same pair as DeviceSoftwareRelationsRow. The 255 here
        // differs from the 256 that most other maps use for names.
        DeviceHardwareRelationsRow = new Dictionary<string, EtlColumnDataType>(System.StringComparer.OrdinalIgnoreCase)  { 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1036221724 << 6 ^ 1893680574), new EtlColumnDataType(System.Data.DbType.String, 255) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-648084320 ^ -648083962), new EtlColumnDataType(System.Data.DbType.Guid) }
        };
        // ConfigureColumn applies this map to one table and makes one of its columns the sole
        // primary key. CollectUnspscEntries fills that table once per key, because
        // ProcessedUnspscKeys stops repeats.
        SoftwareUnspsc = new Dictionary<string, EtlColumnDataType>(System.StringComparer.OrdinalIgnoreCase)  { 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1093337043 + -351071884 ^ 742263951), new EtlColumnDataType(System.Data.DbType.String, 2048) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-1138541155 ^ -1138541883), new EtlColumnDataType(System.Data.DbType.StringFixedLength, 8) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1558959127 ^ 1558961163), new EtlColumnDataType(System.Data.DbType.String, 256) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(987776648 >> 5 ^ 30875604), new EtlColumnDataType(System.Data.DbType.String, 32) }
        };
        // ConfigureColumn makes both of these columns primary key with IsUnique false. Only the
        // pair has to be distinct, so one key may link to many software rows.
        SoftwareUnspscRelation = new Dictionary<string, EtlColumnDataType>(System.StringComparer.OrdinalIgnoreCase)  { 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-361948074 ^ -361948402), new EtlColumnDataType(System.Data.DbType.StringFixedLength, 8) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1603213691 ^ 1603213859), new EtlColumnDataType(System.Data.DbType.Guid) }
        };
        DeviceSoftwareRelationsRow = new Dictionary<string, EtlColumnDataType>(System.StringComparer.OrdinalIgnoreCase)  { 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(2008413902 ^ 2008413296), new EtlColumnDataType(System.Data.DbType.String, 255) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(734529126 ^ 734528830), new EtlColumnDataType(System.Data.DbType.Guid) }
        };
        // Both columns form a composite primary key in ConfigureColumn. The 20-character string
        // matches the size of three string columns in SoftwareVulnerability.
        SoftwareVulnerabilityRelation = new Dictionary<string, EtlColumnDataType>(System.StringComparer.OrdinalIgnoreCase)  { 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(~-2040709061 ^ 2040705980), new EtlColumnDataType(System.Data.DbType.String, 20) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-1138541155 ^ -1138540859), new EtlColumnDataType(System.Data.DbType.Guid) }
        };
        // Two columns allow 10000 characters, the widest sized strings in this class. Three
        // columns are sized 20.
        SoftwareVulnerability = new Dictionary<string, EtlColumnDataType>(System.StringComparer.OrdinalIgnoreCase)  { 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-1938733087 >> 5 ^ -60586425), new EtlColumnDataType(System.Data.DbType.String, 20) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1086706778 ^ 1086707932), new EtlColumnDataType(System.Data.DbType.String, 20) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1157015475 + 357540090 ^ 1514554425), new EtlColumnDataType(System.Data.DbType.Date) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1611016290 << 1 ^ -1072935640), new EtlColumnDataType(System.Data.DbType.String, 10000) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-47001543 >> 1 ^ -23497246), new EtlColumnDataType(System.Data.DbType.String, 10000) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-387840347 ^ -387835725), new EtlColumnDataType(System.Data.DbType.String, 20) }
        };
        // Two strings, sized 256 and 8192.
        SoftwareFunction = new Dictionary<string, EtlColumnDataType>(System.StringComparer.OrdinalIgnoreCase)  { 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(~-2040709061 ^ 2040707032), new EtlColumnDataType(System.Data.DbType.String, 256) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(800088856 ^ 800095540), new EtlColumnDataType(System.Data.DbType.String, 8192) }
        };
        // Three strings, sized 512, 10 and 8192. ConfigureColumn makes one of them the unique
        // primary key.
        SoftwareCwe = new Dictionary<string, EtlColumnDataType>(System.StringComparer.OrdinalIgnoreCase)  { 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1157015475 + 357540090 ^ 1514557051), new EtlColumnDataType(System.Data.DbType.String, 512) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1036221724 << 6 ^ 1893682054), new EtlColumnDataType(System.Data.DbType.String, 10) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-1938733087 >> 5 ^ -60582893), new EtlColumnDataType(System.Data.DbType.String, 8192) }
        };
        // Two Guid columns, one string of 256 and one string with no length given.
        SoftwareLicense = new Dictionary<string, EtlColumnDataType>(System.StringComparer.OrdinalIgnoreCase)  { 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(987776648 >> 5 ^ 30871050), new EtlColumnDataType(System.Data.DbType.Guid) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(unchecked(-1438215429 + -1244818693) ^ 1611935210), new EtlColumnDataType(System.Data.DbType.String, 256) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(2062845895 ^ 2062850539), new EtlColumnDataType(System.Data.DbType.String) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1070685514 + 1012456119 ^ 2083140693), new EtlColumnDataType(System.Data.DbType.Guid) }
        };
        // The Byte column holds only 0 to 255.
        IgnoreReason = new Dictionary<string, EtlColumnDataType>(System.StringComparer.OrdinalIgnoreCase)  { 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1611016290 << 1 ^ -1072932656), new EtlColumnDataType(System.Data.DbType.Byte) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-1407605051 ^ -1407602983), new EtlColumnDataType(System.Data.DbType.String, 255) }
        };
        // The last entry uses the same key as the last Manufacturer entry, and both are typed
        // DateTime.
        SoftwareManufacturer = new Dictionary<string, EtlColumnDataType>(System.StringComparer.OrdinalIgnoreCase)  { 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-387840347 ^ -387841831), new EtlColumnDataType(System.Data.DbType.Guid) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1278279528 ^ 1278278078), new EtlColumnDataType(System.Data.DbType.String, 256) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1765325712 ^ 1765326188), new EtlColumnDataType(System.Data.DbType.String, 1024) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1892392585 ^ 1892391239), new EtlColumnDataType(System.Data.DbType.Guid) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(~-2040709061 ^ 2040701734), new EtlColumnDataType(System.Data.DbType.DateTime) }
        };
        // Two Guid columns, which ConfigureColumn turns into a composite primary key.
        SoftwareLicenseRelation = new Dictionary<string, EtlColumnDataType>(System.StringComparer.OrdinalIgnoreCase)  { 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(734529126 ^ 734530136), new EtlColumnDataType(System.Data.DbType.Guid) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(2008413902 ^ 2008413590), new EtlColumnDataType(System.Data.DbType.Guid) }
        };
        // Thirty columns. The thirteenth entry, a 1024-character string, uses the same key as the
        // column that ConfigureColumn marks IsIndexed in the software table.
        Software = new Dictionary<string, EtlColumnDataType>(System.StringComparer.OrdinalIgnoreCase)  { 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1892392585 ^ 1892392401), new EtlColumnDataType(System.Data.DbType.Guid) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-1885707833 ^ 241491456 ^ -2114014339), new EtlColumnDataType(System.Data.DbType.String, 256) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-1409911593 + 1034952315 ^ -374956428), new EtlColumnDataType(System.Data.DbType.Date) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-1409911593 + 1034952315 ^ -374960876), new EtlColumnDataType(System.Data.DbType.String, 40) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(442761144 - 1200885657 ^ -758124957), new EtlColumnDataType(System.Data.DbType.String, 40) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-34756254 ^ -34757190), new EtlColumnDataType(System.Data.DbType.Date) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1532167178 ^ 1532172986), new EtlColumnDataType(System.Data.DbType.String, 40) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(unchecked(-1735251849 + -2089353525) ^ 470366616), new EtlColumnDataType(System.Data.DbType.String, 40) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-248719136 << 1 ^ -497436934), new EtlColumnDataType(System.Data.DbType.Date) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1223664001 >> 1 ^ 611831746), new EtlColumnDataType(System.Data.DbType.String, 40) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-1942952813 ^ -1942946885), new EtlColumnDataType(System.Data.DbType.String, 40) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-1942952813 ^ -1942953037), new EtlColumnDataType(System.Data.DbType.Date) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(unchecked(836647290 + 1879077578) ^ -1579242862), new EtlColumnDataType(System.Data.DbType.String, 1024) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(671496927 - -481104081 ^ 1152599834), new EtlColumnDataType(System.Data.DbType.String, 256) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-2042517518 ^ -2042516762), new EtlColumnDataType(System.Data.DbType.String, 256) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-982010612 ^ -982013376), new EtlColumnDataType(System.Data.DbType.String, 100) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(2011998192 ^ 35457995 ^ 1978774355), new EtlColumnDataType(System.Data.DbType.String, 100) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1093337043 + -351071884 ^ 742264379), new EtlColumnDataType(System.Data.DbType.String, 512) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(1916919047 ^ 1916912427), new EtlColumnDataType(System.Data.DbType.String) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-1440624869 ^ -1440624491), new EtlColumnDataType(System.Data.DbType.String, 256) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-1942952813 ^ -1942947009), new EtlColumnDataType(System.Data.DbType.String, 512) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(328381415 ^ 328379481), new EtlColumnDataType(System.Data.DbType.String, 256) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(~290497399 ^ -290497972), new EtlColumnDataType(System.Data.DbType.String, 1024) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(671496927 - -481104081 ^ 1152599730), new EtlColumnDataType(System.Data.DbType.String, 256) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(-1758212914 ^ -1758211282), new EtlColumnDataType(System.Data.DbType.String, 100) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(800088856 ^ 800095766), new EtlColumnDataType(System.Data.DbType.String, 12) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(718436658 ^ 718435454), new EtlColumnDataType(System.Data.DbType.Guid) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(718436658 ^ 718438222), new EtlColumnDataType(System.Data.DbType.Guid) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(2008413902 ^ 2008405708), new EtlColumnDataType(System.Data.DbType.DateTime) }, 
        { EmbeddedResources.Decoding.ResourceDecryptor.LoadEmbeddedString(729990012 ^ 1480128635 ^ 1941579347), new EtlColumnDataType(System.Data.DbType.DateTime) }
        };
    }
}
