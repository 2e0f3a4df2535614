/*
 * Serves the HTTP endpoints that manage the server's TLS certificates and its server
 * configuration. The injected _sslConfig service lists, uploads, deletes and binds certificates on
 * the fixed port in _port. The static SSLConfig class reads and writes the server configuration:
 * edits are staged with a ".tmp" suffix, and SetServerEmailonfig writes ".json" plus the registry
 * only when the stored config is marked running. New and Renew build self-signed certificates
 * through RootCertificate and then load the resulting .pfx files from disk. Restart endpoints only
 * raise a web-host event and leave the rest to whatever handles it.
 */
using Evritor.Reviewer.Api.Controllers.Addons;
using Evritor.Reviewer.Api.Models;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.Events;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Services;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.Antiforgery;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using NextGen.LicenseManager.Api.Services;
using Brick = NextGen.LicenseManager.Api.Services.Brick;
using OpenSSL.Net;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Common = Evritor.Reviewer.Common;


namespace Evritor.Reviewer.Api.Controllers
{
    /// <summary>
    /// Every action needs an authenticated user unless it carries AllowAnonymous; most actions also
    /// require the canmanageserverconfiguration role.
    /// </summary>
    [Authorize]
    public class SSLConfigController : ReviewerController
    {
        /// <summary>
        /// Instance service for certificate operations, distinct from the static SSLConfig class
        /// used for server configuration files.
        /// </summary>
        private ISSLConfig _sslConfig;
        private readonly IWebHostEvent _webHostEvent;
        private readonly IConfiguration _configuration;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IAntiforgery _antiforgery;
        /// <summary>
        /// Read for ActiveUserManagement (the setup gate and config responses) and for the Smtp
        /// settings.
        /// </summary>
        private readonly AspNetCore.Identity.ElasticSearch.ElasticIdentityOptionsStore<ReviewerUser, ReviewerRole> _elasticIdentityOptionsStore;
        private readonly ISyslogService _syslogService;
        /// <summary>
        /// The only port Current reads or binds; nothing in this class changes it.
        /// </summary>
        private int _port = 443;
        private readonly ITranslations _translations;
        private readonly IScheduledReportsService _scheduledReportsService;
        private readonly Data.ElasticSearch.Interfaces.IElasticPrintingData _elasticPrintingData;
        /// <summary>
        /// Resolves a GroupId to its name and instrument when GetServerConfig labels user folder
        /// items.
        /// </summary>
        private IGroups _groups;

        public SSLConfigController(ISSLConfig sslConfig,
            IWebHostEvent webHostEvent,
            IConfiguration configuration,
            IHttpContextAccessor httpContextAccessor,
            AspNetCore.Identity.ElasticSearch.ElasticIdentityOptionsStore<ReviewerUser, ReviewerRole> elasticIdentityOptionsStore,
            ISyslogService syslogService,
            ITranslations translations,
            IAntiforgery antiforgery,
            IScheduledReportsService scheduledReportsService,
            Data.ElasticSearch.Interfaces.IElasticPrintingData elasticPrintingData,
            IGroups groups)
        {
            // The constructor only stores the injected services; it does no work of its own.
            _sslConfig = sslConfig;
            _webHostEvent = webHostEvent;
            _configuration = configuration;
            _httpContextAccessor = httpContextAccessor;
            _elasticIdentityOptionsStore = elasticIdentityOptionsStore;
            _syslogService = syslogService;
            _translations = translations;
            _antiforgery = antiforgery;
            _scheduledReportsService = scheduledReportsService;
            _elasticPrintingData = elasticPrintingData;
            _groups = groups;
        }


        [Route("api/ssl/list")]
        [AllowAnonymous]
        [HttpGet]
        public IActionResult List()
        {
            // The false argument is the same one GetServerConfig passes, whereas
            // GetRunningServerConfig passes true.
            ServerConfigModel serverConfig = SSLConfig.GetServerConfig(false);
            List<SSLConfigModel> certs = _sslConfig.GetAll();

            // Marking happens only when HTTPS is on and at least one binding exists; only the
            // first binding's thumbprint is ever compared.
            if (serverConfig.UseHttps &&
                serverConfig.HttpsBindings != null &&
                serverConfig.HttpsBindings.Any())
            {
                foreach (var cert in certs)
                {
                    // This is an exact string comparison, so thumbprints differing only in letter
                    // case do not match; the break stops after the first hit, so at most one
                    // certificate is marked.
                    if (cert.Thumbprint == serverConfig.HttpsBindings.First().CertificateThumbprint)
                    {
                        cert.IsInUse = true;
                        break;
                    }
                }
            }

            return Ok(certs);
        }

