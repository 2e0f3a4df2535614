/*
 * Exception type with the three usual constructors, each passing its message and inner exception
 * to the base Exception.
 */
using System;

namespace ReviewerServices.FtpServices
{
    public class FtpServicesException : Exception
    {
        public FtpServicesException()
        {
        }

        public FtpServicesException(string message) : base(message)
        {
        }

        public FtpServicesException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
