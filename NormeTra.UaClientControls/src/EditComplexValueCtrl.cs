using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using NormeTra.UaBase;
using TypeInfo = NormeTra.UaBase.TypeInfo;

namespace NormeTra.UaClient.Controls
{
    /// <summary>
    /// Shows a value and lets the user walk into its fields and array elements and edit the simple
    /// ones.
    /// </summary>
    public class EditComplexValueCtrl : UserControl
    {
        #region Private Fields
        private IContainer components;
        private Label NavigationLB;
        private DataGridView ValuesDV;
        private DataGridViewTextBoxColumn NameCH;
        private DataGridViewTextBoxColumn TypeCH;
        private DataGridViewTextBoxColumn ValueCH;

        private Session m_session;
        private bool m_readOnly;
        private TypeInfo m_expectedType;
        private object m_value;
        private string m_name;
        private Stack<Level> m_levels = new Stack<Level>();
        #endregion

        #region Constructors
        /// <summary>
        /// Creates an empty control.
        /// </summary>
        public EditComplexValueCtrl()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Events
        /// <summary>
        /// Raised when the user walks into or out of a value, or changes it.
        /// </summary>
        public event EventHandler ValueChanged;
        #endregion

        #region Public Properties
        /// <summary>
        /// Whether a level above the shown one exists.
        /// </summary>
        public bool CanGoBack
        {
            get { return m_levels.Count > 1; }
        }

