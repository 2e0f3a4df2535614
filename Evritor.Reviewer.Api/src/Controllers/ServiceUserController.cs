/*
 * Serves HTTP endpoints under api/service: locating and probing a Windows service, logging service
 * clients in and managing their records, reading and acknowledging notifications, and managing
 * instrument datasource cards, directories, server pulls and site datasource assignments. Most
 * actions are thin wrappers that check the body, call one injected service and turn any exception
 * into NotOk or a 401. Login issues a token and stores the client keyed by a SHA-256 hash of its
 * UId; for local clients, RemoveAnyOldServiceAccount then deletes every other local record.
 * CardDirectories calls UpdateDirectoryList to add missing ancestor folders, then shapes the list
 * into parent/child tree nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Api.Controllers.Addons;
using Evritor.Reviewer.Api.Extensions;
using Evritor.Reviewer.Api.Hosting.Authentication;
using Evritor.Reviewer.Api.Models;
using Evritor.Reviewer.Api.Models.Queries;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Win32;
using Newtonsoft.Json;
using ReviewerServices.Data.Models;
using ReviewerServices.Data.Models.ViewModels;
using ServiceUser = Evritor.Reviewer.Data.ElasticSearch.DataModels.ServiceUser;
using DatasourceSite = ReviewerServices.Data.Models.DatasourceSite;
using GlobalOptions = Evritor.Reviewer.Data.GlobalOptions;
using System.ServiceProcess;

namespace Evritor.Reviewer.Api.Controllers
{
    /// <summary>
    /// A request may authenticate with either scheme. ServiceUrl and Login opt out through
    /// AllowAnonymous, and several actions add a role requirement on top.
    /// </summary>
    [Authorize(AuthenticationSchemes = "SharedSecret,Bearer")]
    public class ServiceUserController : ReviewerController
    {
        /// <summary>
        /// Supplies the request host for ServiceUrl, the User-Agent header and remote IP for Login,
        /// and the current user for GetAllCardList.
        /// </summary>
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IServiceUser _serviceUser;
        private readonly INotificationService _notificationService;
        private readonly IInstrumentConfigService _instrumentConfigService;
        /// <summary>
        /// Used only by ServiceUrl, to test whether the configured service port is in use.
        /// </summary>
        private readonly ISSLConfig _sslConfig;
        private readonly ElasticUserHistoryStore<ReviewerUser, ReviewerRole> _elasticUserHistoryStore;
        private readonly ISecurityAddonService _securityAddonService;
        private readonly ITranslations _translations;
        private readonly UserManager<ReviewerUser> _userManager;
        private readonly IGlobalOptionsService _globalOptionsService;

        /// <summary>
        /// All dependencies come from dependency injection and are stored unchanged. No action here
        /// changes them afterwards.
        /// </summary>
        public ServiceUserController(IHttpContextAccessor httpContextAccessor,
            IServiceUser serviceUser,
            INotificationService notificationService,
            IInstrumentConfigService instrumentConfigService,
            ISSLConfig sslConfig,
            ElasticUserHistoryStore<ReviewerUser, ReviewerRole> elasticUserHistoryStore,
            ISecurityAddonService securityAddonService,
            ITranslations translations,
            UserManager<ReviewerUser> userManager,
            IGlobalOptionsService globalOptionsService
           )
        {
            _httpContextAccessor = httpContextAccessor;
            _serviceUser = serviceUser;
            _notificationService = notificationService;
            _instrumentConfigService = instrumentConfigService;
            _sslConfig = sslConfig;
            _elasticUserHistoryStore = elasticUserHistoryStore;
            _securityAddonService = securityAddonService;
            _translations = translations;
            _userManager = userManager;
            _globalOptionsService = globalOptionsService;
        }

        [Route("api/service/url")]
        [AllowAnonymous]
        [HttpGet]
        public IActionResult ServiceUrl()
        {
            string servicePort = "ServicePort";
            string serviceProtocol = "ServiceProtocol";
            try
            {
                // On a 64-bit OS the 64-bit registry view is opened explicitly, so a 32-bit
                // process reads the native hive instead of the redirected 32-bit one.
                var registryKey = System.Environment.Is64BitOperatingSystem
                        ? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
                        : Registry.LocalMachine;
                // The subkey is opened with write access although only reads follow. If the key is
                // absent, the else branch returns an empty string.
                var key = registryKey.OpenSubKey(@"Software\Zallanex-Electric\Reviewer settings", true);
                if (key != null)
                {
                    var port = key.GetValue(servicePort);
                    var protocol = key.GetValue(serviceProtocol);

                    // Each failed check returns 200 with an empty string, not an error, so callers
                    // treat an empty body as "service URL unknown".
                    if (port == null || protocol == null)
                    {
                        return Ok(string.Empty);
                    }
                    if (!int.TryParse(port.ToString(), out var portNumber))
                    {
                        return Ok(string.Empty);
                    }
                    // A free port means nothing is listening there, so the service is treated as
                    // not running and no URL is given.
                    if (_sslConfig.IsTcpIpPortFree(portNumber))
                    {
                        return Ok(string.Empty);
                    }
                    var hostName = _httpContextAccessor.HttpContext.Request.Host.Host;
                    var url = protocol + "://" + hostName + ":" + port;
                    return Ok(url);
                }
                else
                {
                    return Ok(string.Empty);
                }
            }
            catch
            {
                // Any failure, such as registry access being denied, gives the same empty result
                // as a missing key.
                return Ok(string.Empty);
            }
        }

        [Route("api/service/{id}")]
        [HttpGet]
        public IActionResult Status(string id)
        {
            try
            {
                // The id is used as the service name. Reading Status throws if no such service
                // exists on the machine, and that lands in the catch.
                var sc = new ServiceController(id);
                var status = sc.Status;
                // The ServiceControllerStatus enum name is returned as text, for example "Running"
                // or "Stopped".
                return Ok(status.ToString());
            }
            catch
            {
                return NotOk("Bad Request");
            }
        }


        [Route("api/service/users")]
        [HttpGet]
        public async Task<IActionResult> GetServiceUsers()
        {
            var serviceUsers = await _serviceUser.GetServiceUsers();
            CryptoExtensions.Sha256(SharedSecretAuthExtensions.UniqueId);
            // Only records flagged IsLocal are returned. Remote service users are dropped before
            // ordering.
            serviceUsers = serviceUsers.Where(x => x.IsLocal).ToList();
            return Ok(serviceUsers.OrderByDescending(x => x.IsLocal));
        }


        [Route("api/service/notificationsCount")]
        [HttpGet]
        public async Task<IActionResult> GetNotificationsCount(string uId)
        {
            try
            {
                // The uId query string is passed through unchanged. Any service exception becomes
                // a generic NotOk.
                var result = await _notificationService.GetNotificationsCount(uId);
                return Ok(result);
            }
            catch
            {
                return NotOk("Bad Request");

            }


        }

        [Route("api/service/notificationsList")]
        [HttpPost]
        public async Task<IActionResult> GetNotificationsList([FromBody] PageableQuery query)
        {
            if (query == null)
            {
                return NotOk("Bad Request");
            }
            try
            {
                // The query supplies the user id, page number and page size for the notification
                // service's paging.
                var result = await _notificationService.GetNotificationsList(query.UId, query.CurrentPage, query.PageSize);
                return Ok(result);
            }
            catch
            {
                return NotOk("Bad Request");
            }
        }

        [Route("api/service/ackNotification")]
        [HttpPost]
        [Authorize(Roles = "canacknowledge")]
        [MustFeature("canacknowledge", ElasticUserHistoryType.Update, "Notification acknowledged.", false, false)]
        public async Task<IActionResult> AckNotifications([FromBody] NotificationUpdateRequestSigned notificationUpdateSigned)
        {
            // The signed envelope is unwrapped, and only the user name and notification id from
            // the inner request reach the service.
            var notificationUpdate = notificationUpdateSigned.NotificationUpdateRequest;
            await _notificationService.AckNotification(notificationUpdate.UserName, notificationUpdate.NotificationId);
            return Ok();
        }

        [Route("api/service/ackAll")]
        [HttpPost]
        [Authorize(Roles = "canacknowledge")]
        [MustFeature("canacknowledge", ElasticUserHistoryType.Update, "Acknowledge all", false, false)]
        public async Task<IActionResult> AckAll([FromBody] NotificationUpdateRequestSigned notificationUpdateSigned)
        {
            var notificationUpdate = notificationUpdateSigned.NotificationUpdateRequest;
            // Only the user name is passed, with no notification id.
            await _notificationService.AckAll(notificationUpdate.UserName);
            return Ok();
        }

        [Route("api/service/cardCount")]
        [HttpGet]
        public async Task<IActionResult> GetCardCount(string uId)
        {
            try
            {
                var count = await _instrumentConfigService.GetCardCount(uId);
                return Ok(count);
            }
            catch
            {

                return NotOk("Bad Request");
            }
        }

        [Route("api/service/cardList")]
        [HttpPost]
        public async Task<IActionResult> GetCardList([FromBody] PageableQuery query)
        {
            if (query == null)
            {
                return NotOk("Bad Request");
            }
            try
            {
                // The client's PageSize is not used; int.MaxValue is sent instead, so the page
                // size has no client-set limit.
                var cardList = await _instrumentConfigService.GetCardList(query.UId, query.CurrentPage, int.MaxValue);
                return Ok(cardList);
            }
            catch
            {

                // A failure here returns the translated "no datasources found" text instead of the
                // generic "Bad Request".
                return NotOk(_translations.Translate(TranslationKey.noDatasourcesFound, "none"));
            }
        }

        [Route("api/service/allCardList")]
        [HttpPost]
        public async Task<IActionResult> GetAllCardList([FromBody] ServiceQuery query)
        {
            // The user, the role check and the global options are all loaded before the null check
            // on query, so they run even for an empty body.
            ReviewerUser user = await _httpContextAccessor.CurrentUser();
            bool canManageUserViews = await _userManager.IsInRoleAsync(user, "canmanageuserviews");
            GlobalOptions globalOptions = await _globalOptionsService.GetGlobalOptions();

            if (query == null)
            {
                return NotOk("Bad Request");
            }
            try
            {
                var cardList = await _instrumentConfigService.GetAllCardList(query.UId);
                // Users with canmanageuserviews see every card. Other users are filtered by site
                // as shown below.
                if (!canManageUserViews)
                {
                    IEnumerable<string> siteIds = user.Sites.Select(x => x.Id);
                    // Cards assigned to a site the user does not belong to are removed, and
                    // unassigned cards stay for now. For example, with user sites {S1} and cards
                    // on S1, S2 and no site, the S1 and unassigned cards remain.
                    cardList.RemoveAll(x => !string.IsNullOrEmpty(x.SiteId) && !siteIds.Contains(x.SiteId));
                    if (globalOptions.UsersCantSeeUnassignedViews)
                    {
                        // When the global option is set, unassigned cards are removed too, which
                        // in the example above leaves only the S1 card.
                        cardList.RemoveAll(x => string.IsNullOrEmpty(x.SiteId));
                    }
                }
                return Ok(cardList);
            }
            catch
            {

                return NotOk(_translations.Translate(TranslationKey.noDatasourcesFound, "none"));
            }
        }

        [Route("api/service/cardCheck")]
        [HttpPost]
        public async Task<IActionResult> CardCheck([FromBody] InstrumentCardViewModel model)
        {
            try
            {
                var response = await _instrumentConfigService.CheckCredential(model);
                return Ok(response);
            }
            catch
            {
                return NotOk("Bad Request");
            }
        }

        [Route("api/service/cancelParse")]
        [HttpPost]
        [Authorize(Roles = "canmanagedatasources")]
        public async Task<IActionResult> CancelParse([FromBody]InstrumentCardViewModel model)
        {
            // The null-conditional operators pass nulls through to the service when the body is
            // missing, instead of failing here.
            await _instrumentConfigService.CancelParse(model?.Uid, model?.QueryId);
            return Ok(true);
        }

        [Route("api/service/cardDirectories")]
        [HttpPost]
        public async Task<IActionResult> CardDirectories([FromBody] InstrumentCardViewModel model)
        {
            try
            {
                var data = await _instrumentConfigService.GetDirectories(model);
                // Only entries flagged UhhFile are kept. UpdateDirectoryList then adds their
                // missing ancestor folders as entries with UhhFile false.
                var directroiesOnly = data.Where(x => x.UhhFile == true).ToList();
                // Count() is checked again on each pass while the list grows, so ancestor entries
                // appended during the loop are also visited. They add nothing new because their
                // own ancestors were added first.
                for (var i = 0; i < directroiesOnly.Count(); i++)
                {
                    UpdateDirectoryList(directroiesOnly, i);
                }
                var directoryListWithInstruments = directroiesOnly.Select(x =>
                {
                    string parent = string.Empty;
                    string name = string.Empty;
                    // Entries without a slash keep an empty name and get "#" as parent.
                    if (x.DirectoryName.Contains('/'))
                    {
                        string[] directories = x.DirectoryName.Split('/');
                        if (directories.Length > 1)
                        {
                            // The parent is every segment except the last, joined again. "/a/b"
                            // gives parent "/a" and name "b", while "/a" gives an empty parent
                            // that becomes "#".
                            parent = string.Join("/", directories.Take(directories.Length - 1));
                        }
                        name = directories[directories.Length - 1];
                    }

                    if (string.IsNullOrEmpty(parent))
                    {
                        // "#" marks a node as a root of the tree.
                        parent = "#";
                    }
                    return new
                    {
                        x.DirectoryName,
                        name,
                        parent,
                        state = new { opened = true, disabled = !x.UhhFile },
                        x.Size,
                        x.DateModified,
                        x.UhhFile,
                        x.Instruments
                    };
                });
                return Ok(directoryListWithInstruments.Where(x => x != null));
            }
            catch
            {
                return NotOk("Bad Request");
            }
        }

        [Route("api/service/saveCard")]
        [HttpPost]
        [Authorize(Roles = "canmanagedatasources")]
        [MustFeature("canmanagedatasources", ElasticUserHistoryType.Write, "Add/Edit datasource.", false, true)]
        public async Task<IActionResult> SaveCard([FromBody] InstrumentCardViewModelSigned model)
        {
            if (model == null)
            {
                return NotOk("Bad Request");
            }
            try
            {
                // The inner view model is unwrapped from the signed envelope, and the service's
                // result is returned as is.
                var directory = await _instrumentConfigService.SaveCard(model.InstrumentCardViewModel);
                return Ok(directory);
            }
            catch
            {
                return NotOk("Bad Request");
            }
        }

        [Route("api/service/deleteCard")]
        [HttpPost]
        [Authorize(Roles = "canmanagedatasources")]
        [MustFeature("canmanagedatasources", ElasticUserHistoryType.Write, "Remove datasource.", false, true)]
        public async Task<IActionResult> DeleteCard([FromBody] InstrumentCardViewModelSigned model)
        {
            if (model == null)
            {
                return NotOk("Bad Request");
            }
            try
            {
                var directory = await _instrumentConfigService.DeleteCard(model.InstrumentCardViewModel);
                return Ok(directory);
            }
            catch
            {
                return NotOk("Bad Request");
            }
        }


        [Route("api/service/stopServer")]
        [HttpPost]
        [Authorize(Roles = "canmanagedatasources")]
        [MustFeature("canmanagedatasources", ElasticUserHistoryType.Write, "Stop server pull", false, true)]
        public IActionResult StopServer([FromBody] StartStopServerModelSigned model)
        {
            if (model == null)
            {
                return NotOk("Bad Request");
            }
            try
            {
                // Both ids come from the inner startStopServerModel. If that inner model is null,
                // the exception is caught and NotOk is returned.
                _instrumentConfigService.StopServer(model.startStopServerModel.Uid, model.startStopServerModel.ServerId);
                return Ok(true);
            }
            catch
            {
                return NotOk("Bad Request");
            }
        }

        [Route("api/service/startServer")]
        [HttpPost]
        [Authorize(Roles = "canmanagedatasources")]
        [MustFeature("canmanagedatasources", ElasticUserHistoryType.Write, "Start server pull", false, true)]
        public IActionResult StartServer([FromBody] StartStopServerModelSigned model)
        {
            if (model == null)
            {
                return NotOk("Bad Request");
            }
            try
            {
                _instrumentConfigService.StartServer(model.startStopServerModel.Uid, model.startStopServerModel.ServerId);
                return Ok(true);
            }
            catch
            {
                return NotOk("Bad Request");
            }
        }

        [Route("api/service/fileDirectories")]
        [HttpPost]
        public async Task<IActionResult> FileDirectories([FromBody] PageableQuery query)
        {
            if (query == null)
            {
                // This action returns a plain 400 for a missing body, where the others return
                // NotOk.
                return BadRequest();
            }
            try
            {
                // Files are listed for query.Instrument, paged by CurrentPage and PageSize.
                var config = await _instrumentConfigService.GetFilesInDirectory(query.Instrument, query.CurrentPage, query.PageSize);
                return Ok(config);
            }
            catch
            {
                return NotOk("Bad Request");
            }
        }

        [Route("api/service/collectFiles")]
        [HttpPost]
        public async Task<IActionResult> CollectFiles([FromBody] InstrumentInfoCardViewModel instrument)
        {
            try
            {
                // The call is not awaited, so the action returns true without waiting for
                // collection to finish.
                _instrumentConfigService.CollectFiles(instrument);
                return Ok(true);
            }
            catch
            {
                return NotOk("Bad Request");
            }
        }

        /// <summary>
        /// Adds an entry with UhhFile false for each prefix of the entry at index i that is not
        /// already in the list. For "/a/b" it splits into "", "a" and "b", checks "/", "/a" and
        /// "/a/b" in turn, and adds "/" and "/a" if missing.
        /// </summary>
        private void UpdateDirectoryList(List<DirectoryListModel> directoryListWithInstruments, int i)
        {
            var directories = directoryListWithInstruments[i].DirectoryName.Split('/');
            // A name with no slash has nothing above it, so nothing is added.
            if (directories.Count() > 1)
            {
                var path = string.Empty;
                for (var j = 0; j < directories.Count(); j++)
                {
                    if (string.IsNullOrEmpty(directories[j]))
                    {
                        // An empty segment, such as the leading one in "/a", sets the path to "/"
                        // (resetting whatever had been built so far).
                        path = "/";
                    }
                    else
                    {
                        path += directories[j];
                    }
                    if (!directoryListWithInstruments.Any(x => x.DirectoryName == path))
                    {
                        directoryListWithInstruments.Add(new DirectoryListModel { DirectoryName = path, UhhFile = false });
                    }
                    // A separator is appended only after a non-empty segment, so "/" is not
                    // doubled into "//".
                    if (!string.IsNullOrEmpty(directories[j]))
                    {
                        path += "/";
                    }
                }
            }
        }


        [Route("api/service/users")]
        [HttpPost]
        public async Task<IActionResult> UdateServiceUsers([FromBody] ServiceUser serviceUser)
        {
            try
            {
                // This POST creates a service user from the body. Deletion goes through the
                // separate delUsers route.
                await _serviceUser.CreateServiceUser(serviceUser);
                return Ok("Ok");
            }
            catch
            {
                return NotOk("Bad Request");
            }
        }

        [Route("api/service/delUsers")]
        [HttpPost]
        public async Task<IActionResult> DeleteServiceUsers([FromBody] ServiceUser serviceUser)
        {
            try
            {
                await _serviceUser.DeleteServiceUser(serviceUser);
                return Ok("Ok");
            }
            catch
            {
                return NotOk("Bad Request");
            }
        }

        [Route("api/service/login")]
        [HttpGet]
        [AllowAnonymous]
        public async Task<IActionResult> Login(string login)
        {
            // The caller's User-Agent and remote IP are captured before the try so both the update
            // and create branches can store them.
            var userAgent = _httpContextAccessor.HttpContext.Request.Headers["User-Agent"].ToString();
            // A request counts as local first by its remote IP. The check below can narrow this
            // further.
            var isLocal = Utils.IsLocalhost(_httpContextAccessor.HttpContext.Connection.RemoteIpAddress.ToString());
            var ipFrom = _httpContextAccessor.HttpContext.Connection.RemoteIpAddress.ToString();
            _ = SharedSecretAuthExtensions.UniqueId;

            try
            {
                // The login query string holds a JSON service user. Malformed JSON or a missing
                // value throws and ends in the 401 catch.
                var serviceUserLogin = JsonConvert.DeserializeObject<ServiceUser>(login);
                if (isLocal && serviceUserLogin != null && !string.IsNullOrEmpty(serviceUserLogin.UId))
                {
                    // A localhost caller stays local only if its raw UId equals the client id from
                    // the registry, or the machine name when the registry has none. This
                    // comparison runs before the UId is hashed.
                    isLocal = isLocal && serviceUserLogin.UId == (Utils.GetReviewerServiceClientIdFromRegistery() ?? Environment.MachineName);
                }
                if (serviceUserLogin == null)
                {
                    return new ContentResult { StatusCode = 401 };
                }
                // Stored records are keyed by the SHA-256 of the UId, so the lookup hashes the
                // incoming value first.
                var existingUser = await _serviceUser.GetServiceUserByUid(serviceUserLogin.UId.Sha256());
                if (existingUser != null)
                {
                    // A known client that is not yet authorized is refused unless it is local. A
                    // local login sets Authorized, so the client is accepted afterwards.
                    if (!existingUser.Authorized && !isLocal)
                    {
                        return new ContentResult { StatusCode = 401 };
                    }
                    // Each successful login replaces the stored token and its creation time, and
                    // refreshes the access date, user agent, IP and local flag.
                    var token = AuthToken.GenerateToken();
                    existingUser.Token = token.token;
                    existingUser.TokenCreatedAt = token.createdAt;
                    existingUser.LastAccessDate = DateTime.UtcNow;
                    existingUser.UserAgent = userAgent;
                    existingUser.RemoteIpAddress = ipFrom;
                    existingUser.IsLocal = isLocal;
                    existingUser.Authorized = true;
                    await _serviceUser.UpdateServiceUser(existingUser);
                    if (isLocal)
                    {
                        // After a local login, every other local record is deleted, so only this
                        // client keeps a local record.
                        await RemoveAnyOldServiceAccount(existingUser);
                    }
                    return Ok(token);
                }

                var authToken = AuthToken.GenerateToken();
                serviceUserLogin.UserAgent = userAgent;
                serviceUserLogin.RemoteIpAddress = ipFrom;
                serviceUserLogin.CreationDate = DateTime.UtcNow;
                serviceUserLogin.LastAccessDate = DateTime.UtcNow;
                // A new client is authorized only if it connected locally. A remote newcomer is
                // stored unauthorized and gets a token, but its next login is refused by the check
                // above until Authorized is true.
                serviceUserLogin.Authorized = isLocal;
                serviceUserLogin.Token = authToken.token;
                serviceUserLogin.TokenCreatedAt = authToken.createdAt;
                serviceUserLogin.LastAccessDate = DateTime.UtcNow;
                serviceUserLogin.IsLocal = isLocal;
                // The UId is replaced by its hash before saving. This must happen before
                // RemoveAnyOldServiceAccount, which compares against stored hashed UIds.
                serviceUserLogin.UId = serviceUserLogin.UId.Sha256();

                await _serviceUser.CreateServiceUser(serviceUserLogin);
                if (isLocal)
                {
                    await RemoveAnyOldServiceAccount(serviceUserLogin);
                }
                return Ok(authToken);
            }
            catch
            {
                return new ContentResult { StatusCode = 401 };
            }
        }

        [Route("api/service/setSiteDatasource")]
        [HttpPost]
        [Authorize(Roles = "canmanageuserviews")]
        [MustFeature("canmanageuserviews", ElasticUserHistoryType.Write, "Add/Edit Evritor data source in user view.", false, true)]
        public async Task<IActionResult> SetSiteDatasource([FromBody] SiteSigned model)
        {
            if (model == null)
            {
                return NotOk("Bad Request");
            }

            try
            {
                // A fresh SiteModel is built, and each datasource copies only Id and Selected. A
                // null Site or Datasources throws and becomes NotOk.
                var siteModel = new SiteModel();
                siteModel.UId = model.Site.UId;
                siteModel.Id = model.Site.Id;
                siteModel.Name = model.Site.Name;
                siteModel.Datasources = new List<DatasourceSite>();
                foreach (var datasource in model.Site.Datasources)
                {
                    siteModel.Datasources.Add(new DatasourceSite()
                    {
                        Id = datasource.Id,
                        Selected = datasource.Selected
                    });
                }
                var response = await _instrumentConfigService.SetSiteDatasources(siteModel);
                return Ok(response);
            }
            catch
            {
                return NotOk("Bad Request");
            }
        }

        [Route("api/service/setSiteModbusDatasource")]
        [HttpPost]
        [Authorize(Roles = "canmanageuserviews")]
        [MustFeature("canmanageuserviews", ElasticUserHistoryType.Write, "Add/Edit modbus data source in user view.", false, true)]
        public async Task<IActionResult> SetSiteModbusDatasource([FromBody] SiteSigned model)
        {
            if (model == null)
            {
                return NotOk("Bad Request");
            }

            try
            {
                // Same mapping as SetSiteDatasource, but the result goes to the modbus datasource
                // setter.
                var siteModel = new SiteModel();
                siteModel.UId = model.Site.UId;
                siteModel.Id = model.Site.Id;
                siteModel.Name = model.Site.Name;
                siteModel.Datasources = new List<DatasourceSite>();

                foreach (var datasource in model.Site.Datasources)
                {
                    siteModel.Datasources.Add(new DatasourceSite()
                    {
                        Id = datasource.Id,
                        Selected = datasource.Selected
                    });
                }
                var response = await _instrumentConfigService.SetSiteModbusDatasources(siteModel);
                return Ok(response);
            }
            catch
            {
                return NotOk("Bad Request");
            }
        }

        /// <summary>
        /// Deletes every local service user whose UId differs from the given user's. Both callers
        /// pass an already hashed UId, which matches the stored keys. A null list deletes nothing.
        /// </summary>
        private async Task RemoveAnyOldServiceAccount(ServiceUser user)
        {
            var serviceUsers = await _serviceUser.GetServiceUsers();
            if (serviceUsers != null)
            {
                foreach (var serviceUser in serviceUsers.Where(x => x.IsLocal && x.UId != user.UId))
                {
                    await _serviceUser.DeleteServiceUser(serviceUser);
                }
            }
        }


    }
}
