#region Using Directives

using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using NormeTra.UaBase;
using NormeTra.UaSchema;

#endregion

namespace NormeTra.UaServer
{
    #region IObjectModelDescriptor Interface

    /// <summary>
    /// An interface to an object that encapsulates a set of model objects.
    /// </summary>
    internal interface IObjectModelDescriptor : IModelDescriptor
    {
        /// <summary>
        /// Gets a value indicating whether the AutoVersion attribute should be set on the objects .
        /// </summary>
        /// <value><c>true</c> if the AutoVersion attribute should be set on the objects; otherwise, <c>false</c>.</value>
        bool AutoNodeVersion { get; }

        /// <summary>
        /// Gets a value indicating whether the NodeVersion attribute should be set on the objects .
        /// </summary>
        /// <value><c>true</c> if the NodeVersion attribute should be set on the objects; otherwise, <c>false</c>.</value>
        bool CreateNodeVersion { get; }

        /// <summary>
        /// Gets the model descriptors that describe the objects.
        /// </summary>
        IEnumerable<IModelDescriptor> ModelDescriptors { get; }

        /// <summary>
        /// Gets the type definition for the object.
        /// </summary>
        ExpandedNodeId TypeDefinitionId { get; }

        /// <summary>
        /// Starts the monitoring required to keep the objects synchronized with the underlying data.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>
        /// An object that can be used to stop the monitoring. This method does not throw exceptions.
        /// </returns>
        IDisposable Activate(RequestContext context);
    }
    #endregion

    #region IReferenceModelDescriptor Interface

    /// <summary>
    /// An interface to an object that encapsulates a set of children.
    /// </summary>
    internal interface IReferenceModelDescriptor : IModelDescriptor
    {
        /// <summary>
        /// Gets a value indicating whether the AutoVersion attribute should be set.
        /// </summary>
        /// <value><c>true</c> if the AutoVersion attribute should be set; otherwise, <c>false</c>.</value>
        bool AutoNodeVersion { get; }

        /// <summary>
        /// Gets the type definition for the reference.
        /// </summary>
        ExpandedNodeId TypeDefinitionId { get; }

        /// <summary>
        /// Gets the type of reference.
        /// </summary>
        /// <value>The reference type identifier.</value>
        ExpandedNodeId ReferenceTypeId { get; }

        /// <summary>
        /// Gets a value indicating whether the reference is an inverse.
        /// </summary>
        /// <value><c>true</c> if this instance is inverse; otherwise, <c>false</c>.</value>
        bool IsInverse { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is bidirectional.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is bidirectional; otherwise, <c>false</c>.
        /// </value>
        bool IsBidirectional { get; }

        /// <summary>
        /// Gets the targets.
        /// </summary>
        /// <value>The targets.</value>
        object Targets { get;  }

        /// <summary>
        /// Subscribes to changes in the set of objects in the collection.
        /// </summary>
        /// <param name="onNext">The callback.</param>
        /// <returns>Stops the subscription.</returns>
        IDisposable SubscribeTargetsChanged(Action<object> onNext);
    }
    #endregion

    #region IOptionalObjectModelDescriptor Interface

    /// <summary>
    /// An interface to an object that encapsulates an optional object.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    internal interface IOptionalObjectModelDescriptor : IModelDescriptor
    {
        /// <summary>
        /// Creates the object that decribes the object.
        /// </summary>
        IModelDescriptor Create();
    }
    #endregion

    #region IObjectMappingManager Interface

    /// <summary>
    /// An interface to an object that links model instances to nodes in the address space.
    /// </summary>
    public interface IObjectMappingManager
    {
        /// <summary>
        /// Links a model instance to the node with the specified id.
        /// </summary>
        /// <param name="rootId">The id of the root node.</param>
        /// <param name="instance">The model instance.</param>
        /// <param name="syncLock">The object used to synchronize access to the instance.</param>
        /// <param name="mapper">The mapper between the model and the node.</param>
        /// <param name="minimumSamplingInterval">The minimum sampling interval.</param>
        /// <param name="useValuesFromAddressspace">If <c>true</c> the values from the address space are used.</param>
        /// <returns>The handle of the link.</returns>
        ModelHandle LinkModelToNode(
            NodeId rootId,
            object instance,
            object syncLock,
            IModelMapper mapper,
            double minimumSamplingInterval,
            bool useValuesFromAddressspace = false);

        /// <summary>
        /// Removes the link between a model instance and a node.
        /// </summary>
        /// <param name="rootId">The id of the root node.</param>
        /// <param name="handle">The handle of the link.</param>
        void UnlinkModelFromNode(NodeId rootId, ModelHandle handle);
    }
    #endregion

    #region INotifyPropertyChangeRequested Interface

    /// <summary>
    /// Notifies clients that a property change was requested.
    /// </summary>
    public interface INotifyPropertyChangeRequested
    {
        /// <summary>
        /// Occurs when a property change is requested.
        /// </summary>
        event EventHandler<PropertyChangeRequestedEventArgs> PropertyChangeRequested;
    }
    #endregion

    #region INotifyStatusCodeInfo Interface

    /// <summary>
    /// Provides status codes for the properties of an object.
    /// </summary>
    public interface INotifyStatusCodeInfo
    {
        /// <summary>
        /// Gets a value indicating whether the object has status codes.
        /// </summary>
        bool HasStatusCodes { get; }

        /// <summary>
        /// Returns the status code of a property.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <returns>The status code.</returns>
        StatusCode GetStatusCode(string propertyName);

        /// <summary>
        /// Occurs when a status code changes.
        /// </summary>
        event EventHandler<StatusCodeChangedEventArgs> StatusCodeChanged;
    }
    #endregion

    /// <summary>
    /// Specifies when initialization of the object occurs.
    /// </summary>
    public enum InitMode
    {
        /// <summary>
        /// No initialization required.
        /// </summary>
        None,

        /// <summary>
        /// Initializes the node from the model.
        /// </summary>
        FromModelToNode,

        /// <summary>
        /// Initializes the model from the node.
        /// </summary>
        FromNodeToModel,
    }

    #region NodeMetadataMask

    /// <summary>
    /// A mask of attributes found in NodeMetadata.
    /// </summary>
    [Flags]
    public enum NodeMetadataMask
    {
        /// <summary>
        /// No attribute.
        /// </summary>
        None = 0,

        /// <summary>
        /// The node's NodeClass attribute.
        /// </summary>
        NodeClass = 1 << 2,

        /// <summary>
        /// The node's BrowseName attribute.
        /// </summary>
        BrowseName = 1 << 3,

        /// <summary>
        /// The node's DisplayName attribute.
        /// </summary>
        DisplayName = 1 << 4,

        /// <summary>
        /// The node's TypeDefinition attribute.
        /// </summary>
        TypeDefinition = 1 << 5,

        /// <summary>
        /// The node's DataType attribute.
        /// </summary>
        DataType = 1 << 7,
    }
    #endregion
}
