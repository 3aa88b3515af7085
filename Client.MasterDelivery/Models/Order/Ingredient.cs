/*
 * Describes one ingredient of an order product and sits in that product's ingredients list. The
 * price is a whole long and every code is kept as a string.
 */
using Newtonsoft.Json;

namespace Client.MasterDelivery.Models.Order
{
    public class Ingredient
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("price")]
        public long Price { get; set; }

        [JsonProperty("group_name")]
        public string GroupName { get; set; }
        
        [JsonProperty("vat_code")]
        public string VatCode { get; set; }
        
        [JsonProperty("rkeeper_code")]
        public string RkeeperCode { get; set; }
        
        [JsonProperty("external_id")]
        public string ExternalId { get; set; }
    }
}
