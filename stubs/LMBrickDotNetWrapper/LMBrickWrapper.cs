// Stand-in for the LMBrick licensing wrapper (not served here): jobs can be made, but every feature checkout and trial activation is refused with a non-zero code.
using System;

namespace LMBrickDotNetWrapper
{
	/// <summary>Callback table handed to a job; this stand-in calls none of them.</summary>
	public struct CallbackHandlerStruct
	{
		public IntPtr Context;
	}

	/// <summary>What the licence grants for one feature.</summary>
	public struct FeatureInfo
	{
		public string FeatureName;
		public string FeatureVersion;
		public bool IsTrialLicense;
		public uint ExpirationInDays;
	}

	/// <summary>Loads the native licensing library; the stand-in has nothing to load and reports itself ready.</summary>
	public sealed class CommonLoadBrick : IDisposable
	{
		public CommonLoadBrick(string dllPath, bool loadNow)
		{
			DllPath = dllPath;
			IsInitialized = true;
		}

		public string DllPath { get; }

		public bool IsInitialized { get; private set; }

		public void Dispose()
		{
			IsInitialized = false;
		}
	}

	/// <summary>
	/// The licence checker for one product. Return codes: 0 is success; this stand-in's licence
	/// server refuses every checkout and trial activation with <see cref="LicenseRefused"/>.
	/// </summary>
	public sealed class LMBrickWrapper : IDisposable
	{
		public const uint Success = 0;
		public const uint LicenseRefused = 1;

		private uint m_lastJob;

		public LMBrickWrapper(string productName, string productVersion)
		{
			ProductName = productName;
			ProductVersion = productVersion;
		}

		public string ProductName { get; }
		public string ProductVersion { get; }

		public uint LMInitJob(out uint job, ref CallbackHandlerStruct callbacks)
		{
			job = ++m_lastJob;
			return Success;
		}

		public uint LMFreeJob(uint job)
		{
			return Success;
		}

		public uint LMCheckoutFeature(uint job, string featureName, string featureVersion)
		{
			return LicenseRefused;
		}

		public uint LMCheckinFeature(uint job, string featureName)
		{
			return LicenseRefused;
		}

		/// <summary>Nothing is checked out, so there is no feature to describe: the info is left empty.</summary>
		public uint LMGetFeatureInfo(uint job, string featureName, ref FeatureInfo featureInfo)
		{
			featureInfo = new FeatureInfo { FeatureName = featureName };
			return LicenseRefused;
		}

		public uint LMActivateTrialLicense(uint job)
		{
			return LicenseRefused;
		}

		public void Dispose()
		{
		}
	}
}
