namespace Evritor.Data.Uhh.FileRecord
{
	/// <summary>
	/// Tells apart a normal channel from one holding min and max values.
	/// </summary>
	public enum ChannelValueConfiguration
	{
		NormalChannel,
		MinMaxChannel,
		Unknown=int.MaxValue,

		/// <summary>
		/// The single value a PKD channel records, read as a normal channel's value.
		/// </summary>
		ValueIndex0 = NormalChannel,

		/// <summary>
		/// Names the Reviewer data layer uses.
		/// </summary>
		MinMax = MinMaxChannel,

		/// <summary>
		/// The name the web service's OPC UA model uses for a channel holding min and max values (its node takes the ReviewerChannelMinMax type).
		/// </summary>
		Discrete = MinMaxChannel
	}

}
