using System.Threading.Tasks;

namespace ReviewerServices.PushServices
{
    /// <summary>
    /// Sends one collected file to the web service's import route.
    /// </summary>
    public interface IHttpUploadService
    {
        /// <summary>
        /// Returns the web service's answer; throws ReviewerNotRunningException when the web
        /// service cannot take the file now and PushServicesException when it refuses the file.
        /// </summary>
        Task<string> UploadAsync(string filePath, string userId, bool useCustomValidatorHandler = true);
    }
}
