/*
 * Exception that carries a server Error. Its message is read from error.message, so error must not
 * be null.
 */
using System;
using EvveLio.Request;

namespace EvveLio.Request
{
    public class GridException : Exception
    {
        public Error GridError { get; set; }

        public GridException(Error error)
            : base(error.message)
        {
            GridError = error;
        }
    }
}
