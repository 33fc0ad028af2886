/*
 * Exception type that carries no message, data or inner exception of its own.
 */
using System;

namespace EvveLio.DataTransfer
{
    public class AbortUploadException : Exception
    {
   

        public AbortUploadException()
        {
        }
    }
}
