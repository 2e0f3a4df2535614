#pragma warning disable 1591
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Xml.Serialization;
using SLNS = System;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <summary>
	/// An alarm which is in an abnormal state when the value of a target node does not match an expected value within a given time limit.
	/// </summary>
	[UaTypeDefinition(NodeId = 17080, NamespaceUri = "http://opcfoundation.org/UA/")] 
	public partial class DiscrepancyAlarmModel : AlarmConditionModel
	{
		/// <summary>
		/// Constructs an instance of the model.
		/// </summary>
		public DiscrepancyAlarmModel() : this(null)
		{
		}

		/// <summary>
		/// Constructs an instance based on a template.
		/// </summary>
		public DiscrepancyAlarmModel(DiscrepancyAlarmModel template) : base(template)
		{
            // The handle cache is shared with the template, so handles created by any copy are
            // reused by all.
            m_FieldHandles = (template!=null)?template.m_FieldHandles:null;
			if(template!=null)
			{
				// ExpectedTime is required and always copied; Tolerance below is optional and
				// copied only when set.
				ExpectedTime = (Double)template.ExpectedTime;
				// The NodeId is cloned so the copy owns its instance; null stays null.
				TargetValueNode = (template.TargetValueNode == null) ? null : (NodeId)template.TargetValueNode.Clone();
				// A template without Tolerance leaves this one null, not zero.
				if(template.Tolerance.HasValue) Tolerance = (Double)template.Tolerance;
			}
		}

		/// <summary>
		/// Provides access to the ExpectedTime property.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public Double ExpectedTime
		{
			get
			{
				return m_ExpectedTime;
			}

			set
			{
				SetField(ref m_ExpectedTime, value, nameof(ExpectedTime));
			}
		}

		/// <summary>
		/// Provides access to the TargetValueNode property.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public NodeId TargetValueNode
		{
			get
			{
				return m_TargetValueNode;
			}

			set
			{
				SetField(ref m_TargetValueNode, value, nameof(TargetValueNode));
			}
		}

		/// <summary>
		/// Provides access to the Tolerance property.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public Double? Tolerance
		{
			get
			{
				return m_Tolerance;
			}

			set
			{
				SetField(ref m_Tolerance, value, nameof(Tolerance));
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

			// ExpectedTime and TargetValueNode are written whenever subscribed, even at their
			// defaults of zero and null.
			if (m_FieldHandles.ExpectedTime == 0)
			{
				m_FieldHandles.ExpectedTime = e.Manager.CreateFieldHandle("ExpectedTime");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.ExpectedTime))
			{
				e.Set(m_FieldHandles.ExpectedTime, ExpectedTime);
			}

			if (m_FieldHandles.TargetValueNode == 0)
			{
				m_FieldHandles.TargetValueNode = e.Manager.CreateFieldHandle("TargetValueNode");
			}

			if (e.Manager.IsSubscribed(m_FieldHandles.TargetValueNode))
			{
				e.Set(m_FieldHandles.TargetValueNode, TargetValueNode);
			}

			// Tolerance is written only when it has a value; when null its handle is never created
			// and the field is absent.
			if(Tolerance.HasValue)
			{
				// Zero marks a handle not yet created.
				if (m_FieldHandles.Tolerance == 0)
				{
					m_FieldHandles.Tolerance = e.Manager.CreateFieldHandle("Tolerance");
				}

				if (e.Manager.IsSubscribed(m_FieldHandles.Tolerance))
				{
					e.Set(m_FieldHandles.Tolerance, Tolerance.Value);
				}
			}
		}
        private class FieldHandle
        {
            public int ExpectedTime;
            public int TargetValueNode;
            public int Tolerance;
        }

        private Double m_ExpectedTime;
        private NodeId m_TargetValueNode;
        private Double? m_Tolerance;
		private FieldHandle m_FieldHandles;
	}
}
#pragma warning restore 1591
