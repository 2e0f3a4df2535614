/*
 * Holds one field of a mirrored data set as a variable whose value and status come from received
 * data set messages. ActivateModel stores the request context's namespace and type tables.
 * SetDataValue then uses these tables to check each incoming value against the field's declared
 * data type and value rank.
 */
#region Using Directives
using System;
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaBase;
using NormeTra.UaSchema;
using NormeTra.UaServer;
#endregion

#pragma warning disable 1591

namespace NormeTra.UaServer
{
    #region SubscribedDataSetMirrorVariableModel Class

    public partial class SubscribedDataSetMirrorVariableModel: BaseDataVariableModel, IActivatableModel
    {
        #region Public Properties
        
        
        /// <summary>
        /// Supplies the DataType and ValueRank that each incoming value is checked against; the
        /// constructor rejects null.
        /// </summary>
        public FieldMetaData FieldMetaData { get; }

        public RolePermissionTypeCollection RolePermissions { get; internal set; }

        #endregion

        #region Public Methods

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SubscribedDataSetMirrorVariableModel"/> class.
        /// </summary>
        /// <param name="fieldMetaData">The field meta data.</param>
        /// <param name="rolePermissions">The role permissions.</param>
        /// <exception cref="ArgumentNullException">
        /// fieldMetaData
        /// </exception>
        internal SubscribedDataSetMirrorVariableModel(FieldMetaData fieldMetaData, RolePermissionTypeCollection rolePermissions)
        {
            if (fieldMetaData == null)
            {
                throw new ArgumentNullException(nameof(fieldMetaData));
            }
            this.FieldMetaData = fieldMetaData;
            this.RolePermissions = rolePermissions;
        }
        #endregion

        /// <summary>
        /// A bad status is copied to the Value attribute and the value is cleared. A value that
        /// fails the type check gets BadTypeMismatch and is cleared as well. Otherwise both the
        /// status and the value are taken from the DataValue.
        /// </summary>
        internal void SetDataValue(DataValue value)
        {
            if (value.StatusCode.IsBad())
            {
                SetStatusCode("Value", value.StatusCode);
                this.Value = null;
            } else
            if (TypeUtils.IsInstanceOfDataType(value.WrappedValue, FieldMetaData.DataType, FieldMetaData.ValueRank, m_namespaceUris,  m_typeTable) == null)
            {
                SetStatusCode("Value", StatusCodes.BadTypeMismatch);
                this.Value = null;
            }
            else
            {
                SetStatusCode("Value", value.StatusCode);
                this.Value = value.Value;
            }
        }

        /// <summary>
        /// Both tables stay null until ActivateModel runs.
        /// </summary>
        private NamespaceTable m_namespaceUris;
        private ITypeTable m_typeTable;

        public void ActivateModel(RequestContext context)
        {
            m_namespaceUris = context.NamespaceUris;
            m_typeTable = context.TypeTable;
        }

        public void DeactivateModel()
        {
        }

        #endregion
    }
    #endregion
}    

#pragma warning restore 1591
