// The start command: plays the Android system's part for the app on the stand-in (stubs/Mono.Android):
// it starts the launcher activity and prints what the screen shows. The app's data (files, settings)
// stays in the folder given as the first argument, or else in the host's default data folder.
using System;
using System.IO;
using Android.App;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using Nordator.Mobile.SmartMeasure.Droid;

static class Program
{
    static void Main(string[] args)
    {
        Resources.Designers.Add(typeof(Resource));
        Resources.Directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
        if (args.Length > 0) Host.DataDir = Path.GetFullPath(args[0]);
        // As on a device, the app runs in its own folder and finds its bundled files (Data/) there.
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;

        Host.Start<MainActivity>();

        var activity = Host.Current;
        Console.WriteLine("Activity: " + activity.GetType().Name + " (" + activity.Title + ")");
        Print(activity.Window.DecorView, activity.Resources, "  ");
        foreach (var dialog in AlertDialog.Shown)
            if (dialog.IsShowing) Console.WriteLine("Dialog: " + dialog.Title + ": " + dialog.Message);
        foreach (var toast in Toast.Shown)
            Console.WriteLine("Toast: " + toast.Text);
        Console.WriteLine("Data: " + Host.DataDir);
    }

    static void Print(View view, Resources resources, string indent)
    {
        var line = indent + view.GetType().Name;
        if (view.Id != 0) line += " @id/" + resources.GetResourceEntryName(view.Id);
        var button = view as CompoundButton;
        if (button != null) line += button.Checked ? " [x]" : " [ ]";
        var text = view as TextView;
        if (text != null) line += " \"" + text.Text + "\"";
        if (view.Visibility != ViewStates.Visible) line += " (" + view.Visibility.ToString().ToLowerInvariant() + ")";
        Console.WriteLine(line);
        var group = view as ViewGroup;
        if (group != null)
            for (int i = 0; i < group.ChildCount; i++) Print(group.GetChildAt(i), resources, indent + "  ");
    }
}
