/*
 * Declares the folder object types. FolderModel derives from BaseObjectModel, AlarmGroupModel from
 * FolderModel, and AlarmSuppressionGroupModel from AlarmGroupModel. None of them holds state, so
 * each template constructor only forwards the template up the chain.
 */
using System.Xml.Serialization;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <summary>
	/// Defines an organizer object.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=61, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class FolderModel : BaseObjectModel
	{
		#region public constructors 
		public FolderModel () : 
			this((FolderModel)null, (DummyArgument)null)
		{
		}

		/// <summary>
		/// The null check returns early, and nothing else happens at this level in either case.
		/// </summary>
		public FolderModel(
			FolderModel template, 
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
	/// A grouping for condition subtypes that represent alarms.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=16405, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class AlarmGroupModel : FolderModel
	{
		#region public constructors 
		public AlarmGroupModel () : 
			this((AlarmGroupModel)null, (DummyArgument)null)
		{
		}

		/// <summary>
		/// An AlarmGroupModel template binds to FolderModel's template constructor through the
		/// implicit upcast.
		/// </summary>
		public AlarmGroupModel(
			AlarmGroupModel template, 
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
	/// The alarm suppression group.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=32064, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class AlarmSuppressionGroupModel : AlarmGroupModel
	{
		#region public constructors 
		public AlarmSuppressionGroupModel () : 
			this((AlarmSuppressionGroupModel)null, (DummyArgument)null)
		{
		}

		/// <summary>
		/// The suppression group's template passes through AlarmGroupModel and FolderModel before
		/// it reaches BaseObjectModel.
		/// </summary>
		public AlarmSuppressionGroupModel(
			AlarmSuppressionGroupModel template, 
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
