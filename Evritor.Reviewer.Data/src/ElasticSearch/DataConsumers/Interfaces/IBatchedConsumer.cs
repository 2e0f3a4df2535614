/*
 * Declares a contract exposing a settable list of string identifiers for completed batches.
 */
using System.Collections.Generic;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Nordemex.Bridge.Reviewer;

namespace Evritor.Reviewer.Data.ElasticSearch.DataConsumers.Interfaces
{
    /// <summary>
    /// Implementers share the list through the property setter.
    /// </summary>
    public interface IBatchedConsumer
    {
        List<string> CompletedBatches { get; set; }
    }
}
