// Stand-in for Android (Mono.Android): services (Android.App.Service, [Service], [IntentFilter]) and
// binding to them (Context.BindService/UnbindService, IServiceConnection, ComponentName, Bind).
//
// The host plays the system's part: an intent names a service by its class (new Intent(context,
// typeof(S))); as on Android 5.0 and later, an intent with only an action (implicit) is refused
// with an ArgumentException. BindService creates the service (OnCreate) if it is not running,
// asks it once for its binder (OnBind) and hands the binder to the connection on the main loop
// (OnServiceConnected; Host.RunPending runs it). When the last
// connection is unbound the service gets OnUnbind and, unless it was started, OnDestroy.
// StartService creates the service if need be and calls OnStartCommand on the main loop; StopSelf
// ends a started service (OnDestroy) once no client is bound.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }

        public string[] Actions { get; private set; }
    }

    public enum StartCommandResult { NotSticky = 2, RedeliverIntent = 3 }

    [Flags]
    public enum StartCommandFlags { }

    public abstract class Service : ContextWrapper
    {
        public virtual void OnCreate() { }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) { return StartCommandResult.NotSticky; }

        public abstract IBinder OnBind(Intent intent);

        public virtual bool OnUnbind(Intent intent) { return false; }

        public virtual void OnDestroy() { }

        /// <summary>A started service stops: unless a client is still bound, it gets OnDestroy on the main loop.</summary>
        public void StopSelf() { ServiceHost.Stop(this); }
    }

    /// <summary>The host's running services and the connections bound to them.</summary>
    internal static class ServiceHost
    {
        internal class Running
        {
            public Service Service;
            public Intent BindIntent;
            public IBinder Binder;
            public bool Started;
            public readonly List<IServiceConnection> Connections = new List<IServiceConnection>();
        }

        static readonly Dictionary<Type, Running> running = new Dictionary<Type, Running>();

        /// <summary>The service class the intent names; an implicit intent (only an action) throws, as on Android 5.0 and later.</summary>
        internal static Type Resolve(Intent intent)
        {
            if (intent.ActivityType == null) throw new ArgumentException("Service Intent must be explicit: " + intent.Action);
            return intent.ActivityType;
        }

        /// <summary>The running service of the class, created (OnCreate) if it is not running.</summary>
        internal static Running Get(Type type)
        {
            lock (running)
            {
                Running r;
                if (running.TryGetValue(type, out r)) return r;
                r = new Running { Service = (Service)Activator.CreateInstance(type) };
                running[type] = r;
                r.Service.OnCreate();
                return r;
            }
        }

        internal static bool Bind(Intent intent, IServiceConnection conn, Bind flags)
        {
            var type = Resolve(intent);
            if (type == null) return false;
            Running r;
            lock (running)
            {
                if (!running.TryGetValue(type, out r))
                {
                    if ((flags & Content.Bind.AutoCreate) == 0) return false;
                    r = Get(type);
                }
                if (r.BindIntent == null)
                {
                    r.BindIntent = intent;
                    r.Binder = r.Service.OnBind(intent);
                }
                r.Connections.Add(conn);
            }
            var binder = r.Binder;
            var name = new ComponentName(type.FullName);
            Host.Post(() => conn.OnServiceConnected(name, binder));
            return true;
        }

        /// <summary>StartService: on the main loop the service is created if need be and gets OnStartCommand.</summary>
        internal static ComponentName Start(Intent intent)
        {
            var type = Resolve(intent);
            if (type == null) return null;
            Host.Post(() =>
            {
                Running r;
                lock (running)
                {
                    r = Get(type);
                    r.Started = true;
                }
                r.Service.OnStartCommand(intent, 0, 1);
            });
            return new ComponentName(type.FullName);
        }

        internal static void Stop(Service service)
        {
            Host.Post(() =>
            {
                lock (running)
                {
                    Running r;
                    if (!running.TryGetValue(service.GetType(), out r) || r.Service != service) return;
                    r.Started = false;
                    if (r.Connections.Count > 0) return;
                    running.Remove(service.GetType());
                }
                service.OnDestroy();
            });
        }

        internal static void Unbind(IServiceConnection conn)
        {
            lock (running)
            {
                var r = running.Values.FirstOrDefault(x => x.Connections.Contains(conn));
                if (r == null) throw new ArgumentException("Service not registered: " + conn);
                r.Connections.Remove(conn);
                if (r.Connections.Count > 0) return;
                r.Service.OnUnbind(r.BindIntent);
                r.BindIntent = null;
                r.Binder = null;
                if (r.Started) return;
                running.Remove(r.Service.GetType());
                r.Service.OnDestroy();
            }
        }
    }
}

namespace Android.Content
{
    [Flags]
    public enum Bind { AutoCreate = 1 }

    /// <summary>Names a service (its class's full name).</summary>
    public class ComponentName : Java.Lang.Object
    {
        internal ComponentName(string className) { ClassName = className; }

        public string ClassName { get; private set; }
    }

    public interface IServiceConnection
    {
        void OnServiceConnected(ComponentName name, IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }
}
