/*
 * Holds a quantity object node's annotations, conversion service string, description, dimension,
 * symbol and a child ServerUnits object. The value properties keep their data in private fields
 * and write through SetField with the property name. ServerUnits is a plain auto-property. The
 * copy constructor copies each template value that is set, cloning arrays and texts, and gives
 * every new instance its own ServerUnits object.
 */
#pragma warning disable 1591

#region Using Directives

using NormeTra.UaBase;
#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// The QuantityModel class.
    /// </summary>
    [UaTypeDefinition(NodeId = 32475u, NamespaceUri = "http://opcfoundation.org/UA/")]
	public class QuantityModel : BaseObjectModel
    {
        #region constructor/destructor
        public QuantityModel() : this(null)
        {
        }
        /// <summary>
        /// With no template only ServerUnits is created, so every field stays null.
        /// </summary>
        public QuantityModel(QuantityModel template, DummyArgument dummy = null) : base(template, null)
        {
            if (template == null)
            {
                ServerUnits = new BaseObjectModel();
            }
            else
            {
                if (template.m_Annotation != null)
				{
					// Array.Clone is a shallow copy: the new array is separate, but its elements
					// are the template's own.
					Annotation = template.Annotation.Clone() as AnnotationDataType[];
				}
                if (template.m_ConversionService != null)
				{
					ConversionService = template.ConversionService.Clone() as string;
				}
                // Comparing with a null cast to LocalizedText lets any == operator that type
                // defines decide the null test.
                if (template.m_Description != (LocalizedText)null)
				{
					Description = template.Description.Clone() as LocalizedText;
				}
				// Dimension is assigned even when the template's is null, which leaves the new
				// field at its null default.
				Dimension = template.Dimension == null ? null : template.Dimension.Clone() as QuantityDimension;
                // ServerUnits is rebuilt from the template's child, not shared, in both branches
                // of the constructor.
                ServerUnits = new BaseObjectModel(template.ServerUnits);
                if (template.m_Symbol != (LocalizedText)null)
				{
					Symbol = template.Symbol.Clone() as LocalizedText;
				}
            }
        }
        #endregion
        
        #region Private Fields
        private AnnotationDataType[] m_Annotation;
        private string m_ConversionService;
        private LocalizedText m_Description;
        private QuantityDimension m_Dimension;
        private LocalizedText m_Symbol;
        #endregion
        
        #region Public Properties
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public AnnotationDataType[] Annotation
		{
			get
			{
				return m_Annotation;
			}
		
			set
			{
				// The backing field goes to SetField by reference together with the property name,
				// so all five value properties store through the same base-class path.
				SetField<AnnotationDataType[]>(ref m_Annotation, value, "Annotation");
			}
		}
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public string ConversionService
		{
			get
			{
				return m_ConversionService;
			}
		
			set
			{
				SetField<string>(ref m_ConversionService, value, "ConversionService");
			}
		}
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public LocalizedText Description
		{
			get
			{
				return m_Description;
			}
		
			set
			{
				SetField<LocalizedText>(ref m_Description, value, "Description");
			}
		}
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public QuantityDimension Dimension
		{
			get
			{
				return m_Dimension;
			}
		
			set
			{
				SetField<QuantityDimension>(ref m_Dimension, value, "Dimension");
			}
		}
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public BaseObjectModel ServerUnits { get; set; }
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public LocalizedText Symbol
		{
			get
			{
				return m_Symbol;
			}
		
			set
			{
				SetField<LocalizedText>(ref m_Symbol, value, "Symbol");
			}
		}
        #endregion
    }
}

#pragma warning restore 1591
