/*
 * Lists fingerprint sources as plain numbers under Flags, so combining them can give another
 * member, e.g. Registry | AddRemovePrograms is 6, Swidtag.
 */
using System;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software
{
    [Flags]
    public enum FingerprintType
    {
        Registry = 2,
        Msi = 3,
        AddRemovePrograms = 4,
        NonWindows = 5,
        Swidtag = 6,
        OperatingSystem = 7,
        File = 9
    }
}
