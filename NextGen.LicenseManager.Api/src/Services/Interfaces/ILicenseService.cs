/*
 * Contract for the license operations the controller calls: online activation and deactivation,
 * offline certificate creation and import, registration data handling, license reads and an
 * internet check. Certificate operations take and return CertificateModel, while license
 * operations return LicenseModel.
 */
using NextGen.LicenseManager.Api.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zentitle.Licensing.Client;

namespace NextGen.LicenseManager.Api.Services.Interfaces
{
    public interface ILicenseService
    {
        Task<LicenseModel> ActivateLicense(string activationCode);

        Task<LicenseModel> DeactivateLicense();

        Task<CertificateModel> CreateActivationCertificate(string activationCode);

        Task<CertificateModel> CreateRefreshCertificate(string activationCode);

        Task<CertificateModel> CreateDeactivationCertificate();

        Task<CertificateModel> ImportActivationCertificate(CertificateModel certificate);

        Task<CertificateModel> ImportRefreshCertificate(CertificateModel certificate);

        bool ValidateUserData(UserDataModel model);

        UserDataModel GetRegistrationData();

        bool SaveRegistrationFile(UserDataModel userData);

        LicenseModel GetLicense();

        /// <summary>
        /// Turns the licensing client's activation features into FeatureModel entries, with the
        /// flag passing the license's active status into that conversion.
        /// </summary>
        List<FeatureModel> Zentitle2ToFeatureModel(IEnumerable<ActivationFeature> zentitle2Features, bool licenseIsActiveStatus);

        EmailRequestModel CreateEmailRequest(EmailRequestModel request);

        bool InternetIsAvailable();
    }
}