        [Route("api/ssl/listByRoot")]
        [AllowAnonymous]
        [HttpGet]
        public IActionResult ListByRoot()
        {
            // Uses the same in-use marking as List, so the grouped output carries IsInUse too.
            ServerConfigModel serverConfig = SSLConfig.GetServerConfig(false);
            List<SSLConfigModel> certs = _sslConfig.GetAll();

            if (serverConfig.UseHttps &&
                serverConfig.HttpsBindings != null &&
                serverConfig.HttpsBindings.Any())
            {
                foreach (var cert in certs)
                {
                    if (cert.Thumbprint == serverConfig.HttpsBindings.First().CertificateThumbprint)
                    {
                        cert.IsInUse = true;
                        break;
                    }
                }
            }

            var modelArray = new List<SSLConfigByRootModel>();
            // All certificates without a root go into one group whose root is null, and that group
            // is added first.
            if(certs.Any(x => x.Root == null))
            {
                var item = new SSLConfigByRootModel(null);
                item.Certificates = certs.Where(x => x.Root == null).ToList();
                modelArray.Add(item);

            }
            // Distinct root thumbprints keep their first-seen order. Example: A(root R1), B(no
            // root), C(root R2), D(root R1) gives groups null:{B}, R1:{A,D}, R2:{C}.
            foreach (var root in certs.Where(x => x.Root != null).Select(x => x.Root.Thumbprint).Distinct())
            {
                // The group's root object is taken from the first certificate with that root
                // thumbprint.
                var item = new SSLConfigByRootModel(certs.First(x => x.Root != null && x.Root.Thumbprint == root).Root);
                item.Certificates = certs.Where(x => x.Root != null && x.Root.Thumbprint == root).ToList();
                modelArray.Add(item);
            }

            return Ok(modelArray);
        }

        [Route("api/ssl/current")]
        [HttpGet]
        [Authorize(Roles = "canmanageserverconfiguration")]
        public IActionResult Current()
        {
            // Returns the service's string for whatever is bound to port 443.
            string cert = _sslConfig.GetBindedCertificate(_port);
            return Ok(cert);
        }


        [Route("api/ssl/current/{certificateThumbprint}")]
        [HttpPost]
        [Authorize(Roles = "canmanageserverconfiguration")]
        public IActionResult Current(string certificateThumbprint)
        {
            // Binds the certificate, then reads the binding back, so the response shows what is
            // actually bound rather than echoing the input.
            _sslConfig.SetBindedCertificate(certificateThumbprint, _port);
            string cert = _sslConfig.GetBindedCertificate(_port);
            return Ok(cert);
        }


        [Route("api/ssl/generateFromSetup")]
        [HttpPost]
        [AllowAnonymous]
        public async Task<IActionResult> NewInSetup([FromBody] Models.CertificateSigned certificateSigned)
        {
            var userOption = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);
            // Returns 404 once ActiveUserManagement has any value or the licence mode is not
            // Simple, so this anonymous route works only in that setup state. New is then called
            // as a plain method, so its attribute filters do not run on this path.
            if (userOption.ActiveUserManagement.HasValue || Brick.Mode != NextGen.LicenseManager.Api.Services.Brick.ReviewerMode.Simple) return NotFound();
            return New(certificateSigned);
        }

