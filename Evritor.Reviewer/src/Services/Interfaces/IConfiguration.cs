/*
 * Read-only settings: point limit, archive and reject paths, port, converter license key,
 * interface version and debug flag, API root, certificate path and root folder.
 */
namespace Evritor.Reviewer.Services.Interfaces
{
    public interface IConfiguration
    {
        public int MaxPoints { get; }
        public string ArchivePath { get; }
        public string RejectPath { get; }
        public string EnterpriseHttpPort { get; }
        public string PdfConverterLicenseKey { get; }
        public string UserInterfaceVersion { get; }
        public bool UserInterfaceDebug { get; }
        public string ApiRootPath { get; }
        public string SSLCertificatesPath { get; }
        public string RootFolder { get; }
    }
}
