namespace ReviewerServices.Data.Models
{
    /// <summary>
    /// Recorder family of a Modbus instrument, worked out from its product id by
    /// ModbusInstrumentInfo.InstrumentFamily. The short names the Modbus master uses stand for the
    /// same families and carry the same values.
    /// </summary>
    public enum InstrumentFamily
    {
        NotReviewerCompatible = 0,
        Evritor6000Series = 1,
        Evritor5000Series = 2,
        EvritorNanodac = 3,
        EvritorVersadac = 4,

        EvritorSeries = Evritor6000Series,
        Nanodac = EvritorNanodac,
        Nano = EvritorNanodac,
        Versadac = EvritorVersadac,
    }

    /// <summary>
    /// Kind of OPC UA service a ModbusService row stands for; 0 is a service stored without a
    /// kind. The automatic Reviewer service is OfflineOnly.
    /// </summary>
    public enum ModbusServiceType
    {
        OfflineOnly = 1,
    }

    /// <summary>
    /// Channel kinds of the 6000 series as stored in ModbusChannel.ChannelType; each kind has its
    /// own slice of the group's channel mask and its own register block, and the Reviewer channel
    /// type is the value minus one.
    /// </summary>
    public enum ModbusChannelType6000
    {
        Channel1 = 1,
        Channel2 = 2,
        Channel3 = 3,
        Channel4 = 4,
    }

    /// <summary>
    /// Nanodac channel kinds as stored in ModbusChannel.ChannelType: the device's type register,
    /// plus 10 for virtual channels. No names are known for these numbers, so they print as
    /// digits.
    /// </summary>
    public enum ModbusChannelTypeNanodac
    {
    }

    /// <summary>
    /// Versadac channel kinds: a group register whose high byte is 33 names a PID channel, any
    /// other a measurement channel.
    /// </summary>
    public enum ModbusChannelTypeVersadac
    {
        MeasurementChannel = 0,
        PIDChannel = 1,
    }

    /// <summary>
    /// Alarm type numbers as the 6000 series reports them; no names are known for them, so they
    /// print as digits.
    /// </summary>
    public enum ModbusAlarmType6000
    {
    }

    /// <summary>
    /// Alarm type numbers as the Nanodac reports them; they print as digits.
    /// </summary>
    public enum ModbusAlarmTypeNanodac
    {
    }

    /// <summary>
    /// Alarm type numbers as the Versadac reports them (0 is an alarm not configured); they print
    /// as digits.
    /// </summary>
    public enum ModbusAlarmTypeVersadac
    {
    }

    /// <summary>
    /// Alarm enable status numbers as the 6000 series reports them; they print as digits.
    /// </summary>
    public enum ModbusAlarmEnableStatus6000
    {
    }

    /// <summary>
    /// Alarm enable status numbers as the Nanodac reports them; they print as digits.
    /// </summary>
    public enum ModbusAlarmEnableStatusNanodac
    {
    }

    /// <summary>
    /// Channel kind named in a test request for one instrument value; kept in memory only.
    /// </summary>
    public enum TestedChannelType
    {
    }
}