        [Route("api/ssl/generate")]
        [HttpPost]
        [Api.Controllers.Addons.MustFeature("canmanageserverconfiguration", AspNetCore.Identity.ElasticSearch.ElasticUserHistoryType.SSLConfiguration, "Generate self signed certificate", true, false)]
        [Authorize(Roles = "canmanageserverconfiguration")]
        public IActionResult New([FromBody] Models.CertificateSigned certificateSigned)
        {
            // The generated .pfx is later read from the Certificates folder under the executing
            // assembly's directory.
            string appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // CommonName becomes the certificate name used for the .pfx file name; RootPassword is
            // passed as ChallangePassword.
            CSRModel csrModel = new CSRModel
            {
                RootName = "ReviewerRootCA",
                Organization = "Evritor",
                CommonName = certificateSigned.CertificateName,
                ChallangePassword = certificateSigned.RootPassword,
                AppPath = appPath
            };

            // root
            RootCertificate root = new RootCertificate(csrModel);
            // The same RootCertificate object is reused: root validity is set here and then
            // replaced by CertValidity before the server certificate is generated, so this order
            // matters.
            root.SetSSLCertValidity(certificateSigned.CertRootValidity);
            string path = Path.Combine(appPath, "Certificates");

            // The root key and certificate must exist and be installed before GenerateCertificate
            // signs the server certificate.
            root.GenerateRootKeyAndCertificat();
            // Only Windows has this store; elsewhere the .pfx written beside the program serves.
            X509Store store = OperatingSystem.IsWindows() ? new X509Store(StoreName.My, StoreLocation.LocalMachine) : null;
            // The store stays open across generation and is closed only after the Add at the end;
            // on non-Windows the null-conditional calls do nothing.
            store?.Open(OpenFlags.ReadWrite);


            root.InstallRootCertificat();

            // sender
            root.SetSSLCertValidity(certificateSigned.CertValidity);
            root.GenerateCertificate();

            // Loaded with an empty password. Exportable is needed for the Export below, and
            // MachineKeySet with PersistKeySet keeps the private key in the machine key store once
            // the certificate is added.
            X509Certificate2 certificate = new X509Certificate2(
                Path.Combine(path, certificateSigned.CertificateName + ".pfx"),
                "",
                X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);

            // Exported without a password argument.
            byte[] data = certificate.Export(X509ContentType.Pfx);
            // A copy is written to the application base directory, named by sanitizing a file name
            // derived from the certificate's subject.
            System.IO.File.WriteAllBytes(AppDomain.CurrentDomain.BaseDirectory + CertificateTools.SanitizeFileName(CertificateTools.GetFileNameFromSubject(certificate.Subject)) + ".pfx", data);

            store?.Add(certificate);
            store?.Close();

            // The thumbprint is returned so the client can pass it to the POST on api/ssl/current
            // to bind it.
            return Ok(certificate.Thumbprint);
        }


        [Route("api/ssl/renew")]
        [HttpPost]
        [Api.Controllers.Addons.MustFeature("canmanageserverconfiguration", AspNetCore.Identity.ElasticSearch.ElasticUserHistoryType.SSLConfiguration, "Renew self signed certificate", true, false)]
        [Authorize(Roles = "canmanageserverconfiguration")]
        public IActionResult Renew([FromBody] Models.CertificateSigned certificateSigned)
        {
            // Any exception in the steps below is answered with the translated SSLInformationError
            // message.
            try
            {
                X509Store store = OperatingSystem.IsWindows() ? new X509Store(StoreName.My, StoreLocation.LocalMachine) : null;
                store?.Open(OpenFlags.ReadWrite);
                // The old certificate is found by subject name before the replacement is
                // generated, so its thumbprint can be compared with the current binding. Passing
                // false includes expired certificates, which renewal needs. On non-Windows the
                // collection is null and the thumbprint stays empty.
                var existingCertificateCollection = store?.Certificates.Find(X509FindType.FindBySubjectName, certificateSigned.CertificateName, false);
                var existingCertificateThumbprint = String.Empty;
                if (existingCertificateCollection != null && existingCertificateCollection.Count > 0)
                {
                    // Only the first match is used when several certificates share the subject
                    // name.
                    existingCertificateThumbprint = existingCertificateCollection[0].Thumbprint;
                }

                string appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string path = Path.Combine(appPath, "Certificates");


                CSRModel csrModel = new CSRModel
                {
                    RootName = "ReviewerRootCA",
                    Organization = "Evritor",
                    CommonName = certificateSigned.CertificateName,
                    ChallangePassword = certificateSigned.RootPassword,
                    AppPath = appPath
                };

                // root
                RootCertificate root = new RootCertificate(csrModel);
                // Only the server certificate is regenerated, signed by the existing root; the
                // root is neither generated nor installed here.
                root.SetSSLCertValidity(certificateSigned.CertValidity);
                // A false return is reported as the same SSLInformationError as an exception.
                if (!root.GenerateCertificate())
                {
                    return NotOk(_translations.Translate(TranslationKey.SSLInformationError));
                }

                X509Certificate2 replacementCertificate = new X509Certificate2(
                Path.Combine(path, certificateSigned.CertificateName + ".pfx"),
                "",
                X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);

                byte[] data = replacementCertificate.Export(X509ContentType.Pfx);
                System.IO.File.WriteAllBytes(AppDomain.CurrentDomain.BaseDirectory + CertificateTools.SanitizeFileName(CertificateTools.GetFileNameFromSubject(replacementCertificate.Subject)) + ".pfx", data);

                // The replacement is added next to the old certificate; the old one is not removed
                // here.
                store?.Add(replacementCertificate);
                store?.Close();
                var serverConfig = SSLConfig.GetServerConfig(false);
                if (serverConfig.UseHttps &&
                    serverConfig.HttpsBindings != null &&
                    serverConfig.HttpsBindings.Count > 0)
                {
                    var currentBinding = serverConfig.HttpsBindings.First();
                    // The binding is repointed only if it used the old certificate. On non-Windows
                    // the old thumbprint is empty, so this matches only a binding with an empty
                    // thumbprint.
                    if (currentBinding.CertificateThumbprint == existingCertificateThumbprint)
                    {
                        // The repointed config is marked not running and staged as ".tmp", so it
                        // does not replace the active ".json" here.
                        serverConfig.IsRunningConfig = false;
                        currentBinding.CertificateThumbprint = replacementCertificate.Thumbprint;
                        SSLConfig.SetServerConfig(serverConfig, ".tmp");
                    }
                }

                return Ok("Ok");
            }
            catch
            {
                return NotOk(_translations.Translate(TranslationKey.SSLInformationError));
            }
        }


