using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
	public abstract partial class BaseGenericEncodeableObject
	{
		/// <summary>
		/// Writes a field with more than one dimension: the dimensions as an Int32 array, then
		/// every element in row-major order without a count (their number is the product of the
		/// dimensions). A null value is written as a null dimensions array.
		/// </summary>
		void EncodeMatrixField(IEncoder encoder, GenericStructureField field, ref Variant value)
		{
			Matrix matrix = value.Value as Matrix;

			if (matrix == null && value.Value is Array array)
			{
				matrix = new Matrix(array, field.BuiltInType);
			}

			if (matrix == null)
			{
				encoder.WriteInt32Array(field.Name, null);
				return;
			}

			encoder.WriteInt32Array(field.Name, matrix.Dimensions);

			TypeInfo elementType = new TypeInfo(value.TypeInfo.BuiltInType, ValueRanks.Scalar);

			foreach (object element in matrix.Elements)
			{
				Variant elementValue = new Variant(element, elementType);
				EncodeScalarField(encoder, field, ref elementValue);
			}
		}

		/// <summary>
		/// Reads a field with more than one dimension, written by EncodeMatrixField, into a Matrix.
		/// </summary>
		void DecodeMatrixField(IDecoder decoder, GenericStructureField field, ref Variant value)
		{
			Int32Collection dimensions = decoder.ReadInt32Array(field.Name);

			if (dimensions == null || dimensions.Count == 0)
			{
				value = Variant.Null;
				return;
			}

			long length = 1;

			foreach (int dimension in dimensions)
			{
				if (dimension < 0)
				{
					throw new StatusException(StatusCodes.BadDecodingError, "The field {0} has a negative dimension.", field.Name);
				}

				length *= dimension;
			}

			if (decoder.Context != null && decoder.Context.MaxArrayLength > 0 && length > decoder.Context.MaxArrayLength)
			{
				throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "MaxArrayLength {0} < {1}", decoder.Context.MaxArrayLength, length);
			}

			List<object> elements = new List<object>((int)length);

			for (long ii = 0; ii < length; ii++)
			{
				Variant elementValue = Variant.Null;
				DecodeScalarField(decoder, field, ref elementValue);
				elements.Add(elementValue.Value);
			}

			BuiltInType builtInType = (elements.Count > 0 && elements[0] != null) ? TypeInfo.Construct(elements[0]).BuiltInType : field.BuiltInType;

			if (builtInType == BuiltInType.Null || builtInType == BuiltInType.Enumeration)
			{
				builtInType = (field.BuiltInType == BuiltInType.Enumeration) ? BuiltInType.Int32 : field.BuiltInType;
			}

			Array values = TypeUtils.CreateArray(builtInType, new int[] { elements.Count });

			for (int ii = 0; ii < elements.Count; ii++)
			{
				values.SetValue(elements[ii], ii);
			}

			value = new Variant(new Matrix(values, builtInType, dimensions.ToArray()), new TypeInfo(builtInType, dimensions.Count));
		}
	}
}
