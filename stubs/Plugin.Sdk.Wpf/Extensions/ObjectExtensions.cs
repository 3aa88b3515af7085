// Stand-in for the maker's plug-in SDK: conversions.
using System;
using Newtonsoft.Json;

namespace Plugin.Sdk.Extensions
{
    public static class ObjectExtensions
    {
        public static string ToJson(this object value, Formatting formatting = Formatting.None) =>
            JsonConvert.SerializeObject(value, formatting, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

        public static int ToInt(this decimal value, IFormatProvider provider) => Convert.ToInt32(value, provider);

        public static long ToLong(this decimal value, IFormatProvider provider) => Convert.ToInt64(value, provider);
    }
}
