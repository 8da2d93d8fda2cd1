/*
 * Describes a function record whose nullable Guid is marked as the data-annotations key and whose
 * description is serialized under a lowercase name.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace FunctionMapping
{
    internal interface IFunctionInfo
    {
        [Key]
        Guid? FunctionId { get; set; }

        [DataMember(Name = "description")]
        string Description { get; set; }

    }
}
