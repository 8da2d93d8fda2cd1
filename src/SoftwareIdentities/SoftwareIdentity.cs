/*
 * Immutable software identity whose fields are set once in the constructor and read through
 * getters. Equality and hashing use the version id, product, vendor, edition, status, language and
 * architecture, but not SoftwareId. Two instances that differ only in SoftwareId therefore count
 * as equal and collapse to one entry in a hash set or dictionary.
 */
namespace SoftwareIdentities
{
    internal class SoftwareIdentity
    {
        private readonly Guid? _versionId;
        private readonly string _productName;
        private readonly string _vendorName;
        private readonly string _editionName;
        private readonly string _status;
        private readonly string _language;
        private readonly string _architecture;
        private readonly Guid _softwareId;

        public Guid? VersionId => _versionId;
        public string GetProductName() => _productName;
        public string GetVendorName() => _vendorName;

        public string GetEditionName() => _editionName;
        public string Status => _status;
        public string Language => _language;
        public string Architecture => _architecture;
        public Guid SoftwareId => _softwareId;

        public SoftwareIdentity(Guid? versionId, string productName, string vendorName, string editionName, string status, string language, string architecture, Guid softwareId)
        {
            _versionId = versionId;
            _productName = productName;
            _vendorName = vendorName;
            _editionName = editionName;
            _status = status;
            _language = language;
            _architecture = architecture;
            _softwareId = softwareId;
        }

        /// <summary>
        /// Combines the same seven values that Equals compares, so equal identities get equal hash
        /// codes; null strings and a null VersionId are accepted.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(VersionId, GetProductName(), GetVendorName(), GetEditionName(), Status, Language, Architecture);

        /// <summary>
        /// Strings compare with ==, which is ordinal and case-sensitive, so "x64" and "X64" differ.
        /// </summary>
        public override bool Equals(object obj) => obj is SoftwareIdentity other && VersionId == other.VersionId && GetProductName() == other.GetProductName() && GetVendorName() == other.GetVendorName() && GetEditionName() == other.GetEditionName() && Status == other.Status && Language == other.Language && Architecture == other.Architecture;
    }
}
