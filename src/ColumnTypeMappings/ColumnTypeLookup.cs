/*
 * Builds twenty-one lookup tables and exposes them as static fields. Each table maps a string key
 * to an EtlColumnDataType, and keys are compared case-insensitively. All the work happens once, in
 * the static constructor, which the runtime runs before the first access to any field. That
 * constructor first calls ModuleBootstrap.BootstrapSteps.Initialize, then fills each table in
 * declaration order. No key is a literal: each is whatever
 * ResourceStrings.StringLookupDecoder.GetString returns for a constant integer argument at that
 * moment. Nothing in this class reads, merges or chooses between the tables after building them.
 */
using Calsafen.ETL.Lib.Types;
using System;
using System.Collections.Generic;
using System.Data;

namespace ColumnTypeMappings
{
   /// <summary>
   /// Holds the tables in mutable static fields. None is readonly, so any code in the assembly can
   /// replace a table or add and remove entries, and every later reader sees the change. A
   /// Dictionary supports many concurrent readers only while no thread writes to it.
   /// </summary>
   internal static class ColumnTypeLookup
   {
      /// <summary>
      /// Five entries: one Guid, one string with 256, two strings with 1024 and one DateTime. This
      /// is the first table the static constructor fills.
      /// </summary>
      internal static Dictionary<string, EtlColumnDataType> DefaultColumnTypes;

      /// <summary>
      /// Sixteen entries: four Guid, seven strings with numbers from 10 to 2048, two Date, two
      /// DateTime and one SByte entry.
      /// </summary>
      internal static Dictionary<string, EtlColumnDataType> EntityColumnTypes;

      /// <summary>
      /// Four entries: three Guid values followed by one DbType.Byte value.
      /// </summary>
      internal static Dictionary<string, EtlColumnDataType> GuidColumnTypes;

      /// <summary>
      /// Three entries: two Guid and one DbType.String built without an int array.
      /// </summary>
      internal static Dictionary<string, EtlColumnDataType> ShortGuidColumnTypes;

      /// <summary>
      /// Two entries: one Guid and one string carrying 8192, a number also used in NoteColumnTypes
      /// and CommentColumnTypes.
      /// </summary>
      internal static Dictionary<string, EtlColumnDataType> LargeTextColumnTypes;

      /// <summary>
      /// Four entries: strings with 2048, 256 and 32 and a StringFixedLength with 8.
      /// AddressColumnTypes repeats this exact sequence of DbTypes and numbers under different key
      /// arguments.
      /// </summary>
      internal static Dictionary<string, EtlColumnDataType> FixedWidthColumnTypes;

      /// <summary>
      /// Two entries, a StringFixedLength with 8 and then a Guid, the same value sequence as
      /// ReferenceColumnTypes.
      /// </summary>
      internal static Dictionary<string, EtlColumnDataType> CodeColumnTypes;

      /// <summary>
      /// Four entries in the same Guid, Guid, Guid, Byte sequence as GuidColumnTypes.
      /// </summary>
      internal static Dictionary<string, EtlColumnDataType> IdentifierColumnTypes;

      /// <summary>
      /// Two entries, a string with 255 and then a Guid, the same value sequence as
      /// TitleColumnTypes.
      /// </summary>
      internal static Dictionary<string, EtlColumnDataType> NameColumnTypes;

      /// <summary>
      /// Four entries whose values match FixedWidthColumnTypes one for one.
      /// </summary>
      internal static Dictionary<string, EtlColumnDataType> AddressColumnTypes;

      /// <summary>
      /// Two entries: a StringFixedLength with 8, then a Guid.
      /// </summary>
      internal static Dictionary<string, EtlColumnDataType> ReferenceColumnTypes;

      /// <summary>
      /// Two entries: a string with 255, then a Guid.
      /// </summary>
      internal static Dictionary<string, EtlColumnDataType> TitleColumnTypes;

      /// <summary>
      /// Two entries: a string with 20, then a Guid.
      /// </summary>
      internal static Dictionary<string, EtlColumnDataType> PhoneColumnTypes;

      /// <summary>
      /// Six entries: three strings with 20, one Date and two strings with 10000, the largest
      /// number in any table.
      /// </summary>
      internal static Dictionary<string, EtlColumnDataType> DescriptionColumnTypes;

