namespace Evritor.Reviewer.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Evritor.Reviewer.Common;
    using LMBrickDotNetWrapper;

    /// <summary>
    /// A collection of methods that use LMBrick to support licensing.
    /// </summary>
    public static class Brick
    {
        private const string DllPath = "LMBrick\\LMBrick.dll";
        private const int ThreadJoinWaitTime = 30 * 1000; // Wait for thread to die.

        private static readonly Mutex Mutex = new Mutex();

        private static string productName;
        /// <summary>
        /// The product version is wrapped in a leading and trailing "0" before it is given to the
        /// licence wrapper; for example "5" becomes "050".
        /// </summary>
        private static string ProductVersion = $"0{ReviewerFeatures.ProductVersion}0";
        private static bool isBrickEnabled;
        private static Thread worker;
        private static LMBrickWrapper lmBrick;
        private static CommonLoadBrick commonBrick;
        private static bool isInitialized;
        private static bool mustRun = true;
        private static ReviewerMode mode;
        private static int expirationInDays;

        private static int InitialCheckingCount = 0;
        private static int countOfCheckingFeature;

        /// <summary>
        /// Gets or sets features for this product. Empty array if expired or no features.
        /// </summary>
        public static List<FeatureInfo> Features { get; set; }

        /// <summary>
        /// Gets the list of feature names of the features that are active.
        /// </summary>
        public static IEnumerable<string> FeatureNames =>
            Brick.Features.Select(x => x.FeatureName);

        /// <summary>
        /// Gets the mode (if any) currently active.
        /// </summary>
        public static ReviewerMode Mode => mode;

        /// <summary>
        /// Gets the remaining days for the trial period.
        /// </summary>
        public static int ExpirationInDays => expirationInDays;

        /// <summary>
        /// Gets or sets enabled features for this product.
        /// </summary>
        public static List<FeatureInfo> UpdatedFeatures { get; set; }

        /// <summary>
        /// Checks if the feature is enabled and is a trial.
        /// </summary>
        /// <param name="featureName">The name of the feature.</param>
        /// <param name="featureVersion">The version of the feature.</param>
        /// <param name="addToFeatures">If can add to features.</param>
        /// <returns>The feature status.</returns>
        private static FeatureStatus TestFeature(
            string featureName,
            string featureVersion,
            bool addToFeatures)
        {
            var result = new FeatureStatus
            {
                Name = featureName,
                Version = featureVersion,
                IsEnabled = false,
                IsTrial = false,
                ExpirationInDays = 0,
            };
            uint job;
            CallbackHandlerStruct mycbh = default(CallbackHandlerStruct);
            // This lock serialises every job on the native library across threads. It is released
            // in the finally block so that an exception cannot leave it held.
            AppConstants.lmBrickLock.Wait();
            try
            {
                // The && short-circuits, so checkout is only tried after the job is created. On
                // any non-zero return the result keeps its defaults: not enabled, not a trial,
                // zero days.
                if (lmBrick.LMInitJob(out job, ref mycbh) == 0
                    && lmBrick.LMCheckoutFeature(job, featureName, featureVersion) == 0)
                {
                    // The status is only updated after a successful checkout, so IsEnabled is true
                    // only for a feature that was actually granted.
                    result = UpdateFeatureStatus(result, job, featureName, addToFeatures);
                }

                // The job is freed whether or not the checkout succeeded.
                lmBrick.LMFreeJob(job);
            }
            finally
            {
                AppConstants.lmBrickLock.Release();
            }

            return result;
        }

        /// <summary>
        /// Updates the feature status.
        /// </summary>
        /// <param name="featureStatus">
        /// The feature status.
        /// </param>
        /// <param name="job">
        /// The job id.
        /// </param>
        /// <param name="featureName">
        /// The feature name.
        /// </param>
        /// <param name="addToFeatures">
        /// If can add to featurs.
        /// </param>
        /// <returns>
        /// The updated feature status.
        /// </returns>
        private static FeatureStatus UpdateFeatureStatus(
            FeatureStatus featureStatus,
            uint job,
            string featureName,
            bool addToFeatures)
        {
            FeatureInfo feature = default(FeatureInfo);

            // The feature struct is filled by the library for this job and feature name.
            lmBrick.LMGetFeatureInfo(job, featureName, ref feature);

            if (addToFeatures)
            {
                // Only the per-feature loop in CheckAllFeatures passes true, so the edition
                // features never appear in UpdatedFeatures.
                UpdatedFeatures.Add(feature);
            }

            featureStatus.IsEnabled = true;

            if (feature.IsTrialLicense)
            {
                featureStatus.IsTrial = true;
                // The days come from the licence only for a trial. A non-trial licence always
                // reports zero here.
                featureStatus.ExpirationInDays = (int)feature.ExpirationInDays;
            }
            else
            {
                featureStatus.IsTrial = false;
                featureStatus.ExpirationInDays = 0;
            }

            // The feature is checked back in after its info is read, so a test does not keep a
            // licence seat held.
            lmBrick.LMCheckinFeature(job, featureName);

            return featureStatus;
        }

        /// <summary>
        /// Activates the trial.
        /// </summary>
        /// <returns>The operation was successful.</returns>
        private static bool ActivateTrial()
        {
            CallbackHandlerStruct mycbh = default(CallbackHandlerStruct); // Callback handler.
            if (lmBrick.LMInitJob(out var job, ref mycbh) == 0)
            {
                // The job is freed before the result is inspected, so it is released on both
                // outcomes.
                uint activationResult = lmBrick.LMActivateTrialLicense(job);
                lmBrick.LMFreeJob(job);

                if (activationResult == 0)
                {
                     // Success, reload trial features
                     return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Check all brick features.
        /// </summary>
        public static void CheckAllFeatures()
        {
            //Get updated features
            UpdatedFeatures = new List<FeatureInfo>();
            // When licensing is off the mode is left as it is, and only the auditor filter below
            // applies.
            if (isBrickEnabled)
            {
                var trialStatus = TestFeature(
                    ReviewerFeatures.EvritorDataReviewerTrial,
                    ReviewerFeatures.ProductVersion,
                    false);
                var foundationStatus = TestFeature(
                    ReviewerFeatures.EvritorDataReviewerFundation,
                    ReviewerFeatures.ProductVersion,
                    false);
                var enterpriseStatus = TestFeature(
                    ReviewerFeatures.EvritorDataReviewerEnterprise,
                    ReviewerFeatures.ProductVersion,
                    false);

                foreach (var featureItemName in ReviewerFeatures.FeatureList)
                {
                    TestFeature(featureItemName.Value, ReviewerFeatures.ProductVersion, true);
                }

                // Precedence is enterprise, then foundation, then trial. The highest licensed
                // edition wins when several are granted.
                if (enterpriseStatus.IsEnabled)
                {
                    mode = ReviewerMode.Enterprise;
                }
                else if (foundationStatus.IsEnabled)
                {
                    mode = ReviewerMode.Foundation;
                }
                else if (trialStatus.IsEnabled)
                {
                    mode = ReviewerMode.Trial;
                    expirationInDays = trialStatus.ExpirationInDays; // Will be zero if trial expired
                }
                else if (ActivateTrial())
                {
                    // Try to activate.
                    var newStatus = TestFeature(
                        ReviewerFeatures.EvritorDataReviewerTrial,
                        ReviewerFeatures.ProductVersion,
                        false);
                    // The trial feature is tested again after activation to read the day count of
                    // the newly created trial.
                    expirationInDays = newStatus.ExpirationInDays;
                    mode = ReviewerMode.Trial;
                    // After a trial has been activated, the check count goes back to zero, as it
                    // does for any non-disabled startup.
                    InitialCheckingCount = 0;
                }
                else
                {
                    mode = ReviewerMode.Disabled;
                }
            }

            //Remove auditor if not enterprise
            if (mode != ReviewerMode.Enterprise)
            {
                // The auditor add-on needs the enterprise edition, even when its own feature was
                // granted.
                UpdatedFeatures.RemoveAll(x => x.FeatureName == ReviewerFeatures.AuditorAddon);
            }
            // Features is replaced in one assignment at the end, so readers see the previous list
            // until the whole check completes.
            Features = UpdatedFeatures;
        }

        /// <summary>
        /// Initializes LMBrick and checks the features.
        /// </summary>
        /// <returns>True if LMBrick is initialized.</returns>
        public static bool Start()
        {
            // A repeat call returns true without reloading the library or checking features again.
            if (isInitialized)
            {
                return true;
            }

            productName = ReviewerFeatures.ProductName;

            // This code is only run once when the product starts.
            isBrickEnabled = true;
            countOfCheckingFeature = 0;
            mode = ReviewerMode.Disabled;

            if (!isBrickEnabled)
            {
                // Just say that it is an enterprise product.
                mode = ReviewerMode.Enterprise;
                return true;
            }

            // The worker thread should be not running at this point.
            // Just check it and kill if needed.
            if (worker != null)
            {
                worker.Abort();
            }

            // The library path is built by plain concatenation onto the application base
            // directory.
            commonBrick = new CommonLoadBrick(AppDomain.CurrentDomain.BaseDirectory + Brick.DllPath, true);

            if (commonBrick != null)
            {
                // This follows the load result. After a failed load, the next Start call tries
                // again.
                isInitialized = commonBrick.IsInitialized;

                if (commonBrick.IsInitialized)
                {
                    // Create License checker.
                    lmBrick = new LMBrickWrapper(productName, Brick.ProductVersion);

                    // Check features on startup.
                    Brick.CheckAllFeatures();

                    if (Brick.mode == ReviewerMode.Disabled)
                    {
                        // Set to 30 only when startup found no usable licence, and to 0 otherwise.
                        InitialCheckingCount = 30;
                    }
                    else
                    {
                        InitialCheckingCount = 0;
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Stops the background thread and frees up resources.
        /// </summary>
        public static void Stop()
        {
            // The flag is cleared before joining so the worker loop can exit. Join waits at most
            // 30 seconds.
            mustRun = false;

            if (worker != null)
            {
                worker.Join(Brick.ThreadJoinWaitTime);
            }

            if (commonBrick != null)
            {
                if (lmBrick != null)
                {
                    // The wrapper is disposed before the library it calls into.
                    lmBrick.Dispose();
                }

                if (commonBrick.IsInitialized)
                {
                    commonBrick.Dispose();
                }
            }
        }

        /// <summary>
        /// Gets the current mode.
        /// </summary>
        /// <returns>Returns the current mode.</returns>
        public static ReviewerMode GetMode()
        {
            // The read is taken under the same Mutex that the setters use.
            Mutex.WaitOne();

            ReviewerMode currentMode = mode;

            Mutex.ReleaseMutex();
            return currentMode;
        }

        /// <summary>
        /// Gets the remaining trial expiration days.
        /// </summary>
        /// <returns>Returns the remaining trial expiration days.</returns>
        public static int GetTrialExpirationDays()
        {
            Mutex.WaitOne();

            int currentExpirationDays = expirationInDays;

            Mutex.ReleaseMutex();
            return currentExpirationDays;
        }

        /// <summary>
        /// Sets the expire date.
        /// </summary>
        /// <param name="daysLeft">The days left.</param>
        public static void SetTrialExpirationDays(int daysLeft)
        {
            // This is for debug use only.
            if (isBrickEnabled)
            {
                // We don't do this in production mode.
                return;
            }

            // This point is only reached when licensing is off.
            Mutex.WaitOne();

            expirationInDays = daysLeft;

            Mutex.ReleaseMutex();
        }

        /// <summary>
        /// Sets the mode.
        /// </summary>
        /// <param name="newMode">The new mode.</param>
        public static void SetMode(string newMode)
        {
            // This is for debug use only.
            if (isBrickEnabled)
            {
                // We don't do this in production mode.
                return;
            }

            // The comparisons are exact and case-sensitive. Any other string, including null, sets
            // Disabled.
            if (newMode == "foundation")
            {
                Mutex.WaitOne();
                mode = ReviewerMode.Foundation;
                Mutex.ReleaseMutex();
            }
            else if (newMode == "enterprise")
            {
                Mutex.WaitOne();
                mode = ReviewerMode.Enterprise;
                Mutex.ReleaseMutex();
            }
            else if (newMode == "trial")
            {
                Mutex.WaitOne();
                mode = ReviewerMode.Trial;
                Mutex.ReleaseMutex();
            }
            else
            {
                Mutex.WaitOne();
                mode = ReviewerMode.Disabled;
                Mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Indicates whether licensing is bypassed.
        /// </summary>
        /// <returns>Returns if the product is in unlocked debug version.</returns>
        public static bool IsDebug()
        {
            // True only when licensing is off, which is the only case in which SetMode and
            // SetTrialExpirationDays take effect.
            return !isBrickEnabled;
        }

        /// <summary>
        /// Enumeration of mode.
        /// </summary>
        public enum ReviewerMode
        {
            /// <summary>
            /// Mode is foundation.
            /// </summary>
            Foundation = 0,

            /// <summary>
            /// Mode is enterprise.
            /// </summary>
            Enterprise = 1,

            /// <summary>
            /// Mode is trial.
            /// </summary>
            Trial = 2,

            /// <summary>
            /// Mode is disabled.
            /// </summary>
            Disabled = 3,
        }

        /// <summary>
        /// Class for feature status.
        /// </summary>
        public class FeatureStatus
        {
            /// <summary>
            /// Gets or sets the name of the feature.
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// Gets or sets the version of the feature.
            /// </summary>
            public string Version { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether the feature is enabled.
            /// </summary>
            public bool IsEnabled { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether the trial is enabled.
            /// </summary>
            public bool IsTrial { get; set; }

            /// <summary>
            /// Gets or sets the expiration in days.
            /// </summary>
            public int ExpirationInDays { get; set; }
        }
    }
}
