// Stand-in for Android (Mono.Android): small namespaces (Runtime, OS, Util, Text, Webkit, Provider, PM, Locations, Media, Net).
using System;
using System.Collections.Generic;
using System.IO;

namespace Android
{
    /// <summary>The framework's own resource ids.</summary>
    public static class Resource
    {
        public static class Animation
        {
            public const int FadeIn = 17432576;
            public const int FadeOut = 17432577;
        }

        public static class Attribute
        {
            public const int ProgressBarStyle = 16842871;
        }

        public static class Id
        {
            public const int Home = 16908332;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Android.OS
{
    public interface IBinder { }

    /// <summary>The token of a window a view is attached to.</summary>
    public class Binder : Java.Lang.Object, IBinder { }
}

namespace Android.Util
{
    /// <summary>The attributes a view is inflated with (name and value pairs of its XML element).</summary>
    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(string namespaceUri, string name);
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density;
        public float ScaledDensity;
        public int WidthPixels;
        public int HeightPixels;
        public int DensityDpi;

        public void SetTo(DisplayMetrics o)
        {
            Density = o.Density; ScaledDensity = o.ScaledDensity; WidthPixels = o.WidthPixels;
            HeightPixels = o.HeightPixels; DensityDpi = o.DensityDpi;
        }
    }

    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Px: return value;
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt: return value * metrics.DensityDpi / 72f;
                case ComplexUnitType.In: return value * metrics.DensityDpi;
                case ComplexUnitType.Mm: return value * metrics.DensityDpi / 25.4f;
            }
            return 0;
        }
    }

    /// <summary>Log lines go to Writer (nothing unless the host sets it).</summary>
    public static partial class Log
    {
        public static TextWriter Writer = TextWriter.Null;

        public static int Debug(string tag, string msg) { Writer.WriteLine("D/" + tag + ": " + msg); return 0; }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes { Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4, NumberFlagDecimal = 8192, NumberFlagSigned = 4096 }

    /// <summary>Text is the new content; BeforeCount characters at Start were replaced by AfterCount.</summary>
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text; Start = start; BeforeCount = before; AfterCount = after;
        }

        public IEnumerable<char> Text { get; private set; }
        public int Start { get; private set; }
        public int BeforeCount { get; private set; }
        public int AfterCount { get; private set; }
    }
}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        /// <summary>The stand-in device is a tablet: its agent has no "Mobile".</summary>
        public static string DefaultUserAgent = "Mozilla/5.0 (Linux; Android 5.1; Stand-in Tablet) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/39.0.0.0 Safari/537.36";

        public string UserAgentString { get; set; } = DefaultUserAgent;
    }

    public class WebView : Android.Views.View
    {
        public WebView(Android.Content.Context context) : base(context) { }

        public WebSettings Settings { get; } = new WebSettings();

        public void Destroy() { }
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }
}

namespace Android.Content.PM
{
    /// <summary>The features of the stand-in device.</summary>
    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureBluetoothLe = "android.hardware.bluetooth_le";

        public static readonly HashSet<string> Features = new HashSet<string> { FeatureBluetoothLe };

        public bool HasSystemFeature(string name) { return Features.Contains(name); }
    }
}

namespace Android.Locations
{
    /// <summary>Present so that the namespace exists for the callers' using directives.</summary>
    public class Location : Java.Lang.Object { }
}

namespace Android.Media
{
    /// <summary>Present so that the namespace exists for the callers' using directives.</summary>
    public class ExifInterface : Java.Lang.Object { }
}

namespace Android.Net
{
    /// <summary>The stand-in device's network: the host machine's (a network interface that is up).</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>A test or run takes the device off the network (as flight mode does).</summary>
        public static bool Offline;

        /// <summary>Null when no network is up, as on Android.</summary>
        public NetworkInfo ActiveNetworkInfo
        {
            get { return !Offline && System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? new NetworkInfo() : null; }
        }
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected { get { return true; } }
    }
}
