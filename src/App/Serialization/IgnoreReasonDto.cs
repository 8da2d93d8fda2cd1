/*
 * Json.NET form of the IIgnoreReason shape, mapping Id and Title to lowercase JSON keys.
 */
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Interfaces;
using Newtonsoft.Json;

namespace App.Serialization
{
    [JsonObject]
    internal class IgnoreReasonDto : IIgnoreReason
    {
        /// <summary>
        /// Being a byte, the id is capped at 255.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public byte Id { get; set; }
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }
    }
}
