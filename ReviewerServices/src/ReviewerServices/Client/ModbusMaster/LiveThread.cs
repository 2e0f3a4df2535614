/*
 * Polls one Modbus device on a timer and pushes each sample to an OPC UA server as node writes. It
 * runs in one of two modes, depending on the source that is set. The ModbusDataSource mode uses
 * StartAsync and DoWork to read each configured value. The ModbusInstrumentInfo mode uses
 * StartModbusInstrumentInfoAsync and DoInstrumentInfoWork through a family-specific wrapper, plus
 * a separate 60-second adjust timer. Each callback first disarms its own timer, does its work,
 * waits until a schedule based on _globalWatch and _request is due, and only then re-arms.
 * StopAsync sets _isStopped so callbacks in progress skip re-arming, halts both timers and drops
 * the OPC UA session. The last values read are kept in _lastResponse and _lastInstrumentResponse
 * for callers.
 */
using Evritor.Reviewer;
using ReviewerServices.Client.ModbusMaster.Evritor6000_Series;
using ReviewerServices.Client.ModbusMaster.Nanodac;
using ReviewerServices.Client.ModbusMaster.Versadac;
using ReviewerServices.Data;
using ReviewerServices.Data.Models;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NormeTra.UaBase;
using NormeTra.UaClient;
using AttributeIds = NormeTra.UaBase.Attributes;

namespace ReviewerServices.Client.ModbusMaster
{
    /// <summary>
    /// Each constructor sets one of the two sources. The identity properties below prefer
    /// _dataSource and fall back to _modbusInstrumentInfo when it is null.
    /// </summary>
    public class LiveThread
    {
        /// <summary>
        /// Set in data-source mode; DoWork reads every entry of its DataSourceValues on each tick.
        /// </summary>
        private ModbusDataSource? _dataSource;

        private ModbusInstrumentInfo? _modbusInstrumentInfo;
        private readonly ServicesDbContext _context;
        /// <summary>
        /// Chosen by the constructor from InstrumentFamily; stays null when the family matches none
        /// of the three cases, and under the data-source constructor.
        /// </summary>
        private IEvritorInstrumentSeries? _evritorInstrument;
        private OpcUaClient? _opcUaClient;
        /// <summary>
        /// Sampling timer. The callback disarms it on entry and re-arms it itself, so its period
        /// argument only matters for the first firing.
        /// </summary>
        private Timer? _timer;
        /// <summary>
        /// Fires DoAdjustWork roughly once per minute in instrument mode.
        /// </summary>
        private Timer? _adjustTimer;
        /// <summary>
        /// Defaults to false, so Started reports true on a fresh instance until StopAsync runs.
        /// </summary>
        private bool _isStopped;
        /// <summary>
        /// Runs from start. Combined with _request, it gives each tick an absolute deadline, so
        /// waiting time does not pile up from one tick to the next.
        /// </summary>
        private System.Diagnostics.Stopwatch? _globalWatch;
        /// <summary>
        /// Number of ticks since the last start; the start paths and StopAsync reset it to 0.
        /// </summary>
        private int _request;
        private const double _adjustTimerInMs = (60 * 1000d); // 60 Seconds
        /// <summary>
        /// OPC UA namespace index fetched once at instrument start and used for every NodeId in
        /// instrument mode.
        /// </summary>
        private ushort? _nameSpace;
        private ReviewerModbusInstrumentResponse? _lastInstrumentResponse;
        /// <summary>
        /// Keyed by data source value Id. The StartAsync overloads reset it to empty, and the
        /// callbacks write into it through a null-forgiving access, so it must be set before the
        /// first tick.
        /// </summary>
        private Dictionary<int, Variant>? _lastResponse;
        public LiveThread(ModbusDataSource dataSource, ServicesDbContext context)
        {
            _dataSource = dataSource;
            _context = context;
        }

        public LiveThread(ModbusInstrumentInfo modbusInstrumentInfo, ServicesDbContext context)
        {
            _modbusInstrumentInfo = modbusInstrumentInfo;
            _context = context;

            // Picks the series wrapper that knows how to read this instrument family.
            switch (_modbusInstrumentInfo.InstrumentFamily)
            {
                case InstrumentFamily.Evritor6000Series:
                    _evritorInstrument = new Evritor6000Series(_modbusInstrumentInfo);
                    break;
                case InstrumentFamily.Nano:
                    _evritorInstrument = new EvritorNanodacSeries(_modbusInstrumentInfo);
                    break;
                case InstrumentFamily.Versadac:
                    _evritorInstrument = new EvritorVersadacSeries(_modbusInstrumentInfo);
                    break;
            }
        }

