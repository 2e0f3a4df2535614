using System;
using System.IO;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Win32;
using Serilog;

namespace Evritor.Reviewer.Api.Hosting.Authentication
{
  /// <summary>
  /// The "SharedSecret" scheme: the data-collection service sends "Authorization: SharedSecret
  /// &lt;token&gt;", the token api/service/login handed it.
  /// </summary>
  public static class SharedSecretAuthExtensions
  {
    public const string SchemeName = AppConstants.AUTHENTICATION_TYPE;

    /// <summary>
    /// The name the data-collection service acts under.
    /// </summary>
    public const string ServiceUserName = "Reviewer Client Service";

    /// <summary>
    /// The machine id: the Windows MachineGuid, elsewhere /etc/machine-id, and the machine name
    /// when neither can be read.
    /// </summary>
    public static string UniqueId { get; } = ReadMachineId();

    public static AuthenticationBuilder AddSharedSecret(this AuthenticationBuilder builder)
    {
      return builder.AddScheme<AuthenticationSchemeOptions, SharedSecretAuthHandler>(SchemeName, null);
    }

    private static string ReadMachineId()
    {
      string machineId = null;
      try
      {
        if (OperatingSystem.IsWindows())
        {
          using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
          {
            machineId = key?.GetValue("MachineGuid") as string;
          }
        }
        else if (File.Exists("/etc/machine-id"))
        {
          machineId = File.ReadAllText("/etc/machine-id").Trim();
        }
      }
      catch (Exception e)
      {
        Log.Logger.Warning("Unable to read the machine id: " + e.Message);
      }

      return string.IsNullOrEmpty(machineId) ? Environment.MachineName : machineId;
    }
  }

  /// <summary>
  /// Accepts a request whose Authorization header carries the token of an authorised service
  /// user; without the header the scheme gives no result, so the Bearer scheme can still
  /// authenticate the request.
  /// </summary>
  public class SharedSecretAuthHandler : AuthenticationHandler<AuthenticationSchemeOptions>
  {
    private readonly IServiceUser _serviceUser;

    public SharedSecretAuthHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder, IServiceUser serviceUser)
      : base(options, logger, encoder)
    {
      _serviceUser = serviceUser;
    }

    protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
    {
      string header = Request.Headers["Authorization"];
      if (string.IsNullOrEmpty(header) || !header.StartsWith(SharedSecretAuthExtensions.SchemeName + " ", StringComparison.OrdinalIgnoreCase))
      {
        return AuthenticateResult.NoResult();
      }

      var serviceUser = await _serviceUser.GetServiceUserByToken(header.Substring(SharedSecretAuthExtensions.SchemeName.Length + 1).Trim()).ConfigureAwait(false);
      if (serviceUser == null || !serviceUser.Authorized)
      {
        return AuthenticateResult.Fail("Invalid service token");
      }

      // The hubs and Printing know the service by its UId; it pushes the files it collects to
      // api/imports/single, which asks for the import permission.
      var identity = new ClaimsIdentity(new[]
      {
        new Claim(ClaimTypes.NameIdentifier, serviceUser.UId),
        new Claim(ClaimTypes.Name, SharedSecretAuthExtensions.ServiceUserName),
        new Claim(ClaimTypes.Role, BuiltInPermissions.CanManualImport)
      }, Scheme.Name);
      return AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), Scheme.Name));
    }
  }
}
