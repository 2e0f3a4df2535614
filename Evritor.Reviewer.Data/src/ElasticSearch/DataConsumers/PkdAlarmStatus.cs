/*
 * Holds one alarm's state on a channel: whether it is active or acknowledged, its alarm type and
 * its channel id. Two values are equal only when all four properties match.
 */
using Evritor.Data.Pkd;

namespace Evritor.Reviewer.Data.ElasticSearch.DataConsumers
{
    public struct PkdAlarmStatus : System.IEquatable<PkdAlarmStatus>
    {
        public bool Active { get; set; }

        public bool Ack { get; set; }

        public Evritor.Data.Pkd.FileRecord.PkdAlarmType TypeOfAlarm { get; set; }

        public int ChannelId { get; set; }

        /// <summary>
        /// Both operators go through the typed Equals, so == and != always agree with it.
        /// </summary>
        public static bool operator ==(PkdAlarmStatus status1, PkdAlarmStatus status2)
        {
            return status1.Equals(status2);
        }

        public static bool operator !=(PkdAlarmStatus status1, PkdAlarmStatus status2)
        {
            return !status1.Equals(status2);
        }

        public override bool Equals(object obj)
        {
            // Null or any other type fails the is test and yields false. A boxed PkdAlarmStatus is
            // unboxed and compared field by field.
            if (!(obj is PkdAlarmStatus)) return false;
            return Equals((PkdAlarmStatus)obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public bool Equals(PkdAlarmStatus otherAlarmStatus)
        {
            // The order of the checks only decides which mismatch returns first, not the result.
            if (this.ChannelId != otherAlarmStatus.ChannelId) return false;
            if (this.TypeOfAlarm != otherAlarmStatus.TypeOfAlarm) return false;
            if (this.Ack != otherAlarmStatus.Ack) return false;
            if (this.Active != otherAlarmStatus.Active) return false;

            return true;
        }
    }
}
