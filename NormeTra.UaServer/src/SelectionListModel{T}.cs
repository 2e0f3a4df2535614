using NormeTra.UaBase;
using NormeTra.UaServer;
namespace NormeTra.UaServer
{
    #region SelectionList<T> Class
    /// <summary>
    /// A typed version of the SelectionList variable.
    /// </summary>
    public partial class SelectionListModel<T> : SelectionListModel
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public SelectionListModel()
        :
            this(null)
        {
        }
        /// <summary>
        /// Initializes a new instance of a Model Designer node.
        /// </summary>
        /// <param name="template">A model node with instance declaration information.</param>
        public SelectionListModel(SelectionListModel<T> template)
        :
            base(template)
        {
            if (template != null)
            {
                // Copies the template's value into this node through the typed setter, after the
                // base constructor has copied the list properties.
                Value = template.Value;
            }
        }
        /// <summary>
        /// Gets or sets the value for the variable.
        /// </summary>
        [UaInstanceDeclaration(
            IsValue = true,
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public new T Value
        {
            get
            {
                object value = base.Value;

                if (value == null)
                {
                    // For a value type T a null base value becomes default(T), e.g. 0 for int; for
                    // a reference type it stays null, so the cast below never throws on null.
                    value = default(T);
                }
                            
                // Throws InvalidCastException if the stored value is not a T.
                return (T)value;
            }
        
            set
            {
                base.Value = value;
            }
        }
    }
    #endregion
}
