/*
 * Serializable ignore-reason record implementing IIgnoreReason, keyed by a byte Id with a display
 * title.
 */
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Interfaces;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace App.IgnoreReasons
{
    internal class IgnoreReasonItem : IIgnoreReason
    {
        /// <summary>
        /// Being a byte, the key limits ids to the range 0–255.
        /// </summary>
        [DataMember(Name = "Id")]
        [Key]
        public byte Id { get; set; }
        [DataMember(Name = "Title")]
        public string Title { get; set; }
    }
}
