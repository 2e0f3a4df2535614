/*
 * Holds a collection schedule for a group of servers and instruments and decides whether
 * collection is due: daily groups run at DailyHour:DailyMin every IntervalDay days after the last
 * success, or from FirstDailyStartDate once DailyWasSet is set; others run after FtpPullInterval.
 * Manual, StopCollect and Disabled are not consulted.
 */
using ReviewerServices.Data.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Net.Sockets;

namespace ReviewerServices.Data.Models
{
    public class FtpServerGroup
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool Manual { get; set; }
        public bool Daily { get; set; }
        public DateTime FirstDailyStartDate { get; set; }
        public bool DailyWasSet { get; set; }
        public int IntervalDay { get; set; }
        public int DailyHour { get; set; }
        public int DailyMin { get; set; }
        public TimeSpan FtpPullInterval { get; set; }
        public DateTime FtpLastPullTime { get; set; }
        public DateTime FtpLastSuccessPullTime { get; set; }
        public bool StopCollect { get; set; }
        [DefaultValue(false)]
        public bool Disabled { get; set; }
        public List<FtpServer> FtpServers { get; set; }
        public List<Instrument> Instruments { get; set; }

        /// <summary>
        /// Example: last success on day D at 14:20 local, IntervalDay 1, DailyHour 6, DailyMin 30
        /// gives day D+1 at 06:30; an hour or minute out of range makes the DateTime constructor
        /// throw.
        /// </summary>
        private DateTime NextDailyCollect()
        {
            var date = FtpLastSuccessPullTime.ToLocalTime().AddDays(IntervalDay);
            return new DateTime(date.Year, date.Month, date.Day, DailyHour, DailyMin, 0);
        }
        public bool CollectIsRequired(DateTime date)
        {
            if (Daily)
            {
                if (DailyWasSet)
                    return (FirstDailyStartDate <= date.ToLocalTime());
                return NextDailyCollect() <= date.ToLocalTime();
            }

            return (date - FtpLastSuccessPullTime) >= FtpPullInterval;
        }

    }
}
