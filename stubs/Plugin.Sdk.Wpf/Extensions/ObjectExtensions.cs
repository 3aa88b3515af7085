// Stand-in for the maker's plug-in SDK: conversions.
using System;

namespace Plugin.Sdk.Extensions
{
    public static class ObjectExtensions
    {
        public static int ToInt(this decimal value, IFormatProvider provider) => Convert.ToInt32(value, provider);

        public static long ToLong(this decimal value, IFormatProvider provider) => Convert.ToInt64(value, provider);
    }
}
