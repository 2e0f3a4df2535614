// Stand-in for the NModbus package (not served here): the register conversions the project calls (big-endian words, first register most significant).
using System;

namespace NModbus.Utility
{
	public static class ModbusUtility
	{
		/// <summary>IEEE 754 single from two registers, the first the high word.</summary>
		public static float GetSingle(ushort highOrderValue, ushort lowOrderValue)
		{
			return BitConverter.Int32BitsToSingle((int)GetUInt32(highOrderValue, lowOrderValue));
		}

		public static uint GetUInt32(ushort highOrderValue, ushort lowOrderValue)
		{
			return ((uint)highOrderValue << 16) | lowOrderValue;
		}

		/// <summary>IEEE 754 double from four registers, most significant first.</summary>
		public static double GetDouble(ushort b3, ushort b2, ushort b1, ushort b0)
		{
			ulong bits = ((ulong)b3 << 48) | ((ulong)b2 << 32) | ((ulong)b1 << 16) | b0;
			return BitConverter.Int64BitsToDouble((long)bits);
		}
	}
}
