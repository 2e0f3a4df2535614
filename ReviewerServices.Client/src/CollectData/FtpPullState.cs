/*
 * Holds two public integer fields, Running and Abort, as state passed into the FTP collection
 * methods of IFtpPullGroups.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using ReviewerServices.Client.InstrumentConfig;
using ReviewerServices.Data;
using ReviewerServices.Data.Models;
using System.Net.Http;

namespace ReviewerServices.Client.CollectData
{
    public class FtpPullState
    {
        public int Running;
        public int Abort;

    }

}
