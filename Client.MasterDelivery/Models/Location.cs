/*
 * Holds a pair of coordinates as doubles, used by courier tracking, the delivery address and place
 * records.
 */
using Newtonsoft.Json;

namespace Client.MasterDelivery.Models
{
    public class Location
    {
        /// <summary>
        /// Долгота
        /// </summary>
        [JsonProperty("longitude")]
        public double Longitude { get; set; }

        /// <summary>
        /// Широта
        /// </summary>
        [JsonProperty("latitude")]
        public double Latitude { get; set; }
    }
}
