using System;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
	#region OptimizedOperand Class

	/// <summary>
	/// Stores an optimized form of an operand.
	/// </summary>
	internal class OptimizedOperand
	{
		/// <summary>
		/// Constructs a new instance.
		/// </summary>
		public OptimizedOperand(NodeId typeDefinitionId, string browsePath)
		{
			TypeDefinitionId = typeDefinitionId;
			BrowsePath = browsePath;
		}

		/// <summary>
		/// Gets or sets the handle.
		/// </summary>
		public int Handle { get; set; }

		/// <summary>
		/// Gets or sets the type definition id.
		/// </summary>
		public NodeId TypeDefinitionId { get; set; }

		/// <summary>
		/// Gets or sets the browse path.
		/// </summary>
		public string BrowsePath { get; set; }

		/// <summary>
		/// Gets or sets the attribute id.
		/// </summary>
		public uint AttributeId { get; set; }

		/// <summary>
		/// Gets or sets the index range.
		/// </summary>
		public NumericRange IndexRange { get; set; }

		/// <summary>
		/// Checks whether the object is an operand with the same type definition and browse path.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (Object.ReferenceEquals(this, obj))
			{
				return true;
			}

			var operand = obj as OptimizedOperand;

			if (operand == null)
			{
				return false;
			}

			// Two operands with the same type and path are equal even when their handles differ,
			// so a dictionary keyed by operand keeps only the first handle.
			if (operand.TypeDefinitionId != TypeDefinitionId)
			{
				return false;
			}
			
			if (operand.BrowsePath != BrowsePath)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns a hashcode for the operand.
		/// </summary>
		public override int GetHashCode()
		{
			// Equality uses only TypeDefinitionId and BrowsePath, so the hash must use only those
			// two as well; Handle, AttributeId and IndexRange are left out of both on purpose.
			int hashCode = 0;

			// A null type definition or an empty browse path adds nothing, so an operand with
			// neither hashes to zero and falls back on Equals.
			if (!NodeId.IsNull(TypeDefinitionId))
			{
				hashCode += TypeDefinitionId.GetHashCode();
			}

			if (!String.IsNullOrEmpty(BrowsePath))
			{
				hashCode += BrowsePath.GetHashCode();
			}

			return hashCode;
		}
	}
	#endregion
}
