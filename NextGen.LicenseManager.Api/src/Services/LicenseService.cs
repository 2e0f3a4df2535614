/*
 * Wraps the licensing client singleton Softwares.Instance.Activation to read, activate, deactivate
 * and refresh the license, online or offline, and turns its state into LicenseModel and
 * CertificateModel results with string status codes rather than letting most client exceptions
 * escape. Persistent state lives in files under the machine-wide application data folder
 * Talvevan/License, which the constructor creates: License.txt holds the last saved activation
 * code and RegFile.xml holds the user's registration fields. The offline flows combine the
 * registration file with a token from the client into a JSON certificate, so SaveRegistrationFile
 * must have stored valid data first or they return REG_DATA_FAIL. Successful activations and built
 * request certificates save the activation code, which GetLicense reports and ActivateLicense
 * compares to detect a reactivation.
 */
using Newtonsoft.Json;
using NextGen.LicenseManager.Api.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Xml;
using Zentitle.Licensing.Client;
using Zentitle.Licensing.Client.Api;
using Zentitle.Licensing.Client.Exceptions;
using Serilog;

namespace NextGen.LicenseManager.Api.Services
{
    public class LicenseService : Interfaces.ILicenseService
    {
        #region properties
        private string _computerId;

        /// <summary>
        /// Rebuilt on every read from the common application data folder and ends with a directory
        /// separator, so a file name can be appended to it directly.
        /// </summary>
        public string WorkPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Talvevan", "License") + Path.DirectorySeparatorChar; }
        }

        /// <summary>
        /// Destination of the one-time move in the constructor.
        /// </summary>
        private string ProxySettingsFile
        {
            get { return Path.Combine(this.WorkPath, "proxysettings.json"); }
        }

        /// <summary>
        /// Plain-text file holding only the last saved activation code; SaveActivationCode writes
        /// it and GetActivationCode reads it.
        /// </summary>
        public string LicenseFilePath
        {
            get { return Path.Combine(this.WorkPath, "License.txt"); }
        }

        /// <summary>
        /// XML file with a clientinfo root holding the registration fields; SaveRegistrationFile
        /// writes it, GetRegData and GetRegistrationData read it.
        /// </summary>
        public string RegFilePath
        {
            get { return Path.Combine(this.WorkPath, "RegFile.xml"); }
        }

        #endregion