        [Route("api/ssl/delete")]
        [HttpPost]
        [Api.Controllers.Addons.MustFeature("canmanageserverconfiguration", AspNetCore.Identity.ElasticSearch.ElasticUserHistoryType.SSLConfiguration, "Remove self signed certificate", true, false)]
        [Authorize(Roles = "canmanageserverconfiguration")]
        public IActionResult Del([FromBody] Models.CertificateSigned certificateSigned)
        {
            // Deletion is by certificate name; the result is always "Ok" unless the service
            // throws.
            _sslConfig.DelCertificate(certificateSigned.CertificateName);
            return Ok("Ok");
        }




        [HttpPost]
        [Route("api/ssl/uploadFromSetup")]
        [AllowAnonymous]
        public async Task<IActionResult> UploadInSetup(IFormFile file, string password)
        {
            var userOption = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);
            // Same setup-only gate as NewInSetup; Upload is then awaited directly, so its role
            // attribute is not evaluated on this path.
            if (userOption.ActiveUserManagement.HasValue || Brick.Mode != NextGen.LicenseManager.Api.Services.Brick.ReviewerMode.Simple) return NotFound();
            return await Upload(file, password);
        }


        [HttpPost]
        [Route("api/ssl/upload")]
        [Authorize(Roles = "canmanageserverconfiguration")]
        public async Task<IActionResult> Upload(IFormFile file, string password)
        {
            try
            {
                // On success the body is the uploaded certificate's thumbprint.
                string thumbprint = await _sslConfig.UploadCertificate(file, password).ConfigureAwait(false);
                return Ok(thumbprint);
            }
            catch (Exception)
            {
                // Every exception becomes a 200 response whose body is "Error", so callers must
                // tell failure from success by the body.
                return Ok("Error");
            }
        }

        [Route("api/ssl/restart")]
        [HttpGet]
        [Authorize(Roles = "canmanageserverconfiguration")]
        public IActionResult Restart()
        {
            // Only raises the event; whoever handles WebHostEventEnum.Restart does the actual
            // restart.
            _webHostEvent.OnWebHostEvent(new WebHostEventArgs { Type = WebHostEventEnum.Restart });
            return Ok();
        }

        [Route("api/ssl/restartWithServerConfig")]
        [HttpPost]
        [Authorize(Roles = "canmanageserverconfiguration")]
        [MustFeature("canmanageserverconfiguration", AspNetCore.Identity.ElasticSearch.ElasticUserHistoryType.SSLConfiguration, "Update server configuration", true, false)]
        public IActionResult RestartWithServerConfig([FromBody] SSLConfigObject SSLConfigObject)
        {
            // The posted body is not read; the only difference from Restart is the event type.
            _webHostEvent.OnWebHostEvent(new WebHostEventArgs { Type = WebHostEventEnum.RestartWithServerConfig });
            return Ok();
        }

        [Route("api/ssl/isFree")]
        [HttpGet]
        [Authorize(Roles = "canmanageserverconfiguration")]
        public IActionResult IsFreeIsTcpIpPortFree(int port)
        {
            bool free = _sslConfig.IsTcpIpPortFree(port);
            return Ok(free);
        }

        [Route("api/ssl/serverConfig")]
        [HttpGet]
        [Authorize(Roles = "canmanageserverconfiguration")]
        public async Task<IActionResult> GetServerConfig()
        {
            // The stored config is returned even if the enrichment below fails; only
            // ActiveUserManagement and SmtpSettingIsOk are set before the try.
            ServerConfigModel ret = SSLConfig.GetServerConfig(false);
            var ao = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);
            ret.ActiveUserManagement = ao.ActiveUserManagement;
            // Reported as OK only when SMTP is both enabled and valid.
            ret.SmtpSettingIsOk = ao.Smtp.Enable && ao.Smtp.ConfigIsValid;
            // Any failure while building folder items is logged, and the config is still returned,
            // possibly with partly filled UserFolderItems.
            try
            {
                List<ScheduledReportsResponse> scheduledReports = await _scheduledReportsService.GetScheduledReports();
                List<Group> groups = await _groups.GetGroups();
                List<Group> customGroups = await _groups.GetCustomGroups();

                if(ret.UsersFolders != null)
                {
                    foreach (UsersFolder folder in ret.UsersFolders)
                    {
                        // Each folder's list is reset here; the saved-report loop below adds to
                        // these lists and depends on this reset having run.
                        folder.UserFolderItems = new List<UserFolderItem>();
                        if (scheduledReports != null && scheduledReports.Any())
                        {
                            foreach (ScheduledReportsResponse scheduledReports1 in scheduledReports)
                            {
                                if (scheduledReports1.Reports != null)
                                {
                                    foreach (Services.Scheduler.Data.ScheduledReportItem scheduledReportsItem in scheduledReports1.Reports)
                                    {
                                        // This is a case-insensitive prefix match on the raw
                                        // string. Folder "Reports" matches job folders
                                        // "reports/daily" and "ReportsArchive" alike, and a report
                                        // lands in every folder whose name prefixes its own.
                                        if (scheduledReportsItem.Job.UserFolder != null && scheduledReportsItem.Job.UserFolder.ToLower().StartsWith(folder.Folder.ToLower()))
                                        {
                                            // Standard groups are searched first, then custom
                                            // groups; a report whose GroupId is in neither list
                                            // adds no item.
                                            Group tempGroup = groups.FirstOrDefault(x => x.GroupId == scheduledReportsItem.GroupId);
                                            if (tempGroup != null)
                                            {
                                                // Scheduled items are labelled "ReportName:
                                                // GroupName (InstrumentName)".
                                                folder.UserFolderItems.Add(new UserFolderItem()
                                                {
                                                    Name = scheduledReportsItem.Job.ReportName + ": " + tempGroup.GroupName + " (" + tempGroup.Instrument.InstrumentName + ")",
                                                    ReportType = ReportType.ScheduledReport
                                                });
                                            }
                                            else
                                            {
                                                Group tempCustomGroup = customGroups.FirstOrDefault(x => x.GroupId == scheduledReportsItem.GroupId);
                                                if (tempCustomGroup != null)
                                                {
                                                    folder.UserFolderItems.Add(new UserFolderItem()
                                                    {
                                                        Name = scheduledReportsItem.Job.ReportName + ": " + tempCustomGroup.GroupName + " (" + tempCustomGroup.Instrument.InstrumentName + ")",
                                                        ReportType = ReportType.ScheduledReport
                                                    });
                                                }
                                            }
                                        }
                                    }
                                }
                            }


                        }
                    }
                }


                // Saved printing options are matched to folders with the same prefix rule as
                // scheduled reports.
                var printingOptions = await _elasticPrintingData.GetAllPrintingOptions();


                if (ret.UsersFolders != null)
                {
                    foreach (UsersFolder folder in ret.UsersFolders)
                    {
                        // The Any check only guards the loop below, which uses the same predicate.
                        if(printingOptions != null && printingOptions.Any(x => x.UserFolder != null && x.UserFolder.ToLower().StartsWith(folder.Folder.ToLower())))
                        {
                            foreach (var printingOption in printingOptions.Where(x => x.UserFolder != null && x.UserFolder.ToLower().StartsWith(folder.Folder.ToLower())))
                            {
                                var tempGroup = groups.FirstOrDefault(x => x.GroupId == printingOption.GroupId);
                                if (tempGroup != null)
                                {
                                    folder.UserFolderItems.Add(new UserFolderItem()
                                    {
                                        Name = tempGroup.GroupName + " (" + tempGroup.Instrument.InstrumentName + ")",
                                        ReportType = ReportType.SavedReport
                                    });
                                }
                                else
                                {
                                    var tempCustomGroup = customGroups.FirstOrDefault(x => x.GroupId == printingOption.GroupId);
                                    if (tempCustomGroup != null)
                                    {
                                        folder.UserFolderItems.Add(new UserFolderItem()
                                        {
                                            Name = tempCustomGroup.GroupName + " (" + tempCustomGroup.Instrument.InstrumentName + ")",
                                            ReportType = ReportType.SavedReport
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Only the message and stack trace are logged; the request still succeeds.
                Log.Logger.Error("Unable to get server settings: " + ex.Message + " (" + ex.StackTrace + ")");
            }

            return Ok(ret);
        }

        [Route("api/ssl/serverRunningConfig")]
        [HttpGet]
        [Authorize(Roles = "canmanageserverconfiguration")]
        public async Task<IActionResult> GetRunningServerConfig()
        {
            // True selects the running config; only ActiveUserManagement is added, with no SMTP
            // flag or folder items.
            ServerConfigModel ret = SSLConfig.GetServerConfig(true);
            var ao = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);
            ret.ActiveUserManagement = ao.ActiveUserManagement;
            return Ok(ret);
        }

        [Route("api/ssl/serverRevertConfig")]
        [HttpGet]
        [Authorize(Roles = "canmanageserverconfiguration")]
        [AllowAnonymous]
        public async Task<IActionResult> GetRevertServerConfig()
        {
            // A null revert config means there is nothing to revert to, answered as NotOk("Bad
            // request").
            ServerConfigModel ret = SSLConfig.GetRevertConfig();
            if (ret == null)
            {
                return NotOk("Bad request");
            }
            return Ok(ret);
        }
        [Route("api/ssl/serverConfig")]
        [HttpPost]
        [Authorize(Roles = "canmanageserverconfiguration")]
        public IActionResult SetServerConfig([FromBody] ServerConfigModel config)
        {
            // The posted config is only staged with the ".tmp" suffix; nothing here applies it.
            SSLConfig.SetServerConfig(config, ".tmp");
            return Ok();
        }

        [Route("api/ssl/serverEmailConfig")]
        [HttpPost]
        [Authorize(Roles = "canmanageserverconfiguration")]
        [MustFeature("canmanageserverconfiguration", AspNetCore.Identity.ElasticSearch.ElasticUserHistoryType.SSLConfiguration, "Update server configuration", true, false)]
        public IActionResult SetServerEmailonfig([FromBody] ServerConfigModelSigned configSigned)
        {
            // Only SendWarningEmail and SendWarning are copied from the signed wrapper onto the
            // stored config; every other posted field is ignored.
            var config = configSigned.Config;
            var serverConfig = SSLConfig.GetServerConfig(false);
            serverConfig.SendWarningEmail = config.SendWarningEmail;
            serverConfig.SendWarning = config.SendWarning;
            // A running config is saved as ".json" and mirrored to the registry; otherwise the
            // change goes to ".tmp", so it joins the staged edits.
            if (serverConfig.IsRunningConfig)
            {
                
                SSLConfig.SetServerConfig(serverConfig, ".json");
                SSLConfig.SetConfigInRegistery(serverConfig);
            }
            else
            {
                SSLConfig.SetServerConfig(serverConfig, ".tmp");
            }
            return Ok();
        }


        [Route("api/ssl/serverConfig")]
        [HttpDelete]
        [Authorize(Roles = "canmanageserverconfiguration")]
        public IActionResult RemoveTmpServerConfig()
        {
            // Discards the staged ".tmp" configuration.
            SSLConfig.RemoveTmpServerConfig();
            return Ok();
        }
        
        [Route("api/ssl/serverConfigOld")]
        [HttpDelete]
        [AllowAnonymous]
        public async Task<IActionResult> RemoveOldServerConfig()
        {
            // Acts only when an old config exists, otherwise 404. On success it writes a syslog
            // user entry with null user fields and a "Success" status.
            if (SSLConfig.IsOldConfig())
            {
                SSLConfig.RemoveOldServerConfig();
                // True only when the licence feature list is present and contains the auditor
                // add-on code; this is passed on to AddUserLog.
                bool isFeatureActivated = Brick.Features != null && Brick.Features.Any(x => x.Code == Common.ReviewerFeatures.AuditorAddon);
                await _syslogService.AddUserLog(null, null, AspNetCore.Identity.ElasticSearch.ElasticUserHistoryType.SSLConfiguration, "Success", _translations.Translate(TranslationKey.ReviewerRevertBackToPreviousSSLConfig), isFeatureActivated).ConfigureAwait(false);
                return Ok();
            }
            else
            {
                return NotFound();
            }
        }

        [Route("api/ssl/switchServerConfig")]
        [HttpPost]
        [AllowAnonymous]
        public async Task<IActionResult> SwitchServerConfig()
        {
            // Same guard as RemoveOldServerConfig; the switch is logged with status "Ok".
            if (SSLConfig.IsOldConfig())
            {
                SSLConfig.SwitchServerConfig();
                bool isFeatureActivated = Brick.Features != null && Brick.Features.Any(x => x.Code == Common.ReviewerFeatures.AuditorAddon);
                await _syslogService.AddUserLog(null, null, AspNetCore.Identity.ElasticSearch.ElasticUserHistoryType.SSLConfiguration, "Ok", _translations.Translate(TranslationKey.ReviewerSwitchServerConfigLog), isFeatureActivated).ConfigureAwait(false);
                return Ok();
            }
            else
            {
                return NotFound();
            }
        }

        [Route("api/ssl/testMode")]
        [AllowAnonymous]
        [HttpGet]
        public bool GetTestMode()
        {
            // Test mode is reported exactly when SSLConfig finds an old config.
            if(SSLConfig.IsOldConfig())
            {
                return true;
            }
            else { 
                return false;
            }
        }


        [Route("api/ssl/emailTest")]
        [HttpPost]
        [Authorize(Roles = "canmanageserverconfiguration")]
        public async Task<IActionResult> TestEmailConfig([FromBody] ServerConfigModel config)
        {
            string subject = _translations.Translate(TranslationKey.AuditorEmailTestSubject);
            // The test mail goes to the posted SendWarningEmail, not the stored one; an exception
            // from TestEmail propagates instead of returning false.
            await _syslogService.TestEmail(config.SendWarningEmail, subject);
            return Ok(true);
        }

        [Route("api/ssl/downloadCert")]
        [HttpGet]
        public async Task<IActionResult> DownloadCert(string certname)
        {
            // Certificates are read from under the application base directory, not the executing
            // assembly's directory that New uses.
            string appPath = AppDomain.CurrentDomain.BaseDirectory;
            string path = Path.Combine(appPath, "Certificates");
            // The trailing separator makes the prefix check reject sibling folders such as
            // "Certificates2".
            string basePath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(path)) + Path.DirectorySeparatorChar;
            // GetFullPath resolves ".." segments first, so a certname such as "../x" ends up
            // outside basePath and is answered with NotOk(false).
            string filePath = Path.GetFullPath(Path.Combine(path, certname + ".pem"));
            if(filePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) && System.IO.File.Exists(filePath))
            {
                // The whole file is read into memory and sent with the x509 CA certificate content
                // type under its .pem name.
                return new FileContentResult(System.IO.File.ReadAllBytes(filePath), "application/x-x509-ca-cert") { FileDownloadName = certname + ".pem" };
            }
            else
            {
                return NotOk(false);
            }
        }

    }
}
