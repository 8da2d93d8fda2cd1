/*
 * Records a manufacturer's name, home page and last modification time, keyed by ManufacturerId and
 * also carrying a separate CatalogManufacturerId.
 */
namespace Manufacturers
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    internal class Manufacturer
    {

        /// <summary>
        /// Serialized as plain Id rather than under the property name.
        /// </summary>
        [DataMember(Name = "Id")]
        [Key]
        public Guid ManufacturerId { get; set; }

        [DataMember(Name = "Name")]
        public string? Name { get; set; }

        [DataMember(Name = "HomePage")]
        public string? HomePage { get; set; }

        [DataMember(Name = "CatalogManufacturerId")]
        public Guid CatalogManufacturerId { get; set; }

        /// <summary>
        /// Nullable, so a missing modification time stays distinct from any real date.
        /// </summary>
        [DataMember(Name = "LastModificationDate")]
        public DateTime? LastModificationDate { get; set; }

    }
}