        /// <summary>
        /// Creates the Talvevan folder and its License subfolder, moves a proxysettings.json from
        /// the current working directory into the license folder, then deletes old log files there.
        /// </summary>
        public LicenseService()
        {
            // Ensure that the data file path exists
            if (!Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Talvevan")))
            {
                Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Talvevan"));
            }

            if (!Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Talvevan", "License")))
            {
                Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Talvevan", "License"));
            }

            // Relative path, so this looks in the process's current working directory, not in
            // WorkPath.
            if(File.Exists("proxysettings.json"))
            {
                // File.Move throws when the destination already exists, so this step expects no
                // proxysettings.json to be in the license folder yet.
                File.Move("proxysettings.json", this.ProxySettingsFile);
            }

            // Runs after the folders are created, because DirectoryInfo.GetFiles throws on a
            // folder that does not exist.
            RemoveLogFiles(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Talvevan", "License"));
        }

        /// <summary>
        /// Builds a snapshot of the client's current activation; LicenseLoaded, LicenseActive and
        /// LicenseStatus all come from the same Active check, so an active state gives true, true
        /// and 1, and any other state gives false, false and 0.
        /// </summary>
        public LicenseModel GetLicense()
        {
            var licence = new LicenseModel();
            var active = Softwares.Instance.Activation.State == Zentitle.Licensing.Client.ActivationState.Active;
            var zentitle2Features = Softwares.Instance.Activation.Info.Features;
            var info = Softwares.Instance.Activation.Info;
            licence.LicenseLoaded = active;
            licence.LicenseActive = active;
            licence.LicenseStatus = active ? 1 : 0;
            // The client's state name is passed through as text, so callers see whatever the enum
            // value is called.
            licence.LicenseStatusDescription = Softwares.Instance.Activation.State.ToString();
            licence.LicenseWasActivatedOnline = Softwares.Instance.Activation.Info.Mode == Zentitle.Licensing.Client.Api.ActivationMode.OnlineLicense;
            // Read from License.txt rather than the client, so it is the last code this service
            // saved, even when the license is no longer active.
            licence.ActivationCode = this.GetActivationCode();

            if (licence.LicenseLoaded)
            {
                // LicenseActive is true on this branch, so each feature's Status follows only its
                // own Active flag.
                licence.Features = Zentitle2ToFeatureModel(zentitle2Features, licence.LicenseActive);

                licence.Code = info.Entitlement.Id;
                licence.ComputerId = info.SeatId;
            }
            else
            {
                // An inactive license gets the fixed list of five feature codes and a blank
                // computer id instead of the client's data.
                this.CreateDefaultLicense(licence);
            }

            return licence;
        }

        /// <summary>
        /// Clears and refills license.Features, so the list must already exist on a new
        /// LicenseModel; Status is left at FeatureModel's default for each entry, and the five
        /// codes are the ones CreateOrderCode looks up.
        /// </summary>
        private void CreateDefaultLicense(LicenseModel license)
        {
            license.Features.Clear();
            license.Features.Add(new FeatureModel() { Code = "AP" });
            license.Features.Add(new FeatureModel() { Code = "ET" });
            license.Features.Add(new FeatureModel() { Code = "FO" });
            license.Features.Add(new FeatureModel() { Code = "RP" });
            license.Features.Add(new FeatureModel() { Code = "UA" });

            // Set to an empty string, not null.
            license.ComputerId = "";
        }

        /// <summary>
        /// Fills the caller's request in place and returns the same object; when the registration
        /// data fails validation only Error and ErrorMessage are set and no order code is built.
        /// </summary>
        public EmailRequestModel CreateEmailRequest(EmailRequestModel request)
        {
            var userData = this.GetRegistrationData();

            if (!this.ValidateUserData(userData))
            {
                request.Error = true;
                request.ErrorMessage = "User registration data invalid.";
                return request;
            }

            request.FirstName = userData.FirstName;
            request.LastName = userData.LastName;
            request.Company = userData.Company;
            request.Email = userData.Email;
            request.Comments = userData.Comments;

            // Must come after the copy above, because CreateOrderCode splits request.Email, which
            // now holds the registered address.
            request.OrderCode = this.CreateOrderCode(request);

            return request;
        }

        /// <summary>
        /// Builds a slash-separated order code from the current license and the features the user
        /// asked for; each slot holds a feature code or the XX placeholder, and the user and domain
        /// parts of the email are embedded as their own slots.
        /// </summary>
        private string CreateOrderCode(EmailRequestModel emailRequest)
        {
            // Get current license
            var license = this.GetLicense();
            // First throws InvalidOperationException when no element matches, so the current
            // license must contain all five codes, with ET and FO flagged IsEditionFeature.
            var currentETEStatus = license.Features.First(f => f.IsEditionFeature && f.Code == "ET").Status;
            var currentFOStatus = license.Features.First(f => f.IsEditionFeature && f.Code == "FO").Status;
            var currentAPStatus = license.Features.First(f => f.Code == "AP").Status;
            var currentRPStatus = license.Features.First(f => f.Code == "RP").Status;
            var currentUAStatus = license.Features.First(f => f.Code == "UA").Status;

            // Check licensed features against interested features
            var features = emailRequest.Features;
            // The same requirement applies to the caller's emailRequest.Features, and a null list
            // makes these calls throw.
            var newETEStatus = features.First(f => f.IsEditionFeature && f.Code == "ET").Status;
            var newFOStatus = features.First(f => f.IsEditionFeature && f.Code == "FO").Status;
            var newAPStatus = features.First(f => f.Code == "AP").Status;
            var newRPStatus = features.First(f => f.Code == "RP").Status;
            var newUAStatus = features.First(f => f.Code == "UA").Status;

            // Split email into user and domain at the @ sign
            var firstHalf = emailRequest.Email.Substring(0, emailRequest.Email.IndexOf('@'));
            var secondHalf = emailRequest.Email.Substring(emailRequest.Email.IndexOf('@')+1);

            string result = "";

            if (!currentFOStatus && !currentETEStatus)
            {
                result += "REVIEWER";
                result += (newETEStatus) ? "/ET" : "/XX";
                result += "/XX";
                result += (newAPStatus) ? "/AP" : "/XX";
                result += (newRPStatus) ? "/RP" : "/XX";
                result += "/XX";
                result += "/XX";
                result += (newUAStatus) ? "/UA" : "/XX";
                result += "/" + firstHalf;
                result += "/" + secondHalf;
                result += "/XX";
            }
            else    // There is a Feature license found.
            {
                // An edition feature is licensed: the REVIEWERUPG code lists the current edition
                // (ET when licensed, otherwise FO) and current add-ons, then FTE only when ET is
                // not licensed, then the requested add-ons, the email parts and the license code.
                result += "REVIEWERUPG";
                result += (currentETEStatus) ? "/ET" : "/FO" ;
                result += "/XX";
                result += "/XX";
                result += (currentAPStatus) ? "/AP" : "/XX";
                result += (currentRPStatus) ? "/RP" : "/XX";
                result += "/XX";
                result += "/XX";
                result += (currentUAStatus) ? "/UA" : "/XX";
                result += "/XX";
                result += (!currentETEStatus) ? "/FTE" : "/XXX";
                result += "/XX";
                result += "/XX";
                result += (newAPStatus) ? "/AP" : "/XX";
                result += (newRPStatus) ? "/RP" : "/XX";
                result += "/XX";
                result += "/XX";
                result += (newUAStatus) ? "/UA" : "/XX";
                result += "/" + firstHalf;
                result += "/" + secondHalf;
                result += "/XX";
                // For a license without ET this slot is empty, leaving a trailing slash, so the
                // number of slots is the same whichever edition is licensed.
                result += "/" + (currentETEStatus ? emailRequest.LicenseCode: string.Empty);
            }

            return result;
        }
        
        /// <summary>
        /// Online activation. The model starts with Error true; ErrorStatus becomes ACT_OK on
        /// success or a status code or server text on failure, and the client exceptions below are
        /// caught so callers read the outcome from the model.
        /// </summary>
        public async Task<LicenseModel> ActivateLicense(string activationCode)
        {
            LicenseModel license = new LicenseModel() { ActivationCode = activationCode, Error = true };

            // Check that license is not loaded
            if (Softwares.Instance.Activation.State == Zentitle.Licensing.Client.ActivationState.Active)
            {
                if (Softwares.Instance.Activation.Info.Mode == Zentitle.Licensing.Client.Api.ActivationMode.OfflineLicense)
                {
                    license.ErrorStatus = "ONLINE_OFFLINE_ERROR";
                    return license;
                }
            }

            // Test for reactivate same license
            if (Softwares.Instance.Activation.State == Zentitle.Licensing.Client.ActivationState.Active && activationCode == this.GetActivationCode())
            {
                // licence is active and activation code is the same

                await Softwares.Instance.Activation.PullRemoteState();
                license = this.GetLicense();
                license.Error = false;
                license.ErrorStatus = "ACT_OK";
                return license;
            }
            else
            {
                try
                {
                    license.ErrorStatus = string.Empty;
                    await Softwares.Instance.Activation.ActivateWithCode(activationCode);
                    license.Error = false;
                    license.ErrorStatus = "ACT_OK";
                }
                catch (LicensingApiException<Zentitle.Licensing.Client.Api.ApiError> e)
                {
                    // Two server error codes map to this API's own status strings; any other
                    // server error passes the server's Details text through as the status.
                    if (e.Result.ErrorCode == "entitlement.no.seats.available")
                    {
                        license.ErrorStatus = "NO_SEATS_AVAILABLE";
                    }
                    else if (e.Result.ErrorCode == "entitlement.seat.activated.with.different.method")
                    {
                        // Software was previously deactivated offline, and the token has not been imported.
                        license.ErrorStatus = "UNIMPORTED_OFFLINE_TOKEN";
                    }
                    else
                    {
                        license.ErrorStatus = e.Result.Details;
                    }
                }
                catch (IllegalActivationOperationException operationException)
                {
                    // Client-side rejections of the operation report the exception message as the
                    // status.
                    license.ErrorStatus = operationException.Message;
                }
                catch
                {
                    // Any other exception becomes the generic ACT_FAIL.
                    license.ErrorStatus = "ACT_FAIL";
                }
                finally
                {
                    // Runs after success and after each catch; only when activation succeeded is
                    // the model replaced by a fresh GetLicense snapshot and the code saved to
                    // License.txt for later reactivation checks.
                    if (!license.Error)
                    {
                        license = this.GetLicense();
                        this.SaveActivationCode(activationCode);
                    }
                }
            }

            return license;
        }

        /// <summary>
        /// Only online activations are deactivated here; an offline activation gets
        /// ONLINE_OFFLINE_ERROR and must use CreateDeactivationCertificate. Exceptions from the
        /// client calls are not caught and reach the caller.
        /// </summary>
        public async Task<LicenseModel> DeactivateLicense()
        {
            if (Softwares.Instance.Activation.Info.Mode == Zentitle.Licensing.Client.Api.ActivationMode.OnlineLicense)
            {
                await Softwares.Instance.Activation.Deactivate();
                // Awaited before GetLicense so the returned snapshot is read after the client
                // reloads its state.
                await Softwares.Instance.Refresh();

                return this.GetLicense();
            }
            else
            {
                return new LicenseModel() { Error = true, ErrorStatus = "ONLINE_OFFLINE_ERROR" };
            }
        }

        /// <summary>
        /// First offline activation step: packs the registration data and an offline activation
        /// request token for the given code into JSON in Certificate, or sets Error with a status
        /// code in ErrorMessage.
        /// </summary>
        public async Task<CertificateModel> CreateActivationCertificate(string activationCode)
        {
            var certificate = new CertificateModel();
            var activationModel = new ActivationModel();

            // Check that license is not loaded
            if (Softwares.Instance.Activation.State == Zentitle.Licensing.Client.ActivationState.Active)
            {
                if (Softwares.Instance.Activation.Info.Mode == Zentitle.Licensing.Client.Api.ActivationMode.OnlineLicense)
                {
                    certificate.Error = true;
                    certificate.ErrorMessage = "ONLINE_OFFLINE_ERROR";
                    return certificate;
                }
            }

            try
            {
                var registrationData = this.GetRegistrationData();
                // Returning here still runs the finally block, but Error is already true, so the
                // activation code is not saved.
                if (!this.ValidateUserData(registrationData))
                {
                    certificate.Error = true;
                    certificate.ErrorMessage = "REG_DATA_FAIL";
                    return certificate;
                }

                activationModel.FirstName = registrationData.FirstName;
                activationModel.LastName = registrationData.LastName;
                activationModel.Company = registrationData.Company;
                activationModel.Email = registrationData.Email;
                activationModel.Comments = registrationData.Comments;

                // The token comes from the client for this code; an exception from this call or
                // from serialization is reported as ACT_CERT_FAIL.
                activationModel.Token = await Softwares.Instance.Activation.GenerateOfflineActivationRequestToken(activationCode);

                certificate.Certificate = JsonConvert.SerializeObject(activationModel);
            }
            catch (Exception)
            {
                certificate.Error = true;
                certificate.ErrorMessage = "ACT_CERT_FAIL";
            }
            finally
            {
                // The code is saved as soon as the request certificate is built, before any
                // certificate is imported, so GetLicense reports it from then on.
                if (!certificate.Error)
                {
                    this.SaveActivationCode(activationCode);
                }
            }

            return certificate;
        }

        /// <summary>
        /// Same JSON shape as the activation certificate, but Token is the current activation's
        /// Info.Id and no activation state is checked; nothing is awaited, so the method completes
        /// synchronously.
        /// </summary>
        public async Task<CertificateModel> CreateRefreshCertificate(string activationCode)
        {
            var certificate = new CertificateModel();
            var activationModel = new ActivationModel();

            try
            {
                var registrationData = this.GetRegistrationData();
                if (!this.ValidateUserData(registrationData))
                {
                    certificate.Error = true;
                    certificate.ErrorMessage = "REG_DATA_FAIL";
                    return certificate;
                }

                activationModel.FirstName = registrationData.FirstName;
                activationModel.LastName = registrationData.LastName;
                activationModel.Company = registrationData.Company;
                activationModel.Email = registrationData.Email;
                activationModel.Comments = registrationData.Comments;
                // activationCode plays no part in the certificate; it is only saved in the finally
                // block on success.
                activationModel.Token = Softwares.Instance.Activation.Info.Id;

                certificate.Certificate = JsonConvert.SerializeObject(activationModel);
            }
            catch
            {
                certificate.Error = true;
                certificate.ErrorMessage = "ACT_CERT_FAIL";
            }
            finally
            {
                if (!certificate.Error)
                {
                    this.SaveActivationCode(activationCode);
                }
            }

            return certificate;
        }

        /// <summary>
        /// Offline deactivation only: DeactivateOffline returns the token packed with the
        /// registration data; failures report OFF_DEACT_FAIL and an online activation gets
        /// ONLINE_OFFLINE_ERROR.
        /// </summary>
        public async Task<CertificateModel> CreateDeactivationCertificate()
        {
            var certificate = new CertificateModel();

            if (Softwares.Instance.Activation.Info.Mode == Zentitle.Licensing.Client.Api.ActivationMode.OfflineLicense)
            {
                var activationModel = new ActivationModel();
                try
                {
                    var registrationData = this.GetRegistrationData();
                    if (!this.ValidateUserData(registrationData))
                    {
                        certificate.Error = true;
                        certificate.ErrorMessage = "REG_DATA_FAIL";
                        return certificate;
                    }

                    activationModel.FirstName = registrationData.FirstName;
                    activationModel.LastName = registrationData.LastName;
                    activationModel.Company = registrationData.Company;
                    activationModel.Email = registrationData.Email;
                    activationModel.Comments = registrationData.Comments;

                    // Registration data is validated before this call, so invalid data returns
                    // REG_DATA_FAIL without deactivating anything.
                    activationModel.Token = await Softwares.Instance.Activation.DeactivateOffline();

                    certificate.Certificate = JsonConvert.SerializeObject(activationModel);
                }
                catch
                {
                    certificate.Error = true;
                    certificate.ErrorMessage = "OFF_DEACT_FAIL";
                }
            }
            else
            {
                certificate.Error = true;
                certificate.ErrorMessage = "ONLINE_OFFLINE_ERROR";
            }

            return certificate;
        }

        /// <summary>
        /// On success the caller's own certificate object is returned. A server error sets only
        /// ErrorMessage to its Details and leaves Error false, so callers check both fields; any
        /// other exception, including one from a null certificate, sets Error with no message.
        /// </summary>
        public async Task<CertificateModel> ImportActivationCertificate(CertificateModel certificate)
        {
            var retVal = new CertificateModel();
            try
            {
                await Softwares.Instance.Activation.ActivateOffline(certificate.Certificate);

                retVal = certificate;
            }
            catch (LicensingApiException<Zentitle.Licensing.Client.Api.ApiError> e)
            {
                retVal.ErrorMessage = e.Result.Details;
            }
            catch
            {
                retVal.Error = true;
            }

            return retVal;
        }

        /// <summary>
        /// Same result rules as ImportActivationCertificate, with an explicit check that returns
        /// Error true for a null certificate or null text before RefreshLeaseOffline is called.
        /// </summary>
        public async Task<CertificateModel> ImportRefreshCertificate(CertificateModel certificate)
        {
            var retVal = new CertificateModel();
            if (certificate == null || certificate.Certificate == null)
            {
                retVal.Error = true;
                return retVal;
            }

            try
            {
                await Softwares.Instance.Activation.RefreshLeaseOffline(certificate.Certificate);

                retVal = certificate;
            }
            catch (LicensingApiException<Zentitle.Licensing.Client.Api.ApiError> e)
            {
                retVal.ErrorMessage = e.Result.Details;
            }
            catch
            {
                retVal.Error = true;
            }

            return retVal;
        }

        /// <summary>
        /// Every check runs and any failure makes the result false: first name, last name and
        /// company must contain non-whitespace and the email must pass EmailVerify; Comments is not
        /// checked. model must not be null.
        /// </summary>
        public bool ValidateUserData(UserDataModel model)
        {
            bool retVal = true;

            if (string.IsNullOrWhiteSpace(model.FirstName))
            {
                retVal = false;
            }

            if (string.IsNullOrWhiteSpace(model.LastName))
            {
                retVal = false;
            }

            if (string.IsNullOrWhiteSpace(model.Company))
            {
                retVal = false;
            }

            if (!EmailVerify(model.Email))
            {
                retVal = false;
            }
            
            return retVal;
        }

        /// <summary>
        /// Starts from empty strings, so a missing RegFile.xml or missing elements give blank
        /// fields that fail ValidateUserData. Children of clientinfo are matched by exact lowercase
        /// name and unknown elements are ignored.
        /// </summary>
        public UserDataModel GetRegistrationData()
        {
            var userData = new UserDataModel()
            {
                FirstName = "",
                 LastName = "",
                 Company = "",
                 Email = "",
                 Comments = ""
            };

            var xml = GetRegData();
            var info = Softwares.Instance.Activation.Info;
            if(!string.IsNullOrWhiteSpace(xml))
            {
                var xmlDoc = new XmlDocument();
                // LoadXml throws on malformed text, and SelectSingleNode returns null when the
                // root is not clientinfo, so a damaged file makes this method throw.
                xmlDoc.LoadXml(xml);

                foreach (XmlNode child in xmlDoc.SelectSingleNode("clientinfo").ChildNodes)
                {
                    switch (child.Name)
                    {
                        case "firstname":
                            // FirstChild is not guarded for these four fields, which
                            // SaveRegistrationFile refuses to store blank; comments may be empty
                            // and is guarded below.
                            userData.FirstName = child.FirstChild.Value;
                            break;
                        case "lastname":
                            userData.LastName = child.FirstChild.Value;
                            break;
                        case "company":
                            userData.Company = child.FirstChild.Value;
                            break;
                        case "email":
                            userData.Email = child.FirstChild.Value;
                            break;
                        case "comments":
                            userData.Comments = child.FirstChild == null ? string.Empty : child.FirstChild.Value;
                            break;
                    }
                }
            }

            return userData;
        }

        /// <summary>
        /// Requires first name, last name, company and email to be non-blank (the email format is
        /// not checked here, unlike ValidateUserData) and writes RegFile.xml, replacing any
        /// existing file; otherwise returns false without writing.
        /// </summary>
        public bool SaveRegistrationFile(UserDataModel userData)
        {
            var retVal = true;

            var xmlDoc = new XmlDocument();
            retVal &= !string.IsNullOrWhiteSpace(userData.FirstName);
            retVal &= !string.IsNullOrWhiteSpace(userData.LastName);
            retVal &= !string.IsNullOrWhiteSpace(userData.Company);
            retVal &= !string.IsNullOrWhiteSpace(userData.Email);

            if (retVal)
            {
                var newRegFile = this.CreateRegistrationFile(userData);
                // Exceptions from Save are not caught and reach the caller.
                newRegFile.Save(this.RegFilePath);
            }
            else
            {
                return false;
            }

            return retVal;
        }

        /// <summary>
        /// Element names and order match what GetRegistrationData and the GetRegData overload
        /// parse, so a renamed element must be renamed there too.
        /// </summary>
        private XmlDocument CreateRegistrationFile(UserDataModel userData)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement clientInfo = xmlDoc.CreateElement("clientinfo");
            xmlDoc.AppendChild(clientInfo);

            XmlElement first = xmlDoc.CreateElement("firstname");
            first.InnerText = userData.FirstName;
            clientInfo.AppendChild(first);

            XmlElement last = xmlDoc.CreateElement("lastname");
            last.InnerText = userData.LastName;
            clientInfo.AppendChild(last);

            XmlElement company = xmlDoc.CreateElement("company");
            company.InnerText = userData.Company;
            clientInfo.AppendChild(company);

            XmlElement email = xmlDoc.CreateElement("email");
            email.InnerText = userData.Email;
            clientInfo.AppendChild(email);

            XmlElement comments = xmlDoc.CreateElement("comments");
            comments.InnerText = userData.Comments;
            clientInfo.AppendChild(comments);

            return xmlDoc;
        }

        /// <summary>
        /// Returns true when the licensing host's root URL can be opened; any exception, including
        /// an HTTP error response, gives false. The stream is disposed without being read.
        /// </summary>
        public bool InternetIsAvailable()
        {
            try
            {
                using (var client = new WebClient())
                {
                    using (var stream = client.OpenRead("https://talvevan.nalpeiron.io/"))
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        private string GetBuildPlatform()
        {
            string platform = "";

            // IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, so this reports the
            // process's bitness rather than the operating system's.
            if (IntPtr.Size == 8)
            {
                platform = "x64";
            }
            else
            {
                platform = "x86";
            }

            return platform;
        }

        /// <summary>
        /// Blank codes are skipped, so a blank value never overwrites the stored code; write errors
        /// are swallowed and the save is best effort.
        /// </summary>
        private void SaveActivationCode(string activationCode)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(activationCode))
                {
                    File.WriteAllText(this.LicenseFilePath, activationCode);
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns the file contents verbatim, or an empty string when the file is missing or
        /// cannot be read; ActivateLicense compares the result with ==, so a match must be exact
        /// and case-sensitive.
        /// </summary>
        private string GetActivationCode()
        {
            try
            {
                if (File.Exists(this.LicenseFilePath))
                {
                    return File.ReadAllText(this.LicenseFilePath);
                }
            }
            catch
            {
                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads the file line by line and strips every CRLF, joining the XML into one string
        /// before parsing; AppendLine adds Environment.NewLine, so on systems where that is a bare
        /// LF the separators remain.
        /// </summary>
        private string GetRegData()
        {
            string retVal = "";
            if (File.Exists(this.RegFilePath))
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                using (StreamReader sr = new StreamReader(this.RegFilePath))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        sb.AppendLine(line);
                    }
                }

                retVal += sb.ToString().Replace("\r\n", "");
            }

            return retVal;
        }

        /// <summary>
        /// Ref-parameter form of GetRegistrationData that first resets all five outputs to empty
        /// strings, then fills them from the same clientinfo elements.
        /// </summary>
        private void GetRegData(ref string firstName, ref string lastName, ref string company, ref string email, ref string comments)
        {
            firstName = "";
            lastName = "";
            company = "";
            email = "";
            comments = "";

            string xml = this.GetRegData();

            if (!String.IsNullOrWhiteSpace(xml))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);

                foreach (XmlNode child in doc.SelectSingleNode("clientinfo").ChildNodes)
                {
                    switch (child.Name)
                    {
                        case "firstname":
                            firstName = child.FirstChild.Value;
                            break;
                        case "lastname":
                            lastName = child.FirstChild.Value;
                            break;
                        case "company":
                            company = child.FirstChild.Value;
                            break;
                        case "email":
                            email = child.FirstChild.Value;
                            break;
                        case "comments":
                            comments = child.FirstChild.Value;
                            break;
                    }
                }
            }
        }

        private bool EmailVerify(string emailAddress)
        {
            bool retVal = false;
            try
            {
                MailAddress address = new MailAddress(emailAddress);
                retVal = true;
            }
            catch
            {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Maps each client feature to a FeatureModel with Code set to its Key, keeping input
        /// order; Status is true only when Active equals 1 and the license is active, so Active 0
        /// or any other value gives false. IsEditionFeature is not set.
        /// </summary>
        public List<FeatureModel> Zentitle2ToFeatureModel(IEnumerable<Zentitle.Licensing.Client.ActivationFeature> zentitle2Features, bool licenseIsActiveStatus)
        {
            var retVal = new List<FeatureModel>();

            foreach (var feature in zentitle2Features)
            {
                var newFeature = new FeatureModel();

                newFeature.Code = feature.Key;
                newFeature.Status = feature.Active == 1 && licenseIsActiveStatus ? true : false;
                retVal.Add(newFeature);
            }

            return retVal;
        }

        /// <summary>
        /// The *.log* pattern matches any name containing .log, and the Extension filter keeps only
        /// files whose last extension starts with .log, so app.log and app.log1 are removed while
        /// app.log.bak stays.
        /// </summary>
        private void RemoveLogFiles(string logFolder)
        {
            var di = new DirectoryInfo(logFolder);
            var files = di.GetFiles("*.log*").Where(p => p.Extension.StartsWith(".log")).ToArray();

            foreach (var file in files)
            {
                try
                {
                    // Clearing attributes first lets read-only files be deleted; a failure on one
                    // file is ignored and the loop moves on, and only successful deletions are
                    // logged.
                    file.Attributes = FileAttributes.Normal;
                    File.Delete(file.FullName);
                    Log.Logger.Information("License manager removing " + file.FullName);
                }
                catch
                {
                    //Do nothing
                }
            }
        }
    }
}
