/*
 * A started, unbound service that asks a server for new projects for this device's ticket and
 * posts a notification with their count. It first requests exports through SmartMeasureService. If
 * that call succeeds with at least one export, it notifies and stops. Otherwise it falls back to
 * the asynchronous pending-updates call on AppWebservice and stops from that call's completion
 * handler. No request is made while the host is not reported as connected.
 */
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using Android.Util;
using Android.App;
using Android.Content;
using Android.OS;
using Nordator.Mobile.SmartMeasure.Shared;

using Nordator.Framework.Common.Device;
using Nordator.Framework.Common;
using Nordator.Framework.Common.Network;
using Nordator.Mobile.SmartMeasure.API;

namespace Nordator.Mobile.SmartMeasure.Droid
{
	[Service()] 
	public class SmartMeasureAndroidService : Service 
	{
		/// <summary>
		/// Because the field is static, the device lookup runs once for the type rather than once
		/// per service instance.
		/// </summary>
		private static IDevice deviceInfo = DependencyFactory.Instance.GetDependency<IDevice> ();

		private AppWebservice appWebService;
		private SmartMeasureService smartMeasureService;

		public override StartCommandResult OnStartCommand (Intent intent, StartCommandFlags flags, int startId)
		{
			// The check waits for the server, so it runs off the main thread.
			System.Threading.Tasks.Task.Run (() => CheckForNewProjects ());
			// NotSticky means the system does not restart the service on its own if the process is
			// killed.
			return StartCommandResult.NotSticky;
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
			Log.Debug (this.ToString (), "Service Stopped");
		}

		public void CheckForNewProjects() 
		{
			appWebService = new AppWebservice ();
			smartMeasureService = new SmartMeasureService ();
			if (deviceInfo.ConnectionProvider.GetConnectionInfoFor ("api.nordator.com").State == ConnectionState.Connected) 
			{
				GetLogiKalExportsRequest request = new GetLogiKalExportsRequest 
				{ 
					TicketId = TicketID.GetTicketID (),
					Version = new Version
					{
						Major = 0,
						Minor = 1
					}
				};
				GetLogiKalExportsResponse response = null;
				try
				{   
					response = smartMeasureService.GetLogiKalExports(request);
				}
				catch(Exception e)
				{   
					return;
				}
				// GetLength(0) is the element count of the one-dimensional exports array.
				if (response.Success && response.Exports.GetLength(0) > 0)
				{
					CreateNotification(response.Exports.GetLength(0));
					this.StopSelf();
				}
				else
				{
					appWebService.GetPendingAufmassUpdatesAsync (TicketID.GetTicketID (), AppType.MeasureMe);
					appWebService.GetPendingAufmassUpdatesCompleted +=  delegate (object sender, GetPendingAufmassUpdatesCompletedEventArgs e) 
						{                    
							if (e.Error == null && !e.Cancelled && e.Result.Length > 0)
							{
								CreateNotification (e.Result.Length);
							}
							this.StopSelf ();
						};
				}
			}
		}

		private void CreateNotification(int count)
		{
			Android.App.Notification.Builder builder = new Android.App.Notification.Builder(this)
			.SetContentTitle("Smart Measure")
				.SetContentText(count + " new project(s) available!")
				.SetSmallIcon(Resource.Drawable.Icon);
			var notification = builder.Build();
			var notificationManager = GetSystemService("notification") as Android.App.NotificationManager;
			// The notification ID is fixed at 0, so each new notification replaces the earlier one
			// from this service.
			notificationManager.Notify(0, notification);
		}

		public override IBinder OnBind (Intent intent)
		{
			return null;
		}
	}
}
