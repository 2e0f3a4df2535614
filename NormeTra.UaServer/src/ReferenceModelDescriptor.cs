/*
 * Describes a model property annotated as a reference, exposing its current value as the reference
 * targets, along with the reference type and the direction flags. When the model implements
 * INotifyPropertyChanged, SubscribeTargetsChanged passes the current targets to a callback each
 * time that property is reported as changed; otherwise it returns the shared no-op disposable.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    internal class ReferenceModelDescriptor : IReferenceModelDescriptor
    {
        private readonly object m_instance;

        private readonly PropertyInfo m_property;

        /// <inheritdoc />
        public bool AutoNodeVersion { get; }

        /// <inheritdoc />
        public ExpandedNodeId TypeDefinitionId { get; }

        public ExpandedNodeId ReferenceTypeId { get; }

        public bool IsInverse { get; }

        public bool IsBidirectional { get; }

        /// <summary>
        /// References add no segment to the browse path.
        /// </summary>
        public AbsoluteName[] Path => AbsoluteName.EmptyArray;

        public bool IsNotifier => false;

        private static readonly object[] s_emptyObjectArray = new object[0];

        /// <summary>
        /// Read from the property on every access; the targets are not cached.
        /// </summary>
        public object Targets => m_property.GetValue(m_instance, s_emptyObjectArray);

        public string PropertyName => m_property.Name;

        public ReferenceModelDescriptor(object model, PropertyInfo property,
            ExpandedNodeId typeDefinitionId, ExpandedNodeId referenceTypeId,
            bool isInverse, bool isBidirectional, bool autoNodeVersion)
        {
            m_instance = model;
            m_property = property;
            TypeDefinitionId = typeDefinitionId;
            ReferenceTypeId = referenceTypeId;
            IsInverse = isInverse;
            IsBidirectional = isBidirectional;
            AutoNodeVersion = autoNodeVersion;
        }

        /// <summary>
        /// Callers can always dispose the result; without change notification they get the shared
        /// no-op disposable and never receive updates.
        /// </summary>
        public IDisposable SubscribeTargetsChanged(Action<object> onNext)
        {
            if (m_instance is INotifyPropertyChanged notifyPropertyChanged)
            {
                return new Subscription(onNext, this);
            }
            return EmptyDisposable.Instance;
        }

        /// <summary>
        /// Keeps a PropertyChanged handler attached to the model from construction until Dispose,
        /// which removes it.
        /// </summary>
        private sealed class Subscription : IDisposable
        {
            private readonly Action<object> m_action;

            private readonly ReferenceModelDescriptor m_descriptor;

            private INotifyPropertyChanged Parent => (INotifyPropertyChanged)m_descriptor.m_instance;

            internal Subscription(Action<object> action, ReferenceModelDescriptor description)
            {
                m_action = action;
                m_descriptor = description;
                Parent.PropertyChanged += OnPropertyChanged;
            }

            public void Dispose()
            {
                Parent.PropertyChanged -= OnPropertyChanged;
            }

            private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Notifications for other property names are ignored; for a match the targets are
                // read again and passed to the callback.
                if (e.PropertyName == m_descriptor.PropertyName)
                {
                    var values = m_descriptor.Targets;
                    m_action(values);
                }
            }
        }
    }
}
