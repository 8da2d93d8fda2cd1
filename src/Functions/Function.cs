/*
 * Describes a function by an optional id plus optional title and description text.
 */
namespace Functions
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    internal class Function
    {

        /// <summary>
        /// Marked [Key] yet nullable, so a record can exist without an id value.
        /// </summary>
        [DataMember(Name = "FunctionId")]
        [Key]
        public Guid? FunctionId { get; set; }

        [DataMember(Name = "Title")]
        public string? Title { get; set; }

        [DataMember(Name = "Description")]
        public string? Description { get; set; }

    }
}
