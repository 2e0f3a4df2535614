/*
 * Checks every ten seconds whether the OPC UA server at the service's address accepts a connection
 * and whether each instrument answers a ping, and acts only when a result changes. When the server
 * goes down, every live thread is marked offline in memory and in the database, and the running
 * ones are stopped. When the server comes back, the variable tree may be rebuilt and the enabled
 * threads restart. While the server is up, an instrument that stops or starts answering has its
 * status saved, an error record written and clients notified. Database writes go through the
 * shared AppConstants.serviceEFLock.
 */
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Services.Enumerations;
using ReviewerServices.Data;
using ReviewerServices.Data.Models;
using ReviewerServices.FtpServices;
using Evritor.Reviewer.Services.Interfaces;
using Reviewer.Modbus.Templates;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Evritor.Reviewer.Common.ClientToApiService.ServicesAddon;
using Evritor.Reviewer.Common.ClientToApiService;
using NextGen.LicenseManager.Api.Models;
using NextGen.LicenseManager.Api.Services;

namespace ReviewerServices.Client.ModbusMaster
{
    public class WatchDogThread : ClientToApiServiceBase
    {
        /// <summary>
        /// One-shot timer: each run disables it and re-arms it when done, so runs never overlap.
        /// </summary>
        private Timer _timer;
        private const int _timerSleep = 10; //seconds
        private readonly List<LiveThread> _threads;
        private readonly ModbusService _service;
        private readonly IErrorStoreService _errorStoreService;
        private readonly ITranslations _translations;
        private readonly ServicesDbContext _context;
        private readonly IModbusMasterService _modbusMasterService;
        /// <summary>
        /// Last known server state; the down and up actions run only when a probe result differs
        /// from it.
        /// </summary>
        private bool _opcUaDown;
        private bool _stop;

        public WatchDogThread(List<LiveThread> threads, ModbusService service, IErrorStoreService errorStoreService, ITranslations translations, ServicesDbContext context, IModbusMasterService modbusMasterService)
        {
            _threads = threads;
            _service = service;
            _errorStoreService = errorStoreService;
            _context = context;
            _translations = translations;
            _stop = false;
            // Created disabled and armed only after every field is set, so the first run, at 0 ms,
            // sees a fully built object.
            _timer = new Timer(DoWork, null, Timeout.Infinite, Timeout.Infinite);
            _modbusMasterService = modbusMasterService;
            _timer.Change(0, Timeout.Infinite);
        }

        public void Stop()
        {
            // A pass that is already running still finishes; this flag, together with the
            // ObjectDisposedException catch in DoWork, keeps it from re-arming the timer.
            _stop = true;
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
            _timer.Dispose();
        }

        /// <summary>
        /// Timer callbacks cannot be awaited, so this method is async void; the outer catch
        /// swallows all exceptions so that a failed pass still reaches the re-arm step.
        /// </summary>
        private async void DoWork(object state)
        {
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
            try
            {
                // A fresh client probes the server on each pass; the endpoint is the address and
                // the port joined by a colon, so "host" and 4840 give "host:4840".
                var client = new OpcUaClient(_service.NetAddress + ":" + _service.NetPort, global::NormeTra.UaClient.SecuritySelection.None, _service.OpcUaUser, _service.Password);

                client.Connect();
                // Connect returns errors as text, so success is read from State, which is captured
                // before the session is torn down.
                var opcUaStatus = client.State;
                client.Session.Disconnect();
                client.Session.Dispose();

                // opc down or up (events)
                if (opcUaStatus != OpcUaClient.ClientState.Connected)
                {
                    // reviewer opc ua server was restarted or failed, kill active threads
                    if (!_opcUaDown)
                    {
                        // opc was up, now it's down, something is wrong
                        _opcUaDown = true;
                        Log.Logger.Error("OPC UA Server failure, stopping live threads.");

                        try
                        {
                            foreach (var thread in _threads)
                            {
                                // Every thread is set offline in memory and in the database, but
                                // only the threads that are started get stopped.
                                thread.IsOnline = false;
                                await UpdateStatus(thread, false);

                                if (thread.Started)
                                {
                                    await thread.StopAsync();
                                    Log.Logger.Warning("Live thread on " + thread.InstrumentIpAddress + " stopped.");
                                }
                            }
                        }
                        catch { }

                    }
                }
                else
                {
                    // opc server is back now, restart the threads if they are enabled
                    if (_opcUaDown)
                    {
                        _opcUaDown = false;
                        Serilog.Log.Information("OPC UA was restarted, starting live threads.");

                        //if variables tree was cleared, initialize it
                        if (Brick.Features.Any(f => f.Code == "UA"))
                        {
                            await _modbusMasterService.InitializeService();
                            await _modbusMasterService.UpdateOpcLiveTree();
                        }

                        // Only enabled threads that are not running restart. They are marked
                        // online without a ping, and the ping loop below, which runs in the same
                        // pass, corrects this if the instrument does not answer.
                        foreach (var thread in _threads.Where(x => !x.Started && x.Enable))
                        {
                            await thread.RestartAsync();
                            await UpdateStatus(thread, true);
                            thread.IsOnline = true;
                            Serilog.Log.Logger.Information("Live thread on " + thread.InstrumentIpAddress + " started.");
                        }
                    }
                }

                if (!_opcUaDown)
                {

                    //event /service commands
                    for (int i = 0; i < _threads.Count; i++)
                    {
                        // Only changes act here. A failed ping matters only for a thread marked
                        // online, and a successful one only for an enabled thread marked offline,
                        // so repeated identical results log nothing.
                        var thread = _threads[i];
                        // thread states

                        if (!PingHost(thread.InstrumentIpAddress))
                        {
                            // instrument is inactive, stopped or not
                            if (thread.IsOnline)
                            {
                                thread.IsOnline = false;
                                await UpdateStatus(thread, false);
                                await AddLog(thread.InstrumentName, thread.InstrumentIpAddress, false, thread.InstrumentDatasourceId, thread.InstrumentOnlyModbus);
                                Serilog.Log.Logger.Error("Instrument " + thread.InstrumentIpAddress + " is not responding.");
                            }
                        }
                        else
                        {
                            // instrument is active but thread is inactive
                            if (!thread.IsOnline && thread.Enable)
                            {
                                thread.IsOnline = true;
                                await UpdateStatus(thread, true);
                                await AddLog(thread.InstrumentName, thread.InstrumentIpAddress, true, thread.InstrumentDatasourceId, thread.InstrumentOnlyModbus);
                                Serilog.Log.Logger.Information("Instrument " + thread.InstrumentIpAddress + " is responding.");

                                // A responding instrument whose thread is not running, for example
                                // one stopped when the server went down, is restarted here.
                                if (!thread.Started)
                                {
                                    await thread.RestartAsync();
                                }
                            }
                        }
                    }
                }

            }
            catch { }

            if (!_stop)
            {
                try
                {
                    // Re-armed 10 × 1000 = 10000 ms after the pass ends, so the period is the pass
                    // duration plus ten seconds; if Stop has disposed the timer in the meantime,
                    // the catch absorbs the exception.
                    _timer.Change(_timerSleep * 1000, Timeout.Infinite);
                }
                catch (ObjectDisposedException) { }
            }

        }

