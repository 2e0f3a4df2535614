/*
 * Builds and restarts the process's ASP.NET Core host and keeps process-wide static state that the
 * running app reads. BuildEMPHost returns an unbuilt builder for IIS integration. BuildWebHost
 * reads the server config and registry settings, picks an HTTPS certificate from the store or a
 * .pfx file, configures Kestrel, builds the host and subscribes to WebHostEvent. Those events
 * drive rebuilds through Restart and RestartWithServerConfig. The latter switches the SSL config
 * and starts a 2-minute timer that switches again if SSLConfig.IsOldConfig reports true. Each
 * build replaces the token, session and sign-auth collections with empty ones, so a restart drops
 * all of them.
 */
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Api.Hosting.Authentication;
using Evritor.Reviewer.Api.Hosting.Sessions;
using Evritor.Reviewer.Api.Migration.Data;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Common.ApiToClientService;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.Events;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Services;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NextGen.LicenseManager.Api.Models;
using NextGen.LicenseManager.Api.Services;
using Brick = NextGen.LicenseManager.Api.Services.Brick;
using Nordemex.Bridge.Reviewer;
using OpenSSL.Net;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Timers;

namespace Evritor.Reviewer.Api.Hosting
{
  public static class ReviewerWebHostBuilder
  {
    /// <summary>
    /// The host currently running. Restart, the event handler and the timer all stop, replace or
    /// dispose this one instance.
    /// </summary>
    private static IWebHost _host;
    /// <summary>
    /// Timer armed by RestartWithServerConfig. It is disposed at the start of every BuildWebHost.
    /// </summary>
    private static System.Timers.Timer _t;
    /// <summary>
    /// Root path kept from the last BuildWebHost call so that restarts can rebuild with the same
    /// content root.
    /// </summary>
    private static string _rootPath;

    public static ConcurrentDictionary<string, Revoked> RevokedTokens;

    public static List<UserSession> Sessions;

    public static ConcurrentDictionary<string, string> CurrentSignAuthSessions;

    /// <summary>
    /// Assigned only by BuildWebHost. BuildEMPHost leaves it at its previous value, which is null
    /// if BuildWebHost has never run.
    /// </summary>
    public static MigrationData MigrationStatus;

    public static IApiToClientConnection InterThreadService;

    /// <summary>
    /// Clears logging providers without adding Serilog, so framework logging goes nowhere. It
    /// leaves registry, certificate and event setup to the caller of the returned builder.
    /// </summary>
    public static IWebHostBuilder BuildEMPHost(string rootPath, IApiToClientConnection interThreadService)
    {
      InterThreadService = interThreadService;

      // Replaces the global Serilog logger. Sources under "Microsoft" log only at Error or above.
      Log.Logger = new LoggerConfiguration()
          .WriteTo.Console(Serilog.Events.LogEventLevel.Verbose,
             outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}",
             theme: Serilog.Sinks.SystemConsole.Themes.AnsiConsoleTheme.Code)
          .MinimumLevel.Override("Microsoft", Serilog.Events.LogEventLevel.Error)
           .CreateLogger();

      RevokedTokens = new ConcurrentDictionary<string, Revoked>();
      Sessions = new List<UserSession>();
      CurrentSignAuthSessions = new ConcurrentDictionary<string, string>();

      return WebHost.CreateDefaultBuilder()
          .ConfigureLogging((context, logging) =>
          {
            logging.ClearProviders();
          })
          .UseIISIntegration()
           .UseContentRoot(rootPath)
          .UseSetting("fromEPM", "1")
          .UseStartup<Startup>();
    }

    public static IWebHost BuildWebHost(string rootPath, IApiToClientConnection interThreadService)
    {
      InterThreadService = interThreadService;

      Log.Logger = new LoggerConfiguration()
         .WriteTo.Console(Serilog.Events.LogEventLevel.Verbose,
            outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}",
            theme: Serilog.Sinks.SystemConsole.Themes.AnsiConsoleTheme.Code)
         .MinimumLevel.Override("Microsoft", Serilog.Events.LogEventLevel.Error)
         .CreateLogger();

