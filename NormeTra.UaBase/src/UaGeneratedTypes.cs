namespace NormeTra.UaBase
{
	/// <summary>
	/// Describes a linear conversion using addends, a multiplicand and a divisor.
	/// </summary>
	[global::System.Runtime.Serialization.DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class LinearConversionDataType : IEncodeable, System.ICloneable
	{
		#region Private Fields
		private float m_initialAddend;
		private float m_multiplicand;
		private float m_divisor;
		private float m_finalAddend;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public LinearConversionDataType()
		{
			Initialize();
		}

		/// <summary>
		/// The data contract serializer does not run constructors, so this hook sets the fields to
		/// their defaults before any member is read; a member missing from the stream then keeps
		/// the default.
		/// </summary>
		[global::System.Runtime.Serialization.OnDeserializing]
		private void Initialize(global::System.Runtime.Serialization.StreamingContext context)
		{
			Initialize();
		}
		
		/// <summary>
		/// All four values start at zero, so a default instance has a zero divisor; a caller that
		/// divides by Divisor gets infinity or NaN for float values unless a divisor is set first.
		/// </summary>
		private void Initialize()
		{
			m_initialAddend = 0F;
			m_multiplicand = 0F;
			m_divisor = 0F;
			m_finalAddend = 0F;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// A value added before applying the multiplicand.
		/// </summary>
		[global::System.Runtime.Serialization.DataMember(Name=@"InitialAddend", IsRequired=false, Order=1)]
		public float InitialAddend
		{
			get { return m_initialAddend;  }
			set { m_initialAddend = value; }
		}

		/// <summary>
		/// A multiplicative factor applied after the initial addend.
		/// </summary>
		[global::System.Runtime.Serialization.DataMember(Name=@"Multiplicand", IsRequired=false, Order=2)]
		public float Multiplicand
		{
			get { return m_multiplicand;  }
			set { m_multiplicand = value; }
		}

		/// <summary>
		/// A divisor applied after the multiplication.
		/// </summary>
		[global::System.Runtime.Serialization.DataMember(Name=@"Divisor", IsRequired=false, Order=3)]
		public float Divisor
		{
			get { return m_divisor;  }
			set { m_divisor = value; }
		}

		/// <summary>
		/// A value added after the division.
		/// </summary>
		[global::System.Runtime.Serialization.DataMember(Name=@"FinalAddend", IsRequired=false, Order=4)]
		public float FinalAddend
		{
			get { return m_finalAddend;  }
			set { m_finalAddend = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// Gets the id used to identify the type in the XML and Binary encodings.
		/// </summary>
		public virtual ExpandedNodeId TypeId
		{
			// This id names the data type itself, while the two ids below name its binary and XML
			// encodings; a decoder chooses the type by the encoding id it finds.
			get { return DataTypeIds.LinearConversionDataType; }
		}

		/// <summary>
		/// Gets the id used to identify the type in the Binary encoding
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.LinearConversionDataType_Encoding_DefaultBinary; }
		}

		/// <summary>
		/// Gets the id used to identify the type in the XML encoding
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.LinearConversionDataType_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object using the specified encoder.
		/// </summary>
		/// <param name="encoder">The encoder to use.</param>
		public virtual void Encode(IEncoder encoder)
		{
			// The push and pop must stay paired so that the field names are written inside the
			// types namespace and the encoder's namespace stack is left as it was found.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Fields are written in the same order as the DataMember Order values (1 to 4); the
			// binary form has no field names, so Decode must read them in this exact order.
			encoder.WriteFloat("InitialAddend", InitialAddend);
			encoder.WriteFloat("Multiplicand", Multiplicand);
			encoder.WriteFloat("Divisor", Divisor);
			encoder.WriteFloat("FinalAddend", FinalAddend);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object using the specified decoder.
		/// </summary>
		/// <param name="decoder">The decoder to use.</param>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The reads must keep the order used by Encode, because the binary decoder maps values
			// by position, not by name.
			InitialAddend = decoder.ReadFloat("InitialAddend");
			Multiplicand = decoder.ReadFloat("Multiplicand");
			Divisor = decoder.ReadFloat("Divisor");
			FinalAddend = decoder.ReadFloat("FinalAddend");

			decoder.PopNamespace();
		}
		
		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <param name="encodeable">The obj.</param>
		/// <returns>
		/// 	<c>true</c> if the specified encodeable is equal; otherwise, <c>false</c>.
		/// </returns>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// Comparing an instance with itself returns true before any field is checked.
			if (object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			// An argument of another type, or null, fails this cast and yields false.
			LinearConversionDataType value = encodeable as LinearConversionDataType;
			
			if (value == null)
			{
				return false;
			}

			// Each field is compared with TypeUtils.IsEqual; the first mismatch ends the
			// comparison.
			if (!TypeUtils.IsEqual(m_initialAddend, value.m_initialAddend)) return false;
			if (!TypeUtils.IsEqual(m_multiplicand, value.m_multiplicand)) return false;
			if (!TypeUtils.IsEqual(m_divisor, value.m_divisor)) return false;
			if (!TypeUtils.IsEqual(m_finalAddend, value.m_finalAddend)) return false;
			return true;
		}
		
		/// <summary>
		/// Makes a deep copy of the object.
		/// </summary>
		/// <returns>A deep copy of the object.</returns>
		public virtual object Clone()
		{
			// MemberwiseClone already copies the float values; the explicit copies below keep the
			// same pattern as the types that hold reference fields.
			LinearConversionDataType clone = (LinearConversionDataType)base.MemberwiseClone();

			clone.m_initialAddend = (float)TypeUtils.Clone(this.m_initialAddend);
			clone.m_multiplicand = (float)TypeUtils.Clone(this.m_multiplicand);
			clone.m_divisor = (float)TypeUtils.Clone(this.m_divisor);
			clone.m_finalAddend = (float)TypeUtils.Clone(this.m_finalAddend);
		
			return clone;
		}
		#endregion
	}

	#region LinearConversionDataTypeCollection Class
	/// <summary>
	/// A collection of LinearConversionDataType objects.
	/// </summary>
	[global::System.Runtime.Serialization.CollectionDataContract(Name = "ListOfLinearConversionDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "LinearConversionDataType")]
	public class LinearConversionDataTypeCollection : global::System.Collections.Generic.List<LinearConversionDataType>, System.ICloneable
	{
		#region Public Methods
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public LinearConversionDataTypeCollection() {}
		
		/// <summary>
		/// Initializes the collection with a specified capacity.
		/// </summary>
		public LinearConversionDataTypeCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public LinearConversionDataTypeCollection(global::System.Collections.Generic.IEnumerable<LinearConversionDataType> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		/// <param name="values">The values.</param>
		/// <returns>The collection.</returns>
		public static implicit operator LinearConversionDataTypeCollection(LinearConversionDataType[] values)
		{
			// A null array becomes an empty collection, not null, so callers that convert decoded
			// arrays always get a list.
			if (values != null)
			{
				return new LinearConversionDataTypeCollection(values);
			}
			
			return new LinearConversionDataTypeCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		/// <param name="values">The values.</param>
		/// <returns>The array.</returns>
		public static explicit operator LinearConversionDataType[](LinearConversionDataTypeCollection values)
		{
			// A null collection becomes a null array, so the two conversions are not symmetric:
			// null turns into empty one way and stays null the other way.
			if (values != null)
			{
				return values.ToArray();
			}
			
			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		/// <returns>The cloned object.</returns>
		public object Clone()
		{
			// The new list is given the source count as its capacity, so adding the copies does
			// not grow it.
			LinearConversionDataTypeCollection clone = new LinearConversionDataTypeCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				// Each item is copied through TypeUtils.Clone so the new list does not share
				// elements with the source list.
				clone.Add((LinearConversionDataType)TypeUtils.Clone(this[ii]));
			}
				
			return clone;
		}
		#endregion
	}
	#endregion

	#region ModelChangeStructureDataTypeCollection Class
	/// <summary>
	/// A collection of ModelChangeStructureDataType objects.
	/// </summary>
	[global::System.Runtime.Serialization.CollectionDataContract(Name = "ListOfModelChangeStructureDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ModelChangeStructureDataType")]
	public class ModelChangeStructureDataTypeCollection : global::System.Collections.Generic.List<ModelChangeStructureDataType>, System.ICloneable
	{
		#region Public Methods
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public ModelChangeStructureDataTypeCollection() {}
		
		/// <summary>
		/// Initializes the collection with a specified capacity.
		/// </summary>
		public ModelChangeStructureDataTypeCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public ModelChangeStructureDataTypeCollection(global::System.Collections.Generic.IEnumerable<ModelChangeStructureDataType> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		/// <param name="values">The values.</param>
		/// <returns>The collection.</returns>
		public static implicit operator ModelChangeStructureDataTypeCollection(ModelChangeStructureDataType[] values)
		{
			// A null array becomes an empty collection, not null.
			if (values != null)
			{
				return new ModelChangeStructureDataTypeCollection(values);
			}
			
			return new ModelChangeStructureDataTypeCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		/// <param name="values">The values.</param>
		/// <returns>The array.</returns>
		public static explicit operator ModelChangeStructureDataType[](ModelChangeStructureDataTypeCollection values)
		{
			// A null collection becomes a null array.
			if (values != null)
			{
				return values.ToArray();
			}
			
			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		/// <returns>The cloned object.</returns>
		public object Clone()
		{
			ModelChangeStructureDataTypeCollection clone = new ModelChangeStructureDataTypeCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				// Each element is copied so the new list does not share items with the source.
				clone.Add((ModelChangeStructureDataType)TypeUtils.Clone(this[ii]));
			}
				
			return clone;
		}
		#endregion
	}
	#endregion

	#region ModificationInfoCollection Class
	/// <summary>
	/// A collection of ModificationInfo objects.
	/// </summary>
	[global::System.Runtime.Serialization.CollectionDataContract(Name = "ListOfModificationInfo", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ModificationInfo")]
	public class ModificationInfoCollection : global::System.Collections.Generic.List<ModificationInfo>, System.ICloneable
	{
		#region Public Methods
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public ModificationInfoCollection() {}
		
		/// <summary>
		/// Initializes the collection with a specified capacity.
		/// </summary>
		public ModificationInfoCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public ModificationInfoCollection(global::System.Collections.Generic.IEnumerable<ModificationInfo> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		/// <param name="values">The values.</param>
		/// <returns>The collection.</returns>
		public static implicit operator ModificationInfoCollection(ModificationInfo[] values)
		{
			// A null array becomes an empty collection, not null.
			if (values != null)
			{
				return new ModificationInfoCollection(values);
			}
			
			return new ModificationInfoCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		/// <param name="values">The values.</param>
		/// <returns>The array.</returns>
		public static explicit operator ModificationInfo[](ModificationInfoCollection values)
		{
			// A null collection becomes a null array.
			if (values != null)
			{
				return values.ToArray();
			}
			
			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		/// <returns>The cloned object.</returns>
		public object Clone()
		{
			ModificationInfoCollection clone = new ModificationInfoCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				// Each element is copied so the new list does not share items with the source.
				clone.Add((ModificationInfo)TypeUtils.Clone(this[ii]));
			}
				
			return clone;
		}
		#endregion
	}
	#endregion

	#region ModifyMonitoredItemsRequestCollection Class
	/// <summary>
	/// A collection of ModifyMonitoredItemsRequest objects.
	/// </summary>
	[global::System.Runtime.Serialization.CollectionDataContract(Name = "ListOfModifyMonitoredItemsRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ModifyMonitoredItemsRequest")]
	public class ModifyMonitoredItemsRequestCollection : global::System.Collections.Generic.List<ModifyMonitoredItemsRequest>, System.ICloneable
	{
		#region Public Methods
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public ModifyMonitoredItemsRequestCollection() {}
		
		/// <summary>
		/// Initializes the collection with a specified capacity.
		/// </summary>
		public ModifyMonitoredItemsRequestCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public ModifyMonitoredItemsRequestCollection(global::System.Collections.Generic.IEnumerable<ModifyMonitoredItemsRequest> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		/// <param name="values">The values.</param>
		/// <returns>The collection.</returns>
		public static implicit operator ModifyMonitoredItemsRequestCollection(ModifyMonitoredItemsRequest[] values)
		{
			// A null array becomes an empty collection, not null.
			if (values != null)
			{
				return new ModifyMonitoredItemsRequestCollection(values);
			}
			
			return new ModifyMonitoredItemsRequestCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		/// <param name="values">The values.</param>
		/// <returns>The array.</returns>
		public static explicit operator ModifyMonitoredItemsRequest[](ModifyMonitoredItemsRequestCollection values)
		{
			// A null collection becomes a null array.
			if (values != null)
			{
				return values.ToArray();
			}
			
			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		/// <returns>The cloned object.</returns>
		public object Clone()
		{
			ModifyMonitoredItemsRequestCollection clone = new ModifyMonitoredItemsRequestCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				// Each request is copied so the new list does not share items with the source.
				clone.Add((ModifyMonitoredItemsRequest)TypeUtils.Clone(this[ii]));
			}
				
			return clone;
		}
		#endregion
	}
	#endregion

	/// <summary>
	/// Modifies monitored items.
	/// </summary>
	[global::System.Runtime.Serialization.DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ModifyMonitoredItemsResponse : IEncodeable, System.ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private MonitoredItemModifyResultCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ModifyMonitoredItemsResponse()
		{
			Initialize();
		}

		/// <summary>
		/// The data contract serializer does not run constructors, so this hook creates the header
		/// and both collections before members are read; a member absent from the stream is left as
		/// an empty object, not null.
		/// </summary>
		[global::System.Runtime.Serialization.OnDeserializing]
		private void Initialize(global::System.Runtime.Serialization.StreamingContext context)
		{
			Initialize();
		}
		
		private void Initialize()
		{
			m_responseHeader = new ResponseHeader();
			m_results = new MonitoredItemModifyResultCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The response header.
		/// </summary>
		[global::System.Runtime.Serialization.DataMember(Name=@"ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			// Unlike the collections, the header accepts null, so Encode may write a null header.
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}

		/// <summary>
		/// The results for the modify operations.
		/// </summary>
		[global::System.Runtime.Serialization.DataMember(Name=@"Results", IsRequired=false, Order=2)]
		public MonitoredItemModifyResultCollection Results
		{
			get 
			{ 
				return m_results;
			}
			
			// Null is replaced with an empty collection, so Results is never null after this
			// setter; Encode relies on that.
			set 
			{
				m_results = value;
				
				if (value == null)
				{
					m_results = new MonitoredItemModifyResultCollection();
				}
			}
		}

		/// <summary>
		/// List of diagnostic information for the modify operations.
		/// </summary>
		[global::System.Runtime.Serialization.DataMember(Name=@"DiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get 
			{ 
				return m_diagnosticInfos;
			}
			
			// Null is replaced with an empty collection, so DiagnosticInfos is never null after
			// this setter.
			set 
			{
				m_diagnosticInfos = value;
				
				if (value == null)
				{
					m_diagnosticInfos = new DiagnosticInfoCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// Gets the id used to identify the type in the XML and Binary encodings.
		/// </summary>
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ModifyMonitoredItemsResponse; }
		}

		/// <summary>
		/// Gets the id used to identify the type in the Binary encoding
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ModifyMonitoredItemsResponse_Encoding_DefaultBinary; }
		}

		/// <summary>
		/// Gets the id used to identify the type in the XML encoding
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ModifyMonitoredItemsResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object using the specified encoder.
		/// </summary>
		/// <param name="encoder">The encoder to use.</param>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			// Results is never null here because the constructor, the deserializing hook and the
			// setter all put an empty collection in place of null, so ToArray() can be called
			// without a check.
			encoder.WriteEncodeableArray("Results", Results.ToArray(), typeof(MonitoredItemModifyResult));
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object using the specified decoder.
		/// </summary>
		/// <param name="decoder">The decoder to use.</param>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The response header is read through DecodeResponseHeader instead of ReadEncodeable,
			// so how it is decoded is decided there, not here.
			ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);
			// The decoded array goes through the implicit array-to-collection operator, which
			// turns a null array into an empty collection; the Results setter would also replace
			// null with an empty collection.
			Results = (MonitoredItemModifyResultCollection)(MonitoredItemModifyResult[])decoder.ReadEncodeableArray("Results", typeof(MonitoredItemModifyResult));
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");

			decoder.PopNamespace();
		}
		
		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <param name="encodeable">The obj.</param>
		/// <returns>
		/// 	<c>true</c> if the specified encodeable is equal; otherwise, <c>false</c>.
		/// </returns>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ModifyMonitoredItemsResponse value = encodeable as ModifyMonitoredItemsResponse;
			
			if (value == null)
			{
				return false;
			}

			// Header, results and diagnostics are all compared, so two responses with equal
			// results but different headers are not equal.
			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			return true;
		}
		
		/// <summary>
		/// Makes a deep copy of the object.
		/// </summary>
		/// <returns>A deep copy of the object.</returns>
		public virtual object Clone()
		{
			// MemberwiseClone shares the header and collections with the original, so each is
			// replaced below with its own copy; without that, changing the clone would change the
			// original.
			ModifyMonitoredItemsResponse clone = (ModifyMonitoredItemsResponse)base.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_results = (MonitoredItemModifyResultCollection)TypeUtils.Clone(this.m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);
		
			return clone;
		}
		#endregion
	}

	#region ModifyMonitoredItemsResponseCollection Class
	/// <summary>
	/// A collection of ModifyMonitoredItemsResponse objects.
	/// </summary>
	[global::System.Runtime.Serialization.CollectionDataContract(Name = "ListOfModifyMonitoredItemsResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ModifyMonitoredItemsResponse")]
	public class ModifyMonitoredItemsResponseCollection : global::System.Collections.Generic.List<ModifyMonitoredItemsResponse>, System.ICloneable
	{
		#region Public Methods
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public ModifyMonitoredItemsResponseCollection() {}
		
		/// <summary>
		/// Initializes the collection with a specified capacity.
		/// </summary>
		public ModifyMonitoredItemsResponseCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public ModifyMonitoredItemsResponseCollection(global::System.Collections.Generic.IEnumerable<ModifyMonitoredItemsResponse> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		/// <param name="values">The values.</param>
		/// <returns>The collection.</returns>
		public static implicit operator ModifyMonitoredItemsResponseCollection(ModifyMonitoredItemsResponse[] values)
		{
			// A null array becomes an empty collection, not null.
			if (values != null)
			{
				return new ModifyMonitoredItemsResponseCollection(values);
			}
			
			return new ModifyMonitoredItemsResponseCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		/// <param name="values">The values.</param>
		/// <returns>The array.</returns>
		public static explicit operator ModifyMonitoredItemsResponse[](ModifyMonitoredItemsResponseCollection values)
		{
			// A null collection becomes a null array.
			if (values != null)
			{
				return values.ToArray();
			}
			
			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		/// <returns>The cloned object.</returns>
		public object Clone()
		{
			ModifyMonitoredItemsResponseCollection clone = new ModifyMonitoredItemsResponseCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				// Each response is copied through its own Clone, which also copies its header and
				// collections.
				clone.Add((ModifyMonitoredItemsResponse)TypeUtils.Clone(this[ii]));
			}
				
			return clone;
		}
		#endregion
	}
	#endregion
}
