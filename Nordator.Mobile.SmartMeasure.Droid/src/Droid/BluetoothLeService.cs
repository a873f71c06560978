using System;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    /// <summary>
    /// The laser meter's service, bound by its class: Connect opens a GATT
    /// connection to the meter, and the service broadcasts ACTION_GATT_CONNECTED/DISCONNECTED,
    /// ACTION_GATT_SERVICES_DISCOVERED, and ACTION_DATA_AVAILABLE once with the float extra
    /// "distance" (mm) and once with "inclination" (radians) for each measurement. The meter's GATT
    /// profile is that of the Android stand-in's simulated meter (stubs/Mono.Android Bluetooth.cs):
    /// one service with a distance and an inclination characteristic, each notifying a 4-byte
    /// little-endian float.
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

        static readonly Java.Util.UUID MeterService = Java.Util.UUID.FromString("2bdbd371-4878-45f2-964c-84cb22f40cd5");
        static readonly Java.Util.UUID DistanceCharacteristic = Java.Util.UUID.FromString("aec94ac5-bcd2-46ac-a9af-a4618b194da3");
        static readonly Java.Util.UUID InclinationCharacteristic = Java.Util.UUID.FromString("ce05c077-7281-4793-8955-ac78e2bc1385");

        private BluetoothAdapter bluetoothAdapter;
        private BluetoothGatt bluetoothGatt;

        public override IBinder OnBind(Intent intent)
        {
            return new BluetoothLeServiceBinder(this);
        }

        /// <summary>
        /// The last client is gone: the meter connection is released.
        /// </summary>
        public override bool OnUnbind(Intent intent)
        {
            if (bluetoothGatt != null)
            {
                bluetoothGatt.Close();
                bluetoothGatt = null;
            }
            return base.OnUnbind(intent);
        }

        public bool Init()
        {
            bluetoothAdapter = BluetoothAdapter.DefaultAdapter;
            return bluetoothAdapter != null && bluetoothAdapter.IsEnabled;
        }

        /// <summary>
        /// Starts connecting to the meter of the address (a connection made before is dropped);
        /// false without Bluetooth or address. The outcome comes as a broadcast.
        /// </summary>
        public bool Connect(string address)
        {
            if (bluetoothAdapter == null || !bluetoothAdapter.IsEnabled || string.IsNullOrEmpty(address))
            {
                return false;
            }
            if (bluetoothGatt != null)
            {
                bluetoothGatt.Close();
            }
            bluetoothGatt = bluetoothAdapter.GetRemoteDevice(address).ConnectGatt(this, false, new GattCallback(this));
            return true;
        }

        private class GattCallback : BluetoothGattCallback
        {
            private BluetoothLeService service;

            public GattCallback(BluetoothLeService service)
            {
                this.service = service;
            }

            public override void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
            {
                if (newState == ProfileState.Connected)
                {
                    service.SendBroadcast(new Intent(ACTION_GATT_CONNECTED));
                    gatt.DiscoverServices();
                }
                else if (newState == ProfileState.Disconnected)
                {
                    service.SendBroadcast(new Intent(ACTION_GATT_DISCONNECTED));
                }
            }

            /// <summary>
            /// Turns on the notifications of the meter's distance and inclination.
            /// </summary>
            public override void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
            {
                var meter = status == GattStatus.Success ? gatt.GetService(MeterService) : null;
                if (meter == null)
                {
                    return;
                }
                gatt.SetCharacteristicNotification(meter.GetCharacteristic(DistanceCharacteristic), true);
                gatt.SetCharacteristicNotification(meter.GetCharacteristic(InclinationCharacteristic), true);
                service.SendBroadcast(new Intent(ACTION_GATT_SERVICES_DISCOVERED));
            }

            public override void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
            {
                var data = characteristic.GetValue();
                if (data == null || data.Length < 4)
                {
                    return;
                }
                var value = BitConverter.ToSingle(data, 0);
                if (characteristic.Uuid.Equals(DistanceCharacteristic))
                {
                    service.SendBroadcast(new Intent(ACTION_DATA_AVAILABLE).PutExtra("distance", value));
                }
                else if (characteristic.Uuid.Equals(InclinationCharacteristic))
                {
                    service.SendBroadcast(new Intent(ACTION_DATA_AVAILABLE).PutExtra("inclination", value));
                }
            }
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
