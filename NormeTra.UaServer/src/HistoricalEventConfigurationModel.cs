/*
 * Models an OPC UA historical event configuration object: an EventTypes folder plus two optional
 * archive start times. The copy constructor either creates an empty folder or builds a new folder
 * from the template's, then copies whichever timestamps the template has set; the timestamp
 * setters go through SetField with the property name.
 */
#region Using Directives
using System;
using NormeTra.UaBase;
#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// A description for the <see cref="HistoricalEventConfigurationModel"/> ObjectType.
    /// </summary>
    [UaTypeDefinition(NodeId = 32621u, NamespaceUri = Namespaces.OpcUa)]
    public class HistoricalEventConfigurationModel : BaseObjectModel
    {
        private DateTime? m_StartOfArchive;
        private DateTime? m_StartOfOnlineArchive;

        public HistoricalEventConfigurationModel() : this(null, null)
        {
        }

        public HistoricalEventConfigurationModel(HistoricalEventConfigurationModel template, DummyArgument dummy = null) : base(template, null)
        {
            // EventTypes is never left null by either branch of this constructor, unlike the two
            // nullable timestamps.
            if (template == null)
            {
                EventTypes = new FolderModel();
                return;
            }
            this.EventTypes = new FolderModel(template.EventTypes);
            // A timestamp that is null in the template is skipped, so it stays null in the copy.
            if (template.StartOfArchive.HasValue)
            {
                this.StartOfArchive = template.StartOfArchive.Value;
            }
            if (template.StartOfOnlineArchive.HasValue)
            {
                this.StartOfOnlineArchive = template.StartOfOnlineArchive.Value;
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public FolderModel EventTypes { get; set; }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public DateTime? StartOfArchive
        {
            get
            {
                return m_StartOfArchive;
            }

            set
            {
                SetField(ref m_StartOfArchive, value, "StartOfArchive");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public DateTime? StartOfOnlineArchive
        {
            get
            {
                return m_StartOfOnlineArchive;
            }

            set
            {
                SetField(ref m_StartOfOnlineArchive, value, "StartOfOnlineArchive");
            }
        }

    }
}
