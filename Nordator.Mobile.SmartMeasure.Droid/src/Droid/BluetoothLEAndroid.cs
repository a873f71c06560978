/*
 * Connects the app's IBluetoothLE events to a Bluetooth LE measuring device on Android. Init
 * checks platform support, resolves the device from the stored measure device address, and binds
 * BluetoothLeService through a nested object that is both the service connection and a broadcast
 * receiver. Once the service is bound, that object initialises the service and connects it to the
 * stored address. Connect and Disconnect register and unregister the same object for GATT
 * broadcasts, and the connection changes and measurements it receives are re-raised as this
 * class's events. Init must run first, and the other calls do nothing while IsSupported is false.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Bluetooth;

using Nordator.Mobile.SmartMeasure.API;

namespace Nordator.Mobile.SmartMeasure.Droid
{
	public class BluetoothLEAndroid : IBluetoothLE
	{
		public event Action<float, float> OnReceiveMeasurement;
		public event Action<bool> OnConnectionStateChanged;
		public event Action<string, string> OnDeviceDiscovered;
		public event Action OnDiscoverFinished;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private bool _IsSupported;
		public bool IsSupported {
			get {
				return _IsSupported;
			}
			set {
				_IsSupported = value;
			}
		}

		private BluetoothDevice bluetoothDevice;
		private Activity activity;

		private BluetoothLeServiceConnection _connection;

		public BluetoothLEAndroid(Activity activity) {
			this.activity = activity;
		}

		protected float? _lastDistance = null;
		protected bool? _lastIsHorizontal = null;



		/// <summary>
		/// Support needs the BLE system feature, a default adapter and an adapter that is switched
		/// on right now, so a disabled adapter counts as unsupported.
		/// </summary>
		private bool CheckIsSupported() {
			if (!activity.PackageManager.HasSystemFeature("android.hardware.bluetooth_le")) {
				return false;
			}
			if (BluetoothAdapter.DefaultAdapter == null) {
				return false;
			}

			if (!BluetoothAdapter.DefaultAdapter.IsEnabled) {
				return false;
			}
			return true;
		}

		public void Init() {
			IsSupported = CheckIsSupported();

			BluetoothAdapter bluetoothAdapter = BluetoothAdapter.DefaultAdapter;
			// GetRemoteDevice throws for an invalid address, and that also marks the device
			// unsupported, so no service is bound.
			try {
				bluetoothDevice = bluetoothAdapter.GetRemoteDevice(SettingsProvider.Instance.MeasureDeviceAddr);
			}catch (Exception ex){
				bluetoothDevice = null;
				IsSupported = false;
			}

			if (IsSupported) {
				_connection = new BluetoothLeServiceConnection();
				_connection.ConnectionStateChanged += (bool isConnected) => {
					if (OnConnectionStateChanged != null) {
						OnConnectionStateChanged(isConnected);
					}
				};
				_connection.MeasurementReceived += (float value, float inclination) => {
					if (OnReceiveMeasurement != null) {
						OnReceiveMeasurement(value, inclination);
					}
				};

				// AutoCreate starts the service if needed; OnServiceConnected then arrives later
				// and performs the device connect.
				var serviceIntent = new Intent(activity, typeof(BluetoothLeService));
				activity.BindService(serviceIntent, _connection, Bind.AutoCreate);
			}
		}

		public void Connect() {
			if (IsSupported) {
				// Broadcasts arrive only between Connect and Disconnect, and Disconnect must
				// follow Connect because unregistering a receiver that is not registered throws.
				activity.RegisterReceiver(_connection, MakeGattUpdateIntentFilter());
			}
		}

		public void Disconnect() {
			if (IsSupported) {
				activity.UnregisterReceiver(_connection);
			}
		}

		public void Dispose() {
			if (IsSupported) {
				activity.UnbindService(_connection);
			}
		}

		public void DiscoverDevices() {
			throw new NotSupportedException();
		}

		public void SetDevice(string address, string name) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Listens for the service's connect, disconnect, services-discovered and data actions, but
		/// OnReceive acts only on connect, disconnect and data.
		/// </summary>
		private static IntentFilter MakeGattUpdateIntentFilter() {
			var intentFilter = new IntentFilter();
			intentFilter.AddAction(BluetoothLeService.ACTION_GATT_CONNECTED);
			intentFilter.AddAction(BluetoothLeService.ACTION_GATT_DISCONNECTED);
			intentFilter.AddAction(BluetoothLeService.ACTION_GATT_SERVICES_DISCOVERED);
			intentFilter.AddAction(BluetoothLeService.ACTION_DATA_AVAILABLE);
			intentFilter.AddAction(BluetoothLeService.EXTRA_DATA);
			return intentFilter;
		}


		/// <summary>
		/// One instance is both bound to the service and registered for its broadcasts, and its two
		/// events are forwarded by the outer class.
		/// </summary>
		protected class BluetoothLeServiceConnection : BroadcastReceiver, IServiceConnection
		{
			protected BluetoothLeService _service;
			protected bool _isBound = false;

			public event Action<float, float> MeasurementReceived;
			public event Action<bool> ConnectionStateChanged;


			public BluetoothLeServiceConnection() : base() {}

			public void OnServiceConnected(ComponentName name, IBinder service) {
				// Only a BluetoothLeService binder is accepted; any other binder leaves the
				// connection unbound and nothing connects.
				if (service as BluetoothLeService.BluetoothLeServiceBinder != null) {
					var serviceBinder = (BluetoothLeService.BluetoothLeServiceBinder)service;
					_service = serviceBinder.GetBluetoothLeService();
					_isBound = true;

					_service.Init();
					_service.Connect(SettingsProvider.Instance.MeasureDeviceAddr);
				}
			}

			/// <summary>
			/// Losing the service is reported as a disconnect, just like a GATT disconnect
			/// broadcast.
			/// </summary>
			public void OnServiceDisconnected(ComponentName name) {
				_isBound = false;
				if (ConnectionStateChanged != null) {
					ConnectionStateChanged(false);
				}
			}

			public override void OnReceive(Context context, Intent intent) {

				if (BluetoothLeService.ACTION_GATT_CONNECTED == intent.Action) {
					if (ConnectionStateChanged != null) {
						ConnectionStateChanged(true);
					}
				}
				if (BluetoothLeService.ACTION_GATT_DISCONNECTED == intent.Action) {
					if (ConnectionStateChanged != null) {
						ConnectionStateChanged(false);
					}
				}
				// Missing extras stay 0. The distance is rounded to a whole number before it is
				// raised (1234.6 becomes 1235, and a half goes to the even neighbour, so 2.5
				// becomes 2), while the inclination passes through unchanged.
				if (BluetoothLeService.ACTION_DATA_AVAILABLE == intent.Action) {
					float distance = 0;
					float inclination = 0;
					if (intent.HasExtra("distance")) {
						distance = intent.GetFloatExtra("distance", 0);
					}
					if (intent.HasExtra("inclination")) {
						inclination = intent.GetFloatExtra("inclination", 0);
					}
					if (MeasurementReceived != null) {
						MeasurementReceived((float)Math.Round(distance), inclination);
					}
				}

			}
		}
	}
}
