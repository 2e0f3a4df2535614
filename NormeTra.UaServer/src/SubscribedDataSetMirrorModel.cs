#region Using Directives
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaBase;
using NormeTra.UaSchema;
using NormeTra.UaServer;
#endregion

#pragma warning disable 1591

namespace NormeTra.UaServer
{
    #region SubscribedDataSetMirrorModel Class

    [UaAutoNodeVersion]
    [UaTypeDefinition(NodeId = 15127u, NamespaceUri = "http://opcfoundation.org/UA/")]
    public partial class SubscribedDataSetMirrorModel: SubscribedDataSetModel, INotifyCollectionChanged, IEnumerable
    {
        /// <summary>
        /// Sink for mirror data sets. Only OnNext does any work, while start, stop, errors and
        /// disposal are ignored. Messages are handed to the poster rather than applied on the
        /// calling thread.
        /// </summary>
        private class Sink : IDataSetMessageSink
        {
            public Sink(SubscribedDataSetMirrorModel model)
            {
                m_poster = SynchronizationContextPoster.Create();
                m_model = model;
            }

            public void Dispose()
            {
            }

            public void OnError(StatusCode error)
            {
            }

            public void OnNext(IList<DataSetMessage> messages)
            {
                // The message list itself is passed as the posted state, not a copy of it.
                m_poster.Post(DoOnNext, messages);
            }

            public void OnStart()
            {
            }

            public void OnStop()
            {
            }

            private void DoOnNext(object state)
            {
                var messages = (IList<DataSetMessage>)state;
                m_model.OnNext(messages);
            }

            private readonly SynchronizationContextPoster m_poster;
            private readonly SubscribedDataSetMirrorModel m_model;
        }

        #region Public Properties
        
        
        public SubscribedDataSetMirrorVariablesModel Variables { get; private set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscribedDataSetMirrorModel"/> class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        internal SubscribedDataSetMirrorModel(SubscribedDataSetMirrorDataType configuration,
            DataSetMetaDataType dataSetMetaData) : base(configuration)
        {
            Variables = new SubscribedDataSetMirrorVariablesModel(configuration, dataSetMetaData);
        }

        /// <summary>
        /// Updates this instance with the specified new configuration.
        /// </summary>
        /// <param name="subscribedDataSet">The new configuration.</param>
        /// <param name="dataSetMetaData">The new MetaData</param>
        /// <returns>
        /// Good when successful, otherwise the error that occurred.
        /// </returns>
        internal override StatusCode Update(SubscribedDataSetDataType subscribedDataSet, DataSetMetaDataType dataSetMetaData)
        {
            var mirror = subscribedDataSet as SubscribedDataSetMirrorDataType;
            if (mirror != null)
            {
                // A new configuration replaces the variables object wholesale, discarding any
                // values received so far, and listeners get a Reset. A non-mirror configuration is
                // refused with BadRequestNotAllowed and leaves the model unchanged.
                this.Variables = new SubscribedDataSetMirrorVariablesModel(mirror, dataSetMetaData);
                this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                return base.Update(subscribedDataSet, dataSetMetaData);
            }
            return StatusCodes.BadRequestNotAllowed;
        }


        /// <summary>
        /// Only the parent node name and role permissions are written back, the two values the
        /// variables model keeps from the configuration.
        /// </summary>
        internal override SubscribedDataSetDataType ToDataType()
        {
            var result = new SubscribedDataSetMirrorDataType
            {
                ParentNodeName = Variables.Name,
                RolePermissions = Variables.RolePermissions,
            };

            return result;
        }

        private void OnNext(IList<DataSetMessage> messages)
        {
            // Check from the end if the last message contains a data key frame
            int offset = 0;
            // For example, [delta, key, delta, key, delta] is processed from index 3 on. Without
            // any key frame, offset stays 0 and every message is processed in order.
            for (int i = messages.Count - 1; i >= 0; i--)
            {
                if (messages[i] is DataSetMessage.DataKeyFrame)
                {
                    offset = i;
                    break;
                }
            }

            // Only process the last DataKeyFrame, as earlier messages are replaced anyway
            for (int i = offset; i < messages.Count; i++)
            {
                // Message kinds other than key and delta frames are skipped.
                var message = messages[i];
                if (message is DataSetMessage.DataKeyFrame keyFrame)
                {
                    Variables.OnNext(keyFrame);
                }
                else if (message is DataSetMessage.DataDeltaFrame deltaFrame)
                {
                    Variables.OnNext(deltaFrame);
                }
            }
        }

        /// <inheritdoc />
        internal override IDataSetMessageSink GetSink(string[] preferredLocales, NodeId[] roles) => new Sink(this);

        /// <summary>
        /// Occurs when the collection changes.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        
        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // Yields the single Variables object, which Update replaces.
            yield return Variables;
        }


        #region Initializers
        /// <summary>
        /// Initializes a new instance of the <see cref="SubscribedDataSetMirrorModel"/> class.
        /// </summary>
        public SubscribedDataSetMirrorModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes an instance with the default values.
        /// </summary>
        /// <param name="template">The template.</param>
        /// <param name="dummy">A dummy argument to distinguish this constructor from the System.Object copy constructor. Can be safely set to <c>null</c></param>
        public SubscribedDataSetMirrorModel(SubscribedDataSetMirrorModel template, DummyArgument dummy = null) : base(template)
        {
        }
        #endregion

        #endregion
    }
    #endregion
}    

#pragma warning restore 1591
