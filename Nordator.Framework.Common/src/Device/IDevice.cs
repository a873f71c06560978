using Nordator.Framework.Common.Network;

namespace Nordator.Framework.Common.Device
{
    /// <summary>
    /// What shared code asks of the device it runs on; the platform registers one at start-up.
    /// </summary>
    public interface IDevice
    {
        IConnectionProvider ConnectionProvider { get; }
    }
}
