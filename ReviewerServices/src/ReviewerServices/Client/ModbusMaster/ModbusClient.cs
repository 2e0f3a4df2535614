/*
 * Reads and writes holding registers on a Modbus TCP device through an NModbus master, turning raw
 * 16-bit registers into typed values and back. The constructor stores the endpoint and unit id and
 * connects at once. Every later call shares that one master and unit id, and if the connection
 * failed the master stays null. Read picks a typed reader from a configured point's value type and
 * wraps its result in a Variant. The typed readers fetch one, two, four or a given number of
 * registers and decode them, with the first register as the most significant word. String helpers
 * pack text into registers high byte first for writing, and turn register hex digits back into
 * text.
 */
using Newtonsoft.Json;
using NModbus;
using NModbus.Utility;
using ReviewerServices.Data.Models;
using Serilog;
using System.Net;

using System.Net.Sockets;
using System.Text;
using NormeTra.UaBase;

using Environment = System.Environment;

namespace ReviewerServices.Client.ModbusMaster
{
    public class ModbusClient : IDisposable
    {
        /// <summary>
        /// Null until Connect succeeds; readers that check it return null or an empty value instead
        /// of sending a request.
        /// </summary>
        private IModbusMaster _master;

        private string _netAddress;
        private int _netPort;

        /// <summary>
        /// Unit identifier sent with every request; the constructor keeps only one byte of the int
        /// it is given.
        /// </summary>
        private byte _slaveNo;

        public ModbusClient(string netAddress, int netPort, int slaveNo)
        {
            _netAddress = netAddress;
            _netPort = netPort;
            // BitConverter follows host byte order, so on a little-endian host b[0] is the least
            // significant byte and 258 (0x0102) becomes unit 2; higher bytes are dropped without a
            // check.
            var b = BitConverter.GetBytes(slaveNo);
            _slaveNo = b[0];

            
            // Connect's result is ignored, so a failed connection leaves _master null rather than
            // throwing from the constructor.
            Connect();
        }

        public void Dispose()
        {
            if (_master != null)
                _master.Dispose();
        }

