using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ContentFilterElement Class
	#if (!OPCUA_EXCLUDE_ContentFilterElement)
	/// <summary>
	/// Describes the components of an element in a content filter.
	/// </summary>
	[DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ContentFilterElement : IEncodeable, System.ICloneable, System.IFormattable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ContentFilterElement()
		{
			Initialize();
		}
		
		/// <summary>
		/// Called when the object is created during serialization.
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
			m_filterOperator = FilterOperator.Equals;
			m_filterOperands = new ExtensionObjectCollection();
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// The operator to apply.
		/// </summary>
		[DataMember(Name="FilterOperator", IsRequired=false, Order=1)]
		public FilterOperator FilterOperator
		{
			get { return m_filterOperator;  }
			set { m_filterOperator = value; }
		}
		
		/// <summary>
		/// The operand to apply.
		/// </summary>
		[DataMember(Name="FilterOperands", IsRequired=false, Order=2)]
		public ExtensionObjectCollection FilterOperands
		{
			get { return m_filterOperands;  }
			set 
			{ 
				m_filterOperands = value;

				if (value == null)
				{
					m_filterOperands = new ExtensionObjectCollection();
				}
			}
		}
		#endregion
		
		#region IEncodeable Members
		
        /// <summary cref="IEncodeable.TypeId" />
        public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ContentFilterElement; } }
        
        /// <summary cref="IEncodeable.BinaryEncodingId" />
        public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ContentFilterElement_Encoding_DefaultBinary; } }
        
        /// <summary cref="IEncodeable.XmlEncodingId" />
        public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ContentFilterElement_Encoding_DefaultXml; } }

		/// <summary cref="IEncodeable.Encode" />
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEnumerated("FilterOperator", m_filterOperator);
			encoder.WriteExtensionObjectArray("FilterOperands", m_filterOperands.ToArray());

			encoder.PopNamespace();
		}

		/// <summary cref="IEncodeable.Decode" />
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			m_filterOperator = (FilterOperator)decoder.ReadEnumerated("FilterOperator", typeof(FilterOperator));
			m_filterOperands = decoder.ReadExtensionObjectArray("FilterOperands");

			decoder.PopNamespace();
		}

        /// <summary cref="IEncodeable.IsEqual" />
        public virtual bool IsEqual(IEncodeable encodeable)
        {
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ContentFilterElement value = encodeable as ContentFilterElement;

			if (value == null)
			{			
				return false;
			}
            
			if (!TypeUtils.IsEqual(m_filterOperator, value.m_filterOperator))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_filterOperands, value.m_filterOperands))
			{
				return false;
			}

			return true;
        }

        /// <summary cref="IEncodeable.Clone" />
        public virtual object Clone()
        {
			ContentFilterElement clone = (ContentFilterElement)this.MemberwiseClone();

			clone.m_filterOperator = (FilterOperator)TypeUtils.Clone(this.m_filterOperator);
			clone.m_filterOperands = (ExtensionObjectCollection)TypeUtils.Clone(this.m_filterOperands);

            return clone;
        }

		/// <summary>
		/// Gets or sets user data attached to the object.
		/// </summary>
		public object UserData { get; set; }
		#endregion
		
		#region Object Method Overrides
		
		/// <summary>
		/// Converts the value to a string.
		/// </summary>
		public override string ToString()
		{
			return ToString(null, null);
		}
		
		/// <summary>
		/// Converts the value to a string.
		/// </summary>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			if (!String.IsNullOrEmpty(format))
			{
                throw new FormatException("The format string is not supported. '" + format + "'");
			}

			System.Text.StringBuilder buffer = new System.Text.StringBuilder();

			buffer.Append(FilterOperator);
			buffer.Append("(");

			if (FilterOperands != null)
			{
				for (int ii = 0; ii < FilterOperands.Count; ii++)
				{
					if (ii > 0)
					{
						buffer.Append(", ");
					}

					FilterOperand operand = FilterOperands[ii].Body as FilterOperand;

					if (operand != null)
					{
						buffer.Append(operand.ToString());
					}
				}
			}

			buffer.Append(")");

			return buffer.ToString();
		}
		#endregion
		
		#region Private Fields
		private FilterOperator m_filterOperator;
		private ExtensionObjectCollection m_filterOperands;
		#endregion
	}
	#endif
	#endregion

