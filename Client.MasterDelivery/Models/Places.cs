using System;
using Newtonsoft.Json;

namespace Client.MasterDelivery.Models
{
    /// <summary>
    /// Delivery point of a merchant. Location, Address, Name, Postcode, Email and Id have no
    /// JsonProperty and are matched by case-insensitive name. Numbers and bools missing from the
    /// JSON stay 0 or false, so IsBlocked false does not prove the field was sent. In WorkTimes,
    /// week_day runs from 0 for Monday to 6 for Sunday, unlike DayOfWeek, where Sunday is 0.
    /// Convert with ((int)day + 6) % 7 before comparing, so Monday 1 becomes 0 and Sunday 0 becomes
    /// 6.
    /// </summary>
    public class Places
    {
        /// <summary>
        /// <see cref="Location"/>
        /// </summary>
        public Location Location { get; set; }
        
        /// <summary>
        /// Идентификатор систме доставки
        /// </summary>
        [JsonProperty("merchant_id")]
        public Guid MerchantId { get; set; }
        
        /// <summary>
        /// Идентификатор точки на стороне заказчика
        /// </summary>
        [JsonProperty("merchant_place_id")]
        public string MerchantPlaceId { get; set; }
        
        /// <summary>
        /// Адрес
        /// </summary>
        public string Address { get; set; }
        
        /// <summary>
        /// Имя
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// Id города
        /// </summary>
        [JsonProperty("city_id")]
        public int CityId { get; set; }
        
        /// <summary>
        /// Почтовый индекс
        /// </summary>
        public string Postcode { get; set; }
        
        /// <summary>
        /// Email
        /// </summary>
        public string Email { get; set; }
        
        /// <summary>
        /// Количество заказов в одном маршруте
        /// </summary>
        [JsonProperty("orders_num_in_group")]
        public int OrdersNumInGroup { get; set; }
        
        /// <summary>
        /// Тип точки
        /// </summary>
        [JsonProperty("type_place")]
        public string TypePlace { get; set; }
        
        /// <summary>
        /// Идентификатор созданной точки
        /// </summary>
        public Guid Id { get; set; }
        
        /// <summary>
        /// Заблокирована
        /// </summary>
        [JsonProperty("is_blocked")]
        public bool IsBlocked { get; set; }
        
        /// <summary>
        /// Информация о блокировке
        /// </summary>
        [JsonProperty("block_info")]
        public string BlockInfo { get; set; }
        
        /// <summary>
        /// Информация о замедлении
        /// </summary>
        [JsonProperty("delay_info")]
        public string DelayInfo { get; set; }
        
        /// <summary>
        /// Время работы
        /// </summary>
        [JsonProperty("work_times")]
        public WorkTimes WorkTimes { get; set; }
    }
}
