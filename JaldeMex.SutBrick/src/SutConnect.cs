using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceModel;
using JaldeMex.SutContracts;
using System.Threading;

namespace JaldeMex.SutBrick
{
    /// <summary>
    /// Queues usage data from client calls and uploads it on a background worker. Also provides
    /// direct reads and Ping against the local service.
    /// </summary>
    public class SutConnect : IDisposable
    {
        #region "private members"
        private bool _disposed = false;

        /// <summary>
        /// for sending (usually multiple) SUT data items to service
        /// </summary>
        private bool _runEmptySutBrickQueue = true;

        /// <summary>
        /// pipe technique for fast communication between client applications and SUT service
        /// </summary>
        private static ISutService _proxy = null;

        /// <summary>
        /// thread to provide SUT data and send it to service in sequence in "asynchronous" mode 
        /// </summary>
        private BackgroundWorker _EmptySutBrickQueue;

        /// <summary>
        /// internal use only (public to be used by unit test project). 
        /// Checks whether queue has remaining data or not
        /// </summary>
        public bool QueueIsEmpty()
        {
            bool bResult;
            lock (_queueLock)
            {
                bResult = (_sutBrickQueue.Count == 0);
            }
            return bResult;
        }

        /// <summary>
        /// maximum number of SUT data items to be stored in memory until they are sent to SUT service
        /// when they are processed they are removed from queue
        /// </summary>
        private int _maximumItemsInQueue = 10000;

        /// <summary>
        /// intermediate storage of queue items until they are sent to SUT service
        /// </summary>
        private Queue<QueueItems> _sutBrickQueue = new Queue<QueueItems>(500);

        /// <summary>
        /// lock object for synchronizing read/write access to queue container
        /// </summary>
        private readonly object _queueLock = new object();

        #endregion

        /// <summary>
        /// create new proxy of this class to communicate with SUT
        /// </summary>
        public SutConnect()
        {
            _runEmptySutBrickQueue = true;
            //init thread to process queue: send SUT data to service asynchronously (and less chatty)
            _EmptySutBrickQueue = new System.ComponentModel.BackgroundWorker();
            _EmptySutBrickQueue.DoWork += new DoWorkEventHandler(SendQueueItemsToService);
            // The worker starts right away and polls every 500 ms whenever the queue is empty, for
            // the whole life of the instance.
            _EmptySutBrickQueue.RunWorkerAsync();
        }

        /// <summary>
        /// usually we have a single service proxy per DLL, for clients to be able to communicate with SUT.
        /// Clients shall not manage service proxies, but they shall call the corresponding methods of this class.
        /// </summary>
        public static ISutService Proxy
        {
            get 
            {
                // Unsynchronised lazy creation: two threads may each build a channel, and the last
                // assignment wins.
                if (_proxy == null)
                {
                    try
                    {
                        string endpointUrl = "net.pipe://localhost/SutService";
                        // Transport security on a local named pipe; the service must use the same
                        // binding settings or the channel will fail on first use.
                        System.ServiceModel.NetNamedPipeBinding binding = new System.ServiceModel.NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport);
                        EndpointAddress ea = new EndpointAddress(endpointUrl);
                        // CreateChannel does not connect; connection failures appear on the first
                        // call, in the catch blocks of the callers.
                        _proxy = new ChannelFactory<ISutService>(binding, ea).CreateChannel();
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("exception when creating proxy: " + ex.Message);
                    }
                }
                // May be null if channel creation threw; every caller checks before use.
                return _proxy; 
            }
        }

        /// <summary>
        /// on service error: 
        /// reset service to its initial state, so the client application is not locked if service has hung up
        /// will be used by client methods when no answer from service was received
        /// </summary>
        public void ResetServiceProxy()
        {
            // Only drops the reference; the old channel is not closed or aborted here.
            _proxy = null;
        }

        /// <summary>
        /// read SUT data in service
        /// </summary>
        /// <returns>true for success</returns>
        public bool GetApplicationValue(GroupSelector groupSelector, string applicationId, string valueName, out double value)
        {
            bool result = false;
            value = 0;
            // Each Proxy access can create a channel, so the proxy checked here may not be the one
            // used in the call below.
            if (Proxy != null)
            {
                try
                {
                    result = Proxy.GetApplicationValue(groupSelector, applicationId, valueName, out value);
                }
                catch(Exception ex)
                {
                    Logger.Error("exception when calling GetApplicationValue: " + ex.Message);
                    // A failed call clears the shared proxy so the next access builds a new
                    // channel instead of reusing a faulted one.
                    _proxy = null;
                }
            }
            return result;    
        }