        public int? DatasourceId => _dataSource?.Id;
        public int? InstrumentInfoId => _modbusInstrumentInfo?.Id;

        public string? InstrumentIpAddress => _dataSource?.NetAddress ?? _modbusInstrumentInfo?.NetAddr;
        public string? InstrumentName => _dataSource?.Name ?? _modbusInstrumentInfo?.InstrumentName;

        /// <summary>
        /// Returns whichever entity's Id is present, so the value can come from either of two
        /// different tables.
        /// </summary>
        public int? InstrumentDatasourceId => _dataSource?.Id ?? _modbusInstrumentInfo?.Id;

        /// <summary>
        /// True whenever a data source is set, whatever the instrument info holds.
        /// </summary>
        public bool InstrumentOnlyModbus => _dataSource != null;

        public bool IsOnline
        {
            // Defaults to false when neither source is set; the setter updates every source that
            // is present.
            get => _dataSource?.IsOnline ?? _modbusInstrumentInfo?.IsOnline ?? false;
            set
            {
                if (_dataSource != null)
                {
                    _dataSource.IsOnline = value;
                }

                if (_modbusInstrumentInfo != null)
                {
                    _modbusInstrumentInfo.IsOnline = value;
                }
            }
        }

        /// <summary>
        /// Replaces the data source and clears the cache before connecting.
        /// </summary>
        public async Task StartAsync(ModbusDataSource dataSource)
        {
            _dataSource = dataSource;
            _lastResponse = [];
            await StartAsync();
        }

        /// <summary>
        /// Replaces the instrument info and clears both caches before connecting.
        /// </summary>
        public async Task StartAsync(ModbusInstrumentInfo modbusInstrumentInfo)
        {
            _modbusInstrumentInfo = modbusInstrumentInfo;
            _lastResponse = [];
            _lastInstrumentResponse = null;
            await StartModbusInstrumentInfoAsync();
        }


        public bool Started => !_isStopped;

        public Dictionary<int, Variant>? LastResponse => _lastResponse;
        public ReviewerModbusInstrumentResponse? LastEvritorResponse => _lastInstrumentResponse;



        /// <summary>
        /// Connects, and only on success sets up the sampling timer. On failure no timer is created
        /// and _isStopped keeps its old value.
        /// </summary>
        private async Task StartAsync()
        {
            var service = _dataSource!.Service;
            SecuritySelection securityOption = service.BestSecureProfile ? SecuritySelection.Best : SecuritySelection.None;
            _opcUaClient = new OpcUaClient(service.NetAddress + ":" + service.NetPort.ToString(), securityOption, service.OpcUaUser, service.Password);
            _opcUaClient.Connect();
            if (_opcUaClient.State == OpcUaClient.ClientState.Connected)
            {
                _isStopped = false;
                _globalWatch = new System.Diagnostics.Stopwatch();
                _globalWatch.Start();
                _request = 0;
                // The first due time aligns to the next whole second: if the clock reads x.250 s,
                // the first tick comes 750 ms later.
                _timer = new Timer(DoWork, null, TimeSpan.FromMilliseconds(1000 - DateTime.Now.Millisecond), TimeSpan.FromMilliseconds(_dataSource.SampleRate));
            }
        }

        /// <summary>
        /// Unlike the data-source path, the adjust timer fires at once. The caller is then blocked
        /// until the next whole second, so _globalWatch and the sampling timer both start on a
        /// second boundary.
        /// </summary>
        private async Task StartModbusInstrumentInfoAsync()
        {
            var service = _modbusInstrumentInfo!.Service;
            SecuritySelection securityOption = service.BestSecureProfile ? SecuritySelection.Best : SecuritySelection.None;
            _opcUaClient = new OpcUaClient(service.NetAddress + ":" + service.NetPort.ToString(), securityOption, service.OpcUaUser, service.Password);
            _opcUaClient.Connect();
            if (_opcUaClient.State == OpcUaClient.ClientState.Connected)
            {
                _isStopped = false;
                _nameSpace = _opcUaClient.GetReviewerNameSpace();
                _globalWatch = new System.Diagnostics.Stopwatch();
                _request = 0;
                _adjustTimer = new Timer(DoAdjustWork, null, TimeSpan.Zero, TimeSpan.FromMilliseconds(_adjustTimerInMs));
                // Plain Thread.Sleep with no await, so this delay blocks the thread that called
                // the start method.
                Thread.Sleep(1000 - DateTime.Now.Millisecond);
                _globalWatch.Start();
                _timer = new Timer(DoInstrumentInfoWork, null, TimeSpan.Zero, TimeSpan.FromMilliseconds(_modbusInstrumentInfo.SampleRate));
            }
        }

