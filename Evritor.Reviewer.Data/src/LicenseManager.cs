/*
 * Passes the licensing library's feature list and reviewer mode through ILicense. It holds no
 * state of its own.
 */
using Evritor.Reviewer.Data.Interfaces;
using NextGen.LicenseManager.Api.Models;
using NextGen.LicenseManager.Api.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Data
{
    public class LicenseManager : ILicense
    {
        public List<FeatureModel> Features()
        {
            return NextGen.LicenseManager.Api.Services.Brick.Features;
        }

        public async Task<NextGen.LicenseManager.Api.Services.Brick.ReviewerMode> GetMode()
        {
            // Awaits the library's asynchronous mode lookup and returns its result unchanged.
            return await NextGen.LicenseManager.Api.Services.Brick.GetMode();
        }
    }
}
