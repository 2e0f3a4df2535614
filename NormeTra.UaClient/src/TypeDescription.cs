using System;
using System.Collections.Generic;
using System.Text;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
	/// <summary>
	/// Contains the metadata for a type in the type system.
	/// </summary>
	public class TypeDescription : IFormattable
	{
		#region Public Properties
		/// <summary>
		/// The NodeId of the type definition Node.
		/// </summary>
		/// <value>The type identifier.</value>
		public NodeId TypeId { get; internal set; }
  
		/// <summary>
		/// The browse name for the type.
		/// </summary>
		/// <value>The name of the browse.</value>
		public QualifiedName BrowseName { get; internal set; }
  
		/// <summary>
		/// The display name for the type.
		/// </summary>
		/// <value>The display name.</value>
		public LocalizedText DisplayName { get; internal set; }
  
		/// <summary>
		/// Whether the type definition is an ObjectType or VariableType Node.
		/// </summary>
		/// <value>The class of the node.</value>
		public NodeClass NodeClass { get; internal set; }
  
		/// <summary>
		/// The identifier of the base type.
		/// </summary>
		/// <value>The base type identifier.</value>
		public NodeId BaseTypeId { get; internal set; }
  
		/// <summary>
		/// A description for the type.
		/// </summary>
		/// <value>The description.</value>
		public LocalizedText Description { get; internal set; }
  
		/// <summary>
		/// The fields defined for the type which are stored in a list in the order they form in the encoding.
		/// </summary>
		/// <value>The fields.</value>
		public List<TypeFieldDescription> Fields { get; internal set; }
  
		/// <summary>
		/// Any user defined data.
		/// </summary>
		/// <value>The user data.</value>
		public object UserData { get; set; }

		/// <summary>
		/// The description of the base type.
		/// </summary>
		/// <value>The base type.</value>
		public TypeDescription BaseType { get; internal set; }
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns the display name for the type.
		/// </summary>
		public override string ToString()
		{
			// Delegates to the formatted version with no format, so the same fallback order
			// applies.
			return ToString(null, null);
		}

		/// <summary>
		/// Returns the display name for the type.
		/// </summary>
		/// <param name="format">Must be null or empty.</param>
		/// <param name="formatProvider">Not used.</param>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			if (!String.IsNullOrEmpty(format))
			{
				// Only the default format is supported; any non-empty format string is rejected.
				throw new FormatException("The format string is not supported. '" + format + "'");
			}

			StringBuilder buffer = new StringBuilder();

			// The display name is preferred, then the browse name, and the type id is used when
			// both are missing, so the result is never built from an empty name alone.
			if (!LocalizedText.IsNullOrEmpty(DisplayName))
			{
				buffer.Append(DisplayName);
			}
			else if (!QualifiedName.IsNull(BrowseName))
			{
				buffer.Append(BrowseName);
			}
			else
			{
				buffer.Append(TypeId);
			}

			return buffer.ToString();
		}
		#endregion
	}
}
