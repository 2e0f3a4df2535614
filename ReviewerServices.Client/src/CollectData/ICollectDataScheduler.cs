/*
 * A scheduler started after a delay with a repeat period, stopped on demand, and reporting whether
 * it is aborting.
 */
using ReviewerServices.Data.Models;
using System;

namespace ReviewerServices.Client.CollectData
{
    public interface ICollectDataScheduler
    {
        void Start(TimeSpan startAfter, TimeSpan period);

        void Stop();

        bool IsAborting { get; }
       

    }
}
