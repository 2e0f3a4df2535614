/*
 * Declares SSL certificate management: listing entries, reading the certificate bound to a port,
 * and binding one by thumbprint. It also covers creating a self-signed certificate, deleting by
 * thumbprint, uploading a password-protected file, and checking whether a TCP port is free.
 */
using ReviewerServices.Data.Models;
using ReviewerServices.Data.Models.ViewModels;
using Microsoft.AspNetCore.Http;
using Task = System.Threading.Tasks.Task;
using Evritor.Reviewer.Domain;
using SSLConfigModel = Evritor.Reviewer.Domain.SSLConfigModel;

namespace Evritor.Reviewer.Services.Interfaces
{
    public interface ISSLConfig
    {
        public List<SSLConfigModel> GetAll();
        public string GetBindedCertificate(int port);
        public void SetBindedCertificate(string certificateThumbprint, int port);
        public void CreateSelfSignedCertificate(string name);
        public void DelCertificate(string certificateThumbprint);
        public Task<string> UploadCertificate(IFormFile file, string password);
        public bool IsTcpIpPortFree(int port);
    }
}
