/*
 * Each class holds one pending write to the SUT service. Its fields keep the call's arguments, and
 * SetQueueItemOnService sends them through the shared SutConnect.Proxy. SutConnect's setter
 * methods fill an item and enqueue it, and its background worker or FlushQueue later dequeues it
 * and calls SetQueueItemOnService. A false result makes SutConnect reset the proxy and retry, or
 * drop the item when no retry is wanted. Any exception from the service call, including the one
 * raised when Proxy is null, is logged and turned into false.
 */
using System;
using JaldeMex.SutContracts;

namespace JaldeMex.SutBrick
{
    public class QueueItems
    {
        /// <summary>
        /// Every SutConnect setter sets this before queuing, and it is passed unchanged as the
        /// first argument of each service call.
        /// </summary>
        public GroupSelector GroupSelector;

        /// <summary>
        /// for a queued item will be called by the queue manager to execute the "asynchronous" actual SUT data setter (static)
        /// vitual base method will be overwritten by the derived class methods
        /// </summary>
        /// <returns>true if item has passed</returns>
        public virtual bool SetQueueItemOnService()
        {
            // The base item makes no service call, so it reports failure.
            bool ok = false;
            return ok;
        }
    }

    public class ApplicationValueQueueItem : QueueItems
    {
        public string ApplicationId;             
        public double Value;                    
        public string ValueName;
        
        public override bool SetQueueItemOnService()
        {
            bool ok = false;
            try
            {
                // ok becomes true only when this call returns without throwing.
                SutConnect.Proxy.SetApplicationValue(GroupSelector, ApplicationId, ValueName, Value);
                ok = true;
            }
            catch (Exception ex)
            {
                // Logging and returning false instead of rethrowing leaves the choice to reset the
                // proxy and retry to SutConnect.
                Logger.Error("Exception when trying to set application value on service " + ex.Message);
            }
            return ok;
        }
    }

    public class ApplicationCharacteristicQueueItem : QueueItems
    {
        public string ApplicationId;
        public string CharacteristicName;
        public string Value;     

        
        public override bool SetQueueItemOnService()
        {
            bool ok = false;
            try
            {
                // The characteristic value is a string, unlike the numeric application value
                // above.
                SutConnect.Proxy.SetApplicationCharacteristic(GroupSelector, ApplicationId, CharacteristicName, Value);
                ok = true;
            }
            catch (Exception ex)
            {
                Logger.Error("Exception when trying to set characteristic on service " + ex.Message);
            }
            return ok;
        }
    }

    public class productCounterQueueItem : QueueItems
    {
        public string ValueName;

        /// <summary>
        /// This amount is added to the named counter, and SutConnect.IncreaseProductCounter
        /// defaults it to 1.
        /// </summary>
        public double Increment;

        public override bool SetQueueItemOnService()
        {
            bool ok = false;
            try
            {
                SutConnect.Proxy.IncreaseProductCounter(GroupSelector, ValueName, Increment);
                ok = true;
            }
            catch (Exception ex)
            {
                Logger.Error("Exception when trying to increase a product counter on service " + ex.Message);
            }
            return ok;
        }

    }

    public class productMinMaxAvgValueQueueItem : QueueItems
    {
        /// <summary>
        /// One sample handed to the service's min/max/average update for ValueName.
        /// </summary>
        public double Value;

        public string ValueName;

        public override bool SetQueueItemOnService()
        {
            bool ok = false;
            try
            {
                SutConnect.Proxy.UpdateProductMinMaxAvgValue(GroupSelector, ValueName, Value);
                ok = true;
            }
            catch (Exception ex)
            {
                Logger.Error("Exception when trying to update product MinMaxAvg on service " + ex.Message);
            }
            return ok;
        }

    }

    public class StringProductValueQueueItem : QueueItems
    {
         /// <summary>
         /// Text value stored under ValueName, the string counterpart of
         /// NumericProductValueQueueItem.
         /// </summary>
         public string Value;

        public string ValueName;

          public override bool SetQueueItemOnService()
          {
              bool ok = false;
              try
              {
                  SutConnect.Proxy.SetStringProductValue(GroupSelector, ValueName, Value);
                  ok = true;
              }
              catch (Exception ex)
              {
                  Logger.Error("Exception when trying to update string product value on service " + ex.Message);
              }
              return ok;
          }

    }

    public class NumericProductValueQueueItem : QueueItems
    {
        public double Value;

        public string ValueName;

        public override bool SetQueueItemOnService()
        {
            bool ok = false;
            try
            {
                // As with the other items, this returns true after a call that returns normally
                // and false after a logged exception.
                SutConnect.Proxy.SetNumericProductValue(GroupSelector, ValueName, Value);
                ok = true;
            }
            catch (Exception ex)
            {
                Logger.Error("Exception when trying to update numeric product value on service " + ex.Message);
            }
            return ok;
        }

    }
}
