/*
 * Extension methods that turn a software catalog version, and its date detail records, into
 * display values: a merged attribute dictionary, support status text, enum names and dates. The
 * date getters prefer a version's detail record over its flat date field, and GetEndOfLifeText
 * builds on GetEndOfLifeDate. All of them accept a null version.
 */
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Interfaces.Catalog.Model;
using SoftwareModels = Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software;
using log4net;
using System;
using System.Collections.Generic;
namespace VersionCatalog.Extensions;
internal static class VersionExtensions
{
    /// <summary>
    /// Returns null only for a null version, and otherwise a dictionary that may be empty. Version
    /// attributes go in first and win. Product attributes come next, then manufacturer attributes,
    /// and a key that is already taken is stored under a prefix. For example, if both the version
    /// and its product have "Owner", the product's value becomes "Product.Owner". If the prefixed
    /// key is also taken, the value is dropped and a warning is logged.
    /// </summary>
    internal static Dictionary<string, string>? MergeCustomAttributes(this SoftwareModels.Version? v, ILog logger)
    {
        if (v == null) return null;
        var attributes = new Dictionary<string, string>();
        if (v.CustomAttributes != null)
        {
            // Copying keeps the additions below out of the version's own dictionary.
            attributes = new Dictionary<string, string>(v.CustomAttributes);
        }
        if (v.Product?.CustomAttributes != null)
        {
            foreach (var c in v.Product.CustomAttributes)
            {
                if (!attributes.ContainsKey(c.Key))
                {
                    attributes.Add(c.Key, c.Value);
                }
                else
                {
                    if (!attributes.TryAdd("Product." + c.Key, c.Value))
                    {
                        logger.Warn(nameof(VersionExtensions) + "." + nameof(MergeCustomAttributes) + " - unable to overwrite CustomAttribute with Product attributes, key " + c.Key);
                    }
                }
            }
        }
        if (v.Product?.Manufacturer?.CustomAttributes != null)
        {
            foreach (var m in v.Product.Manufacturer.CustomAttributes)
            {
                if (!attributes.ContainsKey(m.Key))
                {
                    attributes.Add(m.Key, m.Value);
                }
                else
                {
                    if (!attributes.TryAdd("Manufacturer." + m.Key, m.Value))
                    {
                        logger.Warn(nameof(VersionExtensions) + "." + nameof(MergeCustomAttributes) + " - unable to overwrite CustomAttribute with Manufacturer attributes, key " + m.Key);
                    }
                }
            }
        }
        return attributes;
    }

    internal static string GetEndOfLifeText(this SoftwareModels.Version? v, string? format)
    {
        var date = v?.GetEndOfLifeDate()?.ToString(format);
        // "Unsupported" when the status is NotSupported, or when it is SupportedUntilDate and the
        // formatted date parses back to a time before now. A past date under SupportedUntilDate
        // gives "Unsupported", and a future one gives "Supported".
        if (v?.EndOfLifeDateStatus == EnumSupportDateStatus.NotSupported || (v?.EndOfLifeDateStatus == EnumSupportDateStatus.SupportedUntilDate && !string.IsNullOrEmpty(date) && DateTime.TryParse(date, out var validDate) && validDate < DateTime.Now)) return "Unsupported";
        // Any other status with a date gives "Supported", and no date at all gives "Unknown".
        return !string.IsNullOrEmpty(date) ? "Supported" : "Unknown";
    }

    internal static string GetLicenseClassificationName(this SoftwareModels.Version? v)
    {
        return v?.LicenseClassification?.Name ?? "Unknown";
    }

    internal static string? GetClaimTypeName(this SoftwareModels.DateDetails? v)
    {
        // Returns null when there is no claim type or the value has no named enum member.
        if (v != null && v.ClaimType.HasValue) return Enum.GetName(typeof(EnumClaimSource), v.ClaimType.Value);
        return null;
    }

    internal static string? GetExtendedSupportStatusName(this SoftwareModels.Version? v)
    {
        if (v != null && v.ExtendedSupportDateStatus.HasValue) return Enum.GetName(typeof(EnumSupportDateStatus), v.ExtendedSupportDateStatus.Value);
        return null;
    }

    internal static string? GetEndOfLifeStatusName(this SoftwareModels.Version? v)
    {
        if (v != null && v.EndOfLifeDateStatus.HasValue) return Enum.GetName(typeof(EnumSupportDateStatus), v.EndOfLifeDateStatus.Value);
        return null;
    }

    internal static string? GetReleaseDateStatusName(this SoftwareModels.Version? v)
    {
        if (v != null && v.ReleaseDateStatus.HasValue) return Enum.GetName(typeof(EnumReleaseDateStatus), v.ReleaseDateStatus.Value);
        return null;
    }

    internal static DateTime? GetReleaseDate(this SoftwareModels.Version? v)
    {
        // The detail record's date is used first, and the flat ReleaseDate field only when the
        // record or its date is null.
        return v?.ReleaseDateDetails?.ReleasedDate ?? v?.ReleaseDate;
    }

    internal static DateTime? GetEndOfLifeDate(this SoftwareModels.Version? v)
    {
        return v?.EndOfLifeDateDetails?.UntilDate ?? v?.EndOfLifeDate;
    }

    internal static DateTime? GetExtendedSupportDate(this SoftwareModels.Version? v)
    {
        return v?.ExtendedSupportDateDetails?.UntilDate ?? v?.ExtendedSupportDate;
    }
}
