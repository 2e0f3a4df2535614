/*
 * Builds a structured data type definition field by field and keeps its StructureType consistent
 * with the flags of the fields it holds. The AddField overload taking a ready field checks for
 * duplicates and flag conflicts, and it may promote the StructureType, for example from Structure
 * to StructureWithOptionalFields. The overload taking a StructureFieldDataType never promotes the
 * kind, so StructureType must be set first for that overload to accept optional fields. The
 * StructureType setter refuses a change that would leave existing fields with flags the new kind
 * forbids.
 */
using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
	public class GenericStructuredDataTypeDefinition : GenericDataTypeDefinition
	{
		public override BuiltInType BuiltInType
		{
			get { return BuiltInType.ExtensionObject; }
		}

		public GenericStructuredDataTypeDefinition()
		{
			m_fields = new List<GenericStructureField>();
		}

		public NodeId BinaryEncodingId { get; set; }
		public NodeId XmlEncodingId { get; set; }
		public NodeId JsonEncodingId { get; set; }

		// default = Structure
		private StructureType m_structureType;
		public StructureType StructureType
		{
			get { return m_structureType; }
			set
			{
				if (m_structureType == value)
				{
					return;
				}
				// The checks depend on the current kind. Leaving a subtyped kind for a kind
				// ordered up to Union fails while any field allows subtypes, and leaving
				// StructureWithOptionalFields fails while any field is optional.
				switch (m_structureType)
				{
					case StructureType.StructureWithSubtypedValues:
					case StructureType.UnionWithSubtypedValues:
						if (value > StructureType.Union)
						{
							break;
						}
						foreach (var field in m_fields)
						{
							if (field.AllowSubTypes)
							{
								throw new ArgumentException($"StructureType {value} not allowed. Field with AllowSubTypes exists.");
							}
						}
						break;
					case StructureType.StructureWithOptionalFields:
						foreach (var field in m_fields)
						{
							if (field.IsOptional)
							{
								throw new ArgumentException($"StructureType {value} not allowed. Optional fields exist.");
							}
						}
						break;
				}
				m_structureType = value;
			}
		}

		public GenericStructuredDataTypeDefinition SuperType { get; set; }

		private readonly List<GenericStructureField> m_fields;
		public IList<GenericStructureField> Fields
		{
			// Callers get a read-only wrapper, so fields can be added only through AddField and
			// its checks.
			get { return m_fields.AsReadOnly(); }
		}

		public string NamespaceUri { get; set; }

		public void AddField(GenericStructureField field)
		{
			if (field == null)
			{
				throw new ArgumentNullException(nameof(field));
			}
			if (field.IsOptional && field.AllowSubTypes)
			{
				throw new ArgumentException($"{nameof(field.IsOptional)} and {nameof(field.AllowSubTypes)} must not be set", nameof(field));
			}
			if (field.BuiltInType == BuiltInType.ExtensionObject &&
				field.DataTypeId != DataTypeIds.Structure && field.DataTypeId != DataTypeIds.Union &&
				field.DataType == null)
			{
				throw new ArgumentException("DataType is null", nameof(field));
			}

			CheckName(field.Name);

			// Fields promote the kind by writing the backing field directly, bypassing the
			// StructureType setter. An empty Structure given an optional field becomes
			// StructureWithOptionalFields, and after that a field allowing subtypes throws.
			switch (m_structureType)
			{
				case StructureType.Structure:
					if (field.IsOptional)
					{
						m_structureType = StructureType.StructureWithOptionalFields;
					}
					if (field.AllowSubTypes)
					{
						m_structureType = StructureType.StructureWithSubtypedValues;
					}
					break;
				case StructureType.StructureWithSubtypedValues:
					if (field.IsOptional)
					{
						throw new ArgumentException("Optional field is not allowed for StructureType.StructureWithSubtypedValues", nameof(field));
					}
					break;
				case StructureType.StructureWithOptionalFields:
					if (field.AllowSubTypes)
					{
						throw new ArgumentException("Field with AllowSubtypes = true is not allowed for StructureType.StructureWithOptionalFields", nameof(field));
					}
					break;
				case StructureType.Union:
					if (field.IsOptional)
					{
						throw new ArgumentException("Optional field is not allowed for StructureType.Union", nameof(field));
					}
					if (field.AllowSubTypes)
					{
						m_structureType = StructureType.UnionWithSubtypedValues;
					}
					break;
				case StructureType.UnionWithSubtypedValues:
					if (field.IsOptional)
					{
						throw new ArgumentException("Optional field is not allowed for StructureType.UnionWithSubtypedValues", nameof(field));
					}
					break;
			}

			m_fields.Add(field);
		}

		public void AddField(StructureFieldDataType field, GenericDataTypeDefinition dataType)
		{
			if (field == null)
			{
				throw new ArgumentNullException(nameof(field));
			}
			if (dataType == null)
			{
				throw new ArgumentNullException(nameof(dataType));
			}

			CheckName(field.Name);

			// The constructor's ValueRank setter throws an ArgumentException for an invalid rank
			// before anything is stored.
			var newField = new GenericStructureField(dataType, field.Name, field.ValueRank)
			{
				Description = field.Description,
				MaxStringLength = field.MaxStringLength,
			};
			// Incoming dimensions are copied only when their count equals a non-scalar rank.
			// Otherwise the field keeps the shape its rank produced (null, or all zeros) and the
			// mismatch is only logged as info; for example, rank 2 with dimensions [5] keeps [0,
			// 0].
			if (newField.ValueRank == ValueRanks.Scalar)
			{
				if (field.ArrayDimensions != null && field.ArrayDimensions.Count > 0 && TraceBase<TraceStackModuleInfo>.IncludeInfo)
				{
					TraceBase<TraceStackModuleInfo>.Info("Normalizing ArrayDimensions of " + Name + "." + newField.Name);
				}
			}
			else if (field.ArrayDimensions == null || field.ArrayDimensions.Count == 0 || field.ArrayDimensions.Count != newField.ValueRank)
			{
				if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
				{
					TraceBase<TraceStackModuleInfo>.Info("Normalizing ArrayDimensions of " + Name + "." + newField.Name);
				}
			}
			else
			{
				newField.ArrayDimensions = field.ArrayDimensions;
			}

			// The incoming IsOptional flag can stand for either field flag, matching the
			// conversion that reports subtyped fields as optional. The current StructureType
			// decides which flag it becomes, and plain Structure or Union rejects it.
			if (field.IsOptional)
			{
				switch (m_structureType)
				{
					case StructureType.StructureWithOptionalFields:
						newField.IsOptional = true;
						break;
					case StructureType.StructureWithSubtypedValues:
					case StructureType.UnionWithSubtypedValues:
						newField.AllowSubTypes = true;
						break;
					default:
						throw new ArgumentException($"Field {nameof(GenericStructureField.IsOptional)} = true not allowed for StructureType {m_structureType}");
				}
			}

			m_fields.Add(newField);
		}

		/// <summary>
		/// Names are compared with ordinal string equality in a linear scan, so each add costs time
		/// proportional to the field count, and a null name matches an existing null name.
		/// </summary>
		private void CheckName(string name)
		{
			foreach (var existingField in m_fields)
			{
				if (name == existingField.Name)
				{
					throw new ArgumentException($"Field with name {name} already exists");
				}
			}
		}
	}
}
