/*
 * Binds CommunicationService from two clients and checks that both binders yield the same running
 * service instance, and that after both unbind a new binding yields a different instance.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Nordator.Mobile.SmartMeasure.Droid;
using Xunit;

namespace Paper.Tests
{
    public class CommunicationServiceTests
    {
        /// <summary>
        /// Stores the binder handed over on connection; disconnection is ignored.
        /// </summary>
        class Client : Java.Lang.Object, IServiceConnection
        {
            public IBinder Binder;
            public void OnServiceConnected(ComponentName name, IBinder service) { Binder = service; }
            public void OnServiceDisconnected(ComponentName name) { }
        }

        static CommunicationService Service(Client client)
        {
            // The cast throws if the binder is not the service's own binder type.
            return ((CommunicationService.CommunicationServiceBinder)client.Binder).GetCommunicationService();
        }

        [Fact]
        public void BoundClientsGetTheOneRunningServiceThroughItsBinder()
        {
            var first = new Client();
            var second = new Client();
            Assert.True(Application.Context.BindService(new Intent(Application.Context, typeof(CommunicationService)), first, Bind.AutoCreate));
            Assert.True(Application.Context.BindService(new Intent(Application.Context, typeof(CommunicationService)), second, Bind.AutoCreate));
            // The binders are set in the connection callbacks, so RunPending must run before they
            // are read.
            Host.RunPending();

            Assert.NotNull(Service(first));
            Assert.Same(Service(first), Service(second));

            // Once both clients unbind, the next bind must yield a new service instance.
            Application.Context.UnbindService(first);
            Application.Context.UnbindService(second);
            var third = new Client();
            Application.Context.BindService(new Intent(Application.Context, typeof(CommunicationService)), third, Bind.AutoCreate);
            Host.RunPending();
            Assert.NotSame(Service(first), Service(third));
            Application.Context.UnbindService(third);
        }
    }
}
