/*
 * Totaliser channel header, record id 3, built on the counter header.
 */
namespace Evritor.Data.Pkd.FileRecord
{
	public class PkdTotaliserHeader : PkdCounterHeader
	{
		public const int Id = 3;

		/// <summary>
		/// Base gets fixed placeholder values. The assignments below then set those five properties
		/// from this constructor's own arguments, and units defaults to empty here.
		/// </summary>
		public PkdTotaliserHeader(int channelNumber = 0, 
			PkdPvFormat pvFormat = PkdPvFormat.Format87, string descriptor = "", string tag = "", string units = "")
			: base(0/*ignored*/, PkdPvFormat.Format87, ""/*ignored*/, ""/*ignored*/, ""/*ignored*/)
		{
			ChannelNumber = channelNumber;
			PvFormat = pvFormat;
			Descriptor = descriptor;
			Tag = tag;
			Units = units;
		}
	}
}
