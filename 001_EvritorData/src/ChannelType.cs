namespace Evritor.Data
{
	public enum ChannelType
	{
		/// <summary>
		/// Values follow declaration order from 0, so order matters.
		/// </summary>
		AnalogueIn, DigitalIn, NetworkAnalogueIn, NetworkDigitalIn, AnalogueOut, DigitalOut, Unknown = int.MaxValue
	}

}