        /// <summary>
        /// Whether the type of the value may be changed: only for an editable simple top-level
        /// value whose type is not fixed by the caller.
        /// </summary>
        public bool CanChangeType
        {
            get
            {
                if (m_readOnly || m_levels.Count != 1 || (m_value != null && !IsSimple(m_value.GetType())))
                {
                    return false;
                }

                return m_expectedType == null || m_expectedType.BuiltInType == BuiltInType.Variant || m_expectedType.BuiltInType == BuiltInType.Null;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Changes the session used to retrieve type information.
        /// </summary>
        public void ChangeSession(Session session)
        {
            m_session = session;
        }

        /// <summary>
        /// Shows a value.
        /// </summary>
        /// <param name="name">The name shown for the value.</param>
        /// <param name="value">The value; a <see cref="Variant"/> is shown by its contents.</param>
        /// <param name="expectedType">The type the value must keep; null when any type is allowed.</param>
        /// <param name="readOnly">Whether the value may be edited.</param>
        public void ShowValue(string name, object value, TypeInfo expectedType, bool readOnly)
        {
            if (value is Variant)
            {
                value = ((Variant)value).Value;
            }

            m_readOnly = readOnly;
            m_expectedType = expectedType;
            m_value = value;
            m_name = name ?? String.Empty;

            m_levels.Clear();
            m_levels.Push(new Level(m_name, value, v => m_value = v));

            ShowLevel();
        }

        /// <summary>
        /// Shows the object that an application model is bound to a node with.
        /// </summary>
        /// <param name="name">The name shown for the value.</param>
        /// <param name="nodeId">The node the object is bound to.</param>
        /// <param name="handle">The binding.</param>
        /// <param name="readOnly">Whether the value may be edited.</param>
        public void ShowMappedValue(string name, NodeId nodeId, ModelHandle handle, bool readOnly)
        {
            if (handle == null) throw new ArgumentNullException(nameof(handle));

            // The node is named when the caller gives no name: by its display name when a
            // session can tell it, else by its id.
            if (String.IsNullOrEmpty(name) && !NodeId.IsNull(nodeId))
            {
                LocalizedText displayName = (m_session != null) ? m_session.Cache.GetAttribute<LocalizedText>(nodeId, Attributes.DisplayName, null) : null;
                name = (displayName != null && !String.IsNullOrEmpty(displayName.Text)) ? displayName.Text : nodeId.ToString();
            }

            ShowValue(name, handle.Instance, null, readOnly);
        }

        /// <summary>
        /// Returns the value as edited.
        /// </summary>
        public Variant GetValue()
        {
            return new Variant(m_value, m_expectedType);
        }

        /// <summary>
        /// Shows the level above the current one.
        /// </summary>
        public void Back()
        {
            if (!CanGoBack)
            {
                return;
            }

            m_levels.Pop();
            ShowLevel();
        }

        /// <summary>
        /// Commits the cell being edited; throws when its text is not a value of the field's type.
        /// </summary>
        public void EndEdit()
        {
            if (ValuesDV.IsCurrentCellInEditMode)
            {
                ValuesDV.EndEdit();
            }

            // A text that did not parse is kept on the row so OK can report it.
            foreach (DataGridViewRow row in ValuesDV.Rows)
            {
                Field field = row.Tag as Field;

                if (field != null && field.Error != null)
                {
                    throw new FormatException(String.Format("{0}: {1}", field.Name, field.Error));
                }
            }
        }

        /// <summary>
        /// Lets the user pick a new built-in type for the value and converts the value to it.
        /// </summary>
        public void SetType()
        {
            if (!CanChangeType)
            {
                return;
            }

            BuiltInType current = TypeInfo.Construct(m_value).BuiltInType;
            BuiltInType? builtInType = new SelectTypeDlg().ShowDialog(current);

            if (builtInType == null || builtInType.Value == current)
            {
                return;
            }

            Type systemType = TypeInfo.GetSystemType(builtInType.Value, ValueRanks.Scalar);
            object value = null;

            // The value is kept when it converts; otherwise the type's empty value is used.
            try
            {
                value = (m_value != null) ? Parse(Format(m_value), systemType) : null;
            }
            catch (Exception)
            {
                value = null;
            }

            if (value == null && systemType != null)
            {
                value = (systemType == typeof(string)) ? String.Empty : (systemType.IsValueType ? Activator.CreateInstance(systemType) : null);
            }

            m_value = value;
            m_levels.Clear();
            m_levels.Push(new Level(m_name, value, v => m_value = v));

            ShowLevel();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Fills the grid with the fields of the current level.
        /// </summary>
        private void ShowLevel()
        {
            ValuesDV.Rows.Clear();

            Level level = m_levels.Peek();

            // The path from the top value down to the shown one.
            List<string> names = new List<string>();

            foreach (Level parent in m_levels)
            {
                names.Insert(0, parent.Name);
            }

            NavigationLB.Text = String.Join(" / ", names.ToArray());

            foreach (Field field in GetFields(level))
            {
                int index = ValuesDV.Rows.Add(field.Name, GetTypeName(field.Value, field.Type), Format(field.Value));
                DataGridViewRow row = ValuesDV.Rows[index];
                row.Tag = field;
                row.Cells[2].ReadOnly = m_readOnly || field.Setter == null || !IsSimple(field.Type);
            }

            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns the fields of a level: the value itself when it is simple, its elements when it
        /// is an array or list, otherwise its public properties.
        /// </summary>
        private List<Field> GetFields(Level level)
        {
            List<Field> fields = new List<Field>();
            object value = level.Value;

            if (value is ExtensionObject)
            {
                ExtensionObject extension = (ExtensionObject)value;
                fields.Add(new Field("Body", extension.Body, extension.Body != null ? extension.Body.GetType() : typeof(object), null));
                return fields;
            }

            if (value == null || IsSimple(value.GetType()))
            {
                Type type = (value != null) ? value.GetType() : GetExpectedSystemType();
                fields.Add(new Field(level.Name, value, type, level.Setter));
                return fields;
            }

            IList list = value as IList;

            if (list != null)
            {
                Type elementType = GetElementType(value.GetType());

                for (int ii = 0; ii < list.Count; ii++)
                {
                    int index = ii;
                    object element = list[ii];
                    Action<object> setter = list.IsReadOnly ? null : new Action<object>(v => list[index] = v);
                    fields.Add(new Field(String.Format("[{0}]", ii), element, element != null ? element.GetType() : elementType, setter));
                }

                return fields;
            }

            foreach (PropertyInfo property in GetProperties(value.GetType()))
            {
                object fieldValue = null;

                try
                {
                    fieldValue = property.GetValue(value, null);
                }
                catch (Exception e)
                {
                    fieldValue = e.InnerException != null ? e.InnerException.Message : e.Message;
                }

                PropertyInfo target = property;
                Action<object> setter = property.CanWrite && property.GetSetMethod() != null ? new Action<object>(v => target.SetValue(value, v, null)) : null;
                fields.Add(new Field(property.Name, fieldValue, property.PropertyType, setter));
            }

            return fields;
        }

        /// <summary>
        /// Returns the readable public properties of a type, data contract members by their order first.
        /// </summary>
        private static List<PropertyInfo> GetProperties(Type type)
        {
            List<PropertyInfo> properties = new List<PropertyInfo>();

            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.GetIndexParameters().Length == 0 && property.GetGetMethod() != null)
                {
                    properties.Add(property);
                }
            }

            properties.Sort((x, y) => GetOrder(x).CompareTo(GetOrder(y)));
            return properties;
        }

        /// <summary>
        /// The data member order of a property; properties without one come last.
        /// </summary>
        private static int GetOrder(PropertyInfo property)
        {
            DataMemberAttribute attribute = (DataMemberAttribute)Attribute.GetCustomAttribute(property, typeof(DataMemberAttribute));
            return (attribute != null && attribute.Order >= 0) ? attribute.Order : Int32.MaxValue;
        }

        /// <summary>
        /// The element type of an array or generic list.
        /// </summary>
        private static Type GetElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }

            for (Type current = type; current != null; current = current.BaseType)
            {
                if (current.IsGenericType && current.GetGenericArguments().Length == 1)
                {
                    return current.GetGenericArguments()[0];
                }
            }

            return typeof(object);
        }

