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
	/// The audit event which is raised when transition of a program state machine occurs.
	/// </summary>
	[UaTypeDefinition(NodeId = 3806, NamespaceUri = "http://opcfoundation.org/UA/")] 
	public partial class ProgramTransitionAuditEventModel : AuditUpdateStateEventModel
	{
		/// <summary>
		/// Constructs an instance of the model.
		/// </summary>
		public ProgramTransitionAuditEventModel() : this(null)
		{
		}

		/// <summary>
		/// Constructs an instance based on a template.
		/// </summary>
		public ProgramTransitionAuditEventModel(ProgramTransitionAuditEventModel template) : base(template)
		{
            // The handle cache is shared with the template, so handles created by either are
            // reused by both.
            m_FieldHandles = (template!=null)?template.m_FieldHandles:null;
			// Transition is never left null: without a template a fresh model is built, otherwise
			// one copied from the template's Transition.
			if(template == null)
			{
                Transition = new FiniteTransitionVariableModel();
            }
            else
            {
                Transition = new FiniteTransitionVariableModel(template.Transition, (DummyArgument)null);
            }
		}

		/// <summary>
		/// Provides access to the Transition property.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public FiniteTransitionVariableModel Transition
		{
			get;
            set;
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

			// Transition is published both as its value and as its Id sub-field; each has its own
			// handle.
			if (m_FieldHandles.Transition == 0)
			{
				m_FieldHandles.Transition = e.Manager.CreateFieldHandle("Transition");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.Transition))
			{
				// Transition is read without a null check, so setting it to null makes this call
				// throw.
				e.Set(m_FieldHandles.Transition, Transition.Value);
			}

			if (m_FieldHandles.Transition_Id == 0)
			{
				// The Id sub-field is addressed by a path built from Transition and Id, not by a
				// plain name.
				m_FieldHandles.Transition_Id = e.Manager.CreateFieldHandle(e.ToPath("Transition", "Id"));
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.Transition_Id))
			{
				e.Set(m_FieldHandles.Transition_Id, Transition.Id);
			}
		}
        private class FieldHandle
        {
            public int Transition;
            public int Transition_Id;
        }

		private FieldHandle m_FieldHandles;
	}
}
#pragma warning restore 1591
