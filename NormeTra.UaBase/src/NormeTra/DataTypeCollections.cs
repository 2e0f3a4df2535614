/*
 * Six element types are wrapped in list classes that all follow one pattern. Each derives from
 * List of its element type and maps to a ListOf collection contract in the OPC UA types namespace.
 * Each converts to and from plain arrays and copies itself by passing every element through
 * TypeUtils.Clone. Data enters through the constructors or the implicit array conversion and
 * leaves through the explicit array conversion or Clone. The classes share no state, and no call
 * order is required beyond the usual List rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
namespace NormeTra
{
namespace UaBase
{
/// <summary>
/// The contract Name and ItemName set the list and element names used by DataContractSerializer,
/// not the C# type names, so renaming this class leaves the serialized form unchanged.
/// </summary>
[CollectionDataContract(Name="ListOfDataSetFieldFlags", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="DataSetFieldFlags")]
public class DataSetFieldFlagsCollection : List<DataSetFieldFlags>, ICloneable
{
#region Constructors
/// <remarks />
public DataSetFieldFlagsCollection() {}
/// <remarks />
public DataSetFieldFlagsCollection(int capacity) : base(capacity) {}
/// <remarks />
public DataSetFieldFlagsCollection(IEnumerable<DataSetFieldFlags> collection) : base(collection) {}
#endregion
#region Static Operators
/// <remarks />
public static implicit operator DataSetFieldFlagsCollection(DataSetFieldFlags[] values)
{
// A null array becomes an empty collection rather than null, so callers can use the result of an
// assignment from an array without a null check. The List constructor copies the elements, so
// later writes to the array do not reach the collection.
if (values != null)
{
return new DataSetFieldFlagsCollection(values);
}
return new DataSetFieldFlagsCollection();
}
/// <remarks />
public static explicit operator DataSetFieldFlags[](DataSetFieldFlagsCollection values)
{
// This conversion keeps null as null, so the two operators are not symmetric: a null array
// converted to a collection and back gives an empty array, not null.
if (values != null)
{
return values.ToArray();
}
return null;
}
#endregion
#region ICloneable Members
/// <summary>
/// Creates a deep copy of the collection.
/// </summary>
public object Clone()
{
// Pre-sizing with Count avoids regrowth while adding. An empty source gives an empty clone with
// zero capacity.
DataSetFieldFlagsCollection clone = new DataSetFieldFlagsCollection(this.Count);
for (int ii = 0; ii < this.Count; ii++)
{
// Each element goes through TypeUtils.Clone and is cast back to the element type, so how deep the
// copy goes depends on what that method does for this type. The new list itself is never shared
// with the original.
clone.Add((DataSetFieldFlags)TypeUtils.Clone(this[ii]));
}
// The clone is returned as object to satisfy ICloneable, so callers must cast it back to
// DataSetFieldFlagsCollection.
return clone;
}
#endregion
}
}
namespace UaBase
{
/// <summary>
/// This class follows the same pattern as the flags collection above, with a contract name of
/// ListOfAccessLevelExType and items named AccessLevelExType.
/// </summary>
[CollectionDataContract(Name="ListOfAccessLevelExType", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="AccessLevelExType")]
public class AccessLevelExTypeCollection : List<AccessLevelExType>, ICloneable
{
#region Constructors
/// <remarks />
public AccessLevelExTypeCollection() {}
/// <remarks />
public AccessLevelExTypeCollection(int capacity) : base(capacity) {}
/// <remarks />
public AccessLevelExTypeCollection(IEnumerable<AccessLevelExType> collection) : base(collection) {}
#endregion
#region Static Operators
/// <remarks />
public static implicit operator AccessLevelExTypeCollection(AccessLevelExType[] values)
{
// A null input yields an empty list, never null.
if (values != null)
{
return new AccessLevelExTypeCollection(values);
}
return new AccessLevelExTypeCollection();
}
/// <remarks />
public static explicit operator AccessLevelExType[](AccessLevelExTypeCollection values)
{
// A null collection converts to a null array, not an empty one.
if (values != null)
{
return values.ToArray();
}
return null;
}
#endregion
#region ICloneable Members
/// <summary>
/// Creates a deep copy of the collection.
/// </summary>
public object Clone()
{
AccessLevelExTypeCollection clone = new AccessLevelExTypeCollection(this.Count);
for (int ii = 0; ii < this.Count; ii++)
{
// Elements are copied one by one through TypeUtils.Clone, which keeps the original order.
clone.Add((AccessLevelExType)TypeUtils.Clone(this[ii]));
}
return clone;
}
#endregion
}
}
namespace UaBase
{
/// <summary>
/// This class follows the same pattern, for AttributeWriteMask elements.
/// </summary>
[CollectionDataContract(Name="ListOfAttributeWriteMask", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="AttributeWriteMask")]
public class AttributeWriteMaskCollection : List<AttributeWriteMask>, ICloneable
{
#region Constructors
/// <remarks />
public AttributeWriteMaskCollection() {}
/// <remarks />
public AttributeWriteMaskCollection(int capacity) : base(capacity) {}
/// <remarks />
public AttributeWriteMaskCollection(IEnumerable<AttributeWriteMask> collection) : base(collection) {}
#endregion
#region Static Operators
/// <remarks />
public static implicit operator AttributeWriteMaskCollection(AttributeWriteMask[] values)
{
// A null array maps to an empty collection, matching the other implicit operators.
if (values != null)
{
return new AttributeWriteMaskCollection(values);
}
return new AttributeWriteMaskCollection();
}
/// <remarks />
public static explicit operator AttributeWriteMask[](AttributeWriteMaskCollection values)
{
if (values != null)
{
return values.ToArray();
}
return null;
}
#endregion
#region ICloneable Members
/// <summary>
/// Creates a deep copy of the collection.
/// </summary>
public object Clone()
{
AttributeWriteMaskCollection clone = new AttributeWriteMaskCollection(this.Count);
for (int ii = 0; ii < this.Count; ii++)
{
// The cast back to AttributeWriteMask assumes TypeUtils.Clone returns a value of that type.
clone.Add((AttributeWriteMask)TypeUtils.Clone(this[ii]));
}
return clone;
}
#endregion
}
}
namespace UaBase
{
/// <summary>
/// Here the C# names carry a DataType suffix that the contract names drop. Serialized data uses
/// ListOfPermissionType and PermissionType, while code uses PermissionTypeDataType.
/// </summary>
[CollectionDataContract(Name="ListOfPermissionType", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="PermissionType")]
public class PermissionTypeDataTypeCollection : List<PermissionTypeDataType>, ICloneable
{
#region Constructors
/// <remarks />
public PermissionTypeDataTypeCollection() {}
/// <remarks />
public PermissionTypeDataTypeCollection(int capacity) : base(capacity) {}
/// <remarks />
public PermissionTypeDataTypeCollection(IEnumerable<PermissionTypeDataType> collection) : base(collection) {}
#endregion
#region Static Operators
/// <remarks />
public static implicit operator PermissionTypeDataTypeCollection(PermissionTypeDataType[] values)
{
if (values != null)
{
return new PermissionTypeDataTypeCollection(values);
}
return new PermissionTypeDataTypeCollection();
}
/// <remarks />
public static explicit operator PermissionTypeDataType[](PermissionTypeDataTypeCollection values)
{
if (values != null)
{
return values.ToArray();
}
return null;
}
#endregion
#region ICloneable Members
/// <summary>
/// Creates a deep copy of the collection.
/// </summary>
public object Clone()
{
PermissionTypeDataTypeCollection clone = new PermissionTypeDataTypeCollection(this.Count);
for (int ii = 0; ii < this.Count; ii++)
{
// Each copied element is added in source order, so indexes match between the original and the
// clone.
clone.Add((PermissionTypeDataType)TypeUtils.Clone(this[ii]));
}
return clone;
}
#endregion
}
}
namespace UaBase
{
/// <summary>
/// This class follows the same pattern, for TrustListValidationOptions elements.
/// </summary>
[CollectionDataContract(Name="ListOfTrustListValidationOptions", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="TrustListValidationOptions")]
public class TrustListValidationOptionsCollection : List<TrustListValidationOptions>, ICloneable
{
#region Constructors
/// <remarks />
public TrustListValidationOptionsCollection() {}
/// <remarks />
public TrustListValidationOptionsCollection(int capacity) : base(capacity) {}
/// <remarks />
public TrustListValidationOptionsCollection(IEnumerable<TrustListValidationOptions> collection) : base(collection) {}
#endregion
#region Static Operators
/// <remarks />
public static implicit operator TrustListValidationOptionsCollection(TrustListValidationOptions[] values)
{
// A null input yields an empty collection, so the result of this conversion is never null.
if (values != null)
{
return new TrustListValidationOptionsCollection(values);
}
return new TrustListValidationOptionsCollection();
}
/// <remarks />
public static explicit operator TrustListValidationOptions[](TrustListValidationOptionsCollection values)
{
if (values != null)
{
return values.ToArray();
}
return null;
}
#endregion
#region ICloneable Members
/// <summary>
/// Creates a deep copy of the collection.
/// </summary>
public object Clone()
{
TrustListValidationOptionsCollection clone = new TrustListValidationOptionsCollection(this.Count);
for (int ii = 0; ii < this.Count; ii++)
{
// The copy depth of each option value depends on TypeUtils.Clone.
clone.Add((TrustListValidationOptions)TypeUtils.Clone(this[ii]));
}
return clone;
}
#endregion
}
}
namespace UaBase
{
/// <summary>
/// This class follows the same pattern but holds request objects rather than flag values, so the
/// per-element copy in Clone matters more here.
/// </summary>
[CollectionDataContract(Name="ListOfActivateSessionRequest", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="ActivateSessionRequest")]
public class ActivateSessionRequestCollection : List<ActivateSessionRequest>, ICloneable
{
#region Constructors
/// <remarks />
public ActivateSessionRequestCollection() {}
/// <remarks />
public ActivateSessionRequestCollection(int capacity) : base(capacity) {}
/// <remarks />
public ActivateSessionRequestCollection(IEnumerable<ActivateSessionRequest> collection) : base(collection) {}
#endregion
#region Static Operators
/// <remarks />
public static implicit operator ActivateSessionRequestCollection(ActivateSessionRequest[] values)
{
if (values != null)
{
return new ActivateSessionRequestCollection(values);
}
return new ActivateSessionRequestCollection();
}
/// <remarks />
public static explicit operator ActivateSessionRequest[](ActivateSessionRequestCollection values)
{
if (values != null)
{
// ToArray returns a new array, so changes to that array do not alter this collection.
return values.ToArray();
}
return null;
}
#endregion
#region ICloneable Members
/// <summary>
/// Creates a deep copy of the collection.
/// </summary>
public object Clone()
{
ActivateSessionRequestCollection clone = new ActivateSessionRequestCollection(this.Count);
for (int ii = 0; ii < this.Count; ii++)
{
// Each request is passed through TypeUtils.Clone, so whether its nested fields are shared with the
// original depends on that method.
clone.Add((ActivateSessionRequest)TypeUtils.Clone(this[ii]));
}
return clone;
}
#endregion
}
}
}
