using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region FilterOperand Class
	/// <summary>
	/// The FilterOperand structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class FilterOperand : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public FilterOperand()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
		}
		#endregion

		#region Public Properties
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns the number of operands the filter operator takes (OPC UA Part 4, FilterOperator
		/// table); -1 when the count is variable (InList: two or more), 0 for an unknown operator.
		/// </summary>
		public static int GetOperandCount(FilterOperator filterOperator)
		{
			switch (filterOperator)
			{
				case FilterOperator.IsNull:
				case FilterOperator.Not:
				case FilterOperator.InView:
				case FilterOperator.OfType:
					return 1;

				case FilterOperator.Equals:
				case FilterOperator.GreaterThan:
				case FilterOperator.LessThan:
				case FilterOperator.GreaterThanOrEqual:
				case FilterOperator.LessThanOrEqual:
				case FilterOperator.Like:
				case FilterOperator.And:
				case FilterOperator.Or:
				case FilterOperator.Cast:
				case FilterOperator.BitwiseAnd:
				case FilterOperator.BitwiseOr:
					return 2;

				case FilterOperator.Between:
					return 3;

				case FilterOperator.RelatedTo:
					return 6;

				case FilterOperator.InList:
					return -1;
			}

			return 0;
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for FilterOperand.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.FilterOperand; } }

		/// <summary>
		/// The BinaryEncodingId for FilterOperand.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.FilterOperand_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for FilterOperand.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.FilterOperand_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			FilterOperand value = encodeable as FilterOperand;

			if (value == null)
			{
				return false;
			}

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			FilterOperand clone = (FilterOperand)this.MemberwiseClone();
			return clone;
		}
		#endregion
	}
	#endregion
}
