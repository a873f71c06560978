// Stand-in for Android (Mono.Android): broadcasts (BroadcastReceiver, IntentFilter,
// Context.RegisterReceiver/SendBroadcast), the device's Bluetooth adapter and Bluetooth LE GATT
// (Android.Bluetooth), and a simulated Bluetooth LE laser meter (SimulatedMeter, stand-in only).
//
// The stand-in device has no Bluetooth unless a host sets BluetoothAdapter.DefaultAdapter (e.g.
// new BluetoothAdapter { IsEnabled = true }). A test or a run switches a meter on with
// SimulatedMeter.SwitchOn(address, name) and makes it measure with Measure(distanceMm,
// inclinationRad). The meter's GATT profile is plain and made up for the stand-in: one service
// (SimulatedMeter.ServiceUuid) with a distance and an inclination characteristic; on each
// measurement the distance characteristic notifies first, then the inclination characteristic,
// each value a 4-byte little-endian IEEE float (millimetres, radians). Notifications are enabled by
// BluetoothGatt.SetCharacteristicNotification alone (no descriptor write). Scans, GATT callbacks and
// broadcasts reach the app on the host's main loop (Host.RunPending).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Android.Content
{
    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new List<string>();

        public void AddAction(string action) { actions.Add(action); }

        public bool HasAction(string action) { return actions.Contains(action); }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        static readonly Dictionary<BroadcastReceiver, IntentFilter> registered = new Dictionary<BroadcastReceiver, IntentFilter>();

        public abstract void OnReceive(Context context, Intent intent);

        /// <summary>The receivers registered now (with their filters).</summary>
        public static KeyValuePair<BroadcastReceiver, IntentFilter>[] Registered
        {
            get { lock (registered) return new List<KeyValuePair<BroadcastReceiver, IntentFilter>>(registered).ToArray(); }
        }

        /// <summary>On the main loop, every receiver registered at that time whose filter has the intent's action gets it (with the sender's context).</summary>
        internal static void Send(Context context, Intent intent)
        {
            Android.App.Host.Post(() =>
            {
                foreach (var r in Registered)
                    if (r.Value.HasAction(intent.Action)) r.Key.OnReceive(context, intent);
            });
        }

        internal static void Register(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (registered) registered[receiver] = filter;
        }

        /// <summary>As on Android, a receiver that is not registered cannot be unregistered.</summary>
        internal static void Unregister(BroadcastReceiver receiver)
        {
            lock (registered)
                if (!registered.Remove(receiver)) throw new ArgumentException("Receiver not registered: " + receiver);
        }
    }
}

namespace Android.Bluetooth
{
    public class BluetoothAdapter : Java.Lang.Object
    {
        /// <summary>The device's adapter; null on a device without Bluetooth (the stand-in's default).</summary>
        public static BluetoothAdapter DefaultAdapter { get; set; }

        bool enabled;

        /// <summary>Switching Bluetooth off drops the meters' connections (the apps get Disconnected).</summary>
        public bool IsEnabled
        {
            get { return enabled; }
            set { enabled = value; if (!value) SimulatedMeter.DropAll(); }
        }

        /// <summary>As on Android, an address that is not of the form 00:11:22:AA:BB:CC is refused.</summary>
        public BluetoothDevice GetRemoteDevice(string address)
        {
            if (address == null || !Regex.IsMatch(address, "^([0-9A-F]{2}:){5}[0-9A-F]{2}$"))
                throw new ArgumentException(address + " is not a valid Bluetooth address");
            return new BluetoothDevice(address) { Name = SimulatedMeter.NameOf(address) };
        }

        public interface ILeScanCallback
        {
            void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord);
        }

        readonly List<ILeScanCallback> scans = new List<ILeScanCallback>();

        /// <summary>While Bluetooth is on: each meter switched on now is found (OnLeScan on the main loop) until StopLeScan.</summary>
        public bool StartLeScan(ILeScanCallback callback)
        {
            if (!IsEnabled) return false;
            lock (scans) scans.Add(callback);
            foreach (var meter in SimulatedMeter.SwitchedOn)
            {
                var device = new BluetoothDevice(meter.Address) { Name = meter.Name };
                Android.App.Host.Post(() => { lock (scans) if (!scans.Contains(callback)) return; callback.OnLeScan(device, -60, new byte[0]); });
            }
            return true;
        }