      /// <summary>
      /// Two entries, both strings, carrying 256 and 8192.
      /// </summary>
      internal static Dictionary<string, EtlColumnDataType> NoteColumnTypes;

      /// <summary>
      /// Three string entries carrying 512, 10 and 8192.
      /// </summary>
      internal static Dictionary<string, EtlColumnDataType> CommentColumnTypes;

      /// <summary>
      /// Four entries: two Guid, one string with 256 and one DbType.String without an int array.
      /// </summary>
      internal static Dictionary<string, EtlColumnDataType> EmailColumnTypes;

      /// <summary>
      /// Two entries: a DbType.Byte value and a string with 255.
      /// </summary>
      internal static Dictionary<string, EtlColumnDataType> FlagColumnTypes;

      /// <summary>
      /// Five entries: two Guid, strings with 256 and 1024, and one DateTime.
      /// </summary>
      internal static Dictionary<string, EtlColumnDataType> TimestampColumnTypes;

      /// <summary>
      /// Two entries, both Guid, built with a collection initializer.
      /// </summary>
      internal static Dictionary<string, EtlColumnDataType> KeyColumnTypes;

      /// <summary>
      /// Thirty entries, the largest table: three Guid, four Date, two DateTime and twenty-one
      /// strings, one of them without an int array. It is filled last.
      /// </summary>
      internal static Dictionary<string, EtlColumnDataType> MixedColumnTypes;

