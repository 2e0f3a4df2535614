/*
 * Declares the object types for data type encodings, data type systems and dictionary entries, all
 * built on BaseObjectModel with the shared template-constructor pattern. DictionaryEntryModel is
 * the parent of the IRDI, URI and syntax-reference entry models. Of these types, only
 * SyntaxReferenceEntryModel carries a value of its own, CommonName. Its template constructor
 * copies that value after the base levels have received the template.
 */
using System.Xml.Serialization;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <summary>
	/// Defines a data type encoding.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=76, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class DataTypeEncodingModel : BaseObjectModel
	{
		#region public constructors 
		public DataTypeEncodingModel () : 
			this((DataTypeEncodingModel)null, (DummyArgument)null)
		{
		}

		/// <summary>
		/// The DataTypeEncodingModel template goes straight to BaseObjectModel; this class adds no
		/// state to copy.
		/// </summary>
		public DataTypeEncodingModel(
			DataTypeEncodingModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		}
		#endregion

		#region public Properties
		#endregion
	}

	/// <summary>
	/// Defines a data type system.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=75, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class DataTypeSystemModel : BaseObjectModel
	{
		#region public constructors 
		public DataTypeSystemModel () : 
			this((DataTypeSystemModel)null, (DummyArgument)null)
		{
		}

		/// <summary>
		/// With no fields here, the only work done with a template is passing it to
		/// BaseObjectModel.
		/// </summary>
		public DataTypeSystemModel(
			DataTypeSystemModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		}
		#endregion

		#region public Properties
		#endregion
	}

	/// <summary>
	/// Defines an dictionary entry.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=17589, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class DictionaryEntryModel : BaseObjectModel
	{
		#region public constructors 
		public DictionaryEntryModel () : 
			this((DictionaryEntryModel)null, (DummyArgument)null)
		{
		}

		/// <summary>
		/// DictionaryEntryModel is the shared parent of the three entry models below, and each of
		/// them passes its template through this constructor.
		/// </summary>
		public DictionaryEntryModel(
			DictionaryEntryModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		}
		#endregion

		#region public Properties
		#endregion
	}

	/// <summary>
	/// An IRDI for an entry in a dictionary.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=17598, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class IrdiDictionaryEntryModel : DictionaryEntryModel
	{
		#region public constructors 
		public IrdiDictionaryEntryModel () : 
			this((IrdiDictionaryEntryModel)null, (DummyArgument)null)
		{
		}

		/// <summary>
		/// The IRDI entry passes its template to DictionaryEntryModel, which in turn passes it to
		/// BaseObjectModel.
		/// </summary>
		public IrdiDictionaryEntryModel(
			IrdiDictionaryEntryModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		}
		#endregion

		#region public Properties
		#endregion
	}

	/// <summary>
	/// A dictionary entry that references a syntax.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=32439, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class SyntaxReferenceEntryModel : DictionaryEntryModel
	{
		/// <summary>
		/// Backing field for CommonName; it stays null until a value is set or copied from a
		/// template.
		/// </summary>
		private string m_CommonName;

		#region public constructors 
		public SyntaxReferenceEntryModel () : 
			this((SyntaxReferenceEntryModel)null, (DummyArgument)null)
		{
		}

		public SyntaxReferenceEntryModel(
			SyntaxReferenceEntryModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			// A SyntaxReferenceEntryModel built without a template stops here with CommonName left
			// null.
			if (template == null)
			{
				return;
			}
		    // string.Clone returns the same instance, so the copy shares the template's immutable
		    // string; a null CommonName is assigned as null through the setter.
		    CommonName = ((template.CommonName != null)?((string)template.CommonName.Clone())as string:null);
		}
		#endregion

		#region public Properties
		/// <summary>
		/// Common name of the syntax.
		/// </summary>
		[UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
		public string CommonName
		{
		    get
		    {
		        return m_CommonName;
		    } 
		    
		    set
		    {
		        // Every write, including the one in the copy constructor, goes through SetField
		        // with the property name.
		        SetField(ref m_CommonName, value, "CommonName");
		    }
		}
		#endregion
	}

	/// <summary>
	/// UniversalResourceIdentifier for an entry in a dictionary.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=17600, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class UriDictionaryEntryModel : DictionaryEntryModel
	{
		#region public constructors 
		public UriDictionaryEntryModel () : 
			this((UriDictionaryEntryModel)null, (DummyArgument)null)
		{
		}

		/// <summary>
		/// The URI entry, like the IRDI entry, passes its template through DictionaryEntryModel and
		/// has nothing of its own to copy.
		/// </summary>
		public UriDictionaryEntryModel(
			UriDictionaryEntryModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		}
		#endregion

		#region public Properties
		#endregion
	}
}
