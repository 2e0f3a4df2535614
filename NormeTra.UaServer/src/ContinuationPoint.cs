using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Stores information about a Browse operation that must be continued.
    /// </summary>
    /// <remarks>
    /// Every NodeManager is free to subclass this object to store any additional data as needed.
    /// </remarks>
    public class ContinuationPoint : IDisposable
    {
        #region Constructors

        /// <summary>
        /// Creates an empty instance.
        /// </summary>
        public ContinuationPoint()
        {
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public void Dispose()
        {
            // Releases UserData if it is disposable; the finalizer is suppressed because this type
            // defines none and all cleanup happens here.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> the managed resources are released.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the managed path releases UserData, since another object must not be touched
            // from a finalizer.
            if (disposing)
            {
                if (UserData is IDisposable disposable)
                {
                    disposable.Dispose();
                    // Clearing UserData makes a second Dispose a no-op rather than disposing the
                    // same object twice.
                    UserData = null;
                }
            }
        }
        #endregion

        #region Public Methods and Properties

        /// <summary>
        /// A unique identifier for the continuation point.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// The node manager that owns the continuation point.
        /// </summary>
        public INodeManager NodeManager { get; set; }

        /// <summary>
        /// The node being browsed.
        /// </summary>
        /// <remarks>
        /// In some cases the NodeHandle on the BrowseHandle may be stubbed out.  
        /// In this case the NodeToBrowse property can be used to retrieve the actual 
        /// node the BrowseContinue request is being executed for.
        /// </remarks>
        public BrowseHandle NodeToBrowse { get; set; }

        /// <summary>
        /// The view being browsed (in which case the NodeToBrowse can be the ViewHandle).
        /// </summary>
        public ViewHandle ViewToBrowse { get; set; }

        /// <summary>
        /// The settings specified by the client.
        /// </summary>
        public BrowseDescription Settings { get; set; }

        /// <summary>
        /// The maximum number of references to return for any node (ReferenceType + Direction combination).
        /// </summary>
        public uint MaxReferencesPerNode { get; set; }

        /// <summary>
        /// The starting count of references at the beginning of the current request,
        /// </summary>
        public uint StartingReferenceCount { get; set; }

        /// <summary>
        /// The name of the node being browsed.
        /// </summary>
        public QualifiedName TargetName { get; set; }

        /// <summary>
        /// An index indicating which step of the process was completed.
        /// </summary>
        public int Stage { get; set; }

        /// <summary>
        /// Data stored on behalf of the calling node manager.
        /// </summary>
        public object UserData { get; set; }

        /// <summary>
        /// References that have been fetch from source, but have not been returned to client.
        /// </summary>
        public List<ReferenceNode> UnprocessedReferences { get; set; }

        /// <summary>
        /// Returns true if the reference is of interest to the client.
        /// </summary>
        public bool IsReferenceSelected(RequestContext context, NodeId referenceTypeId, bool isInverse)
        {
            // Reference filtering is delegated to BrowseHandle with the client's Settings, so
            // browse and continue select references the same way.
            return BrowseHandle.IsReferenceSelected(context, referenceTypeId, isInverse, Settings);
        }

        /// <summary>
        /// Returns true if the node name is of interest to the client.
        /// </summary>
        public bool IsNodeSelected(QualifiedName browseName, NodeClass nodeClass)
        {
            // NodeClasses of 0 indicate that the node class is unknown (i.e. aliases).
            if (nodeClass != NodeClass.Unspecified && Settings != null && Settings.NodeClassMask != 0)
            {
                // NodeClassMask is a bit set of NodeClass values; a node is rejected only when its
                // class bit is absent from a nonzero mask.
                if ((Settings.NodeClassMask & (uint)nodeClass) == 0)
                {
                    return false;
                }
            }

            // A null TargetName means any name matches; otherwise only an exact qualified name
            // match is selected.
            if (!QualifiedName.IsNull(TargetName))
            {
                if (TargetName != browseName)
                {
                    return false;
                }
            }

            // Unknown node classes, an empty mask and a null target name all fall through to
            // selected.
            return true;
        }

        /// <summary>
        /// Checks if a continuation point needs to be created.
        /// </summary>
        public T CheckMaxReferences<T>(IList<ReferenceDescription> results) where T:ContinuationPoint, new()
        {
            if (results != null)
            {
                // A limit of zero means unlimited. Otherwise the limit is counted across the whole
                // request: with MaxReferencesPerNode 100, StartingReferenceCount 40 and 60
                // results, 100 == 60 + 40 and a new point is made.
                if (MaxReferencesPerNode != 0 && MaxReferencesPerNode == results.Count + StartingReferenceCount)
                {
                    // The new point copies the browse parameters but not UserData,
                    // UnprocessedReferences or StartingReferenceCount, so the caller must set
                    // those for where it stopped.
                    var cp = new T
                    {
                        Id = Guid.NewGuid(),
                        NodeManager = NodeManager,
                        NodeToBrowse = NodeToBrowse,
                        ViewToBrowse = ViewToBrowse,
                        Settings = Settings,
                        TargetName = TargetName,
                        MaxReferencesPerNode = MaxReferencesPerNode,
                        Stage = Stage
                    };

                    return cp;
                }
            }
            // Returns null when there are no results, no limit is set, or the limit has not been
            // reached exactly.
            return default;
        }
        #endregion
    }
}
