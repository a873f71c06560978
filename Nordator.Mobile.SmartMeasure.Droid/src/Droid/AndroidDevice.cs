using Android.Content;
using Android.Net;
using Nordator.Framework.Common.Device;
using Nordator.Framework.Common.Network;

namespace Nordator.Mobile.SmartMeasure.Droid
{
	/// <summary>
	/// The device as Android reports it: a host counts as reachable while a network is connected.
	/// </summary>
	public class AndroidDevice : IDevice, IConnectionProvider
	{
		readonly Context context;

		public AndroidDevice(Context context)
		{
			this.context = context;
		}

		public IConnectionProvider ConnectionProvider { get { return this; } }

		public ConnectionInfo GetConnectionInfoFor(string host)
		{
			var connectivity = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
			var network = connectivity.ActiveNetworkInfo;
			return new ConnectionInfo { State = network != null && network.IsConnected ? ConnectionState.Connected : ConnectionState.Disconnected };
		}
	}
}
