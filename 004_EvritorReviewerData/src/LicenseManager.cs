using Evritor.Reviewer.Data.Interfaces;
using NextGen.LicenseManager.Api.Models;
using NextGen.LicenseManager.Api.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Data
{
    using Brick = NextGen.LicenseManager.Api.Services.Brick;
    public class LicenseManager : ILicense
    {
        /// <summary>
        /// Both members pass straight through to the static Brick, so every instance reports the
        /// same features and mode.
        /// </summary>
        public List<FeatureModel> Features()
        {
            return Brick.Features;
        }

        public async Task<Brick.ReviewerMode> GetMode()
        {
            return await Brick.GetMode();
        }
    }
}