        /// <summary>
        /// Stops each thread in turn and then empties the list; this is the list instance passed to
        /// the constructor, so the caller's list is emptied too.
        /// </summary>
        public async Task KillThreads()
        {
            foreach (var thread in _threads)
            {
                await thread.StopAsync();
            }
            _threads.RemoveAll(x => true);
        }

        private static bool PingHost(string nameOrAddress)
        {
            bool pingable = false;
            Ping pinger = null;

            try
            {
                pinger = new Ping();
                // Uses the default timeout of Ping.Send; a PingException, like any status other
                // than Success, counts as unreachable.
                PingReply reply = pinger.Send(nameOrAddress);
                pingable = reply.Status == IPStatus.Success;
            }
            catch (PingException)
            {
            }
            finally
            {
                pinger?.Dispose();
            }

            return pingable;
        }

        /// <summary>
        /// Notifies clients only when a data source id exists; a SignalR failure is logged and does
        /// not stop the database record from being written.
        /// </summary>
        private async Task AddLog(string instrumentName, string instrumentNetAddress, bool isOnline, int? datasourceId, bool onlymodbus)
        {
            //tell to clients
            if (datasourceId != null)
            {
                try
                {
                    await _hubConnection.InvokeAsync("ModbusStatusFeedBack", datasourceId.Value, onlymodbus, isOnline);
                }
                catch (Exception ex)
                {
                    Log.Logger.Error("Signalr error: " + ex.Message);
                }
            }

            // The shared lock is taken after the hub call, so a slow notification does not hold up
            // other database users.
            await AppConstants.serviceEFLock.WaitAsync();

            //add to database
            try
            {
                string message = string.Empty;
                if (isOnline)
                {
                    message = _translations.Translate(TranslationKey.InstrumentIsResponding);
                }
                else
                {
                    message = _translations.Translate(TranslationKey.InstrumentIsNotResponding);
                }

                // A record is written both when an instrument goes offline and when it comes back;
                // the translated message tells which.
                _errorStoreService.AddErrorToDb(new ErrorNotification
                {
                    AttemptCollectedTime = DateTime.Now,
                    Message = message,
                    InstrumentName = instrumentName,
                    ServerAddresses = instrumentNetAddress
                }, _context);
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
        }

        /// <summary>
        /// InstrumentOnlyModbus picks the table, ModbusDataSource for pure Modbus sources and
        /// ModbusInstrumentInfo otherwise; both lookups use InstrumentDatasourceId.
        /// </summary>
        private async Task UpdateStatus(LiveThread thread, bool isOnline)
        {
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                // update the database
                if (thread.InstrumentOnlyModbus)
                {
                    var dataSource = _context.ModbusDataSource.FirstOrDefault(x => x.Id == thread.InstrumentDatasourceId);
                    // When no row matches, nothing is saved and no error is raised.
                    if (dataSource != null)
                    {
                        dataSource.IsOnline = isOnline;
                        await _context.SaveChangesAsync();
                    }
                }
                else
                {
                    var dataSource = _context.ModbusInstrumentInfo.FirstOrDefault(x => x.Id == thread.InstrumentDatasourceId);
                    if (dataSource != null)
                    {
                        dataSource.IsOnline = isOnline;
                        await _context.SaveChangesAsync();
                    }
                }
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
        }

    }

}
