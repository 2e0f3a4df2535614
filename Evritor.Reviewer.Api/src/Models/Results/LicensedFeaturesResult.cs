/*
 * Reports licensing details and a version label. The public constructor uses the license only as a
 * null gate: Mode and Features are read from Brick, with Mode lowercased. ReviewerVersion is
 * rebuilt on every read from AppConstants.versionText and the entry assembly's version.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data.Interfaces;
using NextGen.LicenseManager.Api.Models;
using NextGen.LicenseManager.Api.Services;

namespace Evritor.Reviewer.Api.Models.Results;

public class LicensedFeaturesResult
{
    private LicensedFeaturesResult()
    {
    }

    public LicensedFeaturesResult(ILicense license)
    {
        // With a null license, Mode and Features stay null.
        if (license != null)
        {
            var mode = Brick.Mode;
            this.Mode = mode.ToString().ToLowerInvariant();
            this.Features = Brick.Features;
        }
    }

    #region Properties

    public string Mode { get; set; }

    public List<FeatureModel> Features { get; set; }

    public bool AutoLoginDefaultPassword { get; set; }

    public string ReviewerVersion
    {
        get
        {
            var version = Assembly.GetEntryAssembly().GetName().Version;
            var reviewerVersion = AppConstants.versionText;
            if (version.Build == 0)
            {
                reviewerVersion = reviewerVersion + " Local Build on " + Environment.MachineName;
            }
            else
            {
                reviewerVersion = reviewerVersion + " Build " + version.Build;
            }
            return reviewerVersion;
        }
    }

    #endregion
}
