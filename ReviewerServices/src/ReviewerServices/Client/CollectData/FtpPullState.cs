/*
 * Holds two public integer flags, Running and Abort, each starting at zero.
 */
using ReviewerServices.Data;
using ReviewerServices.Data.Models;
using ReviewerServices.FtpServices;

namespace ReviewerServices.Client.CollectData
{
	public class FtpPullState
	{
		public int Running = 0;
		public int Abort = 0;
	}
}
