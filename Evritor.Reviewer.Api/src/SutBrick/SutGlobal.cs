using Evritor.Reviewer.Common;
using Evritor.Reviewer.Domain;
using JaldeMex.SutBrick;
using JaldeMex.SutContracts;
using Serilog;
using System;

namespace SutBrick
{
    //
    // Summary:
    //     - Used as a public place to hold global variables related to the core system given
    //     to every brick
    //     
    public static class SutGlobal
    {
        //
        // Summary:
        //     - Gets the given connection pool
        public static  SutConnect SutConnect { get; private set; }

        //
        // Summary:
        //     - Gets the product code
        public static readonly Guid ProductCode = new Guid("{E180AE41-FB16-1EDC-4C50-B55451489FDA}");

        //
        // Summary:
        //     - Gets the product version
        public static readonly string ProductVersion = AppConstants.versionText;

        //
        // Summary:
        //     - Gets the group name
        public static readonly string GroupName = "Evritor Data Reviewer";

        //
        // Summary:
        //     - Gets the GroupSelector to this brick
        public static readonly GroupSelector GroupSelector = new GroupSelector(ProductCode, ProductVersion, GroupName);

        //
        // Summary:
        //     - Gets the LicenceType
        public static readonly string LicenceTypeName = "LicenceType";

        //
        // Static constructor
        static SutGlobal()
        {
            // Static constructor runs on first access to any SutGlobal member, so the Logger sinks
            // are set before any brick logs through SutGlobal.
            Logger.FatalLogger = (Logger.LogMethod)LogSutBrickMessageFatal;
            Logger.ErrorLogger = (Logger.LogMethod)LogSutBrickMessageError;
            Logger.WarnLogger = (Logger.LogMethod)LogSutBrickMessageWarn;
            Logger.InfoLogger = (Logger.LogMethod)LogSutBrickMessageInfo;
        }

        public static void LogSutBrickMessageInfo(string message)
        {
            Log.Logger.Information(message);
        }
        /// <summary>
        /// Warn and error messages reach no sink; only info and fatal go to Serilog.
        /// </summary>
        public static void LogSutBrickMessageWarn(string message)
        {
        }
        public static void LogSutBrickMessageError(string message)
        {
        }

        public static void LogSutBrickMessageFatal(string message)
        {
            Log.Logger.Fatal(message);
        }


        public static void InitializeSutConnect()
        {
            // Disposing first means re-initializing never leaves a previous connection pool open.
            DisposeSutConnect();
            SutConnect = new SutConnect();
        }

        public static void DisposeSutConnect()
        {
            // Null check lets repeated calls do nothing; clearing afterwards avoids a second
            // Dispose on the same instance.
            if (SutConnect != null)
            {
                SutConnect.Dispose();
                SutConnect = null;
            }
        }
    }
}