      RevokedTokens = new ConcurrentDictionary<string, Revoked>();
      Sessions = new List<UserSession>();
      CurrentSignAuthSessions = new ConcurrentDictionary<string, string>();
      MigrationStatus = new MigrationData();

      #region Https and http config
      var config = SSLConfig.GetServerConfig(true);
      // Generates the foundation certificate only when the mode is not STANDALONE_FULL, the config
      // uses HTTP and port 443 is still free.
      if (Brick.Mode != Brick.ReviewerMode.STANDALONE_FULL
        && config.UseHttp
        && !Common.Utils.IsPortAlreadyTaken(443))
      {
        SSLConfig.GenerateSSCForFoundation(config);
      }

      // The config is written to the registry on every build, including any changes made by the
      // generation step above.
      SSLConfig.SetConfigInRegistery(config);
      #endregion


      // Enable TLS 1.2 and TLS 1.3
      try
      {
        // Sets process-wide outgoing protocols. If the platform rejects the value, the exception
        // is ignored and the previous setting stays.
        System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
      }
      catch
      {
      }

      _rootPath = rootPath;
      // A host built here replaces any earlier one, so the previous fallback timer is stopped
      // before it can fire against the new host.
      if (_t != null)
      {
        _t.Stop();
        _t.Dispose();
      }

      ushort port = Common.Utils.ReadPortFromRegistryKey(@"Software\Zallanex-Electric\Reviewer settings", "ServerPort");
      try
      {
        var protocol = Common.Utils.ReadProtocolFromRegistryKey(@"Software\Zallanex-Electric\Reviewer settings", "Protocol");
        // An empty protocol is treated like a read failure: no shortcut is written and startup
        // goes on.
        if (string.IsNullOrWhiteSpace(protocol))
          throw new ArgumentNullException("protocol is null");
        Common.Utils.CreateShortcutFileWithNewUrl(protocol.ToLowerInvariant(), port);
      }
      catch (Exception ex)
      {
        Common.Utils.WriteToWindowsEventLog("An issue has occurred while creating the new shortcut. Issue:" + ex.Message);
      }

      // Subscribes on every build. Each rebuild path unsubscribes first, so one event never
      // triggers more than one handler.
      WebHostEvent.Event += MainWebHostEvent;

