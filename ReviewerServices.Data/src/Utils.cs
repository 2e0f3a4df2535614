/*
 * IsEnterprise is true only when Constants.LicenseMode equals the Enterprise enum member's name
 * exactly, case included.
 */
using System;
using ReviewerMode = NextGen.LicenseManager.Api.Services.Brick.ReviewerMode;

namespace ReviewerServices.Data
{
    public static class Utils
    {
        public static bool IsEnterprise()
        {
            return Constants.LicenseMode == Enum.GetName(typeof(ReviewerMode), ReviewerMode.Enterprise);
        }
    }
}
