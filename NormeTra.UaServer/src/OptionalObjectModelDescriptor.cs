/*
 * Describes a child object property whose value is null, recording the parent, the property and
 * the type definition needed to create the child later. Create builds an instance through a
 * constructor whose parameters all have defaults, stores it in the parent's property and returns a
 * descriptor for it. That descriptor has an empty path because this descriptor already carries the
 * child's browse name.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    internal class OptionalObjectModelDescriptor : IOptionalObjectModelDescriptor
    {
        private readonly object m_parent;

        private readonly PropertyInfo m_property;

        private readonly ExpandedNodeId m_typeDefinition;

        private readonly bool m_isNotifier;

        public AbsoluteName[] Path { get; }

        /// <summary>
        /// Always reports false; the stored notifier flag is only passed on to the descriptor that
        /// Create returns.
        /// </summary>
        public bool IsNotifier => false;

        public OptionalObjectModelDescriptor(object model, PropertyInfo property, ExpandedNodeId typeDefinition, AbsoluteName[] name, bool isNotifier)
        {
            m_parent = model;
            m_property = property;
            m_typeDefinition = typeDefinition;
            Path = name;
            m_isNotifier = isNotifier;
        }

        /// <summary>
        /// Returns null when no usable constructor exists; the type definition used comes from the
        /// declared property type, not from the type of the created instance.
        /// </summary>
        public IModelDescriptor Create()
        {
            var instance = CreateInstance();
            if (instance != null)
            {
                m_property.SetValue(m_parent, instance);
                var autoNodeVersionAttribute = instance.GetType().GetCustomAttributes(true).OfType<UaAutoNodeVersionAttribute>().FirstOrDefault();
                bool autoNodeVersion;
                bool createNodeVersion;
                if (autoNodeVersionAttribute != null)
                {
                    autoNodeVersion = true;
                    createNodeVersion = autoNodeVersionAttribute.CreateNode;
                }
                else
                {
                    autoNodeVersion = false;
                    createNodeVersion = false;
                }

                if (instance is INotifyCollectionChanged notifyCollectionChanged)
                {
                    return new CollectionModelDescriptor(notifyCollectionChanged, m_typeDefinition, AbsoluteName.EmptyArray, m_isNotifier, autoNodeVersion, createNodeVersion);
                }
                return new ObjectModelDescriptor(instance, m_typeDefinition, AbsoluteName.EmptyArray, m_isNotifier, autoNodeVersion, createNodeVersion);
            }
            return null;
        }

        private object CreateInstance()
        {
            // Picks the constructor with the fewest parameters among those whose parameters all
            // have defaults; for example, with constructors () and (int size = 4) it picks (), and
            // a type that has only (int size) gives null.
            var constructor = m_property.PropertyType.GetConstructors().OrderBy(c => c.GetParameters().Length).Where(c => c.GetParameters().All(p => p.HasDefaultValue)).FirstOrDefault();
            if (constructor != null)
            {
                var args = constructor.GetParameters().Select(p => p.DefaultValue).ToArray();
                return constructor.Invoke(args);
            }
            return null;
        }
    }
}
