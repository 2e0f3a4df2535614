using System;
using System.Text;
using System.Runtime.Serialization;
using System.Xml;
using System.IO;
using System.Xml.XPath;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A structure that contains an extension object.
    /// </summary>
	[DataContract(Namespace = Namespaces.OpcUaXsd)]
	public class ExtensionObject : IFormattable, ICloneable
    {
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ExtensionObject()
		{
		}

		/// <summary>
		/// Initializes the object with a node id.
		/// </summary>
		/// <param name="typeId">The type id.</param>
		public ExtensionObject(ExpandedNodeId typeId)
		{
			TypeId = typeId;
			Encoding = ExtensionObjectEncoding.None;
		}
		/// <summary>
		/// Creates an empty initialized instance.
		/// </summary>
		public ExtensionObject(IEncodeable encodeable)
		{
			if (encodeable != null)
			{
				TypeId = encodeable.TypeId;
				Encoding = ExtensionObjectEncoding.EncodeableObject;
				Body = encodeable;
			}
			else
			{
				// A null encodeable gives an empty extension, and IsNull reports true for it
				// because Body is null.
				TypeId = (ExpandedNodeId)NodeId.Null;
				Encoding = ExtensionObjectEncoding.None;
				Body = null;
			}
		}

        /// <summary>
        /// Initializes the object with a body and encodes it immediately.
        /// </summary>
		public ExtensionObject(ExpandedNodeId typeId, object body)
		{
			TypeId = typeId;
			Body = body;
			IEncodeable encodeable = body as IEncodeable;

			if (encodeable != null)
			{
				Encoding = ExtensionObjectEncoding.EncodeableObject;
			}
			else
			{
				// Body types are tried in order: encodeable, byte array, XML text, then XmlString;
				// any other type throws.
				byte[] buffer = body as byte[];

				if (buffer != null)
				{
					Encoding = ExtensionObjectEncoding.Binary;
				}
				else
				{
					string text = body as string;

					// check for xml, wrap it if necessary.
					if (!Object.ReferenceEquals(text, null))
					{
						XmlDocument document = new XmlDocument();

						// Plain text must be well-formed XML or Load throws. The Body is replaced
						// by the parsed root element rather than the string.
						using (XmlReader reader = XmlReader.Create(new StringReader(text), Utils.DefaultXmlReaderSettings()))
						{
							document.Load(reader);
						}

						Body = document.DocumentElement;

						Encoding = ExtensionObjectEncoding.Xml;
					}
					else if (body as XmlString != null)
					{
						Encoding = ExtensionObjectEncoding.Xml;
					}
					else
					{
						throw new ArgumentException("Body is not a type that can be added to an ExtensionObject.");
					}
				}
			}
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The type id.
		/// </summary>
		public ExpandedNodeId TypeId { get; internal set; }

		/// <summary>
		/// The encoding.
		/// </summary>
		public ExtensionObjectEncoding Encoding { get; internal set; }

		/// <summary>
		/// The body.
		/// </summary>
		public object Body { get; internal set; }
		#endregion

#region Public Methods
		/// <summary>
		/// Makes a deep copy of the object.
		/// </summary>
		public object Clone()
		{
            // MemberwiseClone shares TypeId, which is acceptable because ExpandedNodeId is treated
            // as immutable; the Body is then copied according to its encoding.
            ExtensionObject extension = (ExtensionObject)this.MemberwiseClone();

			if (Body != null)
			{
				switch (Encoding)
				{
					case ExtensionObjectEncoding.Binary:
					{
						extension.Body = ((ByteString)((byte[])Body)).Clone();
						break;
					}

					case ExtensionObjectEncoding.Xml:
					{
						// An Xml body is either an XmlElement, stored by the string constructor,
						// or an XmlString.
						XmlElement element = Body as XmlElement;

						if (element != null)
						{
							extension.Body = element.CloneNode(true);
						}
						else
						{
							extension.Body = ((XmlString)Body).Clone();
						}
						break;
					}

					case ExtensionObjectEncoding.EncodeableObject:
					{
						extension.Body = ((IEncodeable)Body).Clone();
						break;
					}
				}
			}

			return extension;
		}
         
		/// <summary>
		/// Returns a text representation of the object.
		/// </summary>
		public override string ToString()
		{
			return this.ToString(null, null);
		}

		/// <summary>
		/// Returns a text representation of the object.
		/// </summary>
		/// <param name="format">The format.</param>
		/// <param name="formatProvider">The format provider.</param>
		/// <returns></returns>
		/// <remarks>
		/// From IFormattable Interface.
		/// </remarks>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			if (!String.IsNullOrEmpty(format))
			{
				throw new FormatException();
			}

			return this.Format();
		}

		/// <summary>
		/// Returns the formatted value of the object.
		/// </summary>
		public string Format()
		{
			StringBuilder buffer = new StringBuilder();

			this.Format(buffer);

			return buffer.ToString();
		}
		/// <summary>
		/// Returns the formatted value of the object.
		/// </summary>
		public void Format(StringBuilder buffer)
		{
            // Only the body is formatted; TypeId and Encoding do not appear in the text.
            buffer.Append(TypeUtils.Format(null, Body));
		}
        #region Public Static Methods
		/// <summary>
		/// Checks if the extension is null or empty.
		/// </summary>
		/// <param name="extension">The extension.</param>
		public static bool IsNull(ExtensionObject extension)
		{
			if (extension == null || extension.Body == null)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the scalar extension value.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="extension">The extension.</param>
		public static T GetObject<T>(ExtensionObject extension) where T : class
		{
			if (extension == null || extension.Body == null)
			{
				return default(T);
			}

			return extension.Body as T;
		}

		/// <summary>
		/// Returns the array extension value.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="extensions">The extensions.</param>
		public static T[] GetArray<T>(System.Collections.Generic.IEnumerable<ExtensionObject> extensions) where T : class
		{
			if (extensions == null)
			{
				return new T[0];
			}

			System.Collections.Generic.List<T> values = new System.Collections.Generic.List<T>();

			foreach (ExtensionObject entry in extensions)
			{
				T value = GetObject<T>(entry);

				if (value == null)
				{
					// A single null or mismatched entry makes the whole result null, which differs
					// from a null input, where the result is an empty array.
					return null;
				}

				values.Add(value);
			}

			return values.ToArray();
		}
		#endregion
		#endregion

		#region Private Members
		/// <summary>
		/// An empty extension.
		/// </summary>
		public readonly static ExtensionObject Empty = new ExtensionObject();
		#endregion
    }

	/// <summary>
	/// A collection of ExtensionObject objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfExtensionObject", Namespace = Namespaces.OpcUaXsd, ItemName = "ExtensionObject")]
	public class ExtensionObjectCollection : System.Collections.Generic.List<ExtensionObject>, ICloneable
	{
        #region Public Methods
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ExtensionObjectCollection()
		{
		}

		/// <summary>
		/// Creates a collection from another collection.
		/// </summary>
		public ExtensionObjectCollection(System.Collections.Generic.IEnumerable<ExtensionObject> values) : base(values)
		{
		}

		/// <summary>
        /// Initializes the collection with a specified capacity.
		/// </summary>
		/// <param name="capacity">The capacity.</param>
		public ExtensionObjectCollection(int capacity) : base(capacity)
		{
		}
		
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator ExtensionObjectCollection(ExtensionObject[] values)
		{
			if (values != null) 
			{
				return new ExtensionObjectCollection(values);
			}
			
			return new ExtensionObjectCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator ExtensionObject[](ExtensionObjectCollection values)
		{
			if (values != null) 
			{
				return values.ToArray();
			}
			
			return new ExtensionObject[0];
		}
		
		/// <summary>
		/// Makes a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			// Each element is cloned, and null entries are kept as nulls so positions are
			// preserved.
			ExtensionObjectCollection clone = new ExtensionObjectCollection(Count);

			foreach (ExtensionObject element in this)
			{
				if (element == null)
				{
					clone.Add(null);
				}
				else
				{
					clone.Add((ExtensionObject)element.Clone());
				}
			}

			return clone;
		}
		#endregion
	}
}
