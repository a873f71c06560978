/*
 * Lists Bluetooth devices by name and address and checks the box of the row whose address equals
 * the current device address given at construction.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    class BluetoothDevicesListAdapter : BaseAdapter
    {
        Activity _activity;
        List<BluetoothDevice> _btDevList;
        string _currentDevice;

        public BluetoothDevicesListAdapter(Activity activity, List<BluetoothDevice> DeviceList, string currentDevice)
        {
            _activity = activity;
            _btDevList = DeviceList;
            _currentDevice = currentDevice;
        }
        public override int Count
        {
            get
            {
                return _btDevList.Count;
            }
        }
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }
        public override long GetItemId(int position)
        {
            // Row ids are plain positions, and GetItem exposes no object.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Recycled cells are reused; since names, addresses and the checkbox are set on every
            // call, a reused cell keeps no state from its previous row.
            if (convertView == null)
            {
                convertView = _activity.LayoutInflater.Inflate(Resource.Layout.BluetoothDevicesListCell, null);
            }

            TextView devName = convertView.FindViewById<TextView>(Resource.Id.textBtDeviceName);
            TextView devAddress = convertView.FindViewById<TextView>(Resource.Id.textBtDeviceAddress);
            CheckBox checkBox = convertView.FindViewById<CheckBox>(Resource.Id.imageCheckBox);

            devName.Text = _btDevList[position].Name;
            devAddress.Text = _btDevList[position].Address;

            // Exact string comparison of addresses; when no device matches, every box is cleared.
            if (_btDevList[position].Address == _currentDevice)
            {
                checkBox.Checked = true;
            }
            else
            {
                checkBox.Checked = false;
            }
            return convertView;
        }
    }
}