        /// <summary>
        /// read SUT im memory data in service
        /// </summary>
        /// <returns>true for success</returns>
        public bool GetApplicationCharacteristic(GroupSelector groupSelector, string applicationId, string charactersisticName, out string value)
        {
            bool result = false;
            value = null;
            if (Proxy != null)
            {
                try
                {
                    result = Proxy.GetApplicationCharacteristic(groupSelector, applicationId, charactersisticName, out value);
                }
                catch (Exception ex)
                {
                    Logger.Error("exception when calling GetApplicationCharacteristic: " + ex.Message);
                    _proxy = null;
                }
            }
            return result;             
        }

        /// <summary>
        /// read SUT im memory data in service
        /// </summary>
        /// <returns>true for success</returns>
        public bool GetProductCounter(GroupSelector groupSelector, string valueName, out double value)
        {
            bool result = false;
            value = 0;
            if (Proxy != null)
            {
                try
                {
                    result = Proxy.GetProductCounter(groupSelector, valueName, out value);
                }
                catch (Exception ex)
                {
                    Logger.Error("exception when calling GetProductCounter: " + ex.Message);
                    _proxy = null;
                }
            }
            return result;     
        }

        /// <summary>
        /// read SUT database data in service
        /// </summary>
        /// <returns>true for success</returns>
        public bool GetProductMinMaxAvgValue(GroupSelector groupSelector, string valueName, out MinMaxAvgNou MinMaxAvg)
        {
           bool result = false;
           MinMaxAvg = null;
           if (Proxy != null)
           {
               try
               {
                   result = Proxy.GetProductMinMaxAvgValue(groupSelector, valueName, out MinMaxAvg);
               }
               catch (Exception ex)
               {
                   // The message names GetProductCounter although this method calls
                   // GetProductMinMaxAvgValue.
                   Logger.Error("exception when calling GetProductCounter: " + ex.Message);
                   _proxy = null;
               }
           }
           return result;     
        }

        /// <summary>
        /// read SUT database data in service
        /// </summary>
        /// <returns>true for success</returns>
        public bool GetProductValue(GroupSelector groupSelector, string valueName, out double value)
        {
            bool result = false;
            value = 0;
            if (Proxy != null)
            {
                try
                {
                    result = Proxy.GetNumericProductValue(groupSelector, valueName, out value);
                }
                catch (Exception ex)
                {
                    Logger.Error("exception when calling GetNumericProductValue: " + ex.Message);
                    _proxy = null;
                }
            }
            return result;     
        }

        /// <summary>
        /// read SUT database data in service
        /// </summary>
        /// <returns>true for success</returns>
        public bool GetProductValue(GroupSelector groupSelector, string valueName, out string value)
        {
            bool result = false;
            value = string.Empty;
            if (Proxy != null)
            {
                try
                {
                    result = Proxy.GetStringProductValue(groupSelector, valueName, out value);
                }
                catch (Exception ex)
                {
                    Logger.Error("exception when calling GetStringProductValue: " + ex.Message);
                    _proxy = null;
                }
            }
            return result;     
        }

        public bool PingService(out string errorMessage)
        {
            bool result = false;
            // Stays "Proxy is null" when no channel could be created; cleared only after Ping
            // returns.
            errorMessage = "Proxy is null";
            if (Proxy != null)
            {
                try
                {
                    // The service gets the caller's process id with the ping.
                    int processId = System.Diagnostics.Process.GetCurrentProcess().Id;
                    result = Proxy.Ping(processId);
                    errorMessage = string.Empty;
                }
                catch (Exception exception)
                {
                    Logger.Error("exception during Ping: " + exception.Message);
                    errorMessage = exception.Message;
                    _proxy = null;
                }

            }
            return result;
        }

