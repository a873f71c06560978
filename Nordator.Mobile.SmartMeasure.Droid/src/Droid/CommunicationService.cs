/*
 * Declares an Android service that clients reach by binding. Each bind creates a binder that
 * returns the running service object, so callers in the same process can call it directly. The
 * other lifecycle overrides add no behaviour of their own.
 */
using System.Net.NetworkInformation;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;

using Nordator.Mobile.Components;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;
using Nordator.Mobile.SmartMeasure.Shared.Communication;
using Nordator.Mobile.Components.API;

namespace Nordator.Mobile.SmartMeasure.Droid
{	
	[Service()]
	[IntentFilter (new [] { "CommunicationService" })]
	public class CommunicationService : Service
	{
		public class CommunicationServiceBinder : Binder {
			private CommunicationService service;

			public CommunicationServiceBinder(CommunicationService service) : base() {
				this.service = service;
			}

			public CommunicationService GetCommunicationService() {
				return service;
			}
		}

		private IBinder binder;

		public override void OnCreate() {
		}

		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) {
			// RedeliverIntent asks the system to restart the service with the last intent if the
			// process is killed while it is started.
			return StartCommandResult.RedeliverIntent;
		}

		public override IBinder OnBind(Intent intent) {
			// A new binder is created on every bind call and stored in the field, replacing the
			// previous one.
			binder = new CommunicationServiceBinder(this);
			return binder;
		}

		public override bool OnUnbind(Intent intent) {
			return base.OnUnbind(intent);
		}

		public override void OnDestroy() {
			base.OnDestroy();
		}
	}
}
