/*
 * Describes a model object by reflection, producing a lazy sequence of child descriptors for its
 * members. Properties with an instance declaration become attribute, child object, optional object
 * or collection descriptors. Properties with a reference annotation become reference descriptors,
 * annotated events become event descriptors, and the condition and method dispatcher interfaces
 * add descriptors for the node itself. A child object that is not a collection gets its own
 * ObjectModelDescriptor, which describes its members in the same way. Activate lets a model that
 * implements IActivatableModel react when it becomes active and inactive.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using NormeTra.UaBase;
using EventInfo = System.Reflection.EventInfo;

namespace NormeTra.UaServer
{
    internal class ObjectModelDescriptor : IObjectModelDescriptor
    {
        /// <summary>
        /// The model object being reflected over; its property values are read each time
        /// ModelDescriptors is enumerated.
        /// </summary>
        private readonly object m_instance;

        public AbsoluteName[] Path { get; }

        public bool IsNotifier { get; }

        public bool AutoNodeVersion { get; }

        public bool CreateNodeVersion { get; }

        /// <summary>
        /// An iterator, so nothing is reflected until enumeration, and each enumeration reads the
        /// current property values again; a property that was null may later yield a full
        /// descriptor instead of an optional one.
        /// </summary>
        public IEnumerable<IModelDescriptor> ModelDescriptors
        {
            get
            {
                var type = m_instance.GetType();
                // An optional public static ModelAnnotator property on the model type can adjust
                // each instance annotation by property name.
                var annotator = GetModelAnnotator(type);
                foreach (var prop in GetProperties(type))
                {
                    var annotation = prop.GetCustomAttributes(inherit: true).OfType<UaInstanceDeclarationAttribute>().FirstOrDefault();
                    if (annotation != null)
                    {
                        var descriptionAnnotation = new InstanceAnnotation(annotation);
                        annotator?.AdjustAnnotation(prop.Name, ref descriptionAnnotation);
                        var objectAttribute = prop.PropertyType.GetCustomAttributes(inherit: true).OfType<UaTypeDefinitionAttribute>().FirstOrDefault();
                        var name = GetAbsoluteNames(prop.Name, annotation);
                        var isNotifier = prop.GetCustomAttributes(inherit: true).OfType<UaNotifierAttribute>().Any();
                        // The declared property type decides whether this is a child object;
                        // without a type definition the property is described as an attribute
                        // value.
                        if (objectAttribute != null)
                        {
                            var instance = prop.GetValue(m_instance, s_emptyObjectArray);
                            if (!isNotifier)
                            {
                                isNotifier = prop.PropertyType.GetCustomAttributes(inherit: true).OfType<UaNotifierAttribute>().Any();
                            }

                            // A null child is described by an optional descriptor, which records
                            // the parent and the property so it can assign a new instance later.
                            if (instance == null)
                            {
                                yield return new OptionalObjectModelDescriptor(m_instance, prop, objectAttribute.ExpandedNodeId, name, isNotifier);
                            }
                            else
                            {
                                var instanceType = instance.GetType();
                                var objectAttribute2 = instanceType.GetCustomAttributes(inherit: true).OfType<UaTypeDefinitionAttribute>().FirstOrDefault();
                                // A type definition on the runtime type takes precedence over the
                                // declared one, so a derived instance is described with its own
                                // type definition.
                                if (objectAttribute2 != null)
                                {
                                    objectAttribute = objectAttribute2;
                                }
                                var autoNodeVersionAttribute = instanceType.GetCustomAttributes(true).OfType<UaAutoNodeVersionAttribute>().FirstOrDefault();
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

                                // Child objects that raise collection change notifications are
                                // described as collections rather than as single objects.
                                if (instance is INotifyCollectionChanged notifyCollectionChanged)
                                {
                                    yield return new CollectionModelDescriptor(notifyCollectionChanged, objectAttribute.ExpandedNodeId, name, isNotifier, autoNodeVersion, createNodeVersion);
                                }
                                else
                                {
                                    yield return new ObjectModelDescriptor(instance, objectAttribute.ExpandedNodeId, name, isNotifier, autoNodeVersion, createNodeVersion);
                                }
                            }
                            continue;
                        }
                        // An attribute id of zero, or the IsValue flag, maps to the Value
                        // attribute; for example AttributeId 0 gives Attributes.Value, while a
                        // nonzero id without IsValue is kept as given. Only this attribute
                        // descriptor uses the init and bind modes after the annotator has adjusted
                        // them.
                        var attributeId = annotation.IsValue || annotation.AttributeId == 0 ? Attributes.Value : annotation.AttributeId;
                        yield return new AttributeModelDescriptor(m_instance, prop, name, attributeId, descriptionAnnotation.InitMode, descriptionAnnotation.BindMode, isNotifier);
                        continue;
                    }
                    // References are checked only on properties without an instance declaration;
                    // the reference descriptor receives this object's type definition and node
                    // version setting.
                    var referenceAttribute = prop.GetCustomAttributes(inherit: true).OfType<UaReferenceAttribute>().FirstOrDefault();
                    if (referenceAttribute != null)
                    {
                        yield return new ReferenceModelDescriptor(m_instance, prop, TypeDefinitionId, referenceAttribute.ExpandedNodeId, referenceAttribute.IsInverse, referenceAttribute.IsBidirectional, AutoNodeVersion);
                    }
                }

                foreach (var evt in GetEvents(type))
                {
                    var eventAttribute = evt.GetCustomAttributes(inherit: true).OfType<UaEventAttribute>().FirstOrDefault();
                    if (eventAttribute != null)
                    {
                        // Events, the condition and the method dispatchers all describe this node
                        // itself, hence the empty path.
                        var name = AbsoluteName.EmptyArray;
                        yield return new EventModelDescriptor(m_instance, evt, name);
                    }
                }

                if (m_instance is ICondition condition)
                {
                    yield return new ConditionModelDescriptor(condition, AbsoluteName.EmptyArray);
                }

                // The async dispatcher takes precedence: the iterator stops here, so a model that
                // implements both dispatcher interfaces yields only the async one.
                if (m_instance is IAsyncMethodDispatcher asyncMethodDispatcher)
                {
                    yield return new AsyncMethodsModelDescriptor(asyncMethodDispatcher, AbsoluteName.EmptyArray);
                    yield break;
                }
                if (m_instance is IMethodDispatcher methodDispatcher)
                {
                    yield return new MethodsModelDescriptor(methodDispatcher, AbsoluteName.EmptyArray);
                }
            }
        }

        private static readonly object[] s_emptyObjectArray = new object[0];

        /// <summary>
        /// Looks for a public static property named ModelAnnotator, including one inherited from a
        /// base type, and returns its value when that value is a ModelAnnotator; otherwise it
        /// returns null.
        /// </summary>
        private static ModelAnnotator GetModelAnnotator(Type type)
        {
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy;
            var propertyInfo = type.GetProperty(nameof(ModelAnnotator), flags);

            if (propertyInfo != null && propertyInfo.CanRead)
            {
                return propertyInfo.GetValue(null, null) as ModelAnnotator;
            }
            return null;
        }

        public ExpandedNodeId TypeDefinitionId { get; }

        public ObjectModelDescriptor(object instance, ExpandedNodeId typeDefinitionId, AbsoluteName[] path, bool isNotifier, bool autoNodeVersion, bool createNodeVersion)
        {
            m_instance = instance;
            TypeDefinitionId = typeDefinitionId;
            Path = path;
            IsNotifier = isNotifier;
            AutoNodeVersion = autoNodeVersion;
            CreateNodeVersion = createNodeVersion;
        }

        /// <summary>
        /// Returns null when the model does not implement IActivatableModel; otherwise it activates
        /// the model now and returns a disposable that calls DeactivateModel once.
        /// </summary>
        public IDisposable Activate(RequestContext context)
        {
            if (m_instance is IActivatableModel descriptor)
            {
                descriptor.ActivateModel(context);
                return new AnonymousDisposable(descriptor.DeactivateModel);
            }
            return null;
        }

        /// <summary>
        /// An attribute-style declaration adds no browse path. Otherwise the path is one name: the
        /// property name in the standard OPC UA namespace by default, with either part replaced
        /// when the attribute supplies it.
        /// </summary>
        private static AbsoluteName[] GetAbsoluteNames(string name, UaInstanceDeclarationAttribute attribute)
        {
            if (attribute.IsAttribute)
            {
                return AbsoluteName.EmptyArray;
            }

            var browseName = name;
            var namespaceUri = "http://opcfoundation.org/UA/";

            if (attribute.NamespaceUri != null)
            {
                namespaceUri = attribute.NamespaceUri;
            }

            if (attribute.BrowseName != null)
            {
                browseName = attribute.BrowseName;
            }
            return new[] {new AbsoluteName(browseName, namespaceUri)};
        }

        /// <summary>
        /// Walks from the runtime type up through its base types and takes the public instance
        /// properties declared at each level. The name set keeps only the most derived property of
        /// each name, so a property hidden with new is reported once.
        /// </summary>
        private IEnumerable<PropertyInfo> GetProperties(Type type)
        {
            var existingProperties = new HashSet<string>();
            var objType = typeof(object);
            while (type != null || type == objType)
            {
                var typeProperties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                foreach (var property in typeProperties)
                {
                    if (existingProperties.Add(property.Name))
                    {
                        yield return property;
                    }
                }
                type = type.BaseType;
            }
        }

        /// <summary>
        /// Does the same walk for public instance events, again keeping only the most derived event
        /// of each name.
        /// </summary>
        private IEnumerable<EventInfo> GetEvents(Type type)
        {
            var existingEvents = new HashSet<string>();
            var objType = typeof(object);
            while (type != null || type == objType)
            {
                var typeEvents = type.GetEvents(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                foreach (var evt in typeEvents)
                {
                    if (existingEvents.Add(evt.Name))
                    {
                        yield return evt;
                    }
                }
                type = type.BaseType;
            }
        }
    }
}
