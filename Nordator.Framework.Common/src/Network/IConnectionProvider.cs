namespace Nordator.Framework.Common.Network
{
    public enum ConnectionState
    {
        Disconnected,
        Connected
    }

    public class ConnectionInfo
    {
        public ConnectionState State { get; set; }
    }

    public interface IConnectionProvider
    {
        /// <summary>
        /// Whether the device can reach the given host now.
        /// </summary>
        ConnectionInfo GetConnectionInfoFor(string host);
    }
}