        /// <summary>
        /// Clears the stop flag and reconnects through the start path of each source that is set;
        /// if both are set, both paths run.
        /// </summary>
        public async Task RestartAsync()
        {
            _isStopped = false;
            if (_dataSource != null)
            {
                await StartAsync();
            }

            if (_modbusInstrumentInfo != null)
            {
                await StartModbusInstrumentInfoAsync();
            }
        }


        public bool Enable => _dataSource?.Enable ?? _modbusInstrumentInfo?.Enable ?? false;

        /// <summary>
        /// The flag is set first so that callbacks in progress see it and do not re-arm. Change(-1,
        /// -1) disarms each timer without disposing it.
        /// </summary>
        public async Task StopAsync()
        {
            _isStopped = true;
            if (_globalWatch != null)
            {
                _globalWatch.Stop();
            }
            _request = 0;
            _timer?.Change(-1, -1);
            _adjustTimer?.Change(-1, -1);
            // Any exception from disconnecting or disposing is swallowed; in that case
            // _opcUaClient keeps its old value.
            try
            {
                _opcUaClient!.Session.Disconnect();
                _opcUaClient!.Session.Dispose();
                _opcUaClient = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Disarms itself and asks the wrapper to recompute its timestamp adjustment. It writes
        /// AdjustedTicks to the instrument's node, and any write failure is ignored.
        /// </summary>
        private async void DoAdjustWork(object? state)
        {
            var watch = new System.Diagnostics.Stopwatch();
            watch.Start();
            _adjustTimer?.Change(-1, -1);
            _evritorInstrument!.UpdateInstrumentTimestampAdjust();
            List<WriteValue> nodesToWrite =
            [
                        new WriteValue()
                            {
                                NodeId = new NodeId($"LiveInstrument_s{_modbusInstrumentInfo!.ServiceId}_d{_modbusInstrumentInfo.Id}.AdjustedTicks", _nameSpace!.Value),
                                AttributeId = AttributeIds.Value,
                                Value = new DataValue(new Variant(_evritorInstrument.AdjustedTicks), DateTime.Now)
                            }
            ];
            try
            {
                _opcUaClient!.Session.Write(nodesToWrite);
            }
            catch { }
            // wait for next iteration
            if (!_isStopped)
            {
                // Busy-waits on this callback's own stopwatch until 60 s have passed since it
                // began. Re-arming with zero due time then fires the next run at once, so the
                // spacing comes from this loop rather than the timer period.
                while (watch.ElapsedMilliseconds < _adjustTimerInMs)
                {
                    Thread.Sleep(10);
                }
                watch.Stop();
                _adjustTimer?.Change(TimeSpan.Zero, TimeSpan.FromMilliseconds(_adjustTimerInMs));
            }
        }

        /// <summary>
        /// One sampling tick in data-source mode. It reads every configured value over Modbus and
        /// sends all of them to OPC UA in a single Write call.
        /// </summary>
        private async void DoWork(object? state)
        {
            var watch = new System.Diagnostics.Stopwatch();
            watch.Start();
            _request++;
            _timer?.Change(-1, -1);

            // Reached only when a tick runs after the client was cleared, as StopAsync does; the
            // client is rebuilt with the same settings as StartAsync.
            if (_opcUaClient == null)
            {
                var service = _dataSource!.Service;
                SecuritySelection securityOption = service.BestSecureProfile ? SecuritySelection.Best : SecuritySelection.None;
                _opcUaClient = new OpcUaClient(service.NetAddress + ":" + service.NetPort.ToString(), securityOption, service.OpcUaUser, service.Password);
                _opcUaClient.Connect();
            }

            var nameSpace = _opcUaClient.GetReviewerNameSpace();
            // One timestamp is shared by every value in this tick, so all nodes carry the same
            // source time.
            var sourceTimestamp = DateTime.Now;
            var nodesToWrite = new List<WriteValue>();
            try
            {
                // A new Modbus connection is opened per tick. If opening it throws, the outer
                // catch swallows the error and the write below goes ahead with whatever was
                // gathered.
                using (ModbusClient modbusClient = new ModbusClient(_dataSource!.NetAddress!, _dataSource.ModbusPort!.Value, _dataSource.ModbusSlaveAddr))
                {
                    foreach (var dataSourceValue in _dataSource.DataSourceValues!)
                    {
                        var nodeId = $"live_s{dataSourceValue.DataSource!.Service!.Id}_d{dataSourceValue.DataSource.Id}_dv{dataSourceValue.Id}";
                        try
                        {
                            Variant dataValue = modbusClient.Read(dataSourceValue);
                            // A null read is published as 0 and is not stored in _lastResponse, so
                            // LastResponse keeps the previous good value.
                            if (dataValue.IsNull)
                            {
                                nodesToWrite.Add(
                                    new WriteValue()
                                    {
                                        NodeId = new NodeId(nodeId, nameSpace!.Value),
                                        AttributeId = AttributeIds.Value,
                                        Value =
                                            new DataValue(new Variant(0), sourceTimestamp) { ServerTimestamp = DateTime.MinValue }
                                    }
                                );
                                continue;
                            }

                            _lastResponse![dataSourceValue.Id] = dataValue;
                            nodesToWrite.Add(
                                new WriteValue()
                                {
                                    NodeId = new NodeId(nodeId, nameSpace!.Value),
                                    AttributeId = AttributeIds.Value,
                                    Value =
                                        new DataValue(dataValue, sourceTimestamp) { ServerTimestamp = DateTime.MinValue }
                                }
                            );
                        }
                        catch
                        {
                            // A failed read of a single value is also published as 0, and the loop
                            // moves on to the next value.
                            nodesToWrite.Add(
                                new WriteValue()
                                {
                                    NodeId = new NodeId(nodeId, nameSpace!.Value),
                                    AttributeId = AttributeIds.Value,
                                    Value =
                                         new DataValue(new Variant(0), sourceTimestamp) { ServerTimestamp = DateTime.MinValue }
                                }
                            );
                        }
                    }
                }
            }
            catch { }

            try
            {
                // A failed write is dropped; the values are not retried on the next tick.
                _opcUaClient.Session.Write(nodesToWrite);
            }
            catch { }

            watch.Stop();
            int elapsedTime = (int)watch.ElapsedMilliseconds;
            // Pads each tick to at least 1 s: 300 ms of work leads to a 700 ms sleep.
            if (elapsedTime < 1000)
            {
                Thread.Sleep(1000 - (int)watch.ElapsedMilliseconds);
            }

            // wait for next iteration
            if (!_isStopped)
            {
                // Waits for this tick's absolute deadline. With SampleRate 5000, _request 3 and
                // elapsedTime 200, it loops until _globalWatch reaches 15000 − 400 = 14600 ms.
                while (_globalWatch!.ElapsedMilliseconds < (_request * _dataSource.SampleRate - 2 * elapsedTime))
                {
                    Thread.Sleep(10);
                }
            }
            if (!_isStopped)
            {
                // The due time again aligns to the next whole second, so every tick starts on a
                // second boundary.
                _timer?.Change(TimeSpan.FromMilliseconds(1000 - DateTime.Now.Millisecond), TimeSpan.FromMilliseconds(_dataSource.SampleRate));
            }
        }


        /// <summary>
        /// One sampling tick in instrument mode. It writes the full instrument response to the
        /// .InstrumentResponse node, then one node per configured value, in a single Write call.
        /// </summary>
        private async void DoInstrumentInfoWork(object? state)
        {
            var watch = new System.Diagnostics.Stopwatch();
            watch.Start();
            _request++;
            _timer?.Change(-1, -1);

            if (_opcUaClient == null)
            {
                var service = _modbusInstrumentInfo!.Service;
                SecuritySelection securityOption = service.BestSecureProfile ? SecuritySelection.Best : SecuritySelection.None;
                _opcUaClient = new OpcUaClient(service.NetAddress + ":" + service.NetPort.ToString(), securityOption, service.OpcUaUser, service.Password);
                _opcUaClient.Connect();
            }

            var sourceTimestamp = DateTime.Now;
            var nodesToWrite = new List<WriteValue>();
            try
            {
                string nodeId = $"LiveInstrument_s{_modbusInstrumentInfo!.ServiceId}_d{_modbusInstrumentInfo.Id}";

                try
                {
                    ReviewerModbusInstrumentResponse response = _evritorInstrument!.GetInstrumentResponse();
                    response.RecordingTimeSpan = _modbusInstrumentInfo.RecordingTimespan;
                    response.SampleRate = _modbusInstrumentInfo.SampleRate;
                    if (response != null)
                    {
                        nodesToWrite.Add(new WriteValue()
                        {
                            NodeId = new NodeId(nodeId + ".InstrumentResponse", _nameSpace!.Value),
                            AttributeId = AttributeIds.Value,
                            Value = new DataValue(new Variant(response), response.TimeStamp)
                        });
                        _lastInstrumentResponse = response;
                    }
                }
                catch (Exception)
                {
                    // let's predict instant values
                    ReviewerModbusInstrumentResponse predictedResponse = _lastInstrumentResponse!;
                    predictedResponse.TimeStamp = _lastInstrumentResponse!.TimeStamp.AddMilliseconds(_modbusInstrumentInfo.RecordingTimespan);
                    foreach (var group in predictedResponse.Groups!)
                    {
                        foreach (var channel in group.Channels!)
                        {
                            channel.PVData = 0;
                        }
                    }
                    nodesToWrite.Add(new WriteValue()
                    {
                        NodeId = new NodeId(nodeId + ".InstrumentResponse", _nameSpace!.Value),
                        AttributeId = AttributeIds.Value,
                        Value = new DataValue(new Variant(predictedResponse), predictedResponse.TimeStamp)
                    });
                    _lastInstrumentResponse = predictedResponse;
                }

                if (_modbusInstrumentInfo!.DataSourceValues != null)
                {
                    foreach (var dataSourceValue in _modbusInstrumentInfo!.DataSourceValues)
                    {
                        // The wrapper returns a complete DataValue that is written as is, so its
                        // timestamps come from the wrapper. An exception here skips the remaining
                        // values and the write, and only the log line below records it.
                        var dataValue = _evritorInstrument.GetInstrumentResponse(dataSourceValue);
                        var id = $"LiveInstrument_s{_modbusInstrumentInfo.ServiceId}_d{_modbusInstrumentInfo.Id}_opcua_dv{dataSourceValue.Id}";
                        // Only the wrapped value is cached, without its timestamps.
                        _lastResponse![dataSourceValue.Id] = dataValue.WrappedValue;
                        nodesToWrite.Add(
                                  new WriteValue()
                                  {
                                      NodeId = new NodeId(id, _nameSpace!.Value),
                                      AttributeId = AttributeIds.Value,
                                      Value = dataValue
                                  }
                              );
                    }
                }

                // Skips the Write call when nothing was gathered.
                if (nodesToWrite != null && nodesToWrite.Any())
                {
                    try
                    {
                        _opcUaClient.Session.Write(nodesToWrite);
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                // Logs the instrument name and address along with the exception message; the tick
                // still goes on to its timing logic.
                Log.Logger.Error($"Livethread unable to get instrument ({_modbusInstrumentInfo!.InstrumentName!} ({_modbusInstrumentInfo!.NetAddr}): " + ex.Message);
            }

            watch.Stop();
            int elapsedTime = (int)watch.ElapsedMilliseconds;
            if (elapsedTime < 1000)
            {
                // Same 1-second minimum per tick as in DoWork.
                Thread.Sleep(1000 - (int)watch.ElapsedMilliseconds);
            }

            // wait for next iteration
            if (!_isStopped)
            {
                // Same deadline scheme as DoWork. Here _globalWatch started on a second boundary,
                // so tick n finishes near n × SampleRate.
                while (_globalWatch!.ElapsedMilliseconds < (_request * _modbusInstrumentInfo.SampleRate - 2 * elapsedTime))
                {
                    Thread.Sleep(10);
                }
            }
            if (!_isStopped)
            {
                // Re-arms with zero due time, so unlike DoWork the next tick is not realigned to a
                // whole second.
                _timer?.Change(TimeSpan.Zero, TimeSpan.FromMilliseconds(_modbusInstrumentInfo.SampleRate));
            }
        }
    }
}
