/*
 * Holds one column of values in typed lists, where each AddValue overload lazily creates its own
 * list, appends to it and bumps a shared record counter. Reads go by record index into the list
 * chosen by the type field or by the getter used. AddValue never sets type, so callers must set it
 * to match the overload they fill with.
 */
using System;
using System.Collections.Generic;

namespace Nordemex.Bridge.Reviewer
{
    public class SqlCol
    {
        public string name = string.Empty;
        /// <summary>
        /// Defaults to sqlString, the first enum member, so an unset column is read as strings by
        /// GetStringValue.
        /// </summary>
        public Type type;
        
        /// <summary>
        /// Each list stays null until its matching AddValue overload first runs, so reading a type
        /// that was never added throws a NullReferenceException.
        /// </summary>
        public List<string> strings;
        public List<bool> bools;
        public List<byte> bytes;
        public List<short> shorts;
        public List<int> ints;
        public List<long> longs;
        public List<double> doubles;
        public List<float> floats;
        public List<DateTime> dateTimes;

        /// <summary>
        /// Counts adds across all lists, e.g. two ints plus one string give 3 while ints holds 2,
        /// so it equals one list's length only when a single overload is used.
        /// </summary>
        public int recordCount =0;

        public void AddValue(string value)
        {
            if (strings == null) strings = new();
            strings.Add(value);

            recordCount++;
        }
        public void AddValue(bool value)
        {
            if (bools == null) bools = new();
            bools.Add(value);

            recordCount++;
        }
        public void AddValue(byte value)
        {
            if (bytes == null) bytes = new();
            bytes.Add(value);

            recordCount++;
        }
        public void AddValue(short value)
        {
            if (shorts == null) shorts = new();
            shorts.Add(value);

            recordCount++;
        }
        public void AddValue(int value)
        {
            if (ints == null) ints = new();
            ints.Add(value);

            recordCount++;
        }
        public void AddValue(long value)
        {
            if (longs == null) longs = new();
            longs.Add(value);

            recordCount++;
        }
        public void AddValue(double value)
        {
            if (doubles == null) doubles = new();
            doubles.Add(value);

            recordCount++;
        }
        public void AddValue(float value)
        {
            if (floats == null) floats = new();
            floats.Add(value);

            recordCount++;
        }
        public void AddValue(DateTime value)
        {
            if (dateTimes == null) dateTimes = new();
            dateTimes.Add(value);

            recordCount++;
        }

        /// <summary>
        /// Picks the list named by type and formats with ToString, which follows the current
        /// culture for double, float and DateTime, e.g. 1.5 may render as "1,5"; an out-of-range
        /// recIdx throws ArgumentOutOfRangeException.
        /// </summary>
        public string GetStringValue(int recIdx)
        {
            string ret= string.Empty;
            switch (type)
            {
                case Type.sqlBool: ret = bools[recIdx].ToString(); break;
                case Type.sqlByte: ret = bytes[recIdx].ToString(); break;
                case Type.sqlShort: ret = shorts[recIdx].ToString(); break;
                case Type.sqlInt: ret = ints[recIdx].ToString(); break;
                case Type.sqlLong: ret = longs[recIdx].ToString(); break;
                case Type.sqlDouble: ret = doubles[recIdx].ToString(); break;
                case Type.sqlFloat: ret = floats[recIdx].ToString(); break;
                case Type.sqlDateTime: ret = dateTimes[recIdx].ToString(); break;

                // sqlString and any value outside the enum both return the stored string
                // unchanged.
                case Type.sqlString: default: ret = strings[recIdx]; break;
            }

            return ret;
        }
        /// <summary>
        /// The typed getters skip any type check, so the caller must call the one matching the list
        /// that was filled.
        /// </summary>
        public bool GetBoolValue(int recIdx)
        {
            return bools[recIdx];
        }
        public byte GetByteValue(int recIdx)
        {
            return bytes[recIdx];
        }
        public short GetShortValue(int recIdx)
        {
            return shorts[recIdx];
        }
        public int GetIntValue(int recIdx)
        {
            return ints[recIdx];
        }
        public long GetLongValue(int recIdx)
        {
            return longs[recIdx];
        }
        public double GetDoubleValue(int recIdx)
        {
            return doubles[recIdx];
        }
        public float GetFloatValue(int recIdx)
        {
            return floats[recIdx];
        }
        public DateTime GetDateTimeValue(int recIdx)
        {
            return dateTimes[recIdx];
        }

        public enum Type
        {
            sqlString,
            sqlBool,
            sqlByte,
            sqlShort,
            sqlInt,
            sqlLong,
            sqlDouble,
            sqlFloat,
            sqlDateTime,
        }

    }
}
