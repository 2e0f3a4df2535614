namespace Evritor.Data.Uhh.FileRecord
{
	/// <summary>
	/// Tells apart a normal channel from one holding min and max values.
	/// </summary>
	public enum ChannelValueConfiguration
	{
		NormalChannel,
		MinMaxChannel,
		Unknown=int.MaxValue
	}

}
