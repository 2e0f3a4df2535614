using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using NormeTra.UaBase;
using NormeTra.UaServer;
#pragma warning disable 4014

namespace NormeTra.UaServer
{
    #region ModelControllerBase Class
    /// <summary>
    /// The base class for all modelling rule objects.
    /// </summary>
    public class ModelControllerBase : IModelMapper, INotifyPropertyChanged, INotifyPropertyChangeRequested, INotifyStatusCodeInfo
    {        
        #region Private Fields
        /// <summary>
        /// Stays null until a non-Good code is stored and goes back to null when the last entry is
        /// removed, so a null map means every property is Good.
        /// </summary>
        private Dictionary<string,StatusCode> m_statusCodes;
        #endregion

        #region IModelMapper Members

        #region ModelHandle Property
        /// <summary>
        /// Gets or sets the handle used to optimize object accesses.
        /// </summary>
        /// <value>
        /// The handle used to optimize object accesses..
        /// </value>
        public ModelHandle ModelHandle { get; set; }
        #endregion

        #region UserData Property
        /// <summary>
        /// Gets or sets data provided by the application.
        /// </summary>
        /// <value>
        /// The data provided by the application.
        /// </value>
        public object UserData { get; set; }
        #endregion

        #region GetModelHandle Method

        /// <summary>
        /// Returns a handle used to optimize access to an object.
        /// </summary>
        /// <returns>
        /// The handle.
        /// </returns>
        public virtual ModelHandle GetModelHandle(
            StringTable namespaceUris,
            object instance)
        {
            return ModelMapper.GetModelHandle(
                namespaceUris,
                instance);
        }
        #endregion

        #region GetValue Method

        /// <summary>
        /// Returns the current value for a mapping.
        /// </summary>
        /// <param name="context">The typed context.</param>
        /// <param name="mapping">The mapping.</param>
        /// <returns>
        /// The value of the mapping.
        /// </returns>
        public virtual DataValue GetValue(
            IMapperContext context,
            ModelMapping mapping)
        {
            return ModelMapper.GetValue(
                context,
                mapping);
        }
        #endregion
        #region SetValue Method

        /// <summary>
        /// Sets the value of a mapping.
        /// </summary>
        /// <param name="context">The typed context.</param>
        /// <param name="mapping">The mapping to update.</param>
        /// <param name="value">The value to write..</param>
        /// <returns>Any error.</returns>
        public virtual bool SetValue(
            IMapperContext context,
            ModelMapping mapping,
            DataValue value)
        {
            return ModelMapper.SetValue(
                context,
                mapping,
                value);
        }
        #endregion
        #endregion

        #region INotifyPropertyChanged Members
        /// <summary>
        /// The event raised after a property value changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void RaisePropertyChangedEvent([CallerMemberName] string propertyName = null)
        {
            // propertyName defaults to the calling member's name through CallerMemberName.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region INotifyPropertyChangeRequested Members
        /// <summary>
        /// Raises the PropertyChangeRequested event.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="propertyName">Name of the property.</param>
        protected void RaisePropertyChangeRequestedEvent<T>(T value, [CallerMemberName] string propertyName = null)
        {
            PropertyChangeRequested?.Invoke(this, new PropertyChangeRequestedEventArgs(propertyName, value));
        }

        /// <summary>
        /// The event raised just before a property value is changed.
        /// </summary>
        public event EventHandler<PropertyChangeRequestedEventArgs> PropertyChangeRequested;
        #endregion

        #region SetField Method
        /// <summary>
        /// Sets the field (raising change notification events).
        /// </summary>
        /// <typeparam name="T">Any serializable type.</typeparam>
        /// <param name="field">The field.</param>
        /// <param name="value">The value.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>If the value of the field changed.</returns>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values return early, so neither change event is raised and no handler status
            // is reported.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            // validate changes.
            StatusCode statusCode = StatusCodes.Good;
            
            // Without subscribers the value is stored as given and statusCode stays Good.
            if (PropertyChangeRequested != null)
            {
                // prepare event.
                var args = new PropertyChangeRequestedEventArgs(propertyName, value);
                              
                // notify subscribers.
                PropertyChangeRequested(this, args);
                
                // check for errors.
                if (args.StatusCode.IsBad())
                {
                    // A bad status rejects the change: the field keeps its old value and
                    // PropertyChanged is not raised.
                    throw new StatusException(args.StatusCode);
                }
                
                // check for changed value.
                if (args.IsValueReplaced)
                {
                    // A handler may substitute the value. It must be castable to T, or
                    // InvalidCastException is thrown before the field is written.
                    value = (T)args.Value;
                }

                // A status that is not bad is kept, so it can be reported after the new value has
                // been stored.
                statusCode = args.StatusCode;

            }

            // save the updated value.
            field = value;
            // Runs before the status is recorded below, so listeners see the new value first.
            RaisePropertyChangedEvent(propertyName);

            // set the status code
            // must do after raise event in order for notifications to work.
            if (statusCode.Code != StatusCodes.Good)
            {
                // The field is already updated at this point. Any code other than Good is
                // recorded for the property.
                SetStatusCode(propertyName, statusCode);
            }

            // value was changed.
            return true;
        }
        #endregion

        #region GetStatusCode Method
        /// <summary>
        /// Returns the status code assigned to the property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>
        /// The status code assigned to the property.
        /// </returns>
        public StatusCode GetStatusCode(string propertyName)
        {
            StatusCode statusCode;

            if (m_statusCodes != null && m_statusCodes.TryGetValue(propertyName, out statusCode))
            {
                return statusCode;
            }

            return StatusCodes.Good;
        }
        #endregion

        #region SetStatusCode Method
        /// <summary>
        /// Sets the status code for the property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="statusCode">The status code.</param>
        public void SetStatusCode(string propertyName, StatusCode statusCode)
        {
            // Read before the map is changed, so StatusCodeChanged can compare the old code with
            // the new one.
            StatusCode currentStatusCode = GetStatusCode(propertyName);

            // remove existing status code.
            if (statusCode == StatusCodes.Good)
            {
                // Setting Good clears the entry instead of storing it, which keeps the map empty
                // or null when nothing is flagged.
                if (m_statusCodes != null)
                {
                    m_statusCodes.Remove(propertyName);

                    if (m_statusCodes.Count == 0)
                    {
                        m_statusCodes = null;
                    }
                }
            }

            // replace existing status code.
            else
            {
                if (m_statusCodes == null)
                {
                    m_statusCodes = new Dictionary<string, StatusCode>();
                }

                m_statusCodes[propertyName] = statusCode;
            }

            // Storing the same code again raises no event.
            if (currentStatusCode != statusCode)
            {
                StatusCodeChanged?.Invoke(this, new StatusCodeChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region INotifyStatusCodeInfo Members

        /// <summary>
        /// Returns true of the status codes are set on the instance.
        /// </summary>
        /// <value><c>true</c> if the status codes are set; otherwise, <c>false</c>.</value>
        public bool HasStatusCodes
        {
            // The Count check also covers a map that is allocated but empty.
            get { return m_statusCodes != null && m_statusCodes.Count > 0; }
        }

        /// <summary>
        /// Occurs when the status code information assigned to the object is changed. A null or empty string indicates the root object status code changed.
        /// </summary>
        public event EventHandler<StatusCodeChangedEventArgs> StatusCodeChanged;
        #endregion
    }
    #endregion
}
