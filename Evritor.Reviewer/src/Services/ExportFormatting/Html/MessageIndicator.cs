using System;
using System.Collections.Generic;

using Evritor.Reviewer.Domain;

namespace Evritor.Reviewer.Services.ExportFormatting.Html
{
    /// <summary>
    /// Class that represents an indicator of messages that happened in a certain time period
    /// </summary>
    public class MessageIndicator
    {
        /// <summary>
        /// The start position, in time, of the trend
        /// </summary>
        public DateTime StartPosition { get; set; }

        /// <summary>
        /// The messages that happened in that time period
        /// </summary>
        public List<Message> Messages { get; set; }

        /// <summary>
        /// The number of messages that happened in that
        /// period of time.
        /// </summary>
        public int Number { get; set; }
    }
}
