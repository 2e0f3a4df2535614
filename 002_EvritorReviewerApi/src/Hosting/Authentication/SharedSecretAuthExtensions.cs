using System;
using System.IO;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Evritor.Reviewer.Api.Extensions;
using Evritor.Reviewer.Common;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Win32;
using Serilog;

namespace Evritor.Reviewer.Api.Hosting.Authentication
{
  /// <summary>
  /// The "SharedSecret" scheme: the data-collection service on the same machine sends
  /// "Authorization: SharedSecret &lt;hex&gt;", the lower-case hex SHA-256 of the machine id that both
  /// services read alike.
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
  /// Accepts a request whose Authorization header carries the shared secret; without the header
  /// the scheme gives no result, so the Bearer scheme can still authenticate the request.
  /// </summary>
  public class SharedSecretAuthHandler : AuthenticationHandler<AuthenticationSchemeOptions>
  {
    public SharedSecretAuthHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder)
      : base(options, logger, encoder)
    {
    }

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
      string header = Request.Headers["Authorization"];
      if (string.IsNullOrEmpty(header) || !header.StartsWith(SharedSecretAuthExtensions.SchemeName + " ", StringComparison.OrdinalIgnoreCase))
      {
        return Task.FromResult(AuthenticateResult.NoResult());
      }

      var secret = header.Substring(SharedSecretAuthExtensions.SchemeName.Length + 1).Trim();
      var expected = CryptoExtensions.Sha256(SharedSecretAuthExtensions.UniqueId);
      if (!CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(secret.ToLowerInvariant()), Encoding.ASCII.GetBytes(expected)))
      {
        return Task.FromResult(AuthenticateResult.Fail("Invalid shared secret"));
      }

      // The service pushes the files it collects to api/imports/single, which asks for the import
      // permission.
      var identity = new ClaimsIdentity(new[]
      {
        new Claim(ClaimTypes.Name, SharedSecretAuthExtensions.ServiceUserName),
        new Claim(ClaimTypes.Role, BuiltInPermissions.CanManualImport)
      }, Scheme.Name);
      return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), Scheme.Name)));
    }
  }
}
