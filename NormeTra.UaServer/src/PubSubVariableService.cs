/*
 * Lets PubSub code watch and write values in the server's own address space through the server's
 * internal client. Every call runs under a request context built from the caller's locales and
 * role NodeIds. MonitorDataItems creates one data monitored item per published variable, and
 * MonitorEvents creates a single event monitored item. Each returns a disposable that deletes
 * exactly the items it created, using the same context. GetVariableWriter captures one context and
 * returns a writer that sends write batches through the same client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <inheritdoc cref="IPubSubVariableService"/>
    internal class PubSubVariableService : IPubSubVariableService
    {
        /// <summary>
        /// The internal client is taken from the server in the constructor and is used for every
        /// create, delete and write call here.
        /// </summary>
        private readonly ServerInternalClient m_client;
        private readonly ServerManager m_server;

        public PubSubVariableService(ServerManager server)
        {
            m_server = server;
            m_client = server.InternalClient;
        }

        /// <inheritdoc/>
        public IDisposable MonitorDataItems(
            PublishedVariableDataType[] variables,
            string[] preferredLocales,
            NodeId[] roles,
            Action<int, DataValue> handler)
        {
            // Pre-sized to the number of variables; items are added in the same order as the
            // variables array.
            var items = new List<InternalClientFullDataMonitoredItem>(variables.Length);

            // All items share this one callback. CallbackData holds each item's position, so the
            // handler learns which variable changed: a change on the third variable reports index
            // 2.
            var dataChangedHandler = new InternalClientDataChangeEventHandler(
                delegate (RequestContext ct,
                    MonitoredItemHandle itemHandle,
                    MonitoredItemNotification dataChange,
                    object callbackData)
                {
                    // Unboxes the int that was stored as CallbackData when the item was built
                    // below.
                    int index = (int)callbackData;
                    var value = dataChange.Value;
                    handler(index, value);
                });


            // The position counter goes up once per variable, so CallbackData always equals the
            // variable's index in the input array.
            int index = 0;
            foreach (var pdv in variables)
            {
                // Each item copies node, attribute, index range and sampling hint from the
                // published variable. It keeps a queue of 12 that discards the oldest notification
                // when full.
                var i = new InternalClientFullDataMonitoredItem()
                {
                    NodeId = pdv.PublishedVariable,
                    AttributeId = pdv.AttributeId,
                    IndexRange = pdv.IndexRange,
                    SamplingInterval = pdv.SamplingIntervalHint,
                    QueueSize = 12U,
                    DiscardOldest = true,
                    Callback = dataChangedHandler,
                    CallbackData = index
                };

                // A DeadbandType of zero leaves Filter unset. Any other value attaches a
                // DataChangeFilter carrying the configured deadband value.
                if (pdv.DeadbandType != 0U)
                {
                    i.Filter = new DataChangeFilter()
                    {
                        DeadbandType = pdv.DeadbandType,
                        DeadbandValue = pdv.DeadbandValue
                    };
                }
                items.Add(i);

                index++;
            }

            // The context is built once and captured by the returned disposable, so deletion runs
            // with the same identity and locales as creation.
            var requestContext = GetRequestContext(preferredLocales, roles);
            var results = m_client.CreateDataMonitoredItems(requestContext, items);

            // The ids are snapshotted into a list, so disposing removes only the items created by
            // this call.
            var ids = results.Select(r => r.MonitoredItemId).ToList();

            return new AnonymousDisposable(() => m_client.DeleteDataMonitoredItems(requestContext, ids));
        }

        /// <inheritdoc/>
        public IDisposable MonitorEvents(NodeId eventNotifier,
            ContentFilter filter,
            SimpleAttributeOperand[] selectedFields,
            string[] preferredLocales,
            NodeId[] roles,
            Action<Variant[]> handler)
        {
            // One context serves both creation and the later deletion in the returned disposable.
            var requestContext = GetRequestContext(preferredLocales, roles);

            var results = m_client.CreateEventMonitoredItems(requestContext,
                new InternalClientFullEventMonitoredItem[]
                {
                    new InternalClientFullEventMonitoredItem
                    {
                        // A single event item on the notifier, with a queue of 12 that drops the
                        // oldest entry. Its EventFilter applies the where clause and select
                        // clauses, so the field array passed to the handler follows the order of
                        // selectedFields.
                        NodeId = eventNotifier,
                        QueueSize = 12U,
                        DiscardOldest = true,
                        CallbackData = handler,
                        Callback = delegate (RequestContext ct,
                                MonitoredItemHandle itemHandle,
                                EventFieldList evList,
                                object callbackData)
                            {
                                var _handler = (Action<Variant[]>)callbackData;

                                // Copies the event's field list into an array before handing it to
                                // the caller.
                                handler(evList.EventFields.ToArray());
                            },
                        Filter = new EventFilter
                        {
                            WhereClause = filter,
                            SelectClauses = selectedFields,
                        },
                    }
                });

            var ids = results.Select(r => r.MonitoredItemId).ToList();

            return new AnonymousDisposable(() => m_client.DeleteEventMonitoredItems(requestContext, ids));
        }

        /// <summary>
        /// Null locales become an empty array. The server maps the role NodeIds to role ids, which
        /// are placed on a fixed user-name identity. The context is created with
        /// ServiceType.Unknown.
        /// </summary>
        private RequestContext GetRequestContext(string[] preferredLocales, NodeId[] roles)
        {
            var preferredLocalesToUse = preferredLocales ?? Array.Empty<string>();
            var roleIds = m_server.GetRoleIds(roles).ToArray();

            var identity = new UserIdentity()
            {
                TokenType = UserTokenType.UserName,
                UserName = "InternalClient",
                RoleIds = roleIds
            };

            return new RequestContext(m_server,
                preferredLocalesToUse,
                identity,
                ServiceType.Unknown,
                default);
        }


        /// <summary>
        /// Each call builds a fresh context, and the returned writer reuses it for every batch it
        /// writes.
        /// </summary>
        public IPubSubVariableWriter GetVariableWriter(string[] preferredLocals, NodeId[] roles)
        {
            var requestContext = GetRequestContext(preferredLocals, roles);

            return new Writer(m_client, requestContext);
        }

        private class Writer : IPubSubVariableWriter
        {
            private readonly ServerInternalClient m_client;
            private readonly RequestContext m_requestContext;

            public Writer(ServerInternalClient client, RequestContext requestContext)
            {
                m_client = client;
                m_requestContext = requestContext;
            }
            /// <summary>
            /// Sends the whole batch in one Write call with the context captured at construction.
            /// </summary>
            public void WriteValues(IList<WriteValue> valuesToWrite)
            {
                m_client.Write(m_requestContext, valuesToWrite);
            }
        }
    }

}
