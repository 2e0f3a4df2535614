namespace Evritor.Reviewer.Data.ElasticSearch.DataModels;

using System;
using System.Security.Cryptography;
using Evritor.Data;
using Evritor.Data.Pkd.FileRecord;
using Evritor.Reviewer.Common.EsMigration;
using Nest;
using Nordemex.Bridge.Reviewer;

/// <summary>
/// UId is used as the document id, so saving a second ServiceUser with the same UId replaces the
/// first rather than adding a new one.
/// </summary>
[ElasticsearchType(RelationName = "ServiceUser", IdProperty = nameof(UId))]
public class ServiceUser : BaseRecord
{
    /// <summary>
    /// Unique ID of the user associated with the service.
    /// </summary>
    public string UId { get; set; }

    /// <summary>
    /// Name of the user associated with the service.
    /// </summary>
    public string Name { get; set; }

    //service user agent
    public string UserAgent { get; set; }

    //service remote ip
    public string RemoteIpAddress { get; set; }

    /// <summary>
    /// Timestamp of registration
    /// </summary>
    public DateTime CreationDate { get; set; }

    /// <summary>
    /// Timestamp of last access
    /// </summary>
    public DateTime LastAccessDate { get; set; }

    /// <summary>
    /// auth token
    /// </summary>
    [Text(Name = "token")]
    public string Token { get; set; }

    /// <summary>
    /// Timestamp of when the token has been created.
    /// </summary>
    public long TokenCreatedAt { get; set; }

    /// <summary>
    /// True if service registration has been certified by the admin.
    /// </summary>
    public bool Authorized { get; set; }

    /// <summary>
    /// The name of the admin user who has certified the service.
    /// </summary>
    public string AuthorizedBy { get; set; }

    /// <summary>
    /// The date on which the service was authorized.
    /// </summary>
    public string AutorizedDate { get; set; }

    /// <summary>
    /// The associated ServiceDescription ids (e.g. PortalDataService, PrintService).
    /// </summary>
    public string ServicesId { get; set; }

    //determines if the user is associated with a local client.
    public bool IsLocal { get; set; }
}

/// <summary>
/// Not mapped as a separate search document type.
/// </summary>
public class ServiceUserPrinter
{
    public int Id { get; set; }

    public string PrinterName { get; set; }
    public bool Selected { get; set; }
}
