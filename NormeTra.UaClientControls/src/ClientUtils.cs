using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;

using NormeTra.UaBase;
using TypeInfo = NormeTra.UaBase.TypeInfo;

namespace NormeTra.UaClient.Controls
{
	/// <summary>
	/// A control that holds the image lists and helper methods shared by the client controls.
	/// </summary>
	public class ClientUtils : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Native entry points used only by GetAppIcon to read an icon resource from the entry
		/// assembly's file.
		/// </summary>
		private static class Win32
		{
			[DllImport("user32.dll", EntryPoint="LoadIcon", CharSet=CharSet.Unicode)]
			internal static extern System.IntPtr LoadIcon(IntPtr hInstance, string lpIconName);

			[DllImport("kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Unicode)]
			internal static extern System.IntPtr LoadLibrary(string lpFileName);
		}

		#region Public Constants
		/// <summary>
		/// The indexes for the icons associated with the control.
		/// </summary>
		public static class Icons
		{
			/// <summary>
			/// The icon index for a error.
			/// </summary>
			public const int Error = 0;

			/// <summary>
			/// The icon index for a method.
			/// </summary>
			public const int Method = 1;

			/// <summary>
			/// The icon index for a object.
			/// </summary>
			public const int Object = 2;

			/// <summary>
			/// The icon index for a object type.
			/// </summary>
			public const int ObjectType = 3;

			/// <summary>
			/// The icon index for a property.
			/// </summary>
			public const int Property = 4;

			/// <summary>
			/// The icon index for a reference type.
			/// </summary>
			public const int ReferenceType = 5;

			/// <summary>
			/// The icon index for a open folder.
			/// </summary>
			public const int OpenFolder = 6;

			/// <summary>
			/// The icon index for a closed folder.
			/// </summary>
			public const int ClosedFolder = 6;

			/// <summary>
			/// The icon index for a variable.
			/// </summary>
			public const int Variable = 8;

			/// <summary>
			/// The icon index for a variable type.
			/// </summary>
			public const int VariableType = 9;

			/// <summary>
			/// The icon index for a view.
			/// </summary>
			public const int View = 10;

			/// <summary>
			/// The icon index for a data type.
			/// </summary>
			public const int DataType = 11;

			/// <summary>
			/// The icon index for a attribute.
			/// </summary>
			public const int Attribute = 0;

			/// <summary>
			/// The icon index for a reference.
			/// </summary>
			public const int Reference = 9;

			/// <summary>
			/// The icon index for a scalar value.
			/// </summary>
			public const int NumberValue = 10;

			/// <summary>
			/// The icon index for a string value.
			/// </summary>
			public const int StringValue = 11;

			/// <summary>
			/// The icon index for a byte string value.
			/// </summary>
			public const int ByteStringValue = 12;

			/// <summary>
			/// The icon index for a structure value.
			/// </summary>
			public const int StructureValue = 13;

			/// <summary>
			/// The icon index for a array value.
			/// </summary>
			public const int ArrayValue = 14;

			/// <summary>
			/// The icon index for a input argument.
			/// </summary>
			public const int InputArgument = 15;

			/// <summary>
			/// The icon index for a output argument.
			/// </summary>
			public const int OutputArgument = 16;

			/// <summary>
			/// The icon index for a certificate.
			/// </summary>
			public const int Certificate = 17;

			/// <summary>
			/// The icon index for a certificate with private key.
			/// </summary>
			public const int CertificateWithPrivateKey = 18;

			/// <summary>
			/// The icon index for a computer.
			/// </summary>
			public const int Computer = 19;

			/// <summary>
			/// The icon index for a service.
			/// </summary>
			public const int Service = 20;
		}
		#endregion

		#region Private Fields
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Indexes 10 to 20 of this list match the value, argument, certificate, computer and
		/// service constants in Icons, so reordering its images changes which icon those constants
		/// pick.
		/// </summary>
		internal System.Windows.Forms.ImageList ImageList2;
		/// <summary>
		/// Indexes 0 to 11 of this list match the node-class constants in Icons, so reordering its
		/// images changes every node icon.
		/// </summary>
		internal System.Windows.Forms.ImageList ImageList;
		#endregion

		#region {Construction, Destruction}
		/// <summary>
		/// Initializes the control.
		/// </summary>
		public ClientUtils()
		{
			// Loads both image lists from the control's resources. The static methods return only
			// indexes, so a caller needs an instance of this control to get the images.
			InitializeComponent();
		}
		#endregion

		#region Public Static Methods
		/// <summary>
		/// Returns the image index for an argument.
		/// </summary>
		/// <param name="isOutputArgument">if set to <c>true</c> [is output argument].</param>
		/// <param name="value">The value to the used.</param>
		public static int GetImageIndex(bool isOutputArgument, object value)
		{
			if (isOutputArgument) return Icons.OutputArgument;
			return Icons.InputArgument;
		}

		/// <summary>
		/// Returns the image index for a reference.
		/// </summary>
		public static int GetImageIndex(uint attributeId, object value)
		{
			// Only the Value attribute gets a value icon. Any other attribute id returns index 0.
			if (attributeId == Attributes.Value) 
			{
				TypeInfo valueType = TypeInfo.Construct(value);
				
				// A rank of zero or more is an array, so the array icon wins before the element
				// type is looked at.
				if (valueType.ValueRank >= 0)
				{
					return Icons.ArrayValue;
				}

				// get type of variant.
				if (valueType.BuiltInType == BuiltInType.Variant)
				{
					// The cast assumes value is a boxed Variant whenever its type info reports
					// Variant.
					valueType = ((Variant)value).TypeInfo;

					// A variant without type info is classified by the value it wraps.
					if (valueType == null)
					{
						valueType = TypeInfo.Construct(((Variant)value).Value);
					}
				}

				// Everything not listed below, including strings, dates, node ids and unknown
				// types, gets the string icon.
				switch (valueType.BuiltInType)
				{
					// Boolean, every integer and float width, and enumerations all share one icon.
					case BuiltInType.Boolean:
					case BuiltInType.Byte:
					case BuiltInType.SByte:
					case BuiltInType.Int16:
					case BuiltInType.UInt16:
					case BuiltInType.Int32:
					case BuiltInType.UInt32:
					case BuiltInType.Int64:
					case BuiltInType.UInt64:
					case BuiltInType.Float:
					case BuiltInType.Double:
					case BuiltInType.Number:
					case BuiltInType.Integer:
					case BuiltInType.UInteger:
					case BuiltInType.Enumeration:
					{
						return Icons.NumberValue;
					}
					case BuiltInType.ByteString:
					{
						return Icons.ByteStringValue;
					}
					// Types that carry nested fields share the structure icon.
					case BuiltInType.ExtensionObject:
					case BuiltInType.DataValue:
					case BuiltInType.DiagnosticInfo:
					{
						return Icons.StructureValue;
					}
					default:
					{
						return Icons.StringValue;
					}
				}
			}

			return 0;
		}

		/// <summary>
		/// Returns the image index to use.
		/// </summary>
		public static int GetImageIndex(Session session, NodeClass nodeClass, ExpandedNodeId typeDefinitionId, bool selected)
		{
			// check for a variable.
			if (nodeClass == NodeClass.Variable)
			{
				// check for a property.
				if (session.Cache.IsTypeOf(typeDefinitionId, VariableTypeIds.PropertyType))
				{
					return Icons.Property;
				}

				return Icons.Variable;
			}
				
			// check for a node class.
			if (nodeClass == NodeClass.Object)
			{
				// check for a folder
				if (session.Cache.IsTypeOf(typeDefinitionId, ObjectTypeIds.FolderType))
				{
					return Icons.ClosedFolder;
				}

				return Icons.Object;
			}
				
			// check for a method.
			if (nodeClass == NodeClass.Method)
			{
				// From here on, each node class maps straight to an icon. Only the Variable and
				// Object branches use session.
				return Icons.Method;
			}

			// check for a view.
			if (nodeClass == NodeClass.View)
			{
				return Icons.View;
			}

			// check for a variable type.
			if (nodeClass == NodeClass.VariableType)
			{
				return Icons.VariableType;
			}

			// check for a reference type.
			if (nodeClass == NodeClass.ReferenceType)
			{
				return Icons.ReferenceType;
			}

			// check for a data type.
			if (nodeClass == NodeClass.DataType)
			{
				return Icons.DataType;
			}

			// default icons.
			return Icons.ObjectType;
		}
		#endregion

		#region Component Designer generated code
		#region IDisposable Members
		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="NormeTra.UaClient.Controls.ClientUtils"/> and
		/// optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">
		///     <see langword="true"/> to release both managed and unmanaged resources; <see langword="false"/>
		///     to release only unmanaged resources.
		/// </param>
		protected override void Dispose( bool disposing )
		{
			// Managed components, including the image lists, are released only on an explicit
			// Dispose and not from a finalizer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			
			base.Dispose( disposing );
		}
		#endregion

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ClientUtils));
			this.ImageList2 = new System.Windows.Forms.ImageList(this.components);
			this.ImageList = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// ImageList2
			// 
			this.ImageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageList2.ImageStream")));
			this.ImageList2.TransparentColor = System.Drawing.Color.White;
			this.ImageList2.Images.SetKeyName(0, "Attribute");
			this.ImageList2.Images.SetKeyName(1, "Property");
			this.ImageList2.Images.SetKeyName(2, "Variable");
			this.ImageList2.Images.SetKeyName(3, "Method");
			this.ImageList2.Images.SetKeyName(4, "Object");
			this.ImageList2.Images.SetKeyName(5, "OpenFolder");
			this.ImageList2.Images.SetKeyName(6, "ClosedFolder");
			this.ImageList2.Images.SetKeyName(7, "ObjectType");
			this.ImageList2.Images.SetKeyName(8, "View");
			this.ImageList2.Images.SetKeyName(9, "Reference");
			this.ImageList2.Images.SetKeyName(10, "Number");
			this.ImageList2.Images.SetKeyName(11, "String");
			this.ImageList2.Images.SetKeyName(12, "ByteString");
			this.ImageList2.Images.SetKeyName(13, "Structure");
			this.ImageList2.Images.SetKeyName(14, "Array");
			this.ImageList2.Images.SetKeyName(15, "InputArgument");
			this.ImageList2.Images.SetKeyName(16, "OutputArgument");
			this.ImageList2.Images.SetKeyName(17, "Certificate");
			this.ImageList2.Images.SetKeyName(18, "CertificateWithPrivateKey");
			this.ImageList2.Images.SetKeyName(19, "Computer");
			this.ImageList2.Images.SetKeyName(20, "Service");
			this.ImageList2.Images.SetKeyName(21, "TBD");
			// 
			// ImageList
			// 
			this.ImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageList.ImageStream")));
			this.ImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.ImageList.Images.SetKeyName(0, "error");
			this.ImageList.Images.SetKeyName(1, "method");
			this.ImageList.Images.SetKeyName(2, "object");
			this.ImageList.Images.SetKeyName(3, "objecttype");
			this.ImageList.Images.SetKeyName(4, "property");
			this.ImageList.Images.SetKeyName(5, "reftype");
			this.ImageList.Images.SetKeyName(6, "treefolder");
			this.ImageList.Images.SetKeyName(7, "type");
			this.ImageList.Images.SetKeyName(8, "variable");
			this.ImageList.Images.SetKeyName(9, "variabletype");
			this.ImageList.Images.SetKeyName(10, "view");
			this.ImageList.Images.SetKeyName(11, "datatype");
			this.ImageList.Images.SetKeyName(12, "browse");
			// 
			// ClientUtils
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "ClientUtils";
			this.ResumeLayout(false);

		}
		#endregion

		#region Public Static Methods
		/// <summary>
		/// Gets the icon from the application's main exe or dll.
		/// </summary>
		/// <value>The app icon.</value>
		public static Icon GetAppIcon()
		{
			// GetEntryAssembly returns null when a managed assembly is loaded by an unmanaged
			// host. In that case the method returns null.
			Assembly assembly = Assembly.GetEntryAssembly();		

			if (assembly != null)
			{	
				IntPtr dll = Win32.LoadLibrary(assembly.Location);
				
				if (dll != IntPtr.Zero)
				{
					// The leading "#" makes LoadIcon read the rest of the string as a numeric
					// resource id instead of a resource name.
					IntPtr icon = Win32.LoadIcon(dll, "#32512");

					if (icon != IntPtr.Zero)
					{
						// The returned Icon does not own the handle, so disposing it leaves the
						// native icon in place.
						return Icon.FromHandle(icon);
					}
				}
			}

			// Any failed step ends here, so callers must handle a null icon.
			return null;
		}

		/// <summary>
		/// Gets a text representation of the access level.
		/// </summary>
		/// <param name="accessLevel">The access level.</param>
		/// <returns>
		/// A string representation of the access level.
		/// </returns>
		public static string GetAccessLevelDisplayText(byte accessLevel)
		{
			System.Text.StringBuilder buffer = new System.Text.StringBuilder();

			// Zero matches none of the flag tests below, so the result is just "None".
			if (accessLevel == 0)
			{
				buffer.Append("None");
			}

			// Read is tested first, so it never needs a leading separator. A level with
			// CurrentRead and CurrentWrite gives "Read | Write".
			if ((accessLevel & AccessLevels.CurrentRead) == AccessLevels.CurrentRead)
			{
				buffer.Append("Read");
			}

			if ((accessLevel & AccessLevels.CurrentWrite) == AccessLevels.CurrentWrite)
			{
				// The separator goes only between names, so the text never starts with " | ". Bits
				// outside these five flags are dropped, so a nonzero level with none of them gives
				// an empty string.
				if (buffer.Length > 0)
				{
					buffer.Append(" | ");
				}

				buffer.Append("Write");
			}

			if ((accessLevel & AccessLevels.HistoryRead) == AccessLevels.HistoryRead)
			{
				if (buffer.Length > 0)
				{
					buffer.Append(" | ");
				}

				buffer.Append("HistoryRead");
			}

			if ((accessLevel & AccessLevels.HistoryWrite) == AccessLevels.HistoryWrite)
			{
				if (buffer.Length > 0)
				{
					buffer.Append(" | ");
				}

				buffer.Append("HistoryWrite");
			}

			if ((accessLevel & AccessLevels.SemanticChange) == AccessLevels.SemanticChange)
			{
				if (buffer.Length > 0)
				{
					buffer.Append(" | ");
				}

				buffer.Append("SemanticChange");
			}

			return buffer.ToString();
		}

		/// <summary>
		/// Gets a text representation of the event notifier.
		/// </summary>
		/// <param name="eventNotifier">The event notifier.</param>
		/// <returns>
		/// A string representation of the event notifier.
		/// </returns>
		public static string GetEventNotifierDisplayText(byte eventNotifier)
		{
			System.Text.StringBuilder buffer = new System.Text.StringBuilder();

			// Zero gives "None". A nonzero notifier with none of the three tested bits gives an
			// empty string.
			if (eventNotifier == 0)
			{
				buffer.Append("None");
			}

			if ((eventNotifier & EventNotifiers.SubscribeToEvents) == EventNotifiers.SubscribeToEvents)
			{
				buffer.Append("Subscribe");
			}

			if ((eventNotifier & EventNotifiers.HistoryRead) == EventNotifiers.HistoryRead)
			{
				if (buffer.Length > 0)
				{
					buffer.Append(" | ");
				}

				buffer.Append("HistoryRead");
			}

			if ((eventNotifier & EventNotifiers.HistoryWrite) == EventNotifiers.HistoryWrite)
			{
				if (buffer.Length > 0)
				{
					buffer.Append(" | ");
				}

				buffer.Append("HistoryWrite");
			}

			return buffer.ToString();
		}
		
		/// <summary>
		/// Gets a text representation of the value rank.
		/// </summary>
		/// <param name="valueRank">The value rank.</param>
		/// <returns>
		/// A string representation of the value rank.
		/// </returns>
		public static string GetValueRankDisplayText(int valueRank)
		{
			switch (valueRank)
			{
				case ValueRanks.Any:
				{
					return "Any";
				}

				case ValueRanks.Scalar:
				{
					return "Scalar";
				}

				case ValueRanks.ScalarOrOneDimension:
				{
					return "ScalarOrOneDimension";
				}

				case ValueRanks.OneOrMoreDimensions:
				{
					return "OneOrMoreDimensions";
				}

				case ValueRanks.OneDimension:
				{
					return "OneDimension";
				}

				case ValueRanks.TwoDimensions:
				{
					return "TwoDimensions";
				}
			}

			// A rank with no named constant, such as 3, is shown as the plain number.
			return valueRank.ToString();
		}

		/// <summary>
		/// Gets a text display for the attribute value.
		/// </summary>
		public static string GetAttributeDisplayText(Session session, uint attributeId, Variant value)
		{
		    // check for null.
		    if (value.IsNull)
		    {
		        // A null variant gives an empty string whatever attribute is asked for.
		        return String.Empty;
		    }

		    switch (attributeId)
		    {
		        case Attributes.AccessLevel:
		        case Attributes.UserAccessLevel:
		        {
		            // The "as byte?" conversion gives null for any other stored type, including
		            // other integer widths. Such values fall through to the generic formatting
		            // after the switch.
		            byte? accessLevel = value.Value as byte?;

		            if (accessLevel != null)
		            {
		                return GetAccessLevelDisplayText(accessLevel.Value);
		            }

		            break;
		        }

		        case Attributes.EventNotifier:
		        {
		            byte? accessLevel = value.Value as byte?;

		            if (accessLevel != null)
		            {
		                return GetEventNotifierDisplayText(accessLevel.Value);
		            }

		            break;
		        }

		        case Attributes.DataType:
		        {
		            // This is the only case that uses session.
		            return session.Cache.GetDisplayText(value.Value as NodeId);
		        }

		        case Attributes.ValueRank:
		        {
		            int? valueRank = value.Value as int?;

		            if (valueRank != null)
		            {
		                return GetValueRankDisplayText(valueRank.Value);
		            }

		            break;
		        }

		        case Attributes.NodeClass:
		        {
		            int? nodeClass = value.Value as int?;

		            if (nodeClass != null)
		            {
		                // A value with no named NodeClass member prints as its number.
		                return ((NodeClass)nodeClass.Value).ToString();
		            }

		            break;
		        }

		        case Attributes.NodeId:
		        {
		            var nodeId = value.Value as NodeId;

		            if (!NodeId.IsNull(nodeId))
		            {
		                return nodeId.ToString();
		            }

		            // This case never falls through. A null or missing id shows as "Null".
		            return "Null";
		        }
		    }

		    // Raw byte arrays are formatted as a ByteString instead of through Variant.ToString.
		    if (value.Value is byte[])
		    {
		        return ((ByteString)(byte[])value.Value).ToString();
		    }

		    return value.ToString();
		}

		#endregion
	}
}
