/*
 * Adds a typed Value of type T on top of the vendor capability model, still keeping the value in
 * the base class's storage. The copy constructor copies the template's value through this typed
 * property.
 */
#region Using Directives


using NormeTra.UaBase;

#endregion
namespace NormeTra.UaServer
{
    #region ServerVendorCapabilityModel<T> Class

    /// <summary>
    /// Vendor specific capabilities of the server with a typed value.
    /// </summary>
    public class ServerVendorCapabilityModel<T> : ServerVendorCapabilityModel
    {
        #region Constructors

        public ServerVendorCapabilityModel()
            : this(null)
        {
        }

        /// <summary>
        /// Takes no dummy parameter, unlike the base; the base copy runs first, then the template's
        /// value is assigned through the typed setter.
        /// </summary>
        public ServerVendorCapabilityModel(ServerVendorCapabilityModel<T> template)
            : base(template)
        {
            if (template != null)
            {
                Value = template.Value;
            }
        }
        #endregion
        #region Public Properties

        /// <summary>
        /// The value of the variable.
        /// </summary>
        [UaInstanceDeclaration(IsValue = true, NamespaceUri = Namespaces.OpcUa)]
        public new T Value
        {
            get
            {
                var value = base.Value;
                // A missing base value is replaced by default(T), so for T as int an unset value
                // reads as 0, and for a reference type it reads as null; a stored value of another
                // type makes the cast throw.
                return (T)(value ?? default(T));
            }
            set { base.Value = value; }
        }
        #endregion
    }
    #endregion
}
