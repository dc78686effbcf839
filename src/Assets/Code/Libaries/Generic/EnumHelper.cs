using System;

namespace Assets.Code.Libaries.Generic
{
    public static class EnumHelper
    {
        /// <summary>
        /// The member of T with this name; an unknown name throws.
        /// </summary>
        public static T FromString<T>(string value) where T : struct
        {
            return (T)Enum.Parse(typeof(T), value);
        }
    }
}
