/*
 * Abstracts the local and remote network checks so callers can swap in another implementation,
 * with credentials and proxy carried for remote requests.
 */
using System;
using System.Net;

namespace MeldeRen.Network
{
    public interface INetworkChecker
    {
        NetworkCredential Credentials { get; set; }
        IWebProxy Proxy { get; set; }
        bool IsNetworkAvailable();
        bool IsNetworkAvailable(long minimumSpeed);
        bool IsRemoteServiceAvailable(string url, out Exception exception);
    }
}
