/*
 * Pairs a catalog hardware model with the confidence of that match, serialized under the names
 * confidence and hardwareModel.
 */
using System.Runtime.Serialization;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Models.Catalog.Hardware
{
    [DataContract]
    public class HardwareModelMatch
    {
        /// <summary>
        /// Match confidence
        /// </summary>
        [DataMember(Name = "confidence")]
        public short Confidence { get; set; }
        
        /// <summary>
        /// Hardware model
        /// </summary>
        [DataMember(Name = "hardwareModel")]
        public HardwareModel Model { get; set; }

        public HardwareModelMatch()
        {

        }
    }
}
