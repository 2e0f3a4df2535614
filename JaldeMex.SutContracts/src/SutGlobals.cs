/*
 * Shared names and locations that the service and its clients must agree on: the data folders, the
 * named-pipe endpoint and fixed value names.
 */
using System;
using System.IO;

namespace JaldeMex.SutContracts
{
	public static class SutGlobals
	{
		/// <summary>
		/// Recomputed on every read from the machine-wide common application data folder.
		/// </summary>
		public static string ServiceDataFolder
		{
			get
			{
				string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
				return Path.Combine(folder, @"JaldeMex\Software Update\SutService");
			}
		}
		
		public static string FncStorageFolder
		{
			get { return Path.Combine(SutGlobals.ServiceDataFolder, "FncStorage"); }
		}

		public const string ServiceAddress = "net.pipe://localhost/SutService";

		public const string SutServiceName = "JaldeMex SUT Service";

		public const string ValueNameProductLaunchTime = "ProductLaunchTime";

		public const string ValueNameInstallationType = "ProductInstallationType";
	}

}
