/*
 * Lists the Bluetooth LE devices a scan finds so the user can pick the measuring device. A scan
 * starts on every resume and from the menu's Scan item, and stops on pause. Scan results arrive on
 * a Bluetooth thread and are moved to the UI thread, where they are added to the same list the
 * adapter displays, one entry per address. Tapping a row stores that device's address and name in
 * SettingsProvider and closes the screen.
 */
using System.Collections.Generic;
using Android.App;
using Android.Bluetooth;
using Android.OS;
using Android.Views;
using Android.Widget;
using Nordator.Mobile.SmartMeasure.API;

namespace Nordator.Mobile.SmartMeasure.Droid
{
	/// <summary>
	/// The measuring device, chosen from the Bluetooth LE devices found nearby (the chosen one ticked):
	/// a tap stores the device's address and name (SettingsProvider.MeasureDeviceAddr, MeasureDevice)
	/// and closes the list; "Scan" in the menu searches again. Without Bluetooth the list stays empty.
	/// </summary>
	[Activity(Label = "Measuring device")]
	public class DeviceScannerActivity : Activity, BluetoothAdapter.ILeScanCallback
	{
		/// <summary>
		/// Shared with the adapter, which displays this same list. It is only changed on the UI
		/// thread, by Scan or by the RunOnUiThread block in OnLeScan.
		/// </summary>
		readonly List<BluetoothDevice> devices = new List<BluetoothDevice>();
		BluetoothDevicesListAdapter adapter;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.BluetoothDevicesList);
			// The stored address lets the adapter mark the device chosen earlier.
			adapter = new BluetoothDevicesListAdapter(this, devices, SettingsProvider.Instance.MeasureDeviceAddr);
			var list = FindViewById<ListView>(Resource.Id.listBtDevices);
			list.Adapter = adapter;
			list.ItemClick += (s, e) => {
				// e.Position indexes devices directly because the adapter shows this list in the
				// same order.
				SettingsProvider.Instance.MeasureDeviceAddr = devices[e.Position].Address;
				SettingsProvider.Instance.MeasureDevice = devices[e.Position].Name;
				Finish();
			};
		}

		protected override void OnResume()
		{
			base.OnResume();
			Scan();
		}

		protected override void OnPause()
		{
			base.OnPause();
			// Skipped on hardware without Bluetooth, where DefaultAdapter is null.
			if (BluetoothAdapter.DefaultAdapter != null)
				BluetoothAdapter.DefaultAdapter.StopLeScan(this);
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.DeviceScanner, menu);
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == Resource.Id.menu_Scan) {
				Scan();
				return true;
			}
			return base.OnOptionsItemSelected(item);
		}

		void Scan()
		{
			var bluetooth = BluetoothAdapter.DefaultAdapter;
			if (bluetooth == null || !bluetooth.IsEnabled)
				return;
			// Stopping first keeps a menu Scan during a running scan from leaving two scans on
			// this callback. Clearing then shows only devices found by the new scan.
			bluetooth.StopLeScan(this);
			devices.Clear();
			adapter.NotifyDataSetChanged();
			bluetooth.StartLeScan(this);
		}

		public void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord)
		{
			RunOnUiThread(() => {
				// One device is usually reported many times, once per advertisement. Comparing
				// addresses keeps three reports of the same meter down to a single row.
				if (!devices.Exists(d => d.Address == device.Address)) {
					devices.Add(device);
					adapter.NotifyDataSetChanged();
				}
			});
		}
	}
}
