using System;
using System.Linq;

namespace Evritor.Data.Uhh
{
	public enum UhhMessagePairType
	{
		 /// <summary>
		 /// Unknown is 0, so a default value reads as Unknown.
		 /// </summary>
		 Unknown = 0,
		 TimeDate,	// only 1 type of value1
		PvValue,	// only 1 type of value1
		 KeyText,
		 FixedText,	// only 1 type of value1
		 AlarmList,	// only 1 type of value1
		 Enum,	// only 1 type of value1
		FixedTextWithEmbedded, // another way of reading audit history - this time from second tables. Header linked to the latest (negative id)
	};
}
