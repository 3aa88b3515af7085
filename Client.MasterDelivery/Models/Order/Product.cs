using System.Collections.Generic;
using Newtonsoft.Json;

namespace Client.MasterDelivery.Models.Order
{
    public class Product
    {
        /// <summary>
        /// Json.NET builds this through the constructor, matching name, quantity and price by
        /// parameter name. A total_price in the input has no setter to land in and is recomputed.
        /// </summary>
        public Product(string name, int quantity, long price)
        {
            Name = name;
            Quantity = quantity;
            Price = price;
            // Computed once here, since the getters have no setters: price 15000 kopecks ×
            // quantity 3 gives 45000. In the default unchecked context, overflow wraps without an
            // error.
            TotalPrice = Price * Quantity;
        }

        /// <summary>
        /// Название продукта
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; }

        /// <summary>
        /// Количество
        /// </summary>
        [JsonProperty("quantity")]
        public int Quantity { get; }

        /// <summary>
        /// Стоимость единицы (в копейках)
        /// </summary>
        [JsonProperty("price")]
        public long Price { get; }

        /// <summary>
        /// Итоговая стоимость позиции с учётом кол-ва (в копейках)
        /// </summary>
        [JsonProperty("total_price")]
        public long TotalPrice { get; }

        /// <summary>
        /// Ставка налога, который резидент РФ выбирает по производимому продукту
        /// </summary>
        [JsonProperty("vat_code")]
        public string VatCode { get; set; }
        
        /// <summary>
        /// Артикул продукта при расчете в R-keeper
        /// </summary>
        [JsonProperty("rkeeper_code")]
        public string RkeeperCode { get; set; }
        
        /// <summary>
        /// Уникальный идентификатор позиции, полученный от мерчанта
        /// </summary>
        [JsonProperty("external_id")]
        public string ExternalId { get; set; }
        
        /// <summary>
        /// Список ингредиентов
        /// </summary>
        [JsonProperty("ingredients")]
        public ICollection<Ingredient> Ingredients { get; set; }
    }
}
