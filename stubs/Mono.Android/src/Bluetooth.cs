// Stand-in for Android (Mono.Android): broadcast receivers (BroadcastReceiver, IntentFilter,
// Context.RegisterReceiver) and the device's Bluetooth adapter (Android.Bluetooth). The stand-in
// device has no Bluetooth unless a host sets BluetoothAdapter.DefaultAdapter.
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

        public bool IsEnabled { get; set; }

        /// <summary>As on Android, an address that is not of the form 00:11:22:AA:BB:CC is refused.</summary>
        public BluetoothDevice GetRemoteDevice(string address)
        {
            if (address == null || !Regex.IsMatch(address, "^([0-9A-F]{2}:){5}[0-9A-F]{2}$"))
                throw new ArgumentException(address + " is not a valid Bluetooth address");
            return new BluetoothDevice(address);
        }
    }

    public class BluetoothDevice : Java.Lang.Object
    {
        internal BluetoothDevice(string address) { Address = address; }

        public string Address { get; private set; }

        public string Name { get; internal set; }
    }
}
