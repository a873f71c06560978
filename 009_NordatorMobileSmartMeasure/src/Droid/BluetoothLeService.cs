using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    /// <summary>
    /// The laser meter's service, bound by the action "BluetoothLeService". So far it only answers
    /// the binding and tells whether the device has Bluetooth switched on; the GATT connection to
    /// the meter and its broadcasts (ACTION_DATA_AVAILABLE with "distance" and "inclination") are
    /// still to be written (the laser-meter issue).
    /// </summary>
    [Service]
    [IntentFilter(new[] { "BluetoothLeService" })]
    public class BluetoothLeService : Service
    {
        public const string ACTION_GATT_CONNECTED = "com.nordator.bluetooth.le.ACTION_GATT_CONNECTED";
        public const string ACTION_GATT_DISCONNECTED = "com.nordator.bluetooth.le.ACTION_GATT_DISCONNECTED";
        public const string ACTION_GATT_SERVICES_DISCOVERED = "com.nordator.bluetooth.le.ACTION_GATT_SERVICES_DISCOVERED";
        public const string ACTION_DATA_AVAILABLE = "com.nordator.bluetooth.le.ACTION_DATA_AVAILABLE";
        public const string EXTRA_DATA = "com.nordator.bluetooth.le.EXTRA_DATA";

        public override IBinder OnBind(Intent intent)
        {
            return new BluetoothLeServiceBinder(this);
        }

        public bool Init()
        {
            return BluetoothAdapter.DefaultAdapter != null && BluetoothAdapter.DefaultAdapter.IsEnabled;
        }

        public bool Connect(string address)
        {
            return false;
        }

        public class BluetoothLeServiceBinder : Binder
        {
            private BluetoothLeService service;

            public BluetoothLeServiceBinder(BluetoothLeService service)
            {
                this.service = service;
            }

            public BluetoothLeService GetBluetoothLeService()
            {
                return service;
            }
        }
    }
}
