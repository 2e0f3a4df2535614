namespace NormeTra.UaServer
{
	#region PropertyChangeRequestedEventArgs Class
	/// <summary>
	/// Provides the result of the property access.
	/// </summary>
	public class PropertyChangeRequestedEventArgs : System.EventArgs
	{
		#region Constructors
		/// <summary>
		/// Initializes the event with the supplied parameters.
		/// </summary>
		public PropertyChangeRequestedEventArgs(string propertyName, object value)
		{
			PropertyName = propertyName;
			Value = value;
			// Defaults to Good, so a handler that leaves the status untouched reports success.
			StatusCode = NormeTra.UaBase.StatusCodes.Good;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The status code to return to the client.
		/// </summary>
		/// <value>The status code.</value>
		public NormeTra.UaBase.StatusCode StatusCode { get; set; }

		/// <summary>
		/// Gets the value to return to the client.
		/// </summary>
		/// <value>The value.</value>
		public object Value
		{
			get
			{
				return m_value;
			}

			set
			{
				// Any assignment, even of the same value, marks the value replaced, so handlers
				// should set it only to override.
				m_isValueReplaced = true;
				m_value = value;
			}
		}

		/// <summary>
		/// The name of the property being accessed.
		/// </summary>
		public string PropertyName { get; private set; }

		/// <summary>
		/// Returns true if the value should be take from the event.
		/// </summary>
		public bool IsValueReplaced
		{
			get {return m_isValueReplaced;}
		}
		#endregion

		#region Private Fields
		private bool m_isValueReplaced;
		private object m_value;
		#endregion
	}
	#endregion

	#region StatusCodeChangedEventArgs Class
	/// <summary>
	/// Provides the result of a status code change.
	/// </summary>
	public class StatusCodeChangedEventArgs : System.EventArgs
	{
		#region Constructors
		/// <summary>
		/// Initializes the event with the supplied parameters.
		/// </summary>
		public StatusCodeChangedEventArgs(string propertyName)
		{
			PropertyName = propertyName;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The name of the property being accessed.
		/// </summary>
		public string PropertyName { get; private set; }
		#endregion
	}
	#endregion
}