      /// <summary>
      /// Fills every field, one table at a time. Add and collection initializers throw
      /// ArgumentException when a key repeats within one table. Because keys use OrdinalIgnoreCase,
      /// two returned strings that differ only in letter case also count as a repeat. Any exception
      /// that escapes here surfaces as TypeInitializationException. Every later access to the class
      /// then rethrows it, so all tables become unreachable, including ones already assigned.
      /// </summary>
      static ColumnTypeLookup()
      {
         // Runs before the first GetString call, so whatever Initialize prepares is finished
         // before any key is requested. Moving this call lower would let some keys be fetched
         // first.
         ModuleBootstrap.BootstrapSteps.Initialize();
         // Each table is created with StringComparer.OrdinalIgnoreCase. Without it, keys would
         // compare case-sensitively, and a lookup with differently cased text would miss. Ordinal
         // comparison applies no culture rules, only a case-insensitive character match.
         Dictionary<string, EtlColumnDataType> dictionary = new Dictionary<string, EtlColumnDataType>(StringComparer.OrdinalIgnoreCase);
         // The GetString argument is a constant int expression evaluated at compile time. On a
         // negative int, >> is an arithmetic shift that keeps the sign: -1057868490 >> 1 gives
         // -528934245, which is then XORed with the second operand. This value uses the
         // DbType-only constructor, with no int array.
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(-1057868490 >> 1 ^ -528933657), new EtlColumnDataType(DbType.Guid));
         // Most string entries pass a one-element int array next to the DbType, here holding 256.
         // Across the tables DbType.String appears with many different numbers, from 10 up to
         // 10000.
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(-1057868490 >> 1 ^ -528933811), new EtlColumnDataType(DbType.String, new int[]
         {
            256
         }));
         // unchecked matters only when a constant expression overflows Int32, since an overflowing
         // constant is otherwise a compile error. Here -807639455 + -530873052 is -1338512507,
         // which fits, so unchecked changes nothing for this key.
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(-807639455 + -530873052) ^ -1338512007), new EtlColumnDataType(DbType.String, new int[]
         {
            1024
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(-(878478255)) ^ -878478433), new EtlColumnDataType(DbType.String, new int[]
         {
            1024
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(1128259988 + -546261206) ^ 581993564), new EtlColumnDataType(DbType.DateTime));
         // The field takes its reference to the finished dictionary before the local is pointed at
         // a new instance. Swapping these two steps would make this field share the dictionary
         // meant for EntityColumnTypes.
         ColumnTypeLookup.DefaultColumnTypes = dictionary;
         // The local is reused for every table built with explicit Add calls. Each table still
         // gets a separate instance because new runs before that table's first Add.
         dictionary = new Dictionary<string, EtlColumnDataType>(StringComparer.OrdinalIgnoreCase);
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(892647987 ^ 892647573), new EtlColumnDataType(DbType.Guid));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(892647987 ^ 892648527), new EtlColumnDataType(DbType.Guid));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(1406986563 << 1 ^ -1480993766), new EtlColumnDataType(DbType.Guid));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(-1283582768 ^ -1283583390), new EtlColumnDataType(DbType.Guid));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(1025283280 >> 3 ^ 128160844), new EtlColumnDataType(DbType.String, new int[]
         {
            2048
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(-179515085 << 5 ^ -1449510034), new EtlColumnDataType(DbType.String, new int[]
         {
            10
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(-556410115 >> 6 ^ -8695419), new EtlColumnDataType(DbType.String, new int[]
         {
            256
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(-773919901 ^ -773919359), new EtlColumnDataType(DbType.String, new int[]
         {
            256
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(-1283582768 ^ -1283583444), new EtlColumnDataType(DbType.String, new int[]
         {
            1024
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(1777274551 ^ -287515803 ^ -2026646846), new EtlColumnDataType(DbType.String, new int[]
         {
            256
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(95826892 >> 3 ^ 11977049), new EtlColumnDataType(DbType.Date));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(-179515085 << 5 ^ -1449516710), new EtlColumnDataType(DbType.Date));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(1361064351 ^ 1361065819), new EtlColumnDataType(DbType.String, new int[]
         {
            1024
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(-1081272660 ^ -1081274168), new EtlColumnDataType(DbType.SByte, new int[]
         {
            1024
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(174694836 ^ 174701738), new EtlColumnDataType(DbType.DateTime));
         // ~ flips every bit, so ~459579608 equals -459579608 - 1, which is -459579609, before the
         // XOR is applied.
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(~459579608 ^ -459586957), new EtlColumnDataType(DbType.DateTime));
         // With sixteen entries, this is the largest table apart from MixedColumnTypes.
         ColumnTypeLookup.EntityColumnTypes = dictionary;
         // Built with a collection initializer rather than the reused local. The compiler turns
         // each braced pair into an Add call, so a repeated key throws here just as it does in the
         // Add-style tables.
         ColumnTypeLookup.GuidColumnTypes = new Dictionary<string, EtlColumnDataType>(StringComparer.OrdinalIgnoreCase)
            {
               {
                  ResourceStrings.StringLookupDecoder.GetString(1032254394 ^ -523987683 ^ -582851583),
                  new EtlColumnDataType(DbType.Guid)
               },

               {
                  ResourceStrings.StringLookupDecoder.GetString(950177584 ^ 950175838),
                  new EtlColumnDataType(DbType.Guid)
               },

               {
                  ResourceStrings.StringLookupDecoder.GetString(174694836 ^ 174695968),
                  new EtlColumnDataType(DbType.Guid)
               },

               {
                  ResourceStrings.StringLookupDecoder.GetString(-2092395783 ^ -2092395189),
                  new EtlColumnDataType(DbType.Byte)
               }
            };
         // Its third value is DbType.String with no int array, unlike most String entries.
         ColumnTypeLookup.ShortGuidColumnTypes = new Dictionary<string, EtlColumnDataType>(StringComparer.OrdinalIgnoreCase)
            {
               {
                  ResourceStrings.StringLookupDecoder.GetString(-792678552 ^ -792678962),
                  new EtlColumnDataType(DbType.Guid)
               },

               {
                  ResourceStrings.StringLookupDecoder.GetString(241246005 ^ 241244361),
                  new EtlColumnDataType(DbType.Guid)
               },

               {
                  ResourceStrings.StringLookupDecoder.GetString(~1681699137 ^ -1681698000),
                  new EtlColumnDataType(DbType.String)
               }
            };
         dictionary = new Dictionary<string, EtlColumnDataType>(StringComparer.OrdinalIgnoreCase);
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(-283694235 ^ -283693927), new EtlColumnDataType(DbType.Guid));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(-(133922222)) ^ -133914626), new EtlColumnDataType(DbType.String, new int[]
         {
            8192
         }));
         ColumnTypeLookup.LargeTextColumnTypes = dictionary;
         dictionary = new Dictionary<string, EtlColumnDataType>(StringComparer.OrdinalIgnoreCase);
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(-(1785994532)) ^ -1785987308), new EtlColumnDataType(DbType.String, new int[]
         {
            2048
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(-1740642810 ^ -1740644002), new EtlColumnDataType(DbType.StringFixedLength, new int[]
         {
            8
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(~1532276694 ^ -1532274635), new EtlColumnDataType(DbType.String, new int[]
         {
            256
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(-1443214830 + 1685242320) ^ 242030082), new EtlColumnDataType(DbType.String, new int[]
         {
            32
         }));
         ColumnTypeLookup.FixedWidthColumnTypes = dictionary;
         dictionary = new Dictionary<string, EtlColumnDataType>(StringComparer.OrdinalIgnoreCase);
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(1090370068 ^ 1090370892), new EtlColumnDataType(DbType.StringFixedLength, new int[]
         {
            8
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(-101798410 ^ -101798064), new EtlColumnDataType(DbType.Guid));
         ColumnTypeLookup.CodeColumnTypes = dictionary;
         // The third key uses the same argument expression, 174694836 ^ 174695968, as the third
         // key of GuidColumnTypes. The two tables are separate dictionaries, so sharing an
         // argument cannot cause a duplicate-key exception.
         ColumnTypeLookup.IdentifierColumnTypes = new Dictionary<string, EtlColumnDataType>(StringComparer.OrdinalIgnoreCase)
            {
               {
                  ResourceStrings.StringLookupDecoder.GetString(634773830 ^ 634776806),
                  new EtlColumnDataType(DbType.Guid)
               },

               {
                  ResourceStrings.StringLookupDecoder.GetString(1888375189 ^ 1888378095),
                  new EtlColumnDataType(DbType.Guid)
               },

               {
                  ResourceStrings.StringLookupDecoder.GetString(174694836 ^ 174695968),
                  new EtlColumnDataType(DbType.Guid)
               },

               {
                  ResourceStrings.StringLookupDecoder.GetString(2146727005 ^ 2146726895),
                  new EtlColumnDataType(DbType.Byte)
               }
            };
         dictionary = new Dictionary<string, EtlColumnDataType>(StringComparer.OrdinalIgnoreCase);
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(-1907522592 ^ 1270519072 ^ -973663106), new EtlColumnDataType(DbType.String, new int[]
         {
            255
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(-1636814231 + -1902003339) ^ 756150136), new EtlColumnDataType(DbType.Guid));
         ColumnTypeLookup.NameColumnTypes = dictionary;
         dictionary = new Dictionary<string, EtlColumnDataType>(StringComparer.OrdinalIgnoreCase);
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(1254557262 ^ 1254562694), new EtlColumnDataType(DbType.String, new int[]
         {
            2048
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(~1026747824 ^ -1026747113), new EtlColumnDataType(DbType.StringFixedLength, new int[]
         {
            8
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(766200535 - 280227955) ^ 485970552), new EtlColumnDataType(DbType.String, new int[]
         {
            256
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(-(1083014470)) ^ -1083007142), new EtlColumnDataType(DbType.String, new int[]
         {
            32
         }));
         ColumnTypeLookup.AddressColumnTypes = dictionary;
         dictionary = new Dictionary<string, EtlColumnDataType>(StringComparer.OrdinalIgnoreCase);
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(1356628675 ^ 1356629403), new EtlColumnDataType(DbType.StringFixedLength, new int[]
         {
            8
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(-1587163309 ^ -1587164149), new EtlColumnDataType(DbType.Guid));
         ColumnTypeLookup.ReferenceColumnTypes = dictionary;
         dictionary = new Dictionary<string, EtlColumnDataType>(StringComparer.OrdinalIgnoreCase);
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(2146727005 ^ 2146727651), new EtlColumnDataType(DbType.String, new int[]
         {
            255
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(~1023019830 ^ -1023019119), new EtlColumnDataType(DbType.Guid));
         ColumnTypeLookup.TitleColumnTypes = dictionary;
         dictionary = new Dictionary<string, EtlColumnDataType>(StringComparer.OrdinalIgnoreCase);
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(-(-1783741216)) ^ 1783740248), new EtlColumnDataType(DbType.String, new int[]
         {
            20
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(555489827 + 1488940218) ^ 2044429701), new EtlColumnDataType(DbType.Guid));
         ColumnTypeLookup.PhoneColumnTypes = dictionary;
         dictionary = new Dictionary<string, EtlColumnDataType>(StringComparer.OrdinalIgnoreCase);
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(1138684648 ^ 1138687632), new EtlColumnDataType(DbType.String, new int[]
         {
            20
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(-306113781 - 1319132840) ^ -1625245467), new EtlColumnDataType(DbType.String, new int[]
         {
            20
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(-773919901 ^ -773920777), new EtlColumnDataType(DbType.Date));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(~-1715981034 ^ 1715984133), new EtlColumnDataType(DbType.String, new int[]
         {
            10000
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(1854329272 ^ 1854327878), new EtlColumnDataType(DbType.String, new int[]
         {
            10000
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(-(1083014470)) ^ -1083007828), new EtlColumnDataType(DbType.String, new int[]
         {
            20
         }));
         ColumnTypeLookup.DescriptionColumnTypes = dictionary;
         dictionary = new Dictionary<string, EtlColumnDataType>(StringComparer.OrdinalIgnoreCase);
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(-309510958 ^ -309513010), new EtlColumnDataType(DbType.String, new int[]
         {
            256
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(217059285 ^ 217059833), new EtlColumnDataType(DbType.String, new int[]
         {
            8192
         }));
         ColumnTypeLookup.NoteColumnTypes = dictionary;
         dictionary = new Dictionary<string, EtlColumnDataType>(StringComparer.OrdinalIgnoreCase);
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(950177584 ^ 950176230), new EtlColumnDataType(DbType.String, new int[]
         {
            512
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(-262712078 - -1174314073) ^ 911605197), new EtlColumnDataType(DbType.String, new int[]
         {
            10
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(1047457466 ^ -1302849971 ^ -1942559013), new EtlColumnDataType(DbType.String, new int[]
         {
            8192
         }));
         ColumnTypeLookup.CommentColumnTypes = dictionary;
         dictionary = new Dictionary<string, EtlColumnDataType>(StringComparer.OrdinalIgnoreCase);
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(1032254394 ^ -523987683 ^ -582849895), new EtlColumnDataType(DbType.Guid));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(-2133265457 ^ -2133263405), new EtlColumnDataType(DbType.String, new int[]
         {
            256
         }));
         // DbType.String without an int array. EmailColumnTypes, ShortGuidColumnTypes and
         // MixedColumnTypes each hold exactly one such entry.
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(-(1083014470)) ^ -1083007850), new EtlColumnDataType(DbType.String));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(-(1043317282)) ^ -1043320438), new EtlColumnDataType(DbType.Guid));
         ColumnTypeLookup.EmailColumnTypes = dictionary;
         dictionary = new Dictionary<string, EtlColumnDataType>(StringComparer.OrdinalIgnoreCase);
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(-541119960 ^ -541121988), new EtlColumnDataType(DbType.Byte));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(210884509 ^ -193869395 ^ -119531988), new EtlColumnDataType(DbType.String, new int[]
         {
            255
         }));
         ColumnTypeLookup.FlagColumnTypes = dictionary;
         dictionary = new Dictionary<string, EtlColumnDataType>(StringComparer.OrdinalIgnoreCase);
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(-92377828 >> 6 ^ -1441848), new EtlColumnDataType(DbType.Guid));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(53884661 << 3 ^ 431075710), new EtlColumnDataType(DbType.String, new int[]
         {
            256
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(1025283280 >> 3 ^ 128160870), new EtlColumnDataType(DbType.String, new int[]
         {
            1024
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(1262046611 << 6 ^ -833395954), new EtlColumnDataType(DbType.Guid));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(1047457466 ^ -1302849971 ^ -1942559723), new EtlColumnDataType(DbType.DateTime));
         ColumnTypeLookup.TimestampColumnTypes = dictionary;
         ColumnTypeLookup.KeyColumnTypes = new Dictionary<string, EtlColumnDataType>(StringComparer.OrdinalIgnoreCase)
            {
               {
                  ResourceStrings.StringLookupDecoder.GetString(unchecked(-(1785994532)) ^ -1785991454),
                  new EtlColumnDataType(DbType.Guid)
               },

               {
                  ResourceStrings.StringLookupDecoder.GetString(-541119960 ^ -541120144),
                  new EtlColumnDataType(DbType.Guid)
               }
            };
         dictionary = new Dictionary<string, EtlColumnDataType>(StringComparer.OrdinalIgnoreCase);
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(795029733 ^ 795030461), new EtlColumnDataType(DbType.Guid));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(1858263392 - 330339224) ^ 1527925106), new EtlColumnDataType(DbType.String, new int[]
         {
            256
         }));
         // From here the values follow a pattern: a Date, then two strings with 40, three times
         // over, then one more Date at the end of the run.
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(-541119960 ^ -541120754), new EtlColumnDataType(DbType.Date));
         // This constant overflows: 1797612323 - -1361566482 is 3159178805, above Int32.MaxValue.
         // unchecked lets it wrap by 2^32 to -1135788491 before the XOR, and without unchecked the
         // file would not compile.
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(1797612323 - -1361566482) ^ -1135796109), new EtlColumnDataType(DbType.String, new int[]
         {
            40
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(1138684648 ^ 1138683028), new EtlColumnDataType(DbType.String, new int[]
         {
            40
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(-1443214830 + 1685242320) ^ 242026298), new EtlColumnDataType(DbType.Date));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(-(878478255)) ^ -878484767), new EtlColumnDataType(DbType.String, new int[]
         {
            40
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(1491966584 ^ 1491960994), new EtlColumnDataType(DbType.String, new int[]
         {
            40
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(-931154398 ^ -931155688), new EtlColumnDataType(DbType.Date));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(~-1105783119 ^ 1105786444), new EtlColumnDataType(DbType.String, new int[]
         {
            40
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(1830904176 + -223800967) ^ 1607101889), new EtlColumnDataType(DbType.String, new int[]
         {
            40
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(1047457466 ^ -1302849971 ^ -1942552617), new EtlColumnDataType(DbType.Date));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(1202115380 >> 6 ^ 18783642), new EtlColumnDataType(DbType.String, new int[]
         {
            1024
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(-262712078 - -1174314073) ^ 911605217), new EtlColumnDataType(DbType.String, new int[]
         {
            256
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(-237391703 ^ -237388355), new EtlColumnDataType(DbType.String, new int[]
         {
            256
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(~666515556 ^ -666511145), new EtlColumnDataType(DbType.String, new int[]
         {
            100
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(-1081467323 - 37196462) ^ -1118661377), new EtlColumnDataType(DbType.String, new int[]
         {
            100
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(-1057868490 >> 1 ^ -528939545), new EtlColumnDataType(DbType.String, new int[]
         {
            512
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(556883433 ^ 556876741), new EtlColumnDataType(DbType.String));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(1711610139 ^ 1711605397), new EtlColumnDataType(DbType.String, new int[]
         {
            256
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(-1773225127 + -1527173099) ^ 994571458), new EtlColumnDataType(DbType.String, new int[]
         {
            512
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(210884509 ^ -193869395 ^ -119537266), new EtlColumnDataType(DbType.String, new int[]
         {
            256
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(1661764292 + -1154013707) ^ 507752061), new EtlColumnDataType(DbType.String, new int[]
         {
            1024
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(~459579608 ^ -459582939), new EtlColumnDataType(DbType.String, new int[]
         {
            256
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(2146727005 ^ 2146724797), new EtlColumnDataType(DbType.String, new int[]
         {
            100
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(-(1785994532)) ^ -1785987118), new EtlColumnDataType(DbType.String, new int[]
         {
            12
         }));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(2146727005 ^ 2146728209), new EtlColumnDataType(DbType.Guid));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(-(878478255)) ^ -878478803), new EtlColumnDataType(DbType.Guid));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(unchecked(-1443214830 + 1685242320) ^ 242035680), new EtlColumnDataType(DbType.DateTime));
         dictionary.Add(ResourceStrings.StringLookupDecoder.GetString(-1619168292 >> 6 ^ -25302885), new EtlColumnDataType(DbType.DateTime));
         // After this last assignment all twenty-one fields refer to filled dictionaries. Only
         // later reassignment by other code can make one null or change its contents.
         ColumnTypeLookup.MixedColumnTypes = dictionary;
      }
   }
}
