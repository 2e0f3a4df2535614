namespace Evritor.Data.Uhh.FileRecord
{
	public enum ChannelHeaderType
	{
		/// <summary>
		/// Unknown is int.MaxValue, apart from the valid kinds.
		/// </summary>
		RealChannel, DerivedChannel, TotaliserChannel, CounterChannel, Unknown = int.MaxValue
	}

}
