using System;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// A folder containing the limits for a server.
    /// </summary>
    [UaTypeDefinition(NodeId = 11564U, NamespaceUri = "http://opcfoundation.org/UA/")]
    public  class OperationLimitsModel : FolderModel
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public OperationLimitsModel() :
            this(null)
        {
        }

        /// <summary>
        /// Clones the template.
        /// </summary>
        /// <param name="template">The copy template.</param>
        /// <param name="dummy">Dummy argument to disable call to old copy constructors still in V3</param>
        public OperationLimitsModel(OperationLimitsModel template, DummyArgument dummy = null) : 
            base((FolderModel)template)
        {
            // A null template leaves all twelve limits unset, so the default constructor publishes
            // no operation limits.
            if (template != null)
            {
                // Each limit is optional and copied only when present, so an unset template limit
                // stays unset rather than becoming null over a value set elsewhere.
                if (template.MaxMonitoredItemsPerCall != null)
                {
                    // Values are nullable UInt32, so the copy holds numbers and shares nothing
                    // with the template. Assigning through the property also passes each value
                    // through SetField.
                    this.MaxMonitoredItemsPerCall = template.MaxMonitoredItemsPerCall;
                }

                if (template.MaxNodesPerBrowse != null)
                {
                    this.MaxNodesPerBrowse = template.MaxNodesPerBrowse;
                }

                if (template.MaxNodesPerHistoryReadData != null)
                {
                    this.MaxNodesPerHistoryReadData = template.MaxNodesPerHistoryReadData;
                }

                if (template.MaxNodesPerHistoryReadEvents != null)
                {
                    this.MaxNodesPerHistoryReadEvents = template.MaxNodesPerHistoryReadEvents;
                }

                if (template.MaxNodesPerHistoryUpdateData != null)
                {
                    this.MaxNodesPerHistoryUpdateData = template.MaxNodesPerHistoryUpdateData;
                }

                if (template.MaxNodesPerHistoryUpdateEvents != null)
                {
                    this.MaxNodesPerHistoryUpdateEvents = template.MaxNodesPerHistoryUpdateEvents;
                }

                if (template.MaxNodesPerMethodCall != null)
                {
                    this.MaxNodesPerMethodCall = template.MaxNodesPerMethodCall;
                }

                if (template.MaxNodesPerNodeManagement != null)
                {
                    this.MaxNodesPerNodeManagement = template.MaxNodesPerNodeManagement;
                }

                if (template.MaxNodesPerRead != null)
                {
                    this.MaxNodesPerRead = template.MaxNodesPerRead;
                }

                if (template.MaxNodesPerRegisterNodes != null)
                {
                    this.MaxNodesPerRegisterNodes = template.MaxNodesPerRegisterNodes;
                }

                if (template.MaxNodesPerTranslateBrowsePathsToNodeIds != null)
                {
                    this.MaxNodesPerTranslateBrowsePathsToNodeIds = template.MaxNodesPerTranslateBrowsePathsToNodeIds;
                }

                if (template.MaxNodesPerWrite != null)
                {
                    this.MaxNodesPerWrite = template.MaxNodesPerWrite;
                }
            }
        }
        #endregion

        #region ObjectState Properties

        /// <summary>
        /// Indicates the maximum size of the monitoredItemsToModify, monitoredItemIds, itemsToCreate and itemsToDelete parameters accepted by the services CreateMonitoredItems, ModifyMonitoredItems and DeleteMonitoredItems.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public  System.Nullable<UInt32> MaxMonitoredItemsPerCall { get { return this.m_MaxMonitoredItemsPerCall; } set { this.SetField(ref this.m_MaxMonitoredItemsPerCall, value, "MaxMonitoredItemsPerCall"); } }


        /// <summary>
        /// The maximum number of operations per node that the Server supports for the Browse service.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public  System.Nullable<UInt32> MaxNodesPerBrowse { get { return this.m_MaxNodesPerBrowse; } set { this.SetField(ref this.m_MaxNodesPerBrowse, value, "MaxNodesPerBrowse"); } }


        /// <summary>
        /// The maximum number of operations per node that the Server supports for the HistoryRead data service.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public  System.Nullable<UInt32> MaxNodesPerHistoryReadData { get { return this.m_MaxNodesPerHistoryReadData; } set { this.SetField(ref this.m_MaxNodesPerHistoryReadData, value, "MaxNodesPerHistoryReadData"); } }


        /// <summary>
        /// The maximum number of operations per node that the Server supports for the HistoryRead event service.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public  System.Nullable<UInt32> MaxNodesPerHistoryReadEvents { get { return this.m_MaxNodesPerHistoryReadEvents; } set { this.SetField(ref this.m_MaxNodesPerHistoryReadEvents, value, "MaxNodesPerHistoryReadEvents"); } }


        /// <summary>
        /// The maximum number of operations per node that the Server supports for the HistoryUpdate data service.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public  System.Nullable<UInt32> MaxNodesPerHistoryUpdateData { get { return this.m_MaxNodesPerHistoryUpdateData; } set { this.SetField(ref this.m_MaxNodesPerHistoryUpdateData, value, "MaxNodesPerHistoryUpdateData"); } }


        /// <summary>
        /// The maximum number of operations per node that the Server supports for the HistoryUpdate event service.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public  System.Nullable<UInt32> MaxNodesPerHistoryUpdateEvents { get { return this.m_MaxNodesPerHistoryUpdateEvents; } set { this.SetField(ref this.m_MaxNodesPerHistoryUpdateEvents, value, "MaxNodesPerHistoryUpdateEvents"); } }


        /// <summary>
        /// The maximum number of operations per node that the Server supports for the Call Service.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public  System.Nullable<UInt32> MaxNodesPerMethodCall { get { return this.m_MaxNodesPerMethodCall; } set { this.SetField(ref this.m_MaxNodesPerMethodCall, value, "MaxNodesPerMethodCall"); } }


        /// <summary>
        /// The maximum number of operations per node that the server supports for the node management services AddNodes, DeleteNodes, AddReferences and DeleteReferences.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public  System.Nullable<UInt32> MaxNodesPerNodeManagement { get { return this.m_MaxNodesPerNodeManagement; } set { this.SetField(ref this.m_MaxNodesPerNodeManagement, value, "MaxNodesPerNodeManagement"); } }


        /// <summary>
        /// The maximum number of operations per node that the Server supports for the Read service.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public  System.Nullable<UInt32> MaxNodesPerRead { get { return this.m_MaxNodesPerRead; } set { this.SetField(ref this.m_MaxNodesPerRead, value, "MaxNodesPerRead"); } }


        /// <summary>
        /// The maximum number of operations per node that the Server supports for the RegisterNodes Service.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public  System.Nullable<UInt32> MaxNodesPerRegisterNodes { get { return this.m_MaxNodesPerRegisterNodes; } set { this.SetField(ref this.m_MaxNodesPerRegisterNodes, value, "MaxNodesPerRegisterNodes"); } }


        /// <summary>
        /// The maximum number of operations per node that the Server supports for the TranslateBrowsePathsToNodeIds Service.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public  System.Nullable<UInt32> MaxNodesPerTranslateBrowsePathsToNodeIds { get { return this.m_MaxNodesPerTranslateBrowsePathsToNodeIds; } set { this.SetField(ref this.m_MaxNodesPerTranslateBrowsePathsToNodeIds, value, "MaxNodesPerTranslateBrowsePathsToNodeIds"); } }


        /// <summary>
        /// The maximum number of operations per node that the Server supports for the Write Service.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public  System.Nullable<UInt32> MaxNodesPerWrite { get { return this.m_MaxNodesPerWrite; } set { this.SetField(ref this.m_MaxNodesPerWrite, value, "MaxNodesPerWrite"); } }
        #endregion

        // ------------------------------------
        // Attribute Fields
        private System.Nullable<UInt32> m_MaxMonitoredItemsPerCall;
        /// <summary>
        /// Each limit has its own nullable backing field so that "not configured" (null) stays
        /// distinct from an explicit zero.
        /// </summary>
        private System.Nullable<UInt32> m_MaxNodesPerBrowse;
        private System.Nullable<UInt32> m_MaxNodesPerHistoryReadData;
        private System.Nullable<UInt32> m_MaxNodesPerHistoryReadEvents;
        private System.Nullable<UInt32> m_MaxNodesPerHistoryUpdateData;
        private System.Nullable<UInt32> m_MaxNodesPerHistoryUpdateEvents;
        private System.Nullable<UInt32> m_MaxNodesPerMethodCall;
        private System.Nullable<UInt32> m_MaxNodesPerNodeManagement;
        private System.Nullable<UInt32> m_MaxNodesPerRead;
        private System.Nullable<UInt32> m_MaxNodesPerRegisterNodes;
        private System.Nullable<UInt32> m_MaxNodesPerTranslateBrowsePathsToNodeIds;
        private System.Nullable<UInt32> m_MaxNodesPerWrite;
        #region BaseObjectState Overloaded Methods
        #endregion

        #region Method Dispatcher
        #endregion
    }
}
