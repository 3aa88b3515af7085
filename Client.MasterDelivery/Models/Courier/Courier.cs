using System;
using Newtonsoft.Json;

namespace Client.MasterDelivery.Models.Courier
{
    /// <summary>
    /// Courier assigned to an order. Fields with JsonProperty use snake_case wire names. Location,
    /// Passport and Vehicle have none, so Json.NET reads them by case-insensitive name match and
    /// writes them with their C# names, e.g. "Location". Passport's Series and Number follow the
    /// same rule. The class shares its name with its namespace, so outside code may need to qualify
    /// it.
    /// </summary>
    public class Courier
    {
        /// <summary>
        /// Id заказа
        /// </summary>
        [JsonProperty("order_id")]
        public Guid OrderId { get; set; }

        /// <summary>
        /// Id курьера
        /// </summary>
        [JsonProperty("courier_id")]
        public Guid CourierId { get; set; }

        /// <summary>
        /// Статус управляемого заказа
        /// </summary>
        [JsonProperty("order_status")]
        public string OrderStatus { get; set; }

        /// <summary>
        /// Имя курьера, обслуживающего заказ
        /// </summary>
        [JsonProperty("courier_name")]
        public string CourierName { get; set; }

        /// <summary>
        /// Номер телефона курьера, обслуживающего заказ
        /// </summary>
        [JsonProperty("phone_number")]
        public string PhoneNumber { get; set; }

        /// <summary>
        /// <see cref="Location"/>
        /// </summary>
        public Location Location { get; set; }

        /// <summary>
        /// <see cref="Passport"/>
        /// </summary>
        public Passport Passport { get; set; }
        
        /// <summary>
        /// <see cref="Vehicle"/>
        /// </summary>
        public Vehicle Vehicle { get; set; }
    }

    /// <summary>
    /// Паспортные данные
    /// </summary>
    public class Passport
    {
        /// <summary>
        /// Серия
        /// </summary>
        public string Series { get; set; }

        /// <summary>
        /// Номер
        /// </summary>
        public string Number { get; set; }

    }

    /// <summary>
    /// Транспортное средство
    /// </summary>
    public class Vehicle
    {
        /// <summary>
        /// Регистрационный знак ТС
        /// </summary>
        [JsonProperty("license_plate")]
        public string LicensePlate { get; set; }

        /// <summary>
        /// Модель ТС
        /// </summary>
        [JsonProperty("model")]
        public string Model { get; set; }
    }
}
