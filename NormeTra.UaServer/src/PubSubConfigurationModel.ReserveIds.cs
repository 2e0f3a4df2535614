using System.Collections.Generic;
using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    public partial class PubSubConfigurationModel
    {
        /// <summary>
        /// Ids handed out by ReserveIds; they are not handed out again.
        /// </summary>
        private readonly HashSet<ushort> m_reservedWriterGroupIds = new HashSet<ushort>();
        private readonly HashSet<ushort> m_reservedDataSetWriterIds = new HashSet<ushort>();

        /// <summary>
        /// Reserves writer group and data set writer ids that no writer group or writer of the
        /// connections with the transport profile (all connections for an empty profile) uses,
        /// lowest first, and returns the default publisher id.
        /// </summary>
        public StatusCode ReserveIds(
            RequestContext context,
            PubSubConfigurationModel model,
            string TransportProfileUri,
            ushort NumReqWriterGroupIds,
            ushort NumReqDataSetWriterIds,
            out Variant DefaultPublisherId,
            out ushort[] WriterGroupIds,
            out ushort[] DataSetWriterIds)
        {
            HashSet<ushort> usedWriterGroupIds = new HashSet<ushort>();
            HashSet<ushort> usedDataSetWriterIds = new HashSet<ushort>();

            foreach (PubSubConnectionModel connection in m_parent)
            {
                if (!string.IsNullOrEmpty(TransportProfileUri) && connection.TransportProfileUri?.Value != TransportProfileUri)
                {
                    continue;
                }

                foreach (WriterGroupModel group in connection.WriterGroups)
                {
                    usedWriterGroupIds.Add(group.WriterGroupId);

                    foreach (DataSetWriterModel writer in group)
                    {
                        usedDataSetWriterIds.Add(writer.DataSetWriterId);
                    }
                }
            }

            lock (m_reservedWriterGroupIds)
            {
                WriterGroupIds = Reserve(NumReqWriterGroupIds, usedWriterGroupIds, m_reservedWriterGroupIds);
                DataSetWriterIds = Reserve(NumReqDataSetWriterIds, usedDataSetWriterIds, m_reservedDataSetWriterIds);
            }

            ulong? publisherId = m_parent.DefaultDatagramPublisherId;
            DefaultPublisherId = publisherId.HasValue ? new Variant(publisherId.Value) : Variant.Null;

            return StatusCodes.Good;
        }

        /// <summary>
        /// The lowest free ids (0 is not a valid id); fewer when the id range is used up.
        /// </summary>
        private static ushort[] Reserve(ushort count, HashSet<ushort> used, HashSet<ushort> reserved)
        {
            List<ushort> ids = new List<ushort>(count);

            for (int id = 1; id <= ushort.MaxValue && ids.Count < count; id++)
            {
                if (!used.Contains((ushort)id) && reserved.Add((ushort)id))
                {
                    ids.Add((ushort)id);
                }
            }

            return ids.ToArray();
        }
    }
}
