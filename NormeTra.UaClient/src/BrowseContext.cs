using NormeTra.UaBase;


namespace NormeTra.UaClient
{
/// <summary>
/// A context to control behavior of browse operation.
///
/// <para> If this object is passed to Session.Browse() it will control how many references are returned
/// and which ones are included in the output.</para>
///
/// <para> It also consolidates references into a list that can be passed to ContinuationPoint.UpdateTargetEstimate()
/// to improve estimates of the number of target references.</para>
///
/// <para>See Also: <see cref="Session.Browse"/> <see cref="ContinuationPoint.UpdateTargetEstimate"/></para>
/// </summary >
public class BrowseContext
{
    #region Public Members

    /// <summary>
    /// Initializes the instance.
    /// </summary>
    public BrowseContext()
    {
        // Forward browsing of the References type with subtypes included matches every reference
        // leaving the node; callers narrow this by overriding the properties after construction.
        this.BrowseDirection = BrowseDirection.Forward;
        this.ReferenceTypeId = NormeTra.UaBase.ReferenceTypeIds.References;
        this.IncludeSubtypes = true;
        // All result fields are requested by default; callers that only need target NodeIds set
        // this to 0 to shrink the response.
        this.ResultMask = (uint)BrowseResultMask.All;
    }

    /// <summary>
    /// The view to use for the browse operation
    ///
    /// <para>To browse the entire sever namespace use a null view which is the default for this property.</para>
    /// </summary>
    public ViewDescription View
    {
        get; set;
    }

    /// <summary>
    /// The maximum number of references to return in a single operation.
    ///
    /// <para>Setting this to 0 will choose the maximum number directly supported by the server.</para>
    /// </summary>
    public uint MaxReferencesToReturn
    {
        // Left at 0 by the constructor, so a fresh context lets the server choose the page size.
        get; set;
    }

    /// <summary>
    /// The browse direction for the operation.
    ///
    /// <para>This defines whether references are followed in the forward or
    /// inverse direction.</para>
    /// </summary>
    public BrowseDirection BrowseDirection
    {
        get; set;
    }

    /// <summary>
    /// If set, only references of this type are returned.
    ///
    /// <para>It should set to NodeId.Null to return all references.</para>
    /// </summary>
    public NodeId ReferenceTypeId
    {
        get; set;
    }

    /// <summary>
    /// If true, subtypes of the <see cref="ReferenceTypeId"/> is are returned.
    /// </summary>
    public bool IncludeSubtypes
    {
        get; set;
    }

    /// <summary>
    /// The class of targets to search when returning references.
    ///
    /// <para>The mask for this operation uses False/0 to mean all and True/1 to mean filtered.</para>
    /// </summary>
    public uint NodeClassMask
    {
        // Left at 0 by the constructor, so no node class is filtered out unless a caller sets
        // bits.
        get; set;
    }

    /// <summary>
    /// A set of bits that defines which fields to include in the result references.
    ///
    /// <para>Typically this would include all fields, however, it is possible for a client to limit the amount
    /// of data it is sends back by omitting some of the fields.</para>
    /// </summary>
    public uint ResultMask
    {
        get; set;
    }

    #endregion
}
}
