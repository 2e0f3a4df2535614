/*
 * Contract for a disposable instrument object. It reads responses, info and the instrument's date
 * and time, and exposes AdjustedTicks alongside UpdateInstrumentTimestampAdjust. It also
 * acknowledges alarms and starts or stops batches by group number, and batch calls return a
 * UInt32.
 */
using Evritor.Reviewer;
using Reviewer.Modbus.Templates;
using ReviewerServices.Data;
using ReviewerServices.Data.Models;
using System;
using NormeTra.UaBase;

namespace ReviewerServices.Client.ModbusMaster
{
    public interface IEvritorInstrumentSeries : IDisposable
    {

        long AdjustedTicks { get; }

        ReviewerModbusInstrumentResponse GetInstrumentResponse(); 
        DataValue GetInstrumentResponse(ModbusDataSourceValue dataSourceValue); 

        ModbusInstrumentInfo GetInstrumentInfo();

        DateTime GetInstrumentDateTime();

        void UpdateInstrumentTimestampAdjust();

        bool AckAlarm(ReviewerModbusAlarmResponse alarm);

        UInt32 StartBatch(Int32 groupNo, string[] texts);

        UInt32 StopBatch(Int32 groupNo, string[] texts);
    }
}
