using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data;
using ReviewerServices.Data.Models.ViewModels;

namespace Evritor.Reviewer.Api.Models.Queries
{
    public class PageableQuery : ValidatedModel
    {
        public string UId { get; set; }

        /// <summary>
        /// Start and End are not required here; for the log report a missing start is today and
        /// a missing end is the start.
        /// </summary>
        public DateTime? Start { get; set; }

        public DateTime? End { get; set; }

        public string QuickSearch { get; set; }

        /// <summary>
        /// Range rejects the int default of 0, so a request that omits PageSize or CurrentPage
        /// fails validation.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "Please enter a value bigger than 0")]
        public int PageSize { get; set; }

        [Range(1, int.MaxValue, ErrorMessage = "Please enter a value bigger than 0")]
        public int CurrentPage { get; set; }

        public List<string> SelectedLogTypes { get; set; }

        public string SelectedRole { get; set; }
        public bool ShowDeleted { get; set; }
        public InstrumentInfoCardViewModel Instrument { get; set; }

        public Domain.Queries.PageableQuery ToDomainModel(ReviewerUser currentUser)
        {
            if (currentUser == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // Throws ArgumentNullException when no user is given. The caller's name goes to
            // PrintAuthorisingUserName, while UId becomes UserName. If only End is given, the
            // range runs from today to End.
            return new Domain.Queries.PageableQuery()
            {
                PrintAuthorisingUserName = currentUser.UserName,
                UserName = this.UId,
                EndTime = End ?? Start ?? DateTime.Today,
                StartTime = Start ?? DateTime.Today,
                SearchTerm = this.QuickSearch,
                SelectedLogTypes = SelectedLogTypes,
                
            }; 
        }
    }
}
