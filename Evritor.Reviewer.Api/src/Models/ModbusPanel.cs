/*
 * Places a Modbus panel of a given type at a position within a group, and lists the unique ids of
 * the channels it shows.
 */
using AspNetCore.Identity.ElasticSearch;
using System.ComponentModel.DataAnnotations;
using Elasticsearch.Net;
using Evritor.Reviewer.Api.Models.Validation;
using Nest;

namespace Evritor.Reviewer.Api.Models
{
    public class ModbusPanel
    {
        public string GroupId { get; set; }
        public int Position { get; set; }
        public ModbusPanelType Type { get; set; }
        public List<string> ChannelUniqueIds { get; set; }
    }
}
