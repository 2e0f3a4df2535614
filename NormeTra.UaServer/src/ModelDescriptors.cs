/*
 * Wraps the parts of a model object (properties, events, method dispatchers, conditions and
 * collections) in descriptor objects that a server can read, write and subscribe to.
 * ModelDescriptor.GetModelDescription is the entry point: it reads attributes on the instance's
 * type and returns a collection descriptor when the instance raises collection-change
 * notifications, and an object descriptor otherwise. Property descriptors use reflection to
 * convert between the property's CLR value and a Variant in both directions. Each nested
 * Subscription attaches its handlers in its constructor and detaches them in Dispose, so callers
 * must dispose it to stop callbacks and to drop the model's reference to the handler.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Collections.Specialized;
using System.Runtime.ExceptionServices;
using NormeTra.UaBase;
using TypeInfo = NormeTra.UaBase.TypeInfo;

#pragma warning disable 1591

namespace NormeTra.UaServer
{

    #region Internal ModelDescriptor Classes

    ///<summary> This is an internal class, which is instantiated for properties of a model.</summary>
    internal class AttributeModelDescriptor : IAttributeModelDescriptor
    {
        #region PropertyChangedEventHandler Subscription Class

        /// <summary>
        /// Each notification rebuilds a whole DataValue from one freshly read piece and one cached
        /// piece, so the last variant and status code are kept between notifications.
        /// </summary>
        private sealed class Subscription : IDisposable
        {
            internal Subscription(Action<DataValue> action, AttributeModelDescriptor description)
            {
                m_action = action;
                m_descriptor = description;
                // Snapshot taken before attaching handlers, so the first notification of either
                // kind already has a value and a status to pair with.
                m_variant = m_descriptor.GetVariant();
                m_statusCode = m_descriptor.StatusCode;
                // Parent casts the model to INotifyPropertyChanged; SubscribeValueChanged checks
                // this first, so the cast cannot fail on that path.
                Parent.PropertyChanged += OnPropertyChanged;
                // Status notifications are optional; without this interface the status stays at
                // the snapshot, which StatusCode reports as Good.
                if (Parent is INotifyStatusCodeInfo info)
                {
                    info.StatusCodeChanged += OnStatusCodeChanged;
                }
            }

            #region IDisposable Members

            public void Dispose()
            {
                Parent.PropertyChanged -= OnPropertyChanged;
                if (Parent is INotifyStatusCodeInfo info)
                {
                    info.StatusCodeChanged -= OnStatusCodeChanged;
                }
            }

            #endregion

            #region Private Methods

            private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // The model raises PropertyChanged for all of its properties, so only the
                // descriptor's own property name passes; a null or different name is ignored.
                if (e.PropertyName == m_descriptor.PropertyName)
                {
                    m_variant = m_descriptor.GetVariant();
                    // SourceTimestamp is the time the notification is handled, in UTC, not a time
                    // supplied by the model.
                    DataValue value = new DataValue { WrappedValue = m_variant, StatusCode = m_statusCode, SourceTimestamp = DateTime.UtcNow };
                    m_action.Invoke(value);
                }
            }

            private void OnStatusCodeChanged(object sender, StatusCodeChangedEventArgs e)
            {
                if (e.PropertyName == m_descriptor.PropertyName)
                {
                    // Only the status is reread here; the value is the variant cached at the last
                    // property change or at construction.
                    m_statusCode = m_descriptor.StatusCode;
                    DataValue value = new DataValue { WrappedValue = m_variant, StatusCode = m_statusCode, SourceTimestamp = DateTime.UtcNow };
                    m_action.Invoke(value);
                }
            }

            #endregion

            #region Private Properties

            private INotifyPropertyChanged Parent => (INotifyPropertyChanged)m_descriptor.m_instance;

            #endregion

            #region Private Fields

            private readonly Action<DataValue> m_action;
            private readonly AttributeModelDescriptor m_descriptor;
            private Variant m_variant;
            private StatusCode m_statusCode;

            #endregion
        }

        #endregion

        #region public methods

        /// <summary> Constructor.</summary>
        public AttributeModelDescriptor(object model, PropertyInfo property, AbsoluteName[] name, uint attributeId, InitMode? initMode, BindMode? bindMode, bool isNotifier)
        {
            // Bind and init modes are resolved once here from the property's readability,
            // writability and whether the model notifies, so later changes to the model's type
            // abilities are not seen.
            m_property = property;
            m_type = property.PropertyType;
            m_dataType = TypeInfo.Construct(property.PropertyType);
            Path = name;
            m_instance = model;
            AttributeId = attributeId;
            IsNotifier = isNotifier;
            BindMode = GetBindMode(bindMode, property, model);
            InitMode = GetInitMode(initMode, property, model);
        }

        /// <summary> Subscribes an action to be executed when the attribute value has been changed.</summary>
        public IDisposable SubscribeValueChanged(Action<DataValue> onNext)
        {
            // Checked up front so the caller gets a clear InvalidOperationException rather than a
            // cast failure inside Subscription.
            if (!(m_instance is INotifyPropertyChanged))
            {
                throw new InvalidOperationException($"The model does not implement the INotifyPropertyChanged interface");
            }

            return new Subscription(onNext, this);
        }

        #endregion

        #region IAttributeModelDescriptor Properties

        /// <summary>Name of the Property the Descriptor is bound to.</summary>
        public string PropertyName => m_property.Name;

        ///<summary> The initialization mode.</summary>
        public InitMode InitMode { get; }

        ///<summary> The binding mode.</summary>
        public BindMode BindMode { get; }

        ///<summary> The attribute id.</summary>
        public uint AttributeId { get; }

        ///<summary> The value of the node attribute. </summary>
        public DataValue Value
        {
            get
            {
                // Every read calls the property getter, converts the result and stamps the current
                // UTC time; nothing is cached.
                return new DataValue
                {
                    WrappedValue = ObjectToVariant(InternalValue, m_type, m_dataType),
                    StatusCode = StatusCode,
                    SourceTimestamp = DateTime.UtcNow
                };
            }
            set
            {
                // Only the wrapped value is used; the incoming status code and timestamps are
                // dropped before the reflected setter runs.
                InternalValue = VariantToObject(value.WrappedValue, m_type, m_dataType);
            }
        }

        #endregion

        #region IModelDescriptor Properties

        /// <summary>Path to the property.</summary>
        public AbsoluteName[] Path { get; }

        /// <summary>Does it contain UaNotifierAttribute.</summary>
        public bool IsNotifier { get; }

        #endregion

        #region Private Methods

        /// <summary> Converts a Variant to a object.</summary>
        private static object VariantToObject(Variant variant, Type type, TypeInfo dataType)
        {
            // Fast path: a value that already fits the property type, such as a boxed int for an
            // int property, is returned unchanged; null never matches and falls through.
            object value = variant.Value;
            if (type.IsInstanceOfType(value))
            {
                return value;
            }

            object newValue = value;
            // Structure values are unwrapped to their Body; in array form every element must be an
            // ExtensionObject or the cast throws InvalidCastException.
            if (variant.TypeInfo.BuiltInType == BuiltInType.ExtensionObject)
            {
                if (variant.TypeInfo.ValueRank == ValueRanks.Scalar)
                {
                    if (newValue is ExtensionObject extensionObject)
                    {
                        newValue = extensionObject.Body;
                    }
                    else if (newValue is Array array)
                    {
                        Debug.Assert(type.IsArray);
                        // The element type comes from the property type, so a property of type
                        // Foo[] receives a new Foo[] of the same length holding each element's
                        // Body.
                        Array values = Array.CreateInstance(type.GetElementType(), array.Length);
                        for (int ii = 0; ii < values.Length; ii++)
                        {
                            values.SetValue(((ExtensionObject)array.GetValue(ii)).Body, ii);
                        }
                        newValue = values;
                    }
                }
                else
                {
                    // A non-array value with a non-scalar rank passes through unchanged.
                    if (newValue is Array array)
                    {
                        Array oldValues = array;
                        Array newValues = Array.CreateInstance(type.GetElementType(), oldValues.Length);
                        for (int ii = 0; ii < newValues.Length; ii++)
                        {
                            newValues.SetValue(((ExtensionObject)oldValues.GetValue(ii)).Body, ii);
                        }
                        newValue = newValues;
                    }
                }
            }
            else if (dataType.BuiltInType == BuiltInType.Enumeration)
            {
                // The number is turned into the enum type, looking through Nullable, so a value 2
                // for a property of type E? becomes the E member with value 2; null stays null.
                newValue = value == null ? null : Enum.ToObject(Nullable.GetUnderlyingType(type) ?? type, value);
            }
            else if (
                    dataType.BuiltInType != BuiltInType.Null &&
                    dataType.BuiltInType != BuiltInType.Variant)
            {
                switch (dataType.BuiltInType)
                {
                    case BuiltInType.Byte:
                    case BuiltInType.UInt16:
                    case BuiltInType.UInt32:
                    case BuiltInType.UInt64:
                        {
                            // An enum property whose data type reports an unsigned integer is
                            // mapped to the enum member by number rather than cast to the integer
                            // type.
                            Type innerNullableType = Nullable.GetUnderlyingType(type) ?? type;
                            if (innerNullableType.IsEnum)
                            {
                                newValue = Enum.ToObject(innerNullableType, value);
                                break;
                            }
                            newValue = TypeUtils.Cast(value, dataType.BuiltInType);
                            break;
                        }

                    default:
                        // All other built-in types are cast to the descriptor's data type; Null
                        // and Variant data types skip conversion and keep the raw value.
                        newValue = TypeUtils.Cast(value, dataType.BuiltInType);
                        break;
                }
            }

            return newValue;
        }

        /// <summary>
        /// Used by Subscription to take the current value as a variant, with the same conversion as
        /// the Value getter.
        /// </summary>
        private Variant GetVariant()
        {
            return ObjectToVariant(InternalValue, m_type, m_dataType);
        }

        /// <summary> Converts a object to a Variant.</summary>
        private static Variant ObjectToVariant(object value, Type type, TypeInfo dataType)
        {
            // For a Null or Variant data type the type is inferred from the current value on each
            // call, so a boxed double yields a Double variant.
            if (dataType.BuiltInType == BuiltInType.Null || dataType.BuiltInType == BuiltInType.Variant)
            {
                dataType = TypeInfo.Construct(value);
            }

            value = TypeUtils.Clone(value);

            return new Variant(value, dataType);
        }


        /// <summary>
        /// A null or FromNodeToModel request gives FromNodeToModel only for a writable property;
        /// FromModelToNode needs a readable one; anything else gives None. Example: a null request
        /// on a read-only property gives None, not FromModelToNode.
        /// </summary>
        private static InitMode GetInitMode(InitMode? requested, PropertyInfo property, object instance)
        {
            if ((requested == null || requested == InitMode.FromNodeToModel) && property.CanWrite)
            {
                return InitMode.FromNodeToModel;
            }

            if (requested == InitMode.FromModelToNode && property.CanRead)
            {
                return InitMode.FromModelToNode;
            }

            return InitMode.None;
        }

        /// <summary>
        /// Capability first: a readable property on a notifying model can bind TwoWay if writable,
        /// otherwise FromModelToNode; without notification it is None. The request can only narrow
        /// this. Example: TwoWay requested on a read-only property of a notifying model returns
        /// FromModelToNode.
        /// </summary>
        private static BindMode GetBindMode(BindMode? requested, PropertyInfo property, object instance)
        {
            BindMode canBind = BindMode.None;
            if (property.CanRead && instance is INotifyPropertyChanged)
            {
                if (property.CanWrite)
                {
                    canBind = BindMode.TwoWay;
                }
                else
                {
                    canBind = BindMode.FromModelToNode;
                }
            }
            // With no request the full capability is granted.
            if (requested == null)
            {
                return canBind;
            }
            switch (requested.Value)
            {
                case BindMode.None:
                    {
                        return requested.Value;
                    }

                case BindMode.FromModelToNode:
                    {
                        if (canBind == BindMode.FromModelToNode || canBind == BindMode.TwoWay)
                        {
                            return requested.Value;
                        }
                        else
                        {
                            return BindMode.None;
                        }
                    }

                // TwoWay returns the capability, which may be FromModelToNode or None instead.
                case BindMode.TwoWay:
                    {
                        return canBind;
                    }
            }
            // A requested value outside the three handled cases resolves to None.
            return BindMode.None;
        }

        #endregion

        #region Private Properties

        private StatusCode StatusCode
        {
            get
            {
                // Status is asked of the model per property name; models without
                // INotifyStatusCodeInfo always report Good.
                if (m_instance is INotifyStatusCodeInfo info)
                {
                    return info.GetStatusCode(m_property.Name);
                }
                return StatusCodes.Good;
            }
        }

        /// <summary> Retrieves the internal value of the attribute.</summary>
        private object InternalValue
        {
            get
            {
                // The empty index array reads the property as non-indexed.
                return m_property.GetValue(m_instance, s_emptyObjectArray);
            }
            set
            {
                try
                {
                    m_property.SetValue(m_instance, value, s_emptyObjectArray);
                }
                catch (TargetInvocationException tie)
                {
                    // Reflection wraps a setter's exception in TargetInvocationException;
                    // rethrowing the inner one through ExceptionDispatchInfo gives callers the
                    // setter's own exception type with its original stack trace.
                    ExceptionDispatchInfo.Capture(tie.InnerException).Throw();
                }
            }
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// One shared empty array serves every non-indexed get and set instead of a new allocation
        /// each time.
        /// </summary>
        private static readonly object[] s_emptyObjectArray = new object[] { };
        private readonly object m_instance;
        private readonly PropertyInfo m_property;
        private readonly Type m_type;
        private readonly TypeInfo m_dataType;

        #endregion
    }

    ///<summary> This is an internal class, which is instantiated for events of a model.</summary>
    internal class EventModelDescriptor : IEventModelDescriptor
    {
        #region Event Subscription class

        /// <summary>
        /// Works for any event by building a delegate of the event's own handler type bound to
        /// OnEventRaised; Delegate.CreateDelegate throws if that type cannot bind to an (object,
        /// object) method returning void, for example one with a value-type argument.
        /// </summary>
        private sealed class Subscription : IDisposable
        {
            internal Subscription(Action<object> action, EventInfo eventInfo, object parent)
            {
                m_action = action;
                m_event = eventInfo;
                m_parent = parent;
                // GetMethod with only a name finds public methods only, so OnEventRaised must stay
                // public for this lookup to succeed.
                var method = typeof(EventModelDescriptor.Subscription).GetMethod(nameof(EventModelDescriptor.Subscription.OnEventRaised));
                m_delegate = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, method);
                // The exact delegate instance is stored so Dispose can remove the same handler
                // that was added.
                m_event.AddEventHandler(m_parent, m_delegate);
            }

            #region IDisposable Members

            public void Dispose()
            {
                m_event.RemoveEventHandler(m_parent, m_delegate);
            }
            #endregion

            #region Public Methods

            /// <summary>The event handler invoked by the model when the event was raised.</summary>
            public void OnEventRaised(object sender, object e)
            {
                // The sender is dropped; only the event argument reaches the subscriber.
                m_action.Invoke(e);
            }
            #endregion

            #region Private fields
            private readonly Action<object> m_action;
            private readonly Delegate m_delegate;
            private readonly EventInfo m_event;
            private readonly object m_parent;
            #endregion
        }
        #endregion

        #region Public Methods

        /// <summary>Constructs a EventModelDescriptor.</summary>
        public EventModelDescriptor(object model, EventInfo eventInfo, AbsoluteName[] name)
        {
            m_instance = model;
            m_event = eventInfo;
            Path = name;
        }

        /// <summary> Subscribes the invocation of an action when the event is raised.</summary>
        public IDisposable SubscribeEventRaised(Action<object> onNext)
        {
            // Each call adds a separate handler to the model's event, and disposing one
            // subscription leaves the others attached.
            return new Subscription(onNext, m_event, m_instance);
        }

        #endregion

        #region IEventModelDescriptor Properties

        /// <summary>Path to the event in the model.</summary>
        public AbsoluteName[] Path { get; }

        #endregion

        #region IModelDescriptor Properties

        /// <summary>False</summary>
        public bool IsNotifier => false;

        #endregion

        #region Private fields

        private readonly object m_instance;
        private readonly EventInfo m_event;

        #endregion
    }

    ///<summary> This is an internal class, which is instantiated for the methods of a model.</summary>
    internal class MethodsModelDescriptor : IMethodsModelDescriptor
    {
        /// <summary>Constructor of MethodsModelDescriptor</summary>
        public MethodsModelDescriptor(IMethodDispatcher dispatcher, AbsoluteName[] name)
        {
            // Pairs the dispatcher that serves the model's methods with their path; it holds no
            // other state.
            MethodDispatcher = dispatcher;
            Path = name;
        }

        /// <summary>MethodDispatcher of the MethodsModelDescriptor.</summary>
        public IMethodDispatcher MethodDispatcher { get; }

        /// <summary>Path of the MethodsModelDescriptor.</summary>
        public AbsoluteName[] Path { get; }

        /// <summary>False</summary>
        public bool IsNotifier => false;
    }

    ///<summary> This is an internal class, which is instantiated for the condition properties of a model.</summary>
    internal class ConditionModelDescriptor : IConditionModelDescriptor, IModelDescriptor
    {
        /// <summary> Condition object of the model. </summary>
        public ICondition Condition { get; }

        /// <summary>Constructor of ConditionModelDescriptor</summary>
        public ConditionModelDescriptor(ICondition condition, AbsoluteName[] name)
        {
            // Holds the condition object and its path; it has no subscription of its own.
            Condition = condition;
            Path = name;
        }

        /// <summary>Path of the ConditionModelDescriptor.</summary>
        public AbsoluteName[] Path { get; }

        /// <summary>False</summary>
        public bool IsNotifier => false;
    }

    ///<summary> This is an internal class, which is instantiated for the root of a model whose class implements INotifyCollectionChanged.</summary>
    internal class CollectionModelDescriptor : ObjectModelDescriptor, ICollectionModelDescriptor
    {
        #region CollectionChanged Subscription class

        /// <summary>
        /// Forwards every CollectionChanged event of the model to the subscriber, from construction
        /// until Dispose.
        /// </summary>
        private sealed class Subscription : IDisposable
        {
            internal Subscription(Action<NotifyCollectionChangedEventArgs> action, INotifyCollectionChanged parent)
            {
                m_action = action;
                m_parent = parent;
                m_parent.CollectionChanged += OnCollectionChanged;
            }

            #region IDisposable Members

            public void Dispose()
            {
                m_parent.CollectionChanged -= OnCollectionChanged;
            }
            #endregion

            #region Private Methods

            /// <summary>The event handler invoked by the model when the collection has changed.</summary>
            private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                m_action.Invoke(e);
            }
            #endregion

            #region Private fields

            private readonly Action<NotifyCollectionChangedEventArgs> m_action;
            private readonly INotifyCollectionChanged m_parent;
            #endregion
        }
        #endregion


        /// <summary> Constructor</summary>
        public CollectionModelDescriptor(INotifyCollectionChanged incc, ExpandedNodeId typeDefinitionId,
            AbsoluteName[] path, bool isNotifier, bool autoNodeVersion, bool createNodeVersion)
        : base(incc, typeDefinitionId, path, isNotifier, autoNodeVersion, createNodeVersion)
        {
            // Kept typed as INotifyCollectionChanged so Items and SubscribeCollectionChanged can
            // use the collection directly.
            m_instance = incc;
        }

        #region IObjectModelDescriptor Methods

        /// <summary>Gets the descriptor for a model instance.</summary>
        public IObjectModelDescriptor GetModelDescriptor(object model)
        {
            // Items are described by the same entry point as the root, so they need their own
            // UaTypeDefinitionAttribute and a non-null instance or it throws; a result that is not
            // an object descriptor comes back as null.
            return ModelDescriptor.GetModelDescription(model) as IObjectModelDescriptor;
        }

        #endregion

        #region ICollectionModelDescriptor Properties

        /// <summary>Collection of items.</summary>
        public IEnumerable Items => m_instance as IEnumerable ?? Enumerable.Empty<object>();

        #endregion

        #region ICollectionModelDescriptor Methods

        /// <summary>Subscribe the invocation of the action when the collection has changed.</summary>
        public IDisposable SubscribeCollectionChanged(Action<NotifyCollectionChangedEventArgs> onNext)
        {
            // The field is typed as INotifyCollectionChanged, so this fails only when the
            // constructor received null.
            if (m_instance is INotifyCollectionChanged incc)
            {
                return new Subscription(onNext, incc);
            }

            throw new InvalidOperationException($"Model does not implement INotifyCollectionChanged");
        }
        #endregion

        #region Private Fields
        private readonly INotifyCollectionChanged m_instance;
        #endregion
    }


    #endregion

    #region ModelDescriptor

    ///<summary> Creates the descriptor for the root of a model instance.</summary>
    internal static class ModelDescriptor
    {
        ///<summary> Gets the descriptor for a model instance.</summary>
        public static IModelDescriptor GetModelDescription(object instance)
        {
            // Builds the descriptor for the root of a model, so every path starts from
            // AbsoluteName.EmptyArray.
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }

            var type = instance.GetType();
            // Attribute lookup includes inherited attributes, so a decorated base class is enough;
            // only the first type definition found is used.
            var typeDef = PlatformUtils.GetCustomAttributes<UaTypeDefinitionAttribute>(type, true).FirstOrDefault();
            bool isNotifier = PlatformUtils.GetCustomAttributes<UaNotifierAttribute>(type, true).Any();

            // A type definition is required; a type carrying only the notifier or
            // auto-node-version attribute is still rejected.
            if (typeDef == null)
            {
                throw new InvalidOperationException($"The type {type} is not decorated by an UaTypeDefinitionAttribute.");
            }
            // The auto-node-version attribute is optional; when absent both version flags stay
            // false.
            var autoNodeVersion = PlatformUtils.GetCustomAttributes<UaAutoNodeVersionAttribute>(type, true).FirstOrDefault();

            bool autoNodeVersionExist = false;
            bool createNodeVersion = false;
            if (autoNodeVersion != null)
            {
                autoNodeVersionExist = true;
                createNodeVersion = autoNodeVersion.CreateNode;
            }
            // Collections are tested first and get CollectionModelDescriptor, which derives from
            // ObjectModelDescriptor, so callers expecting an object descriptor still get one.
            if (instance is INotifyCollectionChanged incc)
            {
                return new CollectionModelDescriptor(incc, typeDef.ExpandedNodeId, AbsoluteName.EmptyArray, isNotifier, autoNodeVersionExist, createNodeVersion);
            }
            return new ObjectModelDescriptor(instance, typeDef.ExpandedNodeId, AbsoluteName.EmptyArray, isNotifier, autoNodeVersionExist, createNodeVersion);
        }
    }
    #endregion
}
