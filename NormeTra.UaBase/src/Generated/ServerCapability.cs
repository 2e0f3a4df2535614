using System;

namespace NormeTra.UaBase
{
	#region ServerCapability Class
	/// <summary>
	/// A server capability identifier that a server announces to discovery servers, with its description.
	/// </summary>
	public class ServerCapability : IFormattable
	{
		#region Public Properties
		/// <summary>
		/// The identifier of the capability (for example "DA").
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// The description of the capability.
		/// </summary>
		public string Description { get; set; }
		#endregion

		#region Overridden Methods
		/// <summary>
		/// Returns the identifier and the description.
		/// </summary>
		public override string ToString()
		{
			return ToString(null, null);
		}

		/// <summary>
		/// Returns the identifier and the description.
		/// </summary>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			if (String.IsNullOrEmpty(Description))
			{
				return Id;
			}

			return String.Format(formatProvider, "{0}: {1}", Id, Description);
		}
		#endregion
	}
	#endregion
}