#if (!OPCUA_EXCLUDE_ContentFilterElement)
	/// <summary>
	/// A collection of ContentFilterElement objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfContentFilterElement", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ContentFilterElement")]
	public class ContentFilterElementCollection : System.Collections.Generic.List<ContentFilterElement>, System.ICloneable
	{
		#region Constructors

		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
        public ContentFilterElementCollection() {}
		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public ContentFilterElementCollection(int capacity) : base(capacity) {}
		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public ContentFilterElementCollection(System.Collections.Generic.IEnumerable<ContentFilterElement> collection) : base(collection) {}
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator ContentFilterElementCollection(ContentFilterElement[] values)
		{
			if (values != null)
			{
				return new ContentFilterElementCollection(values);
			}

			return new ContentFilterElementCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator ContentFilterElement[](ContentFilterElementCollection values)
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
			var clone = new ContentFilterElementCollection(Count);

			for (int ii = 0; ii < Count; ii++)
			{
				clone.Add((ContentFilterElement)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
		#endregion
	}
#endif

#if (!OPCUA_EXCLUDE_ContentFilterElementResult)
	/// <summary>
	/// A collection of ContentFilterElementResult objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfContentFilterElementResult", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ContentFilterElementResult")]
	public class ContentFilterElementResultCollection : System.Collections.Generic.List<ContentFilterElementResult>, System.ICloneable
	{
		#region Constructors

		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
        public ContentFilterElementResultCollection() {}
		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public ContentFilterElementResultCollection(int capacity) : base(capacity) {}
		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public ContentFilterElementResultCollection(System.Collections.Generic.IEnumerable<ContentFilterElementResult> collection) : base(collection) {}
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator ContentFilterElementResultCollection(ContentFilterElementResult[] values)
		{
			if (values != null)
			{
				return new ContentFilterElementResultCollection(values);
			}

			return new ContentFilterElementResultCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator ContentFilterElementResult[](ContentFilterElementResultCollection values)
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
			var clone = new ContentFilterElementResultCollection(Count);

			for (int ii = 0; ii < Count; ii++)
			{
				clone.Add((ContentFilterElementResult)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
		#endregion
	}
#endif

#if (!OPCUA_EXCLUDE_ContentFilterResult)
	/// <summary>
	/// A collection of ContentFilterResult objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfContentFilterResult", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ContentFilterResult")]
	public class ContentFilterResultCollection : System.Collections.Generic.List<ContentFilterResult>, System.ICloneable
	{
		#region Constructors

		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
        public ContentFilterResultCollection() {}
		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public ContentFilterResultCollection(int capacity) : base(capacity) {}
		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public ContentFilterResultCollection(System.Collections.Generic.IEnumerable<ContentFilterResult> collection) : base(collection) {}
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator ContentFilterResultCollection(ContentFilterResult[] values)
		{
			if (values != null)
			{
				return new ContentFilterResultCollection(values);
			}

			return new ContentFilterResultCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator ContentFilterResult[](ContentFilterResultCollection values)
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
			var clone = new ContentFilterResultCollection(Count);

			for (int ii = 0; ii < Count; ii++)
			{
				clone.Add((ContentFilterResult)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
		#endregion
	}
#endif

#if (!OPCUA_EXCLUDE_CreateMonitoredItemsRequest)
	/// <summary>
	/// A collection of CreateMonitoredItemsRequest objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfCreateMonitoredItemsRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "CreateMonitoredItemsRequest")]
	public class CreateMonitoredItemsRequestCollection : System.Collections.Generic.List<CreateMonitoredItemsRequest>, System.ICloneable
	{
		#region Constructors

		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
        public CreateMonitoredItemsRequestCollection() {}
		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public CreateMonitoredItemsRequestCollection(int capacity) : base(capacity) {}
		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public CreateMonitoredItemsRequestCollection(System.Collections.Generic.IEnumerable<CreateMonitoredItemsRequest> collection) : base(collection) {}
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator CreateMonitoredItemsRequestCollection(CreateMonitoredItemsRequest[] values)
		{
			if (values != null)
			{
				return new CreateMonitoredItemsRequestCollection(values);
			}

			return new CreateMonitoredItemsRequestCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator CreateMonitoredItemsRequest[](CreateMonitoredItemsRequestCollection values)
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
			var clone = new CreateMonitoredItemsRequestCollection(Count);

			for (int ii = 0; ii < Count; ii++)
			{
				clone.Add((CreateMonitoredItemsRequest)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
		#endregion
	}
#endif

	#region CreateMonitoredItemsResponse Class
	#if (!OPCUA_EXCLUDE_CreateMonitoredItemsResponse)
	/// <summary>
	/// Creates one or more monitored items to monitor attributes or variables.
	/// </summary>
	[DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class CreateMonitoredItemsResponse : IEncodeable, System.ICloneable, IServiceResponse
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public CreateMonitoredItemsResponse()
		{
			Initialize();
		}
		
		/// <summary>
		/// Called when the object is created during serialization.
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
			m_responseHeader = new ResponseHeader();
			m_results = new MonitoredItemCreateResultCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// The standard response header.
		/// </summary>
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		
		/// <summary>
		/// The MonitoredItem status for each requested monitored item.
		/// </summary>
		[DataMember(Name="Results", IsRequired=false, Order=2)]
		public MonitoredItemCreateResultCollection Results
		{
			get { return m_results;  }
			
			set 
			{ 
				m_results = value;

				if (value == null)
				{
					m_results = new MonitoredItemCreateResultCollection();
				}
			}
		}
		
		/// <summary>
		/// The diagnostics associated with the monitored item operations.
		/// </summary>
		[DataMember(Name="DiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos;  }
			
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
		
        /// <summary cref="IEncodeable.TypeId" />
        public virtual ExpandedNodeId TypeId { get { return DataTypeIds.CreateMonitoredItemsResponse; } }
        
        /// <summary cref="IEncodeable.BinaryEncodingId" />
        public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.CreateMonitoredItemsResponse_Encoding_DefaultBinary; } }
        
        /// <summary cref="IEncodeable.XmlEncodingId" />
        public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.CreateMonitoredItemsResponse_Encoding_DefaultXml; } }

		/// <summary cref="IEncodeable.Encode" />
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteEncodeableArray("Results", Results.ToArray(), typeof(MonitoredItemCreateResult));
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);

			encoder.PopNamespace();
		}

		/// <summary cref="IEncodeable.Decode" />
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);
			Results = (MonitoredItemCreateResultCollection)((MonitoredItemCreateResult[])decoder.ReadEncodeableArray("Results", typeof(MonitoredItemCreateResult)));
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");

			decoder.PopNamespace();
		}

        /// <summary cref="IEncodeable.IsEqual" />
        public virtual bool IsEqual(IEncodeable encodeable)
        {
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			CreateMonitoredItemsResponse value = encodeable as CreateMonitoredItemsResponse;

			if (value == null)
			{			
				return false;
			}
            
			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_results, value.m_results))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos))
			{
				return false;
			}

			return true;
        }

        /// <summary cref="IEncodeable.Clone" />
        public virtual object Clone()
        {
			CreateMonitoredItemsResponse clone = (CreateMonitoredItemsResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_results = (MonitoredItemCreateResultCollection)TypeUtils.Clone(this.m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);

            return clone;
        }
		#endregion
		
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private MonitoredItemCreateResultCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion
	}
	#endif
	#endregion

#if (!OPCUA_EXCLUDE_CreateMonitoredItemsResponse)
	/// <summary>
	/// A collection of CreateMonitoredItemsResponse objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfCreateMonitoredItemsResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "CreateMonitoredItemsResponse")]
	public class CreateMonitoredItemsResponseCollection : System.Collections.Generic.List<CreateMonitoredItemsResponse>, System.ICloneable
	{
		#region Constructors

		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
        public CreateMonitoredItemsResponseCollection() {}
		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public CreateMonitoredItemsResponseCollection(int capacity) : base(capacity) {}
		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public CreateMonitoredItemsResponseCollection(System.Collections.Generic.IEnumerable<CreateMonitoredItemsResponse> collection) : base(collection) {}
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator CreateMonitoredItemsResponseCollection(CreateMonitoredItemsResponse[] values)
		{
			if (values != null)
			{
				return new CreateMonitoredItemsResponseCollection(values);
			}

			return new CreateMonitoredItemsResponseCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator CreateMonitoredItemsResponse[](CreateMonitoredItemsResponseCollection values)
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
			var clone = new CreateMonitoredItemsResponseCollection(Count);

			for (int ii = 0; ii < Count; ii++)
			{
				clone.Add((CreateMonitoredItemsResponse)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
		#endregion
	}
#endif
}
