/*
 * Serializes any object to JSON with Newtonsoft, leaving out null properties. A null value gives
 * the text "null", and output is compact unless a formatting is passed.
 */
using Newtonsoft.Json;

namespace Client.MasterDelivery.Extensions
{
    public static class ObjectExtension
    {
        public static string ToJson(this object value, Formatting formatting = Formatting.None)
        {
            var config = new JsonSerializerSettings
                {Formatting = formatting, NullValueHandling = NullValueHandling.Ignore};

            return JsonConvert.SerializeObject(value, config);
        }
    }
}
