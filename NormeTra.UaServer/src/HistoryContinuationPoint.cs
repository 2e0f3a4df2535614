using System;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
	#region HistoryContinuationPoint Class
	/// <summary>
	/// Stores information about a semi-processed HistoryRead request.
	/// </summary>
	
	public class HistoryContinuationPoint : IDisposable
	{
		#region Constructors
		/// <summary>
		/// Creates a new instance.
		/// </summary>
		public HistoryContinuationPoint()
		{
			Id = Guid.NewGuid();
			// The timestamp starts at creation; callers must refresh it on each use for it to mean
			// last access.
			Timestamp = DateTime.UtcNow;
		}
		#endregion

		#region Member Access Functions
		/// <summary>
		/// Gets or sets the continuation point identifier.
		/// </summary>
		public Guid Id { get; set; }

		/// <summary>
		/// Indicates when the continuation point was last used to retrieve data from the server.
		/// </summary>
		public DateTime Timestamp { get; set; }

		/// <summary>
		/// A user defined object containing continuation point information.
		/// </summary>
		/// <value>The user data.</value>
		public object UserData { get; set; }
		#endregion
		#region IDisposable Members

		/// <summary>
		/// Releases the resources held by the continuation point.
		/// </summary>
		public void Dispose()
		{
			// Disposing twice disposes the user data twice, since no disposed flag is kept.
			Dispose(true);
			
			// Take yourself off the Finalization queue 
			// to prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// An overrideable version of the Dispose.
		/// </summary>
		/// <param name="disposing">if set to <c>true</c> if disposing.</param>
		protected virtual void Dispose(bool disposing)
		{
			// Only managed user data is released here, and only when it implements IDisposable;
			// other user data is left alone.
			if (disposing)
			{
				// release the user data.
				IDisposable userData = UserData as IDisposable;

				if (userData != null)
				{
					userData.Dispose();
				}
			}
		}
		#endregion
	}
	#endregion
}
