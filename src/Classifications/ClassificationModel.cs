/*
 * Data contract for a classification with an optional id, name and description, each serialized
 * under its property name.
 */
using System.Runtime.Serialization;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Interfaces.Catalog.Model;


namespace Classifications
{
    [DataContract]
    internal class ClassificationModel : IClassification
    {
        [DataMember]
        public Guid? Id { get; set; }
        [DataMember]
        public string? Name { get; set; }
        [DataMember]
        public string? Description { get; set; }
    }
}
