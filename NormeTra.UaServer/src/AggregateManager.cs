using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region AggregateManager Class
    /// <summary>
    /// Keeps the aggregate functions the server supports (their calculator factories) and the
    /// server's default aggregate configuration.
    /// </summary>
    public class AggregateManager : IDisposable
    {
        #region Constructors
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public AggregateManager(ServerManager server)
        {
            if (server == null) throw new ArgumentNullException(nameof(server));

            m_server = server;
            m_factories = new Dictionary<NodeId, AggregatorFactory>();
            m_minimumProcessingInterval = 1000;
            m_defaultConfiguration = new AggregateConfiguration()
            {
                UseServerCapabilitiesDefaults = false,
                TreatUncertainAsBad = true,
                PercentDataBad = 100,
                PercentDataGood = 100,
                UseSlopedExtrapolation = false
            };
        }

        /// <summary>
        /// Frees any unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            lock (m_factories)
            {
                m_factories.Clear();
            }
        }
        #endregion

        #region Public Members
        /// <summary>
        /// The shortest processing interval the server calculates aggregates for (milliseconds).
        /// </summary>
        public double MinimumProcessingInterval
        {
            get { return m_minimumProcessingInterval; }
            set { m_minimumProcessingInterval = value; }
        }

        /// <summary>
        /// Registers the calculator factory of an aggregate function.
        /// </summary>
        public void RegisterFactory(NodeId aggregateId, AggregatorFactory factory)
        {
            if (NodeId.IsNull(aggregateId)) throw new ArgumentNullException(nameof(aggregateId));
            if (factory == null) throw new ArgumentNullException(nameof(factory));

            lock (m_factories)
            {
                m_factories[aggregateId] = factory;
            }
        }

        /// <summary>
        /// True if the aggregate function has a registered calculator.
        /// </summary>
        public bool IsSupported(NodeId aggregateId)
        {
            if (NodeId.IsNull(aggregateId))
            {
                return false;
            }

            lock (m_factories)
            {
                return m_factories.ContainsKey(aggregateId);
            }
        }

        /// <summary>
        /// Returns the server's default aggregate configuration for a variable.
        /// </summary>
        public AggregateConfiguration GetDefaultConfiguration(NodeId variableId)
        {
            return new AggregateConfiguration()
            {
                UseServerCapabilitiesDefaults = false,
                TreatUncertainAsBad = m_defaultConfiguration.TreatUncertainAsBad,
                PercentDataBad = m_defaultConfiguration.PercentDataBad,
                PercentDataGood = m_defaultConfiguration.PercentDataGood,
                UseSlopedExtrapolation = m_defaultConfiguration.UseSlopedExtrapolation
            };
        }

        /// <summary>
        /// Creates a calculator for an aggregate function; null if the function is not supported.
        /// </summary>
        public IAggregateCalculator CreateCalculator(
            NodeId aggregateId,
            DateTime startTime,
            DateTime endTime,
            double processingInterval,
            bool stepped,
            AggregateConfiguration configuration)
        {
            AggregatorFactory factory = null;

            lock (m_factories)
            {
                if (NodeId.IsNull(aggregateId) || !m_factories.TryGetValue(aggregateId, out factory))
                {
                    return null;
                }
            }

            if (configuration == null || configuration.UseServerCapabilitiesDefaults)
            {
                configuration = GetDefaultConfiguration(null);
            }

            return factory(aggregateId, startTime, endTime, processingInterval, stepped, configuration);
        }
        #endregion

        #region Private Fields
        private readonly ServerManager m_server;
        private readonly Dictionary<NodeId, AggregatorFactory> m_factories;
        private readonly AggregateConfiguration m_defaultConfiguration;
        private double m_minimumProcessingInterval;
        #endregion
    }
    #endregion

    #region Aggregators Class
    /// <summary>
    /// The factories of the aggregate calculators the server brings.
    /// </summary>
    public static class Aggregators
    {
        /// <summary>
        /// Creates the calculator for one of the standard aggregate functions (OPC UA Part 13).
        /// </summary>
        public static IAggregateCalculator CreateStandardCalculator(
            NodeId aggregateId,
            DateTime startTime,
            DateTime endTime,
            double processingInterval,
            bool stepped,
            AggregateConfiguration configuration)
        {
            return new AggregateCalculator(aggregateId, startTime, endTime, processingInterval, stepped, configuration);
        }
    }
    #endregion
}
