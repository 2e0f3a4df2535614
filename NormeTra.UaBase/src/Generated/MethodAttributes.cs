using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region MethodAttributes Class
	/// <summary>
	/// The MethodAttributes structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class MethodAttributes : NodeAttributes
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public MethodAttributes()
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
			m_executable = false;
			m_userExecutable = false;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Executable.
		/// </summary>
		[DataMember(Name = "Executable", IsRequired = false, Order = 1)]
		public bool Executable
		{
			get { return m_executable; }
			set { m_executable = value; }
		}

		/// <summary>
		/// The UserExecutable.
		/// </summary>
		[DataMember(Name = "UserExecutable", IsRequired = false, Order = 2)]
		public bool UserExecutable
		{
			get { return m_userExecutable; }
			set { m_userExecutable = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for MethodAttributes.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.MethodAttributes; } }

		/// <summary>
		/// The BinaryEncodingId for MethodAttributes.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.MethodAttributes_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for MethodAttributes.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.MethodAttributes_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteBoolean("Executable", Executable);
			encoder.WriteBoolean("UserExecutable", UserExecutable);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Executable = decoder.ReadBoolean("Executable");
			UserExecutable = decoder.ReadBoolean("UserExecutable");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			MethodAttributes value = encodeable as MethodAttributes;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_executable, value.m_executable)) return false;
			if (!TypeUtils.IsEqual(m_userExecutable, value.m_userExecutable)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			MethodAttributes clone = (MethodAttributes)base.Clone();

			clone.m_executable = (bool)TypeUtils.Clone(m_executable);
			clone.m_userExecutable = (bool)TypeUtils.Clone(m_userExecutable);

			return clone;
		}
		#endregion

		#region Private Fields
		private bool m_executable;
		private bool m_userExecutable;
		#endregion
	}
	#endregion
}
