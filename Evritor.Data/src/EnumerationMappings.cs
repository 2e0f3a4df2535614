/*
 * Maps a raw byte to the matching enum member, or to the member named Unknown when undefined.
 */
using System;

namespace Evritor.Data
{
    public class EnumerationMappings
    {
        public T GetEnumFor<T>(byte value)
        {
            return Enum.IsDefined(typeof(T), (int)value)
                ? (T)Enum.ToObject(typeof(T), value)
                : (T)Enum.Parse(typeof(T), "Unknown");
        }
    }
}
