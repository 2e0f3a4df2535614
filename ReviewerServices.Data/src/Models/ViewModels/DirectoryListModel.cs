/*
 * Describes one directory listing entry by directory, name, size and modification date, with a
 * UhhFile flag and the related instrument cards.
 */
using System;
using System.Collections.Generic;

namespace ReviewerServices.Data.Models.ViewModels
{
    public class DirectoryListModel
    {
        public string DirectoryName { get; set; }
        public string Name { get; set; }
        public long Size { get; set; }
        public DateTime DateModified { get; set; }
        public bool UhhFile { get; set; }

        public IEnumerable<InstrumentInfoCardViewModel> Instruments { get; set; }
    }
}
