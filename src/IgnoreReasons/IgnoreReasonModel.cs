/*
 * Ignore reason serialized by Json.NET in opt-in mode, so only the id and title marked
 * JsonProperty are written.
 */
using Newtonsoft.Json;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Interfaces;

namespace IgnoreReasons
{
    [JsonObject(MemberSerialization.OptIn)]
    internal class IgnoreReasonModel : IIgnoreReason
    {
        [JsonProperty(PropertyName = "id")]
        public byte Id { get; set; }
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }
    }
}
