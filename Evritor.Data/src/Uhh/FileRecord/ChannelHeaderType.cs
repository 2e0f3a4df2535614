namespace Evritor.Data.Uhh.FileRecord
{
	public enum ChannelHeaderType
	{
		/// <summary>
		/// Unknown is int.MaxValue, apart from the valid kinds.
		/// </summary>
		RealChannel, DerivedChannel, TotaliserChannel, CounterChannel, Unknown = int.MaxValue,

		/// <summary>
		/// Other names the stored channel keys use for the four kinds; each kind keeps its letter
		/// in the key (r, d, t, c), for example "ch_007_r" for a real channel.
		/// </summary>
		Pv = RealChannel, Recorder = RealChannel,
		Digital = DerivedChannel,
		Totaliser = TotaliserChannel, Transition = TotaliserChannel, Text = TotaliserChannel,
		Counter = CounterChannel, Chart = CounterChannel, Calendar = CounterChannel
	}

}
