/*
 * Maps a channel header type to a short string suffix for subclasses to use. The class holds no
 * state and has only this protected static helper.
 */
using AspNetCore.Identity.ElasticSearch;
using Evritor.Data.Pkd.FileRecord;
using Evritor.Data.Uhh.FileRecord;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Nest;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Net.Http.Headers;


namespace Evritor.Reviewer.Data.ElasticSearch.DataConsumers
{
    public class ElasticConsumer
    {
        
        protected static string GetChannelSuffix(ChannelHeaderType channelHeaderType)
        {
            string c;
            switch (channelHeaderType)
            {
                case ChannelHeaderType.Recorder:
                    c = "_r";
                    break;
                case ChannelHeaderType.Digital:
                    c = "_d";
                    break;
                case ChannelHeaderType.Text:
                    c = "_t";
                    break;
                case ChannelHeaderType.Calendar:
                    c = "_c";
                    break;
                default:
                    // Any value outside the four handled members, including an integer cast to the
                    // enum, throws instead of returning a suffix.
                    throw new ArgumentException("Channel Header Type is unknown: " + channelHeaderType.ToString());
            }
            return c;
        }
    }
}
