/*
 * Implements INetworkChecker with two kinds of check. The local test looks for at least one
 * adapter that is up, fast enough and not loopback, tunnel or virtual. The remote test sends a GET
 * through the configured Credentials and Proxy and succeeds only on HTTP 200.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;



namespace MeldeRen.Network
{
    public class NetworkChecker : INetworkChecker
    {
        public NetworkCredential Credentials { get; set; }
        public IWebProxy Proxy { get; set; }
        public virtual bool IsNetworkAvailable()
        {
            // NetworkInterface.Speed is in bits per second, so the default threshold is 1,000,000,
            // about 1 Mbit/s.
            return IsNetworkAvailable(1000000);
        }

        public virtual bool IsNetworkAvailable(long minimumSpeed)
        {
            // The OS-wide flag is checked first, so a machine with no connectivity skips the
            // adapter scan.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                return false;
            }

            // Returns on the first matching adapter. A single qualifying adapter is enough, even
            // if all the others fail the filter.
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                // however, this will include all adapters -- filter by opstatus and activity
                if ((nic.OperationalStatus == OperationalStatus.Up) && 
                    (nic.NetworkInterfaceType != NetworkInterfaceType.Loopback) && 
                    (nic.NetworkInterfaceType != NetworkInterfaceType.Tunnel) && 
                    (nic.Speed >= minimumSpeed) &&
                    (nic.Description.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) < 0) &&
                    (nic.Name.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) < 0) &&
                    (!nic.Description.Equals("Microsoft Loopback Adapter", StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }
            }

            return false;
        }

        public virtual bool IsRemoteServiceAvailable(string url, out Exception exception)
        {
            try
            {
                
                using (var clientHandler = new HttpClientHandler() { Credentials = Credentials, Proxy = Proxy })
                using (var client = new HttpClient(clientHandler))
                {
                    var getResult = client.GetAsync(url);
                    // Blocks on the task. A network failure arrives here as an AggregateException
                    // and is reported through the out parameter.
                    var responseMessage = getResult.Result;
                    exception = null;
                    // Redirects are followed by default, so the final status counts. Any other
                    // code, e.g. 204 or 404, returns false with exception left null.
                    return responseMessage.StatusCode == HttpStatusCode.OK;
                }
                
            }
            catch (Exception ex)
            {
                exception = ex;
                
                return false;
            }
        }
    }
}
