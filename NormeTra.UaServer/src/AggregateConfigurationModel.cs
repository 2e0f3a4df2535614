using NormeTra.UaBase;

namespace NormeTra.UaServer
{
	/// <summary>
	/// Stores an instance of a AggregateConfigurationType.
	/// </summary>
	[UaTypeDefinition(NodeId = 11187, NamespaceUri = "http://opcfoundation.org/UA/")]
	public class AggregateConfigurationModel : BaseObjectModel
	{
		#region Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public AggregateConfigurationModel() : this((AggregateConfigurationModel)null)
		{
		}

		/// <summary>
		/// Initializes the object by copying the values of a template.
		/// </summary>
		public AggregateConfigurationModel(AggregateConfigurationModel template, DummyArgument dummy = null) : base(template)
		{
			// A null template leaves every field at its default: both percentages zero and both
			// flags false.
			if (template != null)
			{
				// Values are copied field by field; an added property must also be copied here or
				// clones will lose it.
				PercentDataBad = template.PercentDataBad;
				PercentDataGood = template.PercentDataGood;
				TreatUncertainAsBad = template.TreatUncertainAsBad;
				UseSlopedExtrapolation = template.UseSlopedExtrapolation;
			}
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The handling of nonGood values within an interval.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public byte PercentDataBad
		{
			get { return m_PercentDataBad; }
			// SetField takes the name as a string, so renaming the property must update this
			// literal as well.
			set { SetField(ref m_PercentDataBad, value, "PercentDataBad"); }
		}
		/// <summary>
		/// The handling of good values within an interval.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public byte PercentDataGood
		{
			get { return m_PercentDataGood; }
			set { SetField(ref m_PercentDataGood, value, "PercentDataGood"); }
		}
		/// <summary>
		/// The handling of uncertain values within an interval.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public bool TreatUncertainAsBad
		{
			get { return m_TreatUncertainAsBad; }
			set { SetField(ref m_TreatUncertainAsBad, value, "TreatUncertainAsBad"); }
		}
		/// <summary>
		/// The sloped extrapolation of the value to the start and end of an interval.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public bool UseSlopedExtrapolation
		{
			get { return m_UseSlopedExtrapolation; }
			set { SetField(ref m_UseSlopedExtrapolation, value, "UseSlopedExtrapolation"); }
		}
		#endregion
		
		#region Private Members
		private byte m_PercentDataBad;
		private byte m_PercentDataGood;
		private bool m_TreatUncertainAsBad;
		private bool m_UseSlopedExtrapolation;
		#endregion
	}
}
