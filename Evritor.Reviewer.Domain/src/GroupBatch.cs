/*
 * Extends a group with one batch's details: start and end as DateTime and as tick doubles, an
 * optional auto-print time, name and id, a partial-removal flag and cutoff, batch field lists,
 * statuses, phases, start and stop users and a completed flag.
 */
using Evritor.Reviewer.Domain.Enumerations;
using System;
using System.Collections.Generic;

namespace Evritor.Reviewer.Domain
{
    public class GroupBatch : Group
    {
        public DateTime BatchStart { get; set; }
        /// <summary>
        /// Tick values are stored apart from the DateTime fields; nothing here keeps the two in
        /// step.
        /// </summary>
        public double BatchStartTicks { get; set; }
        public DateTime BatchEnd { get; set; }
        public double BatchEndTicks { get; set; }
        public DateTime? BatchAutoPrinted { get; set; }
        public string BatchName { get; set; } = null!;
        public string BatchId { get; set; } = null!;
        public bool DataPartialyRemoved { get; set; } = false;
        public DateTime? DataPartialyRemovedBefore { get; set; } = null!;

        public List<string> BatchFieldDescriptors { get; set; } = null!;
        public List<string> BatchFieldData { get; set; } = null!;
        public int EstimatedRawDataSampleInterval { get; set; }
        public List<BatchStatus> BatchStatuses { get; set; } = null!;
        public List<BatchPhase> BatchPhases { get; set; } = null!;
        public string StartActionBy { get; set; } = null!;
        public string StopActionBy { get; set; } = null!;
        public bool Completed { get; set; }
    }
}
