/*
 * Defines a classification made of a name and a description, each serialized under a lowercase
 * data-member name.
 */
using System.Runtime.Serialization;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Interfaces.Catalog.Model
{
    public interface IClassification
    {
        [DataMember(Name = "name")]
        string Name { get; set; }
        [DataMember(Name = "description")]
        string Description { get; set; }

    }
}
