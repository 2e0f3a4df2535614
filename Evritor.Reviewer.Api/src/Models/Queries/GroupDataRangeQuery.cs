using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Domain.Queries;

namespace Evritor.Reviewer.Api.Models.Queries
{
    public class GroupDataRangeQuery : ValidatedModel
    {
        [Required(ErrorMessage = "Start time is required")]
        public DateTime? Start { get; set; }

        [Required(ErrorMessage = "End time is required")]
        public DateTime? End { get; set; }

        public string QuickSearch { get; set; }
        public string SiteId { get; set; }
        /// <summary>
        /// Unlike PageableQuery there is no range check here, so an omitted value reaches the
        /// domain query as 0.
        /// </summary>
        public int PageSize { get; set; }
        public int CurrentPage { get; set; }

        public bool GetInstruments { get; set; }

        public bool GetInstrumentsWithChannels { get; set; }

        public List<InstrumentResponse> Instruments { get; set; }

        public List<BatchStatusType> Statuses { get; set; }

        public FullTextFilter FullTextFilter { get; set; }

        public CardSortOrder CardSortOrder { get; set; }

        public string StatusUser { get; set; }

        /// <summary>
        /// RegularExpression treats null as valid, so GroupId may be absent; when present it may
        /// use only letters, digits and + / = -.
        /// </summary>
        [RegularExpression("^[0-9A-Za-z+/=-]+$", ErrorMessage = "Group ID must be in a valid format")]
        public string GroupId { get; set; }
        
        public bool CustomGroupBatchesView { get; set; }

        /// <summary>
        /// This pattern also allows underscores, which the GroupId pattern rejects.
        /// </summary>
        [RegularExpression("^[0-9A-Za-z+_/=-]+$", ErrorMessage = "Batch ID must be in a valid format")]
        public string BatchId { get; set; }

        public new Domain.Queries.GroupDataRangeQuery ToDomainModel()
        {
            return new Domain.Queries.GroupDataRangeQuery()
            {
                GroupId = GroupId,
                End = End.Value,
                Start = Start.Value,
                CurrentPage = CurrentPage,
                PageSize = PageSize,
                QuickSearch = QuickSearch,
                GetInstruments = GetInstruments,
                GetInstrumentsWithChannels = GetInstrumentsWithChannels,
                Instruments = Instruments,
                Statuses = Statuses,
                FullTextFilter = FullTextFilter,
                StatusUser = StatusUser,
                SiteId = SiteId,
                BatchId = BatchId,
                CustomGroupBatchesView = CustomGroupBatchesView,
                CardSortOrder = CardSortOrder
            };
        }
    }
}