      _host = WebHost.CreateDefaultBuilder()
          .ConfigureLogging((context, logging) =>
          {
            logging.ClearProviders();
            logging.AddSerilog();
          })
          .UseKestrel(c =>
          {
            // With no minimum data rate, slow clients and long uploads or downloads are not cut
            // off for low throughput.
            c.Limits.MinResponseDataRate = null;
            c.Limits.KeepAliveTimeout = TimeSpan.FromMinutes(10);
            c.Limits.RequestHeadersTimeout = TimeSpan.FromMinutes(2);
            c.Limits.MinRequestBodyDataRate = null;

            // Configure HTTPS with TLS 1.3 support
            c.ConfigureHttpsDefaults(opt =>
            {
              // Enable TLS 1.2 and TLS 1.3
              opt.SslProtocols = SslProtocols.Tls12 | SslProtocols.Tls13;
            });

            // Only the first HTTPS binding is used, and First throws if there is none. Once an
            // endpoint is added with Listen, Kestrel binds the endpoints configured here in place
            // of the URLs given to UseUrls.
            if (config.UseHttps)
            {
              var thumbprint = config.HttpsBindings.First().CertificateThumbprint;
              X509Certificate2 cert = null;
              // A failed store lookup gives the same result as an empty thumbprint and falls
              // through to the .pfx path below.
              if (!string.IsNullOrEmpty(thumbprint))
              {
                try
                {
                  cert = Common.Utils.GetHttpsCertificateFromStore(thumbprint);
                }  
                catch(Exception e)
                {
                  cert = null;
                }
              }

              if (cert != null)
              {
                c.Listen(IPAddress.Any, config.HttpsBindings.First().Port, listenOptions =>
                {
                  listenOptions.UseHttps(cert, httpsOptions =>
                  {
                    // Restrict to TLS 1.2 and TLS 1.3 to avoid using any outdated TLS versions
                    httpsOptions.SslProtocols = SslProtocols.Tls12 | SslProtocols.Tls13;
                  });
                });
              }
              else
              {
                // check if cert is gend:
                var certName = config.HttpsBindings.First().CertificateName;
                // The certificate name is read again after generation, because generation is
                // expected to fill it into the binding.
                if (string.IsNullOrEmpty(certName))
                {
                  SSLConfig.GenerateSSCForFoundation(config);
                  certName = config.HttpsBindings.First().CertificateName;
                }
                else if (!File.Exists(AppDomain.CurrentDomain.BaseDirectory + CertificateTools.SanitizeFileName(certName) + ".pfx"))
                {
                  // A name without its .pfx file in the base directory triggers regeneration. If
                  // the file is still missing, a self-signed certificate is made under that name.
                  SSLConfig.GenerateSSCForFoundation(config);
                  certName = config.HttpsBindings.First().CertificateName;
                  if (!File.Exists(AppDomain.CurrentDomain.BaseDirectory + CertificateTools.SanitizeFileName(certName) + ".pfx"))
                  {
                    SSLConfig.GenSelfSignedCert(certName);
                  }
                }
                c.Listen(IPAddress.Any, config.HttpsBindings.First().Port, listenOptions =>
                {
                  // The .pfx path is built with the same base directory and sanitized name as the
                  // existence checks, and is opened with an empty password.
                  listenOptions.UseHttps(AppDomain.CurrentDomain.BaseDirectory + CertificateTools.SanitizeFileName(certName) + ".pfx", "", httpsOptions =>
                  {
                    // Restrict to TLS 1.2 and TLS 1.3 to avoid using any outdated TLS versions
                    httpsOptions.SslProtocols = SslProtocols.Tls12 | SslProtocols.Tls13;
                  });
                });
              }
            }
          })
          .UseSetting("fromEPM", "0")
          .UseContentRoot(rootPath)
          .UseUrls(config.Urls)
          .UseStartup<Startup>()
          .ConfigureKestrel((context, options) =>
          {
            // Responses omit the Kestrel Server header.
            options.AddServerHeader = false;
          })
          .Build();


