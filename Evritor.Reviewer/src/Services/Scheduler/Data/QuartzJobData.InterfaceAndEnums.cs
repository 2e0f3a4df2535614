/*
 * Defines the fields of a scheduled job record, together with enums for a repeat period unit, a
 * job run status and a clean-up scope.
 */
using System;
using System.ComponentModel;

namespace Evritor.Reviewer.Services.Scheduler.Data
{
        public interface IQuartzJobData
        {
                string UId { get; set; }

                bool Automatic { get; set; }

                DateTime FirstJobDueDate { get; set; }

                /// <summary>
                /// Both period fields are nullable, so a record can exist with no period set.
                /// </summary>
                JobPeriodEnum? JobPeriod { get; set; }

                int? JobPeriodNum { get; set; }

                /// <summary>
                /// This value is nullable, unlike FirstJobDueDate and CreationDate, which always
                /// hold a value.
                /// </summary>
                DateTime? LastJobExecution { get; set; }

                DateTime CreationDate { get; set; }

                string CreatedBy { get; set; }
                DateTime? UpdatedDate { get; set; }


                string UpdatedBy { get; set; }

                bool IsPaused { get; set; }
        }

        public enum JobPeriodEnum
        {
                /// <summary>
                /// Each Description text matches its member name, so reading the attribute gives
                /// the same string as the name.
                /// </summary>
                [Description("Minute")]
                Minute,
                [Description("Hour")]
                Hour,
                [Description("Day")]
                Day,
                [Description("Week")]
                Week,
                [Description("Month")]
                Month,
                [Description("Year")]
                Year,
        }

        public enum QuartzJobStatusEnum
        {
            [Description("Started")]
            Started,
            [Description("Finished")]
            Finished,
            [Description("FinishedWithError")]
            FinishedWithError
        }

        public enum CleanUpTypeEnum
        {
            /// <summary>
            /// No values are given explicitly, so AllData is 0 and the numbering runs up to
            /// AllBatch at 4.
            /// </summary>
            AllData,
            GroupView,
            Instrument,
            Group,
            AllBatch,
            /// <summary>
            /// The names the OPC UA data-access tree gives the same levels: the "All" root and a group view (service).
            /// </summary>
            Root = AllData,
            /// <summary>
            /// Because these values coincide, a switch cannot list both names of a pair, and
            /// ToString may return either name.
            /// </summary>
            Service = GroupView
        }
}
