namespace Evritor.Data
{
	public enum ChannelType
	{
		/// <summary>
		/// Values follow declaration order from 0, so order matters.
		/// </summary>
		AnalogueIn, DigitalIn, NetworkAnalogueIn, NetworkDigitalIn, AnalogueOut, DigitalOut, Unknown = int.MaxValue,

		/// <summary>
		/// A channel slot with nothing configured; Analog is the name PKD channels use for AnalogueIn.
		/// </summary>
		Unused = 256,
		Analog = AnalogueIn
	}

}
