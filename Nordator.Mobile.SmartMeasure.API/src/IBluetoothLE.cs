/*
 * Bluetooth LE meter contract: lifecycle calls, plus events for each reading (value, inclination)
 * and connection-state changes.
 */
using System;
using Nordator.Mobile.SmartMeasure.Data;

namespace Nordator.Mobile.SmartMeasure.API
{
	public interface IBluetoothLE
	{
		bool IsSupported { get; set; }

		void Init();

		void Connect();

		void Disconnect();

		void Dispose();

		event Action<float, float> OnReceiveMeasurement;

		event Action<bool> OnConnectionStateChanged;
	}
}
