using System.Collections.Generic;
using NormeTra.UaSchema;

namespace NormeTra.UaBase
{
    #region Model Mapping
    /// <summary>
    /// The context in which a mapped value is read or written: the request context on the server,
    /// the session on the client.
    /// </summary>
    public interface IMapperContext
    {
    }

    /// <summary>
    /// Reads the value of a mapping that is backed by a handler instead of a property.
    /// </summary>
    public delegate DataValue ModelMappingGetValueHandler(IMapperContext context);

    /// <summary>
    /// Writes the value of a mapping that is backed by a handler instead of a property.
    /// </summary>
    public delegate void ModelMappingSetValueHandler(IMapperContext context, DataValue value);

    /// <summary>
    /// Maps the members of .NET objects to the variables of the information model.
    /// </summary>
    public interface IModelMapper
    {
        /// <summary>Returns the handle with the mappings of an object.</summary>
        ModelHandle GetModelHandle(StringTable namespaceUris, object instance);

        /// <summary>Reads the value of a mapping.</summary>
        DataValue GetValue(IMapperContext context, ModelMapping mapping);

        /// <summary>Writes the value of a mapping; false when it cannot be written.</summary>
        bool SetValue(IMapperContext context, ModelMapping mapping, DataValue value);
    }
    #endregion

    #region Node Access
    /// <summary>
    /// Maps the names of groups and users to the scope ids of the node permissions.
    /// </summary>
    public interface IScopeMapper
    {
        /// <summary>Returns the scope id of a group.</summary>
        uint GroupId(string name);

        /// <summary>Returns the scope id of a user.</summary>
        uint UserId(string name);

        /// <summary>Returns the scope ids of the administrators.</summary>
        void GetAdministratorScopes(out uint administrator, out uint securityAdmin);
    }

    /// <summary>
    /// The permissions of a node for its two scopes (owner and group) and the others.
    /// </summary>
    public interface INodeAccessInfo
    {
        /// <summary>Whether the node needs a signed channel.</summary>
        bool SigningRequired { get; set; }

        /// <summary>Whether the node needs an encrypted channel.</summary>
        bool EncrytionRequired { get; set; }

        /// <summary>The permissions of the first scope.</summary>
        PermissionType PermissionsScope1 { get; }

        /// <summary>The permissions of the second scope.</summary>
        PermissionType PermissionsScope2 { get; }

        /// <summary>The permissions of everybody else.</summary>
        PermissionType PermissionsOther { get; }

        /// <summary>The id of the first scope.</summary>
        uint Scope1Id { get; }

        /// <summary>The id of the second scope.</summary>
        uint Scope2Id { get; }

        /// <summary>Whether one of the scopes has the permissions.</summary>
        bool HasAccess(PermissionType requiredPermissions, IList<uint> scopeIds);

        /// <summary>Whether one of the scopes has the permissions on a channel of the security mode.</summary>
        bool HasAccess(PermissionType requiredPermissions, IList<uint> scopeIds, MessageSecurityMode securityMode);

        /// <summary>Whether the security mode is enough for the node.</summary>
        bool HasAccess(MessageSecurityMode securityMode);
    }

    /// <summary>
    /// Turns the node permissions of a NodeSet file into node access infos.
    /// </summary>
    public interface INodeAccessInfoFactory
    {
        /// <summary>Returns the access info of the file representation; null when it cannot be used.</summary>
        INodeAccessInfo NodeAccessInfoFromShema(UaSchema.NodeAccessInfo nodeAccessInfo);
    }

    /// <summary>
    /// Answers the questions about existing data types that building a DataTypeDefinition needs.
    /// </summary>
    public interface IDefinitionHelper
    {
        /// <summary>Returns the node id of the encoding of a data type.</summary>
        NodeId EncodingId(NodeId dataTypeId, QualifiedName encodingName);

        /// <summary>Returns the fields of a structure data type (its super types' first).</summary>
        StructureFieldDataSettingsCollection StructureFields(NodeId dataTypeId);
    }
    #endregion

    #region Application Services
    /// <summary>
    /// Provides the transports of PubSub connections.
    /// </summary>
    public interface IPubSubConnectionProvider
    {
        /// <summary>The transport profiles the provider supports.</summary>
        string[] SupportedTransportProfiles { get; }

        /// <summary>Creates the transport of a PubSub connection.</summary>
        IPubSubConnection CreateConnection(
            Variant publisherId,
            string transportProfileUri,
            NetworkAddressDataType address,
            KeyValuePair[] connectionProperties,
            ConnectionTransportDataType transportSettings);
    }

    /// <summary>
    /// The connection of an application to a global discovery server.
    /// </summary>
    public interface IGlobalDiscoveryService
    {
        /// <summary>Starts the service with the GDS settings of the configuration.</summary>
        void Start(GdsSettings settings);
    }
    #endregion
}
