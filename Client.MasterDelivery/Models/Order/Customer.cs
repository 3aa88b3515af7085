using Newtonsoft.Json;

namespace Client.MasterDelivery.Models.Order
{
    /// <summary>
    /// The phone rule below is not enforced here; callers must pass 11 digits starting with 7 or 8.
    /// </summary>
    public class Customer
    {
        /// <summary>
        /// Имя
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }
        
        /// <summary>
        /// Телефон, только 11-значные номера, начинающиеся с 7 или 8 
        /// </summary>
        [JsonProperty("phone")]
        public string Phone { get; set; }
        
        /// <summary>
        /// Email
        /// </summary>
        [JsonProperty("email")]
        public string Email { get; set; }
    }
}