      return _host;
    }

    /// <summary>
    /// EventUpdate starts the existing host again without rebuilding it. Any unlisted event type
    /// disposes the host with no replacement.
    /// </summary>
    private static async void MainWebHostEvent(object sender, EventArgs e)
    {
      if (e is WebHostEventArgs eventArgs)
      {
        switch (eventArgs.Type)
        {
          case WebHostEventEnum.Restart:
            await Restart().ConfigureAwait(false);
            break;
          case WebHostEventEnum.EventUpdate:
            await _host.StartAsync().ConfigureAwait(false);
            break;
          case WebHostEventEnum.RestartWithServerConfig:
            await RestartWithServerConfig().ConfigureAwait(false);
            break;
          default:
            _host.Dispose();
            break;
        }
      }
    }

    public static async Task Restart()
    {
      // The 2 s delay lets the request that raised the event finish first; the inner task of the
      // async lambda is unwrapped and awaited, so Restart completes once the new host is up and
      // its failures reach the caller.
      await Task.Delay(2000).ContinueWith(async (task) =>
      {
        // Unsubscribing here matters because BuildWebHost subscribes again. Without it, each
        // restart would add one more handler.
        WebHostEvent.Event -= MainWebHostEvent;
        await _host.StopAsync().ConfigureAwait(false);
        _host.Dispose();
        // Rebuilding resets RevokedTokens, Sessions, CurrentSignAuthSessions and MigrationStatus
        // to new empty instances.
        _host = BuildWebHost(_rootPath, InterThreadService);
        await _host.StartAsync().ConfigureAwait(false);

      }).Unwrap().ConfigureAwait(false);
    }

    private static async Task RestartWithServerConfig()
    {
      await Task.Delay(2000).ContinueWith(async (task) =>
      {
        WebHostEvent.Event -= MainWebHostEvent;
        await _host.StopAsync().ConfigureAwait(false);
        _host.Dispose();
        // The config is switched between stopping the old host and building the new one, so the
        // new host binds with the switched settings.
        SSLConfig.SwitchServerConfig();
        _host = BuildWebHost(_rootPath, InterThreadService);
        await _host.StartAsync().ConfigureAwait(false);
        // The timer is created after BuildWebHost has disposed the old one. At 120000 ms, that is
        // 2 minutes, it fires repeatedly until the check below rebuilds the host.
        _t = new System.Timers.Timer();
        _t.Interval = 120000;
        _t.Elapsed += OnTimedEvent;
        _t.Enabled = true;

      }).Unwrap().ConfigureAwait(false);
    }

    /// <summary>
    /// While IsOldConfig is false, nothing changes and the timer keeps firing every 2 minutes. When
    /// it is true, the rebuild disposes _t, which ends the polling.
    /// </summary>
    private static async void OnTimedEvent(Object source, ElapsedEventArgs e)
    {
      if (SSLConfig.IsOldConfig())
      {
        WebHostEvent.Event -= MainWebHostEvent;
        var t = _host.Services.GetService(typeof(ITranslations)) as ITranslations;
        var syslogService = _host.Services.GetService(typeof(ISyslogService)) as ISyslogService;
        // Marks the log entry as auditor-relevant only when the licensed feature list includes the
        // auditor add-on.
        var auditor = Brick.Features != null && Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon);

        // Both services come from the host about to be stopped. The syslog entry is skipped if
        // either one is not registered.
        if (syslogService != null && t != null)
        {
          await syslogService.AddUserLog(null, null, ElasticUserHistoryType.Error, "Error", t.Translate(TranslationKey.UnableToRestartReviewerWebServer_Error157, "none"), auditor);
        }

        await _host.StopAsync().ConfigureAwait(false);
        // The host is stopped but not disposed here before its replacement is built.
        SSLConfig.SwitchServerConfig();
        _host = BuildWebHost(_rootPath, InterThreadService);
        await _host.StartAsync().ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Returns true only when the timestamp of the file's first Authenticode signature, in UTC
    /// ticks, equals tick exactly. A mismatch logs Error 23.1. Any exception, such as a file with
    /// no signature or no timestamp, logs Error 23.3 instead. Both failures are written to Serilog
    /// and to the Windows Application event log and return false.
    /// </summary>
    private static bool CheckTimestampSignature(string path, long tick)
    {
      var fi = new AuthenticodeExaminer.FileInspector(path);
      try
      {
        var fileSignatureExpiry = fi.GetSignatures().First().TimestampSignatures.First().TimestampDateTime;
        // Value throws when the timestamp is null, and the catch below turns that into the 23.3
        // result.
        var fileSignatureExpiryUTC = fileSignatureExpiry.Value.UtcDateTime;
        if (fileSignatureExpiryUTC.Ticks == tick)
        {
          return true;
        }

        using (var evtLog = new System.Diagnostics.EventLog("Application"))
        {
          Serilog.Log.Logger.Error("Unable to start Reviewer API Service : Error 23.1 " + path);
          evtLog.Source = "Application";
          evtLog.WriteEntry("Unable to start Reviewer API Service : Error 23.1 " + path,
            System.Diagnostics.EventLogEntryType.Error, 23, 1);
        }
        return false;
      }
      catch
      {
        using (var evtLog = new System.Diagnostics.EventLog("Application"))
        {
          Serilog.Log.Logger.Error("Unable to start Reviewer API Service : Error 23.3 " + path);
          evtLog.Source = "Application";
          evtLog.WriteEntry("Unable to start Reviewer API Service : Error 23.3 " + path,
            System.Diagnostics.EventLogEntryType.Error, 23, 1);
        }
        return false;
      }
    }
  }
}
