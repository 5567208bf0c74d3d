/*
 * Outcome of a connection attempt: a success flag, the network id (-1 when none is given) and, for
 * failures, an optional exception.
 */
using System;

namespace ControllerApp.Models
{
    public class ConnectResult
    {
        public bool IsSuccess { get; set; }
        public int NetworkId { get; set; } = -1;

        public static ConnectResult Success(int networkId = -1)
        {
            return new ConnectResult { IsSuccess = true, NetworkId = networkId };
        }

        /// <summary>
        /// IsSuccess keeps its default of false, so only the Success factory yields a successful
        /// result.
        /// </summary>
        public static ConnectResult Failure(int networkId = -1, Exception error = null)
        {
            return new ConnectResult { NetworkId = networkId, Error = error};
        }

        public Exception Error { get; set; } = null;

    }
}
