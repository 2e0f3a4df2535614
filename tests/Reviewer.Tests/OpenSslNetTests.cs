using System.Security.Cryptography.X509Certificates;
using OpenSSL.Net;
using Xunit;

namespace Reviewer.Tests;

public class OpenSslNetTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance per test, so each test has its own folder, and Dispose removes
    /// it.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("reviewer-ssl-").FullName;

    [Fact]
    public void ServerCertificateIsIssuedByTheGeneratedRootForItsNameAndLocalhost()
    {
        var model = new CSRModel
        {
            RootName = "ReviewerRootCA",
            Organization = "Evritor",
            CommonName = "reviewer.test",
            ChallangePassword = "root pw",
            AppPath = _folder
        };
        var root = new RootCertificate(model);
        // Two years of validity. The asserts allow 729 to 732 days for leap years and the time the
        // test takes.
        root.SetSSLCertValidity(2);

        Assert.True(root.GenerateRootKeyAndCertificat());
        Assert.True(root.GenerateCertificate());

        // Read back the way the web service's SSL controller reads it.
        using var certificate = X509CertificateLoader.LoadPkcs12FromFile(Path.Combine(model.CertPath, "reviewer.test.pfx"), "");
        Assert.True(certificate.HasPrivateKey);
        Assert.Equal("reviewer.test", certificate.Subject.GetCNFromSubject());
        Assert.Equal("ReviewerRootCA", certificate.Issuer.GetCNFromSubject());
        var names = certificate.Extensions.OfType<X509SubjectAlternativeNameExtension>().Single().EnumerateDnsNames();
        // The DNS names come in this order: the common name first, then localhost.
        Assert.Equal(new[] { "reviewer.test", "localhost" }, names);
        Assert.InRange((certificate.NotAfter - DateTime.Now).TotalDays, 729, 732);
        Assert.InRange((root.GetCertificateExpiration() - DateTime.Now).TotalDays, 729, 732);
    }

    public void Dispose()
    {
        Directory.Delete(_folder, true);
    }
}