        /// <summary>
        /// The system type of the expected type of the top value; string when none is given.
        /// </summary>
        private Type GetExpectedSystemType()
        {
            if (m_expectedType != null && m_expectedType.BuiltInType != BuiltInType.Null && m_expectedType.BuiltInType != BuiltInType.Variant)
            {
                return TypeInfo.GetSystemType(m_expectedType.BuiltInType, m_expectedType.ValueRank) ?? typeof(string);
            }

            return typeof(string);
        }

        /// <summary>
        /// Whether values of a type are shown and edited as text in one cell.
        /// </summary>
        private static bool IsSimple(Type type)
        {
            if (type == null)
            {
                return false;
            }

            type = Nullable.GetUnderlyingType(type) ?? type;

            return type.IsPrimitive || type.IsEnum ||
                type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(Guid) ||
                type == typeof(byte[]) || type == typeof(Uuid) || type == typeof(NodeId) || type == typeof(ExpandedNodeId) ||
                type == typeof(QualifiedName) || type == typeof(LocalizedText) || type == typeof(StatusCode);
        }

        /// <summary>
        /// The type shown in the grid.
        /// </summary>
        private static string GetTypeName(object value, Type type)
        {
            if (value != null)
            {
                type = value.GetType();
            }

            if (type == null)
            {
                return String.Empty;
            }

            IList list = value as IList;

            if (list != null && !(value is byte[]))
            {
                return String.Format("{0}[{1}]", GetElementType(type).Name, list.Count);
            }

            return type.Name;
        }

        /// <summary>
        /// The text shown for a value.
        /// </summary>
        private static string Format(object value)
        {
            if (value == null)
            {
                return String.Empty;
            }

            byte[] bytes = value as byte[];

            if (bytes != null)
            {
                return BitConverter.ToString(bytes).Replace("-", "");
            }

            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            }

            IFormattable formattable = value as IFormattable;

            if (formattable != null && !(value is IList))
            {
                try
                {
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    // the type has no default format.
                }
            }

            return value.ToString();
        }

        /// <summary>
        /// Converts the text of a cell into a value of a type.
        /// </summary>
        private static object Parse(string text, Type type)
        {
            Type underlying = Nullable.GetUnderlyingType(type);

            if (underlying != null)
            {
                if (String.IsNullOrEmpty(text))
                {
                    return null;
                }

                type = underlying;
            }

            if (type == typeof(string) || type == typeof(object))
            {
                return text;
            }

            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }

            if (type == typeof(DateTime))
            {
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            }

            if (type == typeof(Guid))
            {
                return new Guid(text);
            }

            if (type == typeof(Uuid))
            {
                return new Uuid(new Guid(text));
            }

