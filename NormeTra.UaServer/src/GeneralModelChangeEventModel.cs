#pragma warning disable 1591
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Xml.Serialization;
using SLNS = System;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <summary>
	/// An event which describes changes to the Server's AddressSpace.
	/// </summary>
	[UaTypeDefinition(NodeId = 2133, NamespaceUri = "http://opcfoundation.org/UA/")] 
	public partial class GeneralModelChangeEventModel : BaseModelChangeEventModel
	{
		/// <summary>
		/// Constructs an instance of the model.
		/// </summary>
		public GeneralModelChangeEventModel() : this(null)
		{
		}

		/// <summary>
		/// Constructs an instance based on a template.
		/// </summary>
		public GeneralModelChangeEventModel(GeneralModelChangeEventModel template) : base(template)
		{
            // The handle cache is shared with the template, so handles created by either serve
            // both.
            m_FieldHandles = (template!=null)?template.m_FieldHandles:null;
			if(template!=null)
			{
				// Array Clone is shallow: the copy gets a new array, but template and copy share
				// the same elements.
				Changes = (template.Changes == null) ? null : (ModelChangeStructureDataType[])template.Changes.Clone();
			}
		}

		/// <summary>
		/// Provides access to the Changes property.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public ModelChangeStructureDataType[] Changes
		{
			get
			{
				return m_Changes;
			}

			set
			{
				SetField(ref m_Changes, value, nameof(Changes));
			}
		}

		/// <summary>
		/// Assigns a value to an event.
		/// </summary>
		public override void UpdateEvent(GenericEvent e)
		{		
			base.UpdateEvent(e);
			if (m_FieldHandles == null)
			{
				m_FieldHandles = new FieldHandle();
			}

			// Zero marks a handle not yet created.
			if (m_FieldHandles.Changes == 0)
			{
				m_FieldHandles.Changes = e.Manager.CreateFieldHandle("Changes");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.Changes))
			{
				// The whole array goes out as one array Variant; a null array is passed to the
				// Variant as is.
				e.Set(m_FieldHandles.Changes, new Variant(Changes));
			}
		}
        private class FieldHandle
        {
            public int Changes;
        }

        private ModelChangeStructureDataType[] m_Changes;
		private FieldHandle m_FieldHandles;
	}
}
#pragma warning restore 1591