        #region Connection -->
        /// <summary>
        /// Opens the TCP connection synchronously and builds the master on it; any exception, such
        /// as an unreachable host or a refused port, is swallowed and reported only as false.
        /// </summary>
        private bool Connect()
        {
            try
            {
                var client = new TcpClient(_netAddress, _netPort);
                var factory = new ModbusFactory();
                _master = factory.CreateMaster(client);
                // Timeout in milliseconds for each response; a read that exceeds it throws from
                // the transport, and the calling reader decides whether that is caught.
                _master.Transport.ReadTimeout = 5000;
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion <--


        #region Read functions -->
        public Int32? ReadVendorRegister()
        {
            // Register 121 is read as an unsigned 16-bit value, so the result lies in 0..65535, or
            // is null if not connected or the read failed.
            var res = ReadInt16(121);
            if (res != null)
                return res.Value;
            else return null;
        }

        public bool WriteSingleRegister(ushort registerAddress, ushort value)
        {
            try
            {
                // Any failure, including a missing connection, lands in the catch, is logged and
                // becomes false; no retry or reconnect is attempted.
                _master.WriteSingleRegister(_slaveNo,registerAddress, value);
            }
            catch(Exception ex) {
                Log.Logger.Error("Modbus: Unable to write single register: " + ex.Message);
              return false;
            }
            return true;
        }

    /// <summary>
    /// An empty Variant comes back when there is no connection, when the typed read returns null,
    /// for types not handled and when a date text fails to parse. The Int and DateTimeInt64 readers
    /// catch their own errors, but the Float, Float32, Float64, String and Boolean paths have no
    /// try block, so a timeout or socket error there propagates to the caller.
    /// </summary>
    public Variant Read(ModbusDataSourceValue dataValue)
        {
            if (_master == null)
            {
                return new Variant();
            }

            var value = new Variant();
            switch (dataValue.DataSourceValueType)
            {
                case Reviewer.Modbus.Templates.ModbusDataSourceValueType.Int16:
                {
                    // Precision 0 returns the register as an unsigned whole number; otherwise it
                    // is divided by 10 to the power of the precision, e.g. 1234 with precision 2
                    // gives 12.34.
                    if (dataValue.DigitalPrecision == 0)
                    {
                        int? res = ReadInt16((ushort)dataValue.Address);
                        if (res != null)
                            return new Variant(res.Value);
                    }
                    else
                    {
                        // A raw value of 32767 yields null here, so the point comes back as an
                        // empty Variant.
                        float? res = ReadScaledInt16((ushort)dataValue.Address, dataValue.DigitalPrecision);
                        if (res != null)
                            return new Variant(res.Value);
                    }
                    break;
                }

                case Reviewer.Modbus.Templates.ModbusDataSourceValueType.Int32:
                {
                    // Two registers are joined with the first as the high word: 0x0001, 0x0002
                    // gives 65538.
                    int? res = ReadInt32((ushort)dataValue.Address);
                    if (res != null)
                        return new Variant(res.Value);
                    break;
                }

                case Reviewer.Modbus.Templates.ModbusDataSourceValueType.SignedInt16:
                {
                    if (dataValue.DigitalPrecision == 0)
                    {
                        // The register is reinterpreted as two's complement, so 0xFFFE gives -2
                        // where the Int16 case gives 65534.
                        int? res = ReadSignedInt16((ushort)dataValue.Address);
                        if (res != null)
                            return new Variant(res.Value);
                    }
                    else
                    {
                        float? res = ReadScaledSignedInt16((ushort)dataValue.Address, dataValue.DigitalPrecision);
                        if (res != null)
                            return new Variant(res.Value);
                    }
                    break;
                }

                case Reviewer.Modbus.Templates.ModbusDataSourceValueType.SignedInt32:
                    {
                    // Shares the Int32 reader; the uint-to-int cast inside it already yields the
                    // two's-complement value, e.g. 0xFFFF, 0xFFFE gives -2.
                    int? res = ReadInt32((ushort)dataValue.Address);
                    if (res != null)
                        return new Variant(res.Value);
                    break;
                }

                case Reviewer.Modbus.Templates.ModbusDataSourceValueType.Float:
                {
                    // One register is taken as an unsigned whole number, and rounding to
                    // DigitalPrecision leaves it unchanged because it has no fraction, so 0x3C00
                    // comes back as 15360.
                    double? res = ReadFloat16((ushort)dataValue.Address, dataValue.DigitalPrecision);
                    if (res != null)
                        return new Variant(res.Value);
                    break;
                }

                case Reviewer.Modbus.Templates.ModbusDataSourceValueType.Float32:
                {
                    // The first register is the high word of an IEEE single, so 0x4148, 0x0000 is
                    // 12.5, which is then rounded to DigitalPrecision places.
                    double? res = ReadFloat32((ushort)dataValue.Address, dataValue.DigitalPrecision);
                    if (res != null)
                        return new Variant(res.Value);
                    break;
                }

                case Reviewer.Modbus.Templates.ModbusDataSourceValueType.Float64:
                {
                    // Four registers form an IEEE double with the first register most significant,
                    // which is then rounded to DigitalPrecision places.
                    double? res = ReadFloat64((ushort)dataValue.Address, dataValue.DigitalPrecision);
                    if (res != null)
                        return new Variant(res.Value);
                    break;
                }

                case Reviewer.Modbus.Templates.ModbusDataSourceValueType.String:
                {
                    // Length counts registers, not characters; each register can contribute up to
                    // two characters.
                    var res = ReadString((ushort)dataValue.Address, (ushort)dataValue.Length, false);
                        value = new Variant(res);
                        break;
                }

                case Reviewer.Modbus.Templates.ModbusDataSourceValueType.StringHex:
                    {
                        // Same read as String, but each register is formatted as four hex digits,
                        // so a register holding one character in its low byte ends the text.
                        var res = ReadString((ushort)dataValue.Address, (ushort)dataValue.Length,true);
                        value = new Variant(res);
                        break;
                    }

                case Reviewer.Modbus.Templates.ModbusDataSourceValueType.Boolean:
                {
                    // BitPosition counts from the most significant bit: position 0 is bit 15 and
                    // position 15 is bit 0.
                    bool? res = ReadBoolean((ushort)dataValue.Address, dataValue.BitPosition);
                    if (res != null)
                        return new Variant(res.Value);
                        break;
                }

                case Reviewer.Modbus.Templates.ModbusDataSourceValueType.DateTimeInt64:
                {
                    // When the read fails the point gets the fixed constant below instead of an
                    // empty Variant, unlike the other cases.
                    DateTime? res = ReadDate((ushort)dataValue.Address);
                    if (res != null)
                        value = new Variant(res.Value);
                        else
                            value = new Variant(0x80980000);
                        break;
                    }
                // Non-standard date formats stored as text of numeric parts, optionally separated by '/'.
                case Reviewer.Modbus.Templates.ModbusDataSourceValueType.DateTimeYYMMDD:
                    {
                        try {
                            // Eight registers are read as text, slashes are removed and exactly
                            // six digits must remain; any other text, or a read error, leaves the
                            // Variant empty through the empty catch.
                            value = new Variant(DateTime.ParseExact(ReadString((ushort)dataValue.Address, 8, false).Replace("/", string.Empty), "yyMMdd", System.Globalization.CultureInfo.InvariantCulture));
                        }
                        catch { 
                        }
                        break;
                    }
                case Reviewer.Modbus.Templates.ModbusDataSourceValueType.DateTimeMMDDYY:
                    {
                        try { 
                        // Same steps as the YYMMDD case, with the fields in month, day, year
                        // order.
                        value = new Variant(DateTime.ParseExact(ReadString((ushort)dataValue.Address, 8, false).Replace("/", string.Empty), "MMddyy", System.Globalization.CultureInfo.InvariantCulture));
                        }
                        catch {
                        }
                        break;
                    }

                case Reviewer.Modbus.Templates.ModbusDataSourceValueType.DateTimeDDMMYY:
                    {
                        try { 
                        // Same steps again, with the fields in day, month, year order.
                        value = new Variant(DateTime.ParseExact(ReadString((ushort)dataValue.Address, 8, false).Replace("/", string.Empty), "ddMMyy", System.Globalization.CultureInfo.InvariantCulture));
                        }
                        catch { 
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
                    
            }
            // Reached by the string and date cases that assign value, and by every case whose read
            // gave null, which leaves it empty.
            return value;
        }

        public ushort[] ReadHoldingRegisters(ushort startAddress, ushort numberOfPoints)
        {
            // Raw access with no null check or error handling; exceptions from the master reach
            // the caller.
            return _master.ReadHoldingRegisters(_slaveNo, startAddress, numberOfPoints);

        }

        public ushort[] ReadHoldingRegisters(uint startAddress, ushort numberOfPoints)
        {
            // Same as the ushort overload, but forwards a 32-bit start address to
            // ReadHoldingRegisters32.
            return _master.ReadHoldingRegisters32(_slaveNo, startAddress, numberOfPoints);

        }

        public string ReadString(ushort address, ushort length,bool int16Format)
        {
            if (_master == null)
            {
                return string.Empty;
            }

            // length is a register count; UshortsToString may stop before the last register.
            var registers = _master.ReadHoldingRegisters(_slaveNo, address, length);
            return UshortsToString(registers, int16Format);
        }

        public string ReadString(uint address, ushort length, bool int16Format)
        {
            if (_master == null)
            {
                return string.Empty;
            }

            var registers = _master.ReadHoldingRegisters32(_slaveNo, address, length);
            return UshortsToString(registers, int16Format);
        }

        public Int32? ReadInt32(ushort address)
        {
            if (_master == null)
            {
                return null;
            }

            try {
                var registers = _master.ReadHoldingRegisters(_slaveNo, address, 2);
                if (registers.Length == 2)
                {
                    // GetUInt32 takes the high word first; in the default unchecked context the
                    // cast to int turns values above int.MaxValue negative.
                    return (int)ModbusUtility.GetUInt32(registers[0], registers[1]);
                }
                return null;
        }
            catch (Exception ex)
            {
                // Timeouts, socket errors and device exception responses all become null, so
                // callers cannot tell them apart from a missing connection.
                return  null;
            }
        }

        public Int32? ReadInt32(uint address)
        {
            if (_master == null)
            {
                return null;
            }

            try {
                // Counterpart of the ushort overload for a 32-bit start address, with the same
                // word order and error handling.
                var registers = _master.ReadHoldingRegisters32(_slaveNo, address, 2);
                if (registers.Length == 2)
                {
                    return (int)ModbusUtility.GetUInt32(registers[0], registers[1]);
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public Int32? ReadInt16(ushort address)
        {
            if (_master == null)
            {
                return null;
            }

            try {
                var registers = _master.ReadHoldingRegisters(_slaveNo, address, 1);
                if (registers.Length == 1)
                {
                    // Returned as unsigned 0..65535 despite the name; ReadSignedInt16 gives the
                    // signed reading.
                    return registers[0];
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }

        }

        public float? ReadScaledInt16(ushort address, int maxDecimalDigits)
        {
            // raw is unsigned here, so results are never negative; 32767 is treated as no value
            // and gives null, while 65535 scales normally.
            var raw = ReadInt16(address);
            if (raw != null)
                return raw != short.MaxValue ? (float)(raw / Math.Pow(10, maxDecimalDigits)) : null;
            else return null;
        }
        public float? ReadScaledSignedInt16(ushort address, int maxDecimalDigits)
        {
            // The signed reading can be negative: 0xFF38 is -200, which with two digits gives
            // -2.0; 32767 again yields null.
            var raw = ReadSignedInt16(address);
            if (raw != null)
                return raw != short.MaxValue ? (float)(raw / Math.Pow(10, maxDecimalDigits)) : null;
            else return null;
        }

        public Int32? ReadSignedInt16(ushort address)
        {
            if (_master == null)
            {
                return null;
            }

            try {
                var registers = _master.ReadHoldingRegisters(_slaveNo, address, 1);
                if (registers.Length == 1)
                {
                    // The cast to Int16 reinterprets the bits in the default unchecked context,
                    // then widens to int with the sign kept.
                    return (Int16)registers[0];
                }
                return null;
            }
            catch { 
                return null;
            }

        }


        /// <summary>
        /// Not 32 bits. Names convention follows other methods.
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public Int32? ReadInt16(uint address)
        {
            // Same null check, count and error handling as ReadInt16(ushort), with a 32-bit start
            // address.
            if (_master == null)
            {
                return null;
            }

            try {
                var registers = _master.ReadHoldingRegisters32(_slaveNo,address, 1);
                if (registers.Length == 1)
                {
                    return registers[0];
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }

        }

        /// <summary>
        /// No half-precision decoding is done: the register's integer value becomes the float, so
        /// 0x3C00 gives 15360.
        /// </summary>
        public float? ReadFloat16(ushort address)
        {
            if (_master == null)
            {
                return null;
            }

            try {
                var registers = _master.ReadHoldingRegisters(_slaveNo, address, 1);
                if (registers.Length == 1)
                {
                    return registers[0];
                }
                return null;
            }
            catch (Exception ex) {
                return null;
            }

        }

        /// <summary>
        /// Same integer-to-float behaviour as the ushort overload, with a 32-bit start address.
        /// </summary>
        public float? ReadFloat16(uint address)
        {
            if (_master == null)
            {
                return null;
            }

            try {
                var registers = _master.ReadHoldingRegisters32(_slaveNo, address, 1);
                if (registers.Length == 1)
                {
                    return registers[0];
                }
                return null;
            }
            catch (Exception ex) {
                return null;
            }

        }

        public float? ReadFloat32(ushort address)
        {
            if (_master == null)
            {
                return null;
            }

            try {
                var registers = _master.ReadHoldingRegisters(_slaveNo, address, 2);
                if (registers.Length == 2)
                {
                    // GetSingle takes the high word first, so registers 0x4148 and 0x0000 decode
                    // to 12.5.
                    return ModbusUtility.GetSingle(registers[0], registers[1]);
                }
                return null;
            }
            catch (Exception ex) {
                return null;
            }

        }

        public float? ReadFloat32(uint address)
        {
            if (_master == null)
            {
                return null;
            }

            try {
                var registers = _master.ReadHoldingRegisters32(_slaveNo, address, 2);
                if (registers.Length == 2)
                {
                    return ModbusUtility.GetSingle(registers[0], registers[1]);
                }
                return null;
            }
            catch (Exception ex) {
                return null;
            }

        }

        public double? ReadFloat64(ushort address)
        {
           

            // Unlike the float readers above, this neither checks _master nor catches, so a
            // missing connection or a failed read throws to the caller.
            var registers = _master.ReadHoldingRegisters(_slaveNo, address, 4);
            if (registers.Length == 4)
            {
                // GetDouble takes its arguments from the most significant word down, so
                // registers[0] holds the sign and exponent.
                return ModbusUtility.GetDouble(registers[0], registers[1], registers[2], registers[3]);
            }

            return null;

        }

        public double? ReadFloat64(uint address)
        {


            var registers = _master.ReadHoldingRegisters32(_slaveNo, address, 4);
            if (registers.Length == 4)
            {
                return ModbusUtility.GetDouble(registers[0], registers[1], registers[2], registers[3]);
            }

            return null;

        }

        public double? ReadFloat16(ushort address, int dp)
        {
            // Used by Read for the Float type; with no null check or try block, read errors
            // propagate.
            var registers = _master.ReadHoldingRegisters(_slaveNo, address, 1);
            if (registers.Length == 1)
            {
                // dp must lie in 0..15 or Math.Round throws; within that range the whole-number
                // value is returned unchanged.
                return Math.Round((double)registers[0], dp);
            }
            return null;
        }

        public double? ReadFloat16(uint address, int dp)
        {
            var registers = _master.ReadHoldingRegisters32(_slaveNo, address, 1);
            if (registers.Length == 1)
            {
                return Math.Round((double)registers[0], dp);
            }
            return null;
        }

        public double? ReadFloat32(ushort address, int dp)
        {


            var registers = _master.ReadHoldingRegisters(_slaveNo, address, 2);
            if (registers.Length == 2)
            {
                // The float is widened to double before rounding, so the float's representation
                // error can show: 0.1f rounded to 10 places is 0.1000000015.
                return Math.Round(ModbusUtility.GetSingle(registers[0], registers[1]), dp);
            }

            return null;

        }

        public double? ReadFloat32(uint address, int dp)
        {


            var registers = _master.ReadHoldingRegisters32(_slaveNo, address, 2);
            if (registers.Length == 2)
            {
                return Math.Round(ModbusUtility.GetSingle(registers[0], registers[1]), dp);
            }

            return null;

        }

        public double? ReadFloat64(ushort address, int dp)
        {


            var registers = _master.ReadHoldingRegisters(_slaveNo, address, 4);
            if (registers.Length == 4)
            {
                // Math.Round's default midpoint rule rounds to even, so 2.5 with dp 0 gives 2.
                return Math.Round(ModbusUtility.GetDouble(registers[0], registers[1], registers[2], registers[3]), dp);
            }

            return null;

        }

        public double? ReadFloat64(uint address, int dp)
        {

            var registers = _master.ReadHoldingRegisters32(_slaveNo, address, 4);
            if (registers.Length == 4)
            {
                return Math.Round(ModbusUtility.GetDouble(registers[0], registers[1], registers[2], registers[3]), dp);
            }

            return null;

        }

        /// <summary>
        /// Read 64-bit date/time stored as milliseconds since 1 Jan 1970 (UTC)
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public DateTime? ReadDate(ushort address)
        {
            if (_master == null)
            {
                return null;
            }

            try {
                // Four registers are required; conversion errors such as a date out of range are
                // caught along with read errors and also give null.
                var registers = _master.ReadHoldingRegisters(_slaveNo, address, 4);
                if (registers.Length == 4)
                {
                    return UshortsToDateTime(registers);
                }
                return null;
            }
            catch (Exception ex) {
                return null;
            }

        }

        public DateTime? ReadDate(uint address)
        {
            if (_master == null)
            {
                return null;
            }

            try {
                var registers = _master.ReadHoldingRegisters32(_slaveNo, address, 4);
                if (registers.Length == 4)
                {
                    return UshortsToDateTime(registers);
                }
                return null;
            }
            catch (Exception ex) {
                return null;
            }

        }

        public bool? ReadBoolean(ushort address, int position)
        {
            var registers = _master.ReadHoldingRegisters(_slaveNo, address, 1);
            if (registers.Length == 1)
            {
                // The register becomes a binary string padded to 16 characters, most significant
                // bit first: 0x8001 is '1000000000000001', so positions 0 and 15 are true and 1 is
                // false. A position outside 0..15 throws.
                return Convert.ToString((int)registers[0], 2).PadLeft(16, '0')[position]=='1';
            }
            return null;

        }

    public bool? ReadBoolean(uint address, int position)
        {
            var registers = _master.ReadHoldingRegisters32(_slaveNo, address, 1);
            if (registers.Length == 1)
            {
                // Same bit numbering as the ushort overload.
                return Convert.ToString((int)registers[0], 2).PadLeft(16, '0')[position] == '1';
            }
            return null;

        }
        #endregion

        #region Write functions -->
        public bool WriteString(ushort address, string input, System.Text.Encoding encoding, int offsetSize)
        {
            try
            {
                // The packed array already ends with a zero register; truncating to offsetSize can
                // drop that terminator along with any excess text.
                ushort[] outputs = StringToUshort(input, encoding);
                if (outputs.Length > offsetSize)
                {
                    // 'ABC' in ASCII packs to 0x4142, 0x4300, 0x0000, so an offsetSize of 2 writes
                    // only the first two; a zero or negative offsetSize leaves an empty array.
                    outputs = outputs.ToList().Take(offsetSize).ToArray();
                }
                // All registers go in one request starting at address; failures, including a
                // missing connection, are logged and return false.
                _master.WriteMultipleRegisters(_slaveNo, address, outputs);

            }
            catch(Exception ex)
            {
                Log.Logger.Error("Modbus: Unable to write string: "+ex.Message);
                return false;
            }
            return true;
        }
        #endregion


        public DateTime UshortsToDateTime(ushort[] inputs)
        {
            // Any length other than four gives DateTime.MinValue rather than null.
            if (inputs.Length != 4)
                return DateTime.MinValue;

            // The 64 bits are read as an IEEE double, not an integer, holding the milliseconds;
            // the cast truncates toward zero, so 86400000.9 gives exactly one day after the epoch.
            double value = ModbusUtility.GetDouble(inputs[0], inputs[1], inputs[2], inputs[3]);
            DateTime result = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // A result outside DateTime's range throws ArgumentOutOfRangeException, which ReadDate
            // turns into null.
            return result.AddMilliseconds((long)value);
        }

        public ushort[] StringToUshort(string input, System.Text.Encoding encoding)
        {
            byte[] bytes = encoding.GetBytes(input);
            // Bytes are rounded up to whole registers plus one for the terminator: 3 bytes give 2
            // + 1 = 3 registers, and an empty string gives a single zero register.
            ushort[] outputs = new ushort[(bytes.Length / 2) + (bytes.Length % 2) + 1]; //Two bytes per output plus one extra
            for (int tb = 0; tb < outputs.Length - 1; tb++)
            {
                if ((tb * 2) + 1 < bytes.Length)
                {
                    // The earlier byte goes in the high half of the register, so 'A','B' become
                    // 0x4142.
                    outputs[tb] = (ushort)((bytes[tb * 2] << 8) + bytes[tb * 2 + 1]);
                }
                else
                {
                    if (tb * 2 < bytes.Length)
                    {
                        // An odd final byte fills only the high half, e.g. 'C' becomes 0x4300.
                        outputs[tb] = (ushort)(bytes[tb * 2] << 8);
                    }
                    else
                    {
                        outputs[tb] = 0;
                    }
                }
            }
            outputs[outputs.Length - 1] = 0; //To ensure that the string has a trailing zero byte

            return outputs;
        }

        public ushort[] StringToUshortNanodac(string input, int? offsetLength = null)
        {
            // UTF-16 big-endian gives two bytes per character, four outside the Basic Multilingual
            // Plane, so each ordinary character fills one register: 'AB' becomes 0x0041, 0x0042,
            // 0x0000.
            byte[] bytes = System.Text.Encoding.BigEndianUnicode.GetBytes(input); //big endiam
            // With offsetLength set the array has exactly that size, so longer text is cut to
            // offsetLength - 1 registers and shorter text is padded with zeros; an offsetLength
            // below 1 throws.
            var outputs = offsetLength != null ? new ushort[offsetLength.Value] : new ushort[(bytes.Length / 2) + (bytes.Length % 2) + 1]; //Two bytes per output plus one extra
            for (int tb = 0; tb < outputs.Length - 1; tb++)
            {
                if ((tb * 2) + 1 < bytes.Length)
                {
                    outputs[tb] = (ushort)((bytes[tb * 2] << 8) + bytes[tb * 2 + 1]);
                }
                else
                {
                    if (tb * 2 < bytes.Length)
                    {
                        outputs[tb] = (ushort)(bytes[tb * 2] << 8);
                    }
                    else
                    {
                        // Reached only when offsetLength exceeds the registers the text needs; the
                        // rest is padded with zeros.
                        outputs[tb] = 0;
                    }
                }
            }
            outputs[outputs.Length - 1] = 0; //To ensure that the string has a trailing zero byte

            return outputs;
        }

        private ushort[] rawToIntArray(string input)
        {
            // Expects text whose UTF-8 bytes fit in input.Length / 2 registers, such as
            // even-length ASCII; any extra bytes make BlockCopy throw.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(input);
            ushort[] outputs = new ushort[input.Length / 2];
            Buffer.BlockCopy(bytes, 0, outputs, 0, bytes.Length);
            for (int i = 0; i < outputs.Length; i++)
            {
                // On a little-endian host BlockCopy puts the first byte low and this swap moves it
                // high, so 'AB' ends as 0x4142; Convert.ToInt16 throws for values above 32767.
                outputs[i] = (ushort)IPAddress.HostToNetworkOrder(Convert.ToInt16(outputs[i]));
            }
            return outputs;
        }

        /// <summary>
        /// Copy/ pasted from Evritor.Drivers.Modbus
        /// </summary>
        public string UshortsToString(ushort[] inputs, bool int16Format)
        {
            string rtn = string.Empty;
            foreach (var register in inputs)
            {
                // 0xFF and 0xFFFF end the text, and the registers after them are ignored.
                if (register == 0xFF || register== 0xFFFF)
                {
                    break;
                }
                string str = string.Empty;
                // With int16Format the value is padded to four hex digits, otherwise leading zeros
                // are dropped, so 0x0041 gives '0041' in one format and '41' in the other.
                if (int16Format)
                {
                    //int16 Hex format
                    str = $"{register:X4}";
                }
                else
                {
                    //int8 Hex format
                    str = $"{register:X}";
                }

                // A register whose low byte is zero holds one final character in its high byte, so
                // 0x4300 adds 'C' and ends the text.
                if (str.EndsWith("00"))
                {
                    str = str.Substring(0, 2);
                    var asciiArr = SplitInParts(str, 2).Where(x=> x!= "00").Select(hb => Convert.ToByte(hb, 16)).ToArray();
                    rtn += Encoding.UTF7.GetString(asciiArr);
                    break;
                }

                // Only four-digit formatting can start with '00', so with int16Format a register
                // holding a character in its low byte alone, such as 0x0041, ends the text.
                if (str.StartsWith("00"))
                {
                    break;
                }

                // The remaining hex is split into byte pairs, zero pairs are dropped, and the
                // bytes are decoded with UTF-7, which reads most printable ASCII unchanged but
                // treats '+' as the start of an encoded run: 0x4142 gives 'AB'.
                var data = SplitInParts(str, 2).Where(x => x != "00").Select(hb => Convert.ToByte(hb, 16)).ToArray();
                rtn += Encoding.UTF7.GetString(data);
            }
            // Strips NUL characters, such as the one a zero register produces when four-digit
            // formatting is off.
            return rtn.Replace("\0", string.Empty);
        }

        public static IEnumerable<string> SplitInParts(string s, int partLength)
        {
            // Because this is an iterator, these argument checks run when enumeration starts, not
            // at the call.
            if (s == null)
                throw new ArgumentNullException("s");
            if (partLength <= 0)
                throw new ArgumentException("Part length has to be positive.", "partLength");

            for (var i = 0; i < s.Length; i += partLength)
                yield return s.Substring(i, Math.Min(partLength, s.Length - i));
        }
    }
}
