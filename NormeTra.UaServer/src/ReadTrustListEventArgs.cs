namespace NormeTra.UaServer;

using System;
using NormeTra.UaBase;

/// <summary>
/// The arguments passed to the event.
/// </summary>
public class ReadTrustListEventArgs : EventArgs
{
    /// <summary>
    /// Initializes the event with its arguments.
    /// </summary>
    public ReadTrustListEventArgs(
        TrustListModel model,
        RequestContext context,
        TrustListMasks masks)
    {
        // Model, context and masks are fixed at construction; a handler fills in StatusCode and
        // TrustList for the caller to read back.
        this.Model = model;
        this.Context = context;
        this.Masks = masks;
    }

    /// <summary>
    /// Gets the trust list model associated with the call.
    /// </summary>
    public TrustListModel Model { get; private set; }

    /// <summary>
    /// Gets the request context of the call.
    /// </summary>
    public RequestContext Context { get; private set; }

    /// <summary>
    /// Gets the masks requested by the client.
    /// </summary>
    public TrustListMasks Masks { get; private set; }

    /// <summary>
    /// Gets or sets the status code returned by the method.
    /// </summary>
    public StatusCode StatusCode { get; set; }

    /// <summary>
    /// Gets or sets the trust list returned to the client.
    /// </summary>
    public TrustListDataType TrustList { get; set; }
}
