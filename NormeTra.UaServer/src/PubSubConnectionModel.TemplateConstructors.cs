/*
 * Builds a connection model either empty or as a copy of a template. With a null template, only
 * Address, Status and TransportProfileUri get fresh instances and the rest stay unset. With a
 * template, nested models are copied through their own copy constructors, Diagnostics and
 * TransportSettings only when present, and the properties array is cloned shallowly.
 */
namespace NormeTra.UaServer
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;

    using NormeTra.UaBase;
    using KeyValuePair = NormeTra.UaBase.KeyValuePair;

    #endregion // Using Directives

    public partial class PubSubConnectionModel
    {
        public PubSubConnectionModel()
            : this(null, null)
        {
        }

        /// <summary>
        /// Template copy constructor; it creates no live connection and no groups.
        /// </summary>
        public PubSubConnectionModel(PubSubConnectionModel template, DummyArgument dummy = null) : base(template, dummy)
        {
            // A null template still gets a usable Address, Status and selection list, so callers
            // can dereference them without a null check.
            if (template == null)
            {
                Address = new NetworkAddressModel();
                Status = new PubSubStatusModel();
                TransportProfileUri = new SelectionListModel<String>();
                return;
            }

            Address = new NetworkAddressModel(template.Address);
            // Array.Clone gives a new array that shares the same KeyValuePair elements, so later
            // edits to the copy's array do not touch the template's array.
            ConnectionProperties = (template.ConnectionProperties == null) ? null : template.ConnectionProperties.Clone() as KeyValuePair[];
            if (template.Diagnostics != null)
            {
                Diagnostics = new PubSubDiagnosticsConnectionModel(template.Diagnostics);
            }
            // Copied by reference, not deep-copied like the nested models.
            PublisherId = template.PublisherId;
            Status = new PubSubStatusModel(template.Status);
            TransportProfileUri = new SelectionListModel<String>(template.TransportProfileUri);
            if (template.TransportSettings != null)
            {
                TransportSettings = new ConnectionTransportModel(template.TransportSettings);
            }
        }
    }
}