            if (type == typeof(byte[]))
            {
                text = text.Replace("-", "").Replace(" ", "");

                if (text.Length % 2 != 0)
                {
                    throw new FormatException("A byte string needs two hex digits for each byte.");
                }

                byte[] bytes = new byte[text.Length / 2];

                for (int ii = 0; ii < bytes.Length; ii++)
                {
                    bytes[ii] = Byte.Parse(text.Substring(ii * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                }

                return bytes;
            }

            if (type == typeof(NodeId))
            {
                return NodeId.Parse(text);
            }

            if (type == typeof(ExpandedNodeId))
            {
                return ExpandedNodeId.Parse(text);
            }

            if (type == typeof(QualifiedName))
            {
                return QualifiedName.Parse(text);
            }

            if (type == typeof(LocalizedText))
            {
                return new LocalizedText(text);
            }

            if (type == typeof(StatusCode))
            {
                return new StatusCode(Convert.ToUInt32(text, text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? 16 : 10));
            }

            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
        #endregion

        #region Level and Field Classes
        /// <summary>
        /// A value the user walked into, with the way to store it back into its parent.
        /// </summary>
        private class Level
        {
            public Level(string name, object value, Action<object> setter)
            {
                Name = name;
                Value = value;
                Setter = setter;
            }

            public string Name { get; private set; }
            public object Value { get; set; }
            public Action<object> Setter { get; private set; }
        }

        /// <summary>
        /// A row of the grid.
        /// </summary>
        private class Field
        {
            public Field(string name, object value, Type type, Action<object> setter)
            {
                Name = name;
                Value = value;
                Type = type;
                Setter = setter;
            }

            public string Name { get; private set; }
            public object Value { get; set; }
            public Type Type { get; private set; }
            public Action<object> Setter { get; private set; }
            public string Error { get; set; }
        }
        #endregion

        #region Event Handlers
        private void ValuesDV_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex != 2)
            {
                return;
            }

            DataGridViewRow row = ValuesDV.Rows[e.RowIndex];
            Field field = row.Tag as Field;

            if (field == null || field.Setter == null)
            {
                return;
            }

            try
            {
                object value = Parse(Convert.ToString(row.Cells[2].Value, CultureInfo.InvariantCulture) ?? String.Empty, field.Type ?? typeof(string));

                field.Setter(value);
                field.Value = value;
                field.Error = null;
                row.Cells[2].ErrorText = String.Empty;

                // A simple top value is the level itself.
                if (m_levels.Count == 1 && field.Setter == m_levels.Peek().Setter)
                {
                    m_levels.Peek().Value = value;
                }

                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception exception)
            {
                // The cell keeps the text and shows why it was refused; EndEdit reports it.
                field.Error = exception.Message;
                row.Cells[2].ErrorText = exception.Message;
            }
        }

        private void ValuesDV_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (e.RowIndex < 0)
                {
                    return;
                }

                Field field = ValuesDV.Rows[e.RowIndex].Tag as Field;

                // Only structured values can be walked into.
                if (field == null || field.Value == null || IsSimple(field.Value.GetType()))
                {
                    return;
                }

