using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A dummy argument used to allow strongly typed classes to call base class constructors.
    /// </summary>
    public sealed class DummyArgument
    {
        // Must be private since the domain class is not used as a parameter.
        private DummyArgument()
        {
        }
    }

    /// <summary>
    /// Tracks the state of an application defined client side model that is being bound to an OPC UA value.
    /// </summary>
    /// <remarks>
    /// This is used in client contexts. It is returned when a call to <see cref="IMappingObject.Bind"/> succeeded.
    /// </remarks>
    public class ModelHandle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModelHandle"/> class.
        /// </summary>
        /// <param name="instance">The instance.</param>
        public ModelHandle(object instance)
        {
            // With this constructor Mapper stays null, so code using the handle must allow for a
            // handle without a mapper.
            Mapper = null;
            Instance = instance;
            // The lists start empty and are never null; the setters are private, so callers change
            // the contents but cannot replace the lists.
            Mappings = new List<ModelMapping>();
            LastResults = new List<StatusCode>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelHandle"/> class.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="mapper">The mapper owns the object and is allowed to make changes.</param>
        public ModelHandle(object instance, IModelMapper mapper)
        {
            Mapper = mapper;
            Instance = instance;
            Mappings = new List<ModelMapping>();
            LastResults = new List<StatusCode>();
        }

        /// <summary>
        /// Gets the data object that the mapping applied by.
        /// </summary>
        public IModelMapper Mapper { get; private set; }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        public object Instance { get; private set; }

        /// <summary>
        /// Gets the mappings.
        /// </summary>
        public List<ModelMapping> Mappings { get; private set; }

        /// <summary>
        /// Gets the last results.
        /// </summary>
        public List<StatusCode> LastResults { get; private set; }

        /// <summary>
        /// Gets or sets the user data.
        /// </summary>
        public object UserData { get; set; }
    }
}
