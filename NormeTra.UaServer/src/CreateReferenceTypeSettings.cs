using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region CreateReferenceTypeSettings Class

    /// <summary>
    /// Provides settings used by the CreateReferenceType method that makes a reference type a child of the
    /// reference type in which the method is called. If needed the new reference type may also be made a child of its
    /// subnodes. The reference type won't be complete until it is loaded in the server.
    /// </summary>
    public class CreateReferenceTypeSettings : CreateTypeSettings
    {
        #region Public Members

        /// <summary>
        /// Attributes for newly created reference types.
        /// </summary>
        internal ReferenceTypeAttributes Attributes { get => (ReferenceTypeAttributes) base.Attributes; }

        /// <summary>
        /// Initializes the object.
        /// </summary>
        public CreateReferenceTypeSettings()
        {
             // The same attributes object is stored both in the base settings and in Settings, so
             // the typed Attributes property and the settings passed on share one instance and its
             // SpecifiedAttributes mask.
             Settings.Attributes = base.Attributes = new ReferenceTypeAttributes();
        }

        /// <summary>
        /// Whether the reference type is abstract. Returns false if it's not specified.
        /// </summary>
        public bool IsAbstract
        {
            // The 2048 bit in SpecifiedAttributes marks IsAbstract as set; without it the stored
            // value is ignored and false is returned.
            get { return ((Attributes.SpecifiedAttributes & 2048u) != 0) ? Attributes.IsAbstract : default; }
            // Setting always marks the attribute as specified, so assigning false still counts as
            // an explicit value.
            set { Attributes.SpecifiedAttributes |= 2048u; Attributes.IsAbstract = value; }
        }

        /// <summary>
        /// Whether the reference type is symmetric. Returns false if it's not specified.
        /// </summary>
        public bool Symmetric
        {
            // The 32768 bit marks Symmetric as specified; an unset bit reads as false whatever
            // Symmetric holds.
            get { return ((Attributes.SpecifiedAttributes & 32768u) != 0) ? Attributes.Symmetric : default; }
            set { Attributes.SpecifiedAttributes |= 32768u; Attributes.Symmetric = value; }
        }

        /// <summary>
        /// Inverse name for the reference. Returns null if it's not specified.
        /// </summary>
        public LocalizedText InverseName
        {
            // The 1024 bit marks InverseName as specified; reading returns null while the bit is
            // clear.
            get { return ((Attributes.SpecifiedAttributes & 1024u) != 0) ? Attributes.InverseName : default; }
            // Assigning null clears the 1024 bit so the inverse name counts as unspecified again;
            // any other value sets it.
            set { if (value != default(LocalizedText)) Attributes.SpecifiedAttributes |= 1024u; else Attributes.SpecifiedAttributes &= ~1024u; Attributes.InverseName = value; }
        }

        #endregion
    }

    #endregion
}
