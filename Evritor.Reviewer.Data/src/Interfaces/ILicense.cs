/*
 * Declares the two license queries the reviewer relies on, the current reviewer mode and the
 * feature list, both typed by the license manager API.
 */
using NextGen.LicenseManager.Api.Models;
using static NextGen.LicenseManager.Api.Services.Brick;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Data.Interfaces
{
    public interface ILicense
    {
        /// <summary>
        /// Asynchronous, while Features is synchronous.
        /// </summary>
        Task<ReviewerMode> GetMode();
        List<FeatureModel> Features();
    }
}