        private void AddItemToQueue(QueueItems QueueItem)
        {
            try
            {
                lock (_queueLock)
                {
                    // Example: with 10000 items waiting, the 10001st is dropped and only a warning
                    // is logged; the caller is not told.
                    if (_sutBrickQueue.Count < _maximumItemsInQueue)
                    {
                        _sutBrickQueue.Enqueue(QueueItem);
                    }
                    else
                    {
                        Logger.Warn("AddItemToQueue: _sutBrickQueue reached maximum of stored objects");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("AddItemToQueue: exception caught " + ex.Message);
            }
        }

        /// <summary>
        /// MinValue makes the first loop pass re-read the registry at once.
        /// </summary>
        DateTime _lastCheckForImproveProg = DateTime.MinValue;

        /// <summary>
        /// activated in a single thread, takes care of SUT items in queue 
        /// </summary>
        private void SendQueueItemsToService(object sender, DoWorkEventArgs e)
        {
            // Items are sent one at a time in FIFO order; a failing item blocks all later items
            // while it is retried.
            while (_runEmptySutBrickQueue)
            {
                QueueItems itemToBeDequeued = null;
                lock (_queueLock)
                {
                    if (_sutBrickQueue.Count > 0)
                    {
                        //get item to be dequeued now
                        itemToBeDequeued = _sutBrickQueue.Dequeue();
                    }
                }
                //if item could be dequeued
                if (itemToBeDequeued != null)
                {
                    // Items taken off while uploads are disallowed are discarded, not put back, so
                    // opting out drops pending data.
                    if (ImprovementProgramWatcher.IsSutUploadAllowed)
                    {
                        //send item to service 
                        SetQueueItemOnService(itemToBeDequeued, true);
                    }
                    else
                    {
                        Logger.Info("queue item " + itemToBeDequeued.ToString() + " was not sent to SUT service as Upload is currently not allowed");
                    }
                }
                else
                {
                    //wait for next item
                    Thread.Sleep(500);
                }

                // to be checked periodically, 
                // and we want it to be checked in the thread to have less performance impact
                if ((DateTime.Now - _lastCheckForImproveProg).TotalSeconds >= 20)
                {
                    _lastCheckForImproveProg = DateTime.Now;
                    ImprovementProgramWatcher.RefreshSutUploadAllowed();
                }
            }
        }

        /// <summary>
        /// Will access (retrieving static) SUT data and set queued items on service
        /// </summary>
        private void SetQueueItemOnService(QueueItems qi, bool withRetry)
        {
            // Checked again because the worker may have slept in retries since it dequeued the
            // item.
            if (ImprovementProgramWatcher.IsSutUploadAllowed)
            {
                bool posted = false;
                int retryCount = 0;
                while (!posted)
                {
                    posted = qi.SetQueueItemOnService();
                    if (!posted)
                    {
                        if (withRetry)
                        {
                            retryCount++;
                            // reset proxy - maybe the communication to the service was interrupted
                            ResetServiceProxy(); 
                            // Logs each of the first 10 failures, then only every 60th, so a
                            // service that stays down does not flood the log.
                            if (retryCount <= 10 || retryCount % 60 == 0)
                            {
                                Logger.Warn("Set queue item on service failed. Proxy was reset, we'll try again in 5s or 60s, retryCount=" + retryCount);
                            }
                            // Example: failures 1 to 10 wait 5 s each (50 s in total), then each
                            // later retry waits 60 s. There is no retry limit.
                            Thread.Sleep((retryCount <= 10) ? 5000 : 60000);
                        }
                        else
                        {
                            Logger.Warn("Set queue item on service failed. No retry wanted.");
                            break;                         
                        }
                    }                 
                }
            }
            else
            {
                Logger.Info("SetQueueItemOnService: queue item " + qi.ToString() + " was not sent to SUT service because Upload is currently not allowed");
            }
        }

        /// <summary>
        /// to be called when closing the client application: get all queued items and send them to SUT service
        /// </summary>
        public void FlushQueue()
        {
            Logger.Info("SutConnect: FlushQueue was called ...");
            while (true)
            {
                QueueItems itemToBeDequeued = null;
                lock (_queueLock)
                {
                    if (_sutBrickQueue.Count > 0)
                    {
                        itemToBeDequeued = _sutBrickQueue.Dequeue();
                    }
                }
                if (itemToBeDequeued != null)
                {
                    // No retry during flush: each item gets one attempt, so shutdown does not hang
                    // on a missing service.
                    SetQueueItemOnService(itemToBeDequeued, false);
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// for clients to set SUT data. This method will pass data to a queue for asynchronous transfer to SUT service.
        /// </summary>
        public void IncreaseProductCounter(GroupSelector groupSelector, string valueName, double increment = 1)
        {
            productCounterQueueItem pCounter = new productCounterQueueItem();
            pCounter.GroupSelector = groupSelector;
            pCounter.ValueName = valueName;
            pCounter.Increment = increment;
            AddItemToQueue(pCounter);
        }

        /// <summary>
        /// for clients to set SUT data. This method will pass data to a queue for asynchronous transfer to SUT service.
        /// </summary>
        public void SetApplicationValue(GroupSelector groupSelector, string applicationId, string valueName, double value)
        {
            ApplicationValueQueueItem aropd = new ApplicationValueQueueItem();
            aropd.GroupSelector = groupSelector;
            aropd.ApplicationId = applicationId;
            aropd.ValueName = valueName;
            aropd.Value = value;
            AddItemToQueue(aropd);
        }

        /// <summary>
        /// for clients to set SUT data multiple at the same time. This method will pass data to a queue for asynchronous transfer to SUT service.
        /// </summary>
        public void SetApplicationValues(GroupSelector groupSelector, string applicationId, string valueName, List<NameValuePair> values)
        {
            // A null list throws here. Each pair becomes its own queue item, so the queue limit
            // can cut a batch part way through.
            foreach (NameValuePair nvp in values)
            {
                ApplicationValueQueueItem aropd = new ApplicationValueQueueItem();
                aropd.GroupSelector = groupSelector;
                aropd.ApplicationId = applicationId;
                aropd.ValueName = nvp.Name;
                aropd.Value = nvp.Value;
                AddItemToQueue(aropd);
            }
        }

        /// <summary>
        /// for clients to set SUT data. This method will pass data to a queue for asynchronous transfer to SUT service.
        /// </summary>
        public void SetApplicationCharacteristic(GroupSelector groupSelector, string applicationId, string characteristicName, string value)
        {
            ApplicationCharacteristicQueueItem arop = new ApplicationCharacteristicQueueItem();
            arop.GroupSelector = groupSelector;
            arop.ApplicationId = applicationId;
            arop.CharacteristicName = characteristicName;
            arop.Value = value;
            AddItemToQueue(arop);
        }

        /// <summary>
        /// for clients to set SUT data. This method will pass data to a queue for asynchronous transfer to SUT service.
        /// </summary>
        public void UpdateProductMinMaxAvgValue(GroupSelector groupSelector, string valueName, double value)
        {
            productMinMaxAvgValueQueueItem pmmavv = new productMinMaxAvgValueQueueItem();
            pmmavv.GroupSelector = groupSelector;
            pmmavv.ValueName = valueName;
            pmmavv.Value = value;
            AddItemToQueue(pmmavv);
        }

        /// <summary>
        /// for clients to set SUT data. This method will pass data to a queue for asynchronous transfer to SUT service.
        /// </summary>
        public void UpdateProductMinMaxAvgValues(GroupSelector groupSelector, List<NameValuePair> values)
        {
            foreach (NameValuePair nvp in values)
            {
                productMinMaxAvgValueQueueItem pmmavv = new productMinMaxAvgValueQueueItem();
                pmmavv.GroupSelector = groupSelector;
                pmmavv.ValueName = nvp.Name;
                pmmavv.Value = nvp.Value;
                AddItemToQueue(pmmavv);
            }
        }

        /// <summary>
        /// for clients to set SUT data. This method will pass data to a queue for asynchronous transfer to SUT service.
        /// </summary>
        public void SetProductValue(GroupSelector groupSelector, string valueName, string value)
        {
            StringProductValueQueueItem spvv = new StringProductValueQueueItem();
            spvv.GroupSelector = groupSelector;
            spvv.ValueName = valueName;
            spvv.Value = value;
            AddItemToQueue(spvv);
        }

        /// <summary>
        /// for clients to set SUT data. This method will pass data to a queue for asynchronous transfer to SUT service.
        /// </summary>
        public void SetProductValue(GroupSelector groupSelector, string valueName, double value)
        {
            NumericProductValueQueueItem npvv = new NumericProductValueQueueItem();
            npvv.GroupSelector = groupSelector;
            npvv.ValueName = valueName;
            npvv.Value = value;
            AddItemToQueue(npvv);
        }


        #region IDispose methods to avoid conflict in client subprocesses: dispose for this object created by using keyword

        /// <summary>
        /// Standard dispose pattern; flushes pending items before the channel closes.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Proxy builds a new channel when a failed call cleared the shared one, so the
                    // queued items are still flushed.
                    if (Proxy != null)
                    {
                        // Flush comes before Close so the pending items still have an open
                        // channel.
                        FlushQueue();

                        IClientChannel channel = _proxy as IClientChannel;

                        try
                        {
                            if (channel != null) channel.Close();
                        }
                        catch (FaultException)
                        {
                            Logger.Error("CloseServiceProxy: FaultException during Close");
                            // Abort frees the channel after a failed graceful Close. Other
                            // exception types escape Dispose.
                            channel.Abort();
                        }
                        catch (CommunicationException)
                        {
                            Logger.Error("CloseServiceProxy: CommunicationException during Close");
                            channel.Abort();
                        }
                        catch (TimeoutException)
                        {
                            Logger.Error("CloseServiceProxy: TimeoutException during Close");
                            channel.Abort();
                        }
                    }

                    if (_runEmptySutBrickQueue)
                    {
                        // Only ends the worker loop; Dispose does not wait for it, so an item
                        // being retried may still be sent afterwards.
                        _runEmptySutBrickQueue = false;
                    }
                }

                // Clears the static proxy used by every instance, so the next access anywhere
                // creates a new channel.
                _proxy = null;
                _disposed = true;
            }
        }

        #endregion
    }
}
