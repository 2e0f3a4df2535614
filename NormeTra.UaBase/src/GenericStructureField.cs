/*
 * Holds one field of a structured data type: its data type, its array shape and its field flags.
 * It converts implicitly into the two field descriptions a structure definition uses. The
 * ValueRank setter rebuilds ArrayDimensions so that its size follows the rank, and the
 * ArrayDimensions setter refuses a size that disagrees with the rank. IsOptional and AllowSubTypes
 * guard each other so that at most one is true, and the constructor sets at most one of them
 * through FieldBehavior.
 */
using System;

namespace NormeTra.UaBase
{
	public class GenericStructureField
	{
		/// <summary>
		/// Starts at Scalar, so when the constructor assigns a scalar rank the setter returns early
		/// and ArrayDimensions stays null.
		/// </summary>
		private int m_valueRank = ValueRanks.Scalar;
		private UInt32Collection m_arrayDimensions;
		private bool m_isOptional;
		private bool m_allowSubTypes;

		public enum FieldBehavior
		{
			Default,
			Optional,
			AllowSubtypes,
		}

		public GenericStructureField(GenericDataTypeDefinition dataType, string name, int valueRank = ValueRanks.Scalar, FieldBehavior fieldBehavior = FieldBehavior.Default)
		{
			if (dataType == null)
			{
				throw new ArgumentNullException(nameof(dataType));
			}
			if (name == null)
			{
				throw new ArgumentNullException(nameof(name));
			}

			DataType = dataType;
			Name = name;
			ValueRank = valueRank;

			// Default leaves both flags false, and each case sets only one flag, because the flag
			// setters throw if both would be true.
			switch (fieldBehavior)
			{
				case FieldBehavior.Optional:
					IsOptional = true;
					break;
				case FieldBehavior.AllowSubtypes:
					AllowSubTypes = true;
					break;
			}
		}

		public string Name { get; internal set; }
		public LocalizedText Description { get; internal set; }
		public GenericDataTypeDefinition DataType { get; private set; }

		public BuiltInType BuiltInType
		{
			get
			{
				if (DataType == null)
				{
					return BuiltInType.Null;
				}
				return DataType.BuiltInType;
			}
		}

		public NodeId DataTypeId
		{
			get => DataType == null ? NodeId.Null : DataType.DataTypeId;
		}

		public int ValueRank
		{
			get => m_valueRank;
			internal set
			{
				// An unchanged rank returns before ArrayDimensions is rebuilt, so dimensions set
				// earlier survive a repeated assignment of the same rank.
				if (m_valueRank == value)
				{
					return;
				}
				// Every rank below Scalar is refused, ScalarOrOneDimension included; Scalar and
				// ranks of zero or more pass.
				if (value == ValueRanks.ScalarOrOneDimension || value < ValueRanks.Scalar)
				{
					throw new ArgumentException($"{nameof(ValueRank)} not allowed.");
				}

				m_valueRank = value;
				if (m_valueRank == ValueRanks.Scalar)
				{
					m_arrayDimensions = null;
				}
				else
				{
					// Each new rank resets the dimensions to one zero per dimension: rank 2 gives
					// [0, 0], and rank 0 gives an empty collection.
					m_arrayDimensions = new UInt32Collection(m_valueRank);
					for (int i = 0; i < m_valueRank; i++)
					{
						m_arrayDimensions.Add(0);
					}
				}
			}
		}

		public UInt32Collection ArrayDimensions
		{
			get => m_arrayDimensions;
			set
			{
				bool isValueRankScalar = (m_valueRank == ValueRanks.Scalar);
				// Null or empty is accepted only for a scalar rank. Otherwise the count must equal
				// the rank, so rank 3 needs exactly three entries, and any non-empty collection
				// fails for a scalar field.
				if (value == null || value.Count == 0)
				{
					if (!isValueRankScalar)
					{
						throw new ArgumentException($"{nameof(ValueRank)} is scalar. {nameof(ArrayDimensions)} must be null or empty");
					}
				}
				else
				{
					if (m_valueRank != value.Count)
					{
						throw new ArgumentException($"{nameof(ValueRank)} is {m_valueRank}. {nameof(ArrayDimensions)} must have this size.");
					}
				}
				m_arrayDimensions = value;
			}
		}

		public UInt32 MaxStringLength { get; set; }

		public static implicit operator StructureFieldDataSettings(GenericStructureField field)
		{
			return new StructureFieldDataSettings {
				Name = field.Name,
				DataType = field.DataTypeId,
				ValueRank = field.ValueRank,
				Description = field.Description,
				IsOptional = field.IsOptional,
				AllowSubtypes = field.AllowSubTypes,
				ArrayDimensions = field.ArrayDimensions,
				MaxStringLength = field.MaxStringLength,
			};
		}

		/// <summary>
		/// The target type has no subtype flag, so a field that allows subtypes is reported as
		/// optional. The structure definition's second AddField maps this back according to its
		/// StructureType.
		/// </summary>
		public static implicit operator StructureFieldDataType(GenericStructureField field)
		{
			return new StructureFieldDataType {
				Name = field.Name,
				DataType = field.DataTypeId,
				ValueRank = field.ValueRank,
				Description = field.Description,
				IsOptional = field.IsOptional || field.AllowSubTypes,
				ArrayDimensions = field.ArrayDimensions,
				MaxStringLength = field.MaxStringLength
			};
		}

		public bool IsOptional
		{
			get => m_isOptional;
			internal set
			{
				if (AllowSubTypes && value)
				{
					throw new InvalidOperationException($"{nameof(IsOptional)} cannot be set to 'true' if {nameof(AllowSubTypes)} is 'true'");
				}
				m_isOptional = value;
			}
		}

		public bool AllowSubTypes
		{
			get => m_allowSubTypes;
			internal set
			{
				if (IsOptional && value)
				{
					throw new InvalidOperationException($"{nameof(AllowSubTypes)} cannot be set to 'true' if {nameof(IsOptional)} is 'true'");
				}
				m_allowSubTypes = value;
			}
		}
	}
}
