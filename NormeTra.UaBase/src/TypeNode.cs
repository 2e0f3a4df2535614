using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region TypeNode Class
	/// <summary>
	/// <para>
	/// A type definition node in the address space.
	/// </para>
	/// <para>
	/// The possible types for this node are:
	/// <list type="bullet">
	/// <item>
	/// <description><see cref="VariableTypeNode"/> or</description>
	/// </item>
	/// <item>
	/// <description><see cref="ObjectTypeNode"/>.</description>
	/// </item>
	/// </list>
	/// </para>
	/// </summary>
	[DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class TypeNode : Node, IFormattable
	{
		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public TypeNode()
		{
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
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

		/// <summary>
		/// The NodeId of the supertype.
		/// </summary>
		public NodeId SuperTypeId { get; set; }

		/// <summary>
		/// The identifier for the DataType node which defines the type XML encoding for the node.
		/// </summary>
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.TypeNode; }
		}

		/// <summary>
		/// The identifier for the ObjectType node which defines the type binary encoding for the node.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.TypeNode_Encoding_DefaultBinary; }
		}

		/// <summary>
		/// The identifier for the ObjectType node which defines the type  XML encoding for the node.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.TypeNode_Encoding_DefaultXml; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// Encodes the object during serialization.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object during deserialization.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if two objects are equal.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			TypeNode value = encodeable as TypeNode;

			if (value == null)
			{
				return false;
			}
						if (!base.IsEqual(encodeable)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			return (TypeNode)base.Clone();
		}
		#endregion
	}
	#endregion
}
