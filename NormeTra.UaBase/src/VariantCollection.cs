/*
 * List of Variant values that serializes as the UA ListOfVariant contract, with conversions to and
 * from arrays and a per-element clone. Both conversion operators turn a null input into an empty
 * result instead of null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using NormeTra.UaBase;
namespace NormeTra.UaBase
{
    [CollectionDataContract(Name="ListOfVariant", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="Variant")]
    public class VariantCollection : List<Variant>, System.ICloneable
    {
        public VariantCollection() : base() { }
        public VariantCollection(IEnumerable<Variant> values) : base(values) { }
        public VariantCollection(int capacity) : base(capacity) { }
        /// <summary>
        /// A null array yields an empty collection, so callers assigning arrays never get a null
        /// list.
        /// </summary>
        public static implicit operator VariantCollection(Variant[] values)
        {
            if (values != null)
            {
                return new VariantCollection(values);
            }
            return new VariantCollection();
        }
        public static explicit operator Variant[](VariantCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }
            return new Variant[0];
        }

        /// <summary>
        /// Pre-sizes the copy to Count and clones each element through its own Clone, so the new
        /// list does not hold the original Variant instances.
        /// </summary>
        public object Clone()
        {
            VariantCollection clone = new VariantCollection(Count);
            foreach (Variant value in this)
            {
                clone.Add((Variant)value.Clone());
            }
            return clone;
        }
    }
}
