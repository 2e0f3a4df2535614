using System;
using System.Text;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
	/// <summary>
	/// Describes a field definition within a type definition.
	/// </summary>
	public class TypeFieldDescription : IFormattable
	{
		#region Public Properties
		/// <summary>
		/// The NodeId of the target for a field.
		/// </summary>
		/// <value>The field identifier.</value>
		public NodeId FieldId { get; internal set; }
  
		/// <summary>
		/// The browse name for the field.
		/// </summary>
		/// <value>The name of the browse.</value>
		public QualifiedName BrowseName { get; internal set; }
  
		/// <summary>
		/// The display name for the field.
		/// </summary>
		/// <value>The display name.</value>
		public LocalizedText DisplayName { get; internal set; }
  
		/// <summary>
		/// The node class for the node that is acting as the field definition.
		/// </summary>
		/// <value>The class of the node.</value>
		public NodeClass NodeClass { get; internal set; }
  
		/// <summary>
		/// The type definition for the field (applies to Variables and Objects only).
		/// </summary>
		/// <value>The type definition identifier.</value>
		public ExpandedNodeId TypeDefinitionId { get; internal set; }
  
		/// <summary>
		/// A description for the field.
		/// </summary>
		/// <value>The description.</value>
		public LocalizedText Description { get; internal set; }
  
		/// <summary>
		/// The NodeId of the DataType for the Variable that defines the field.
		/// </summary>
		/// <value>The data type identifier.</value>
		public NodeId DataTypeId { get; internal set; }
  
		/// <summary>
		/// The value rank for the Variable that defines the field.
		/// </summary>
		/// <value>The value rank.</value>
		public int ValueRank { get; internal set; }
  
		/// <summary>
		/// Any user data associated with the field.
		/// </summary>
		/// <value>The user data.</value>
		public object UserData { get; set; }
  
		/// <summary>
		/// The type definition containing the field.
		/// </summary>
		/// <value>The type of the declaring.</value>
		public TypeDescription DeclaringType { get; internal set; }
  
		/// <summary>
		/// The parent field (if the field is used on an instance of another field). 
		/// </summary>
		/// <value>The parent field.</value>
		public TypeFieldDescription ParentField { get; internal set; }
		#endregion

		#region Public Methods
		/// <summary>
		/// The field declaration that the field overrides.
		/// </summary>
		/// <value>The overridden field.</value>
		public TypeFieldDescription OverriddenField { get; internal set; }

		/// <summary>
		/// The simple browse path for the node.
		/// </summary>
		/// <value>The browse path.</value>
		public string BrowsePath { get; private set; }  

		/// <summary>
		/// The simple display browse path for the node (humanly readable).
		/// </summary>
		/// <value>The display path.</value>
		public string DisplayPath { get; private set; }  

		/// <summary>
		/// Returns the browse path for the field relative to the declaring type.
		/// </summary>
		public QualifiedNameCollection GetBrowsePath()
		{
			QualifiedNameCollection path = new QualifiedNameCollection();

			// The walk goes from this field up through its parents, and each name is inserted at
			// the front, so the path reads from the outermost parent down to this field.
			for (TypeFieldDescription field = this; field != null; field = field.ParentField)
			{
				// Fields without a browse name are skipped, so the path can be shorter than the
				// parent chain.
				if (!QualifiedName.IsNull(field.BrowseName))
				{
					path.Insert(0, field.BrowseName);
				}
			}

			return path;
		}

		/// <summary>
		/// Updated the simple browse/display path when they have been modified.
		/// </summary>
		public void UpdatePaths()
		{
			StringBuilder browsePath = new StringBuilder();
			StringBuilder displayPath = new StringBuilder();

			// Built from the innermost field outward; the separator is inserted before each parent
			// name. For a field B with parent A this gives "A/B".
			for (TypeFieldDescription field = this; field != null; field = field.ParentField)
			{
				if (browsePath.Length > 0)
				{
					browsePath.Insert(0, "/");
				}
				
				if (displayPath.Length > 0)
				{
					displayPath.Insert(0, "/");
				}

				if (!QualifiedName.IsNull(field.BrowseName))
				{
					browsePath.Insert(0, field.BrowseName);
				}
				else
				{
					// Unlike GetBrowsePath, a missing name is kept as a placeholder so both paths
					// keep one segment per level and stay aligned.
					browsePath.Insert(0, "(unknown)");
				}
				
				if (!LocalizedText.IsNullOrEmpty(field.DisplayName))
				{
					displayPath.Insert(0, field.DisplayName);
				}
				else
				{
					displayPath.Insert(0, "(unknown)");
				}
			}

			BrowsePath = browsePath.ToString();
			DisplayPath = displayPath.ToString();
		}

		/// <summary>
		/// Returns a simple browse path for the node
		/// </summary>
		public override string ToString()
		{
			return ToString(null, null);
		}

		/// <summary>
		/// Returns the display name for the node.
		/// </summary>
		/// <param name="format">If not specified the display name is returned.</param>
		/// <param name="formatProvider">If not specified the browse name is used.</param>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			if (!String.IsNullOrEmpty(format))
			{
				throw new FormatException("The format string is not supported. '" + format + "'");
			}
			
			// The cached paths from UpdatePaths are used first; they stay empty until UpdatePaths
			// has been called.
			if (!String.IsNullOrEmpty(DisplayPath))
			{
				return DisplayPath;
			}

			if (!String.IsNullOrEmpty(BrowsePath))
			{
				return BrowsePath;
			}

			StringBuilder buffer = new StringBuilder();

			// Without cached paths each level uses its display name, then its browse name, then
			// its field id, joined outermost first.
			for (TypeFieldDescription field = this; field != null; field = field.ParentField)
			{
				if (buffer.Length > 0)
				{
					buffer.Insert(0, "/");
				}
				
				if (!LocalizedText.IsNullOrEmpty(field.DisplayName))
				{
					buffer.Insert(0, field.DisplayName);
				}
				else if (!QualifiedName.IsNull(field.BrowseName))
				{
					buffer.Insert(0, field.BrowseName);
				}
				else
				{
					buffer.Insert(0, field.FieldId);
				}
			}

			return buffer.ToString();
		}
		#endregion
	}
}
