/*
 * Process-wide mutable strings; LicenseMode is the value Utils.IsEnterprise compares against.
 */
using ReviewerServices.Data.Models;
using System;

namespace ReviewerServices.Data
{
    public static class Constants
    {
        public static string LicenseMode = "unknow";
        public static string CanceledQueryId = String.Empty;
    }
}
