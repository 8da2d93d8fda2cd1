/*
 * Describes one catalog function by its id, name and description. Version holds a list of these
 * and ProductMatch uses one as its main function.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Software
{
    public class FunctionMatch
    {
        /// <summary>
        /// Sets nothing, so every property starts null until the serializer or caller fills it.
        /// </summary>
        public FunctionMatch()
        {
        }

        /// <summary>
        /// Function Id from Catalog
        /// </summary>
        [DataMember(Name = "functionId")]
        public Guid? FunctionId { get; set; }

        /// <summary>
        /// Function Name
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Description
        /// </summary>
        [DataMember(Name = "description")]
        public string Description { get; set; }
    }
}
