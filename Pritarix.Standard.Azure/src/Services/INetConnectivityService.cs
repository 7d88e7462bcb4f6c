namespace Pritarix.Standard.Azure.Services
{
    public interface INetConnectivityService
    {
        /// <summary>
        /// Returns true when we have network connectivity.
        /// </summary>
        /// <returns></returns>
        bool IsConnected();
    }
}
