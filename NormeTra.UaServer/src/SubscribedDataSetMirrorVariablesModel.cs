/*
 * Mirrors the fields of a subscribed data set as a list of variables, one per field of the current
 * metadata, and fills them from key and delta frames. SetMetaData rebuilds the variable list and
 * the configuration version together. It runs first from the constructor's metadata, and again
 * whenever a frame announces a different version and carries new metadata. Each rebuild raises a
 * Reset CollectionChanged after that frame's values are applied.
 */
#region Using Directives
using System;
using System.Linq;
using System.Numerics;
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
    #region SubscribedDataSetMirrorVariablesModel Class

    [UaAutoNodeVersion]
    public partial class SubscribedDataSetMirrorVariablesModel: BaseObjectModel, INotifyCollectionChanged, IEnumerable<SubscribedDataSetMirrorVariableModel>
    {
        #region Public Properties
        

        public string Name { get; }
        
        
        /// <summary>
        /// Handed to every variable that SetMetaData creates.
        /// </summary>
        public RolePermissionTypeCollection RolePermissions { get; }
        
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscribedDataSetMirrorVariablesModel"/> class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="dataSetMetaData">The MetaData</param>
        /// <exception cref="ArgumentNullException">
        /// configuration
        /// or
        /// dataSetMetaData
        /// </exception>
        internal SubscribedDataSetMirrorVariablesModel(SubscribedDataSetMirrorDataType configuration,
            DataSetMetaDataType dataSetMetaData)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            if (dataSetMetaData == null)
            {
                throw new ArgumentNullException(nameof(dataSetMetaData));
            }


            Name = configuration.ParentNodeName;
            RolePermissions = configuration.RolePermissions;
            SetMetaData(dataSetMetaData);
        }

        #endregion
        

        /// <summary>
        /// Occurs when the collection changes.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        
        
        
        /// <returns>
        /// An enumerator that can be used to iterate through the collection.
        /// </returns>
        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        public IEnumerator<SubscribedDataSetMirrorVariableModel> GetEnumerator()
        {
            return ((IEnumerable<SubscribedDataSetMirrorVariableModel>)this.m_variables).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerable)this.m_variables).GetEnumerator();
        }

        internal void OnNext(DataSetMessage.DataKeyFrame frame)
        {
            ConfigurationVersionDataType newVersion = frame.Version;
            bool variablesChanged = false;
            // A frame with a different configuration version is dropped unless it carries
            // metadata, because its field layout may not match the current variables. With
            // metadata, the variables are rebuilt before the values are applied.
            if (!PubSubParameter.EqualOrDefault(newVersion, m_version))
            {
                if (frame.MetaData != null)
                {
                    variablesChanged = SetMetaData(frame.MetaData);
                }
                else
                {
                    return;
                }
            }

            // Key frame values map to variables by position and are applied only when the counts
            // match; for example, three fields against two variables leaves every variable as it
            // was.
            if (frame.DataSetFields.Length == m_variables.Count)
            {
                for (int j = frame.DataSetFields.Length, i = 0; i < j; i++)
                {
                    DataValue value = frame.DataSetFields[i];
                    m_variables[i].SetDataValue(value);
                }
            }

            if (variablesChanged)
            {
                // Raised after the values are set, so listeners that rebuild their view see the
                // new variables already filled.
                this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        internal void OnNext(DataSetMessage.DataDeltaFrame frame)
        {
            ConfigurationVersionDataType newVersion = frame.Version;
            bool variablesChanged = false;
            // Unlike a key frame, a delta frame without a version skips the version check and is
            // applied to the current variables.
            if (newVersion != null && !TypeUtils.IsEqual(m_version, newVersion))
            {
                if (frame.MetaData != null)
                {
                    variablesChanged = SetMetaData(frame.MetaData);
                }
                else
                {
                    return;
                }
            }

            // Each entry's key is the position of the variable to update. Keys at or beyond the
            // variable count are ignored, and variables not named keep their previous values.
            foreach (var field in frame.DeltaFrameFields)
            {
                DataValue value = field.Value;
                var index = field.Key;
                if (index < m_variables.Count)
                {
                    m_variables[index].SetDataValue(value);
                }
            }

            if (variablesChanged)
            {
                this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }


        private List<SubscribedDataSetMirrorVariableModel> m_variables;
        private ConfigurationVersionDataType m_version;

        /// <summary>
        /// Replaces every variable, so earlier values are lost until the next frame sets them. It
        /// always returns true, so every metadata change raises Reset.
        /// </summary>
        private bool SetMetaData(DataSetMetaDataType metaData)
        {
            this.m_variables = metaData.Fields.Select((field) => new SubscribedDataSetMirrorVariableModel(field, this.RolePermissions)).ToList();
            this.m_version = metaData.ConfigurationVersion;
            return true;
        }
    }
    #endregion
}    

#pragma warning restore 1591
