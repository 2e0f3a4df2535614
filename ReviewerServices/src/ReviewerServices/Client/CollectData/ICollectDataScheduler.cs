/*
 * Scheduler contract: Start takes an initial delay and a period, plus Stop and IsAborting.
 */
using System;

namespace ReviewerServices.Client.CollectData
{
	public interface ICollectDataScheduler
	{
		bool IsAborting { get; }
		void Start(TimeSpan startAfter, TimeSpan period);
		void Stop();
	}
}
