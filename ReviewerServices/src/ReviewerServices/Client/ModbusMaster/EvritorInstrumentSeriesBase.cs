using Reviewer.Modbus.Templates;
using System;
using System.Diagnostics;
using NModbus;
using NormeTra.UaBase;
using Evritor.Reviewer.Common;
using ReviewerServices.Data.Models;

namespace ReviewerServices.Client.ModbusMaster
{
    public class EvritorInstrumentSeriesBase
    {

        protected ModbusInstrumentInfo? _info;
        protected long _instrumentTimestampAdjust = 0;
        public long AdjustedTicks { get { return _instrumentTimestampAdjust; } }

        public DataValue GetInstrumentResponse(ModbusDataSourceValue dataSourceValue)
        {
            Stopwatch stopwatch = new Stopwatch();

            stopwatch.Start();
            Variant response;
            // _info must be set before this call; a new connection is opened and disposed for
            // every read.
            using (ModbusClient c = new ModbusClient(_info.NetAddr, _info.NetPort, _info.ModbusSlaveAddr))
            {

                response = c.Read(dataSourceValue);//this does the modbus communications
                                                    
            }
            stopwatch.Stop();
            // Assumes the reading was taken halfway through the round trip. It subtracts half the
            // elapsed time in DateTime ticks, then adds the instrument offset.
            DateTime responseTime = DateTime.UtcNow.AddTicks(_instrumentTimestampAdjust - (stopwatch.Elapsed.Ticks/2));
            return new DataValue(response, responseTime);
        }

        public void Dispose()
        {

        }
    }
}
