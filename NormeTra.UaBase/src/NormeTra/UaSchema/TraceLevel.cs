namespace NormeTra.UaSchema
{
    #region TraceLevel Enumeration
    /// <summary>
    /// The trace levels of the configuration file.
    /// </summary>
    /// <remarks>
    /// The values follow NormeTra.UaBase.TraceLevel, so a level converts by its number. Default is
    /// negative: a module set to Default has no level of its own and follows the default level.
    /// </remarks>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
    public enum TraceLevel {
        
        /// <remarks/>
        Default = -1,
        
        /// <remarks/>
        None = 0,
        
        /// <remarks/>
        Error = 1,
        
        /// <remarks/>
        Warning = 2,
        
        /// <remarks/>
        System = 3,
        
        /// <remarks/>
        Info = 4,
        
        /// <remarks/>
        InterfaceCall = 5,
        
        /// <remarks/>
        Constructor = 6,
        
        /// <remarks/>
        ProgramFlow = 7,
        
        /// <remarks/>
        Data = 8,
    }
    #endregion
}