                m_levels.Push(new Level(field.Name, field.Value, field.Setter));
                ShowLevel();
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
            }
        }
        #endregion

        #region SelectTypeDlg Class
        /// <summary>
        /// Asks for a built-in type.
        /// </summary>
        private class SelectTypeDlg : Form
        {
            private ComboBox TypeCB;
            private Button OkBTN;
            private Button CancelBTN;

            public SelectTypeDlg()
            {
                this.TypeCB = new ComboBox();
                this.OkBTN = new Button();
                this.CancelBTN = new Button();
                this.SuspendLayout();
                // 
                // TypeCB
                // 
                this.TypeCB.DropDownStyle = ComboBoxStyle.DropDownList;
                this.TypeCB.Location = new Point(4, 6);
                this.TypeCB.Name = "TypeCB";
                this.TypeCB.Size = new Size(276, 21);
                this.TypeCB.TabIndex = 0;
                // 
                // OkBTN
                // 
                this.OkBTN.DialogResult = DialogResult.OK;
                this.OkBTN.Location = new Point(4, 34);
                this.OkBTN.Name = "OkBTN";
                this.OkBTN.Size = new Size(75, 23);
                this.OkBTN.TabIndex = 1;
                this.OkBTN.Text = "OK";
                // 
                // CancelBTN
                // 
                this.CancelBTN.DialogResult = DialogResult.Cancel;
                this.CancelBTN.Location = new Point(205, 34);
                this.CancelBTN.Name = "CancelBTN";
                this.CancelBTN.Size = new Size(75, 23);
                this.CancelBTN.TabIndex = 2;
                this.CancelBTN.Text = "Cancel";
                // 
                // SelectTypeDlg
                // 
                this.AcceptButton = this.OkBTN;
                this.CancelButton = this.CancelBTN;
                this.ClientSize = new Size(284, 62);
                this.Controls.Add(this.TypeCB);
                this.Controls.Add(this.OkBTN);
                this.Controls.Add(this.CancelBTN);
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.Name = "SelectTypeDlg";
                this.StartPosition = FormStartPosition.CenterParent;
                this.Text = "Set Type";
                this.ResumeLayout(false);
            }

            public BuiltInType? ShowDialog(BuiltInType current)
            {
                // The types a scalar value can be edited as.
                foreach (BuiltInType type in Enum.GetValues(typeof(BuiltInType)))
                {
                    Type systemType = TypeInfo.GetSystemType(type, ValueRanks.Scalar);

                    if (systemType != null && IsSimple(systemType))
                    {
                        TypeCB.Items.Add(type);
                    }
                }

                TypeCB.SelectedItem = current;

                if (ShowDialog() != DialogResult.OK || TypeCB.SelectedItem == null)
                {
                    return null;
                }

                return (BuiltInType)TypeCB.SelectedItem;
            }
        }
        #endregion

        #region Component Designer
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.NavigationLB = new Label();
            this.ValuesDV = new DataGridView();
            this.NameCH = new DataGridViewTextBoxColumn();
            this.TypeCH = new DataGridViewTextBoxColumn();
            this.ValueCH = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)(this.ValuesDV)).BeginInit();
            this.SuspendLayout();
            // 
            // NavigationLB
            // 
            this.NavigationLB.AutoEllipsis = true;
            this.NavigationLB.Dock = DockStyle.Top;
            this.NavigationLB.Location = new Point(0, 0);
            this.NavigationLB.Name = "NavigationLB";
            this.NavigationLB.Padding = new Padding(3);
            this.NavigationLB.Size = new Size(400, 20);
            this.NavigationLB.TabIndex = 0;
            // 
            // ValuesDV
            // 
            this.ValuesDV.AllowUserToAddRows = false;
            this.ValuesDV.AllowUserToDeleteRows = false;
            this.ValuesDV.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.ValuesDV.Columns.AddRange(new DataGridViewColumn[] {
            this.NameCH,
            this.TypeCH,
            this.ValueCH});
            this.ValuesDV.Dock = DockStyle.Fill;
            this.ValuesDV.Location = new Point(0, 20);
            this.ValuesDV.Name = "ValuesDV";
            this.ValuesDV.RowHeadersVisible = false;
            this.ValuesDV.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.ValuesDV.Size = new Size(400, 280);
            this.ValuesDV.TabIndex = 1;
            this.ValuesDV.CellValueChanged += new DataGridViewCellEventHandler(this.ValuesDV_CellValueChanged);
            this.ValuesDV.CellDoubleClick += new DataGridViewCellEventHandler(this.ValuesDV_CellDoubleClick);
            // 
            // NameCH
            // 
            this.NameCH.FillWeight = 30F;
            this.NameCH.HeaderText = "Name";
            this.NameCH.Name = "NameCH";
            this.NameCH.ReadOnly = true;
            // 
            // TypeCH
            // 
            this.TypeCH.FillWeight = 20F;
            this.TypeCH.HeaderText = "Type";
            this.TypeCH.Name = "TypeCH";
            this.TypeCH.ReadOnly = true;
            // 
            // ValueCH
            // 
            this.ValueCH.FillWeight = 50F;
            this.ValueCH.HeaderText = "Value";
            this.ValueCH.Name = "ValueCH";
            // 
            // EditComplexValueCtrl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.ValuesDV);
            this.Controls.Add(this.NavigationLB);
            this.Name = "EditComplexValueCtrl";
            this.Size = new Size(400, 300);
            ((ISupportInitialize)(this.ValuesDV)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