        public void StopLeScan(ILeScanCallback callback)
        {
            lock (scans) scans.Remove(callback);
        }
    }

    public class BluetoothDevice : Java.Lang.Object
    {
        internal BluetoothDevice(string address) { Address = address; }

        public string Address { get; private set; }

        public string Name { get; internal set; }

        /// <summary>Connects on the main loop: Connected when Bluetooth is on and the meter of this address is switched on, else Disconnected with Failure.</summary>
        public BluetoothGatt ConnectGatt(Android.Content.Context context, bool autoConnect, BluetoothGattCallback callback)
        {
            var gatt = new BluetoothGatt(this, callback);
            Android.App.Host.Post(() =>
            {
                if (gatt.closed) return;
                var adapter = BluetoothAdapter.DefaultAdapter;
                var meter = adapter != null && adapter.IsEnabled ? SimulatedMeter.Find(Address) : null;
                if (meter == null)
                    callback.OnConnectionStateChange(gatt, GattStatus.Failure, ProfileState.Disconnected);
                else
                {
                    meter.Attach(gatt);
                    callback.OnConnectionStateChange(gatt, GattStatus.Success, ProfileState.Connected);
                }
            });
            return gatt;
        }
    }

    public enum GattStatus { Success = 0, Failure = 257 }

    public enum ProfileState { Disconnected = 0, Connected = 2 }

    public abstract class BluetoothGattCallback : Java.Lang.Object
    {
        public virtual void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState) { }

        public virtual void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status) { }

        public virtual void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic) { }
    }

    /// <summary>A GATT client connection to a device (the simulated meter).</summary>
    public class BluetoothGatt : Java.Lang.Object
    {
        internal readonly BluetoothGattCallback callback;
        internal SimulatedMeter meter;
        internal bool closed;
        internal readonly HashSet<BluetoothGattCharacteristic> notifying = new HashSet<BluetoothGattCharacteristic>();
        BluetoothGattService service;

        internal BluetoothGatt(BluetoothDevice device, BluetoothGattCallback callback) { Device = device; this.callback = callback; }

        public BluetoothDevice Device { get; private set; }

        /// <summary>While connected: the meter's service becomes known (OnServicesDiscovered on the main loop).</summary>
        public bool DiscoverServices()
        {
            var m = meter;
            if (m == null) return false;
            Android.App.Host.Post(() =>
            {
                if (meter != m) return;
                service = new BluetoothGattService(SimulatedMeter.ServiceUuid, new[] { m.distance, m.inclination });
                callback.OnServicesDiscovered(this, GattStatus.Success);
            });
            return true;
        }

        /// <summary>Null until the services are discovered, or when the device has no such service.</summary>
        public BluetoothGattService GetService(Java.Util.UUID uuid)
        {
            return service != null && service.Uuid.Equals(uuid) ? service : null;
        }

        public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable)
        {
            if (meter == null || characteristic == null) return false;
            lock (notifying) if (enable) notifying.Add(characteristic); else notifying.Remove(characteristic);
            return true;
        }

        /// <summary>Ends the connection; the app gets Disconnected on the main loop.</summary>
        public void Disconnect()
        {
            var m = meter;
            if (m != null) m.Detach(this, GattStatus.Success);
        }

        /// <summary>Releases the client; no more callbacks.</summary>
        public void Close()
        {
            closed = true;
            var m = meter;
            if (m != null) m.Detach(this, null);
        }
    }

    public class BluetoothGattService : Java.Lang.Object
    {
        readonly BluetoothGattCharacteristic[] characteristics;

        internal BluetoothGattService(Java.Util.UUID uuid, BluetoothGattCharacteristic[] characteristics) { Uuid = uuid; this.characteristics = characteristics; }

        public Java.Util.UUID Uuid { get; private set; }

        public BluetoothGattCharacteristic GetCharacteristic(Java.Util.UUID uuid)
        {
            foreach (var c in characteristics) if (c.Uuid.Equals(uuid)) return c;
            return null;
        }
    }

    public class BluetoothGattCharacteristic : Java.Lang.Object
    {
        internal byte[] value = new byte[0];

        internal BluetoothGattCharacteristic(Java.Util.UUID uuid) { Uuid = uuid; }

        public Java.Util.UUID Uuid { get; private set; }

        public byte[] GetValue() { return value; }
    }

    /// <summary>
    /// Stand-in only: a Bluetooth LE laser meter near the device (see the top of this file for its
    /// GATT profile). Switched on, it is found by scans and accepts GATT connections.
    /// </summary>
    public class SimulatedMeter
    {
        public static readonly Java.Util.UUID ServiceUuid = Java.Util.UUID.FromString("2bdbd371-4878-45f2-964c-84cb22f40cd5");
        public static readonly Java.Util.UUID DistanceUuid = Java.Util.UUID.FromString("aec94ac5-bcd2-46ac-a9af-a4618b194da3");
        public static readonly Java.Util.UUID InclinationUuid = Java.Util.UUID.FromString("ce05c077-7281-4793-8955-ac78e2bc1385");

        static readonly List<SimulatedMeter> meters = new List<SimulatedMeter>();

        internal readonly BluetoothGattCharacteristic distance = new BluetoothGattCharacteristic(DistanceUuid);
        internal readonly BluetoothGattCharacteristic inclination = new BluetoothGattCharacteristic(InclinationUuid);
        readonly List<BluetoothGatt> clients = new List<BluetoothGatt>();

        SimulatedMeter(string address, string name) { Address = address; Name = name; }

        public string Address { get; private set; }

        public string Name { get; private set; }

        public bool IsOn { get; private set; }

        /// <summary>The meter of the address (made on first use, address as 00:11:22:AA:BB:CC) is switched on.</summary>
        public static SimulatedMeter SwitchOn(string address, string name)
        {
            SimulatedMeter meter;
            lock (meters)
            {
                meter = meters.Find(m => m.Address == address);
                if (meter == null) meters.Add(meter = new SimulatedMeter(address, name));
            }
            meter.IsOn = true;
            return meter;
        }

        /// <summary>Switched off, the meter drops its connections (the apps get Disconnected).</summary>
        public void SwitchOff()
        {
            IsOn = false;
            BluetoothGatt[] connected;
            lock (clients) connected = clients.ToArray();
            foreach (var gatt in connected) Detach(gatt, GattStatus.Failure);
        }

        /// <summary>
        /// Measures: each connected app with notifications on gets the distance (mm), then the
        /// inclination (radians, 0 = level, positive upwards) on the main loop.
        /// </summary>
        public void Measure(float distanceMm, float inclinationRad)
        {
            if (!IsOn) return;
            Notify(distance, distanceMm);
            Notify(inclination, inclinationRad);
        }

        void Notify(BluetoothGattCharacteristic characteristic, float value)
        {
            var bytes = BitConverter.GetBytes(value);
            if (!BitConverter.IsLittleEndian) Array.Reverse(bytes);
            BluetoothGatt[] connected;
            lock (clients) connected = clients.ToArray();
            foreach (var gatt in connected)
            {
                bool on;
                lock (gatt.notifying) on = gatt.notifying.Contains(characteristic);
                if (!on) continue;
                var g = gatt;
                Android.App.Host.Post(() =>
                {
                    if (g.meter != this) return;
                    characteristic.value = bytes;
                    g.callback.OnCharacteristicChanged(g, characteristic);
                });
            }
        }

        internal static void DropAll()
        {
            SimulatedMeter[] all;
            lock (meters) all = meters.ToArray();
            foreach (var meter in all)
            {
                BluetoothGatt[] connected;
                lock (meter.clients) connected = meter.clients.ToArray();
                foreach (var gatt in connected) meter.Detach(gatt, GattStatus.Failure);
            }
        }

        internal static IEnumerable<SimulatedMeter> SwitchedOn
        {
            get { lock (meters) return meters.FindAll(m => m.IsOn); }
        }

        internal static SimulatedMeter Find(string address)
        {
            lock (meters) return meters.Find(m => m.IsOn && m.Address == address);
        }

        internal static string NameOf(string address)
        {
            lock (meters) { var m = meters.Find(x => x.Address == address); return m == null ? null : m.Name; }
        }

        internal void Attach(BluetoothGatt gatt)
        {
            lock (clients) clients.Add(gatt);
            gatt.meter = this;
        }

        /// <summary>With a status the app is told it is disconnected (on the main loop).</summary>
        internal void Detach(BluetoothGatt gatt, GattStatus? status)
        {
            lock (clients) if (!clients.Remove(gatt)) return;
            gatt.meter = null;
            lock (gatt.notifying) gatt.notifying.Clear();
            if (status != null && !gatt.closed)
                Android.App.Host.Post(() => { if (!gatt.closed) gatt.callback.OnConnectionStateChange(gatt, status.Value, ProfileState.Disconnected); });
        }
    }
}

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        readonly Guid value;

        UUID(Guid value) { this.value = value; }

        public static UUID FromString(string name) { return new UUID(Guid.Parse(name)); }

        public override bool Equals(object obj) { var u = obj as UUID; return u != null && u.value == value; }

        public override int GetHashCode() { return value.GetHashCode(); }

        public override string ToString() { return value.ToString(); }
    }
}
