// Stand-in for the phone and the person holding it: the typed commands (screen, type, tap, item,
// menu, fblogin, back, start, wait, quit), each acted out on the Android stand-in with the app's
// UI thread pumped until the app is idle. Program.cs reads them from standard input; tests call
// Execute in-process.
using System;
using System.Linq;
using System.Text;
using System.Threading;
using Android.App;
using Android.Widget;
using Hamper.Client.Api;

namespace AndroidHost
{
    public sealed class Host : IDisposable
    {
        public const string Help =
            "commands: screen | type ID TEXT | tap ID (tap home: the toolbar's drawer button) | item ID N | menu ID | fblogin TOKEN | back | start [ACTIVITY] | wait [SECONDS] | quit";

        readonly UiThread ui = new UiThread();
        readonly StringBuilder output = new StringBuilder();

        /// <summary>How long one command may keep the app busy (requests, posted work) before the host gives up waiting.</summary>
        public TimeSpan Limit { get; set; } = TimeSpan.FromSeconds(20);
        public bool Quit { get; private set; }

        /// <summary>
        /// A fresh start of the app's process on the phone whose device folder (preferences, account
        /// store) is deviceDir, default HAMPER_DEVICE_DIR else TEMP/hamper-device. Nothing of an
        /// earlier run stays in memory; what the app saved in the folder does.
        /// </summary>
        public Host(string deviceDir = null)
        {
            // Without it the app would call its own (non-local) server addresses.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("HAMPER_SERVER_URL")))
                throw new InvalidOperationException("Set HAMPER_SERVER_URL to the server stand-in's address, e.g. http://127.0.0.1:5080/");
            AndroidRuntime.Reset();
            DataProviderApi.Reset();
            Xamarin.Facebook.AccessToken.CurrentAccessToken = null;
            if (deviceDir != null) AndroidRuntime.DeviceDir = deviceDir;
            AndroidRuntime.AppAssembly = typeof(Hamper.Droid.Resource).Assembly;
            AndroidRuntime.UiContext = ui;
            ui.Crashed += Report;
        }

        /// <summary>Acts out one command line and returns what the host prints for it.</summary>
        public string Execute(string line)
        {
            output.Clear();
            var words = (line ?? "").Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return "";
            string id = words.Length > 1 ? words[1] : null, rest = words.Length > 2 ? words[2] : null;
            switch (words[0].ToLowerInvariant())
            {
                case "screen":
                    Act(() => true, null);
                    output.Append(AndroidRuntime.Screen());
                    break;
                case "type" when id != null:
                    Act(() => AndroidRuntime.Type(id, rest ?? ""), () => Why(id, true));
                    break;
                case "tap" when id != null:
                    if (id == "home" && AndroidRuntime.FindView(id) == null)
                        Act(() => AndroidRuntime.SelectOptionsItem(Android.Resource.Id.Home), () => "the toolbar has no drawer button here");
                    else
                        Act(() => AndroidRuntime.Click(id), () => Why(id, false));
                    break;
                case "item" when id != null && int.TryParse(rest, out int row):
                    Act(() => AndroidRuntime.ClickItem(id, row), () => AndroidRuntime.FindView(id) is ListView ? "row " + row + " of " + id + " cannot be tapped" : "no list " + id + " on this screen");
                    break;
                case "menu" when id != null:
                    Act(() => AndroidRuntime.SelectMenuItem(id), () => "no drawer item " + id + " on this screen");
                    break;
                case "fblogin" when id != null:
                    Act(() => AndroidRuntime.FacebookLogin(id), () => "no Facebook button on this screen");
                    break;
                case "back":
                    Act(() => { AndroidRuntime.Back(); return true; }, null);
                    break;
                case "start":
                    Act(() => Start(id), () => "the app has no activity " + id);
                    break;
                case "wait":
                    var until = DateTime.UtcNow.AddSeconds(double.TryParse(id, out double s) ? s : 0);
                    do Act(() => true, null); while (DateTime.UtcNow < until && Sleep());
                    break;
                case "quit":
                    Quit = true;
                    break;
                default:
                    output.AppendLine(Help);
                    break;
            }
            return output.ToString();
        }

        /// <summary>No name: the app as its icon starts it (the MainLauncher activity); else the named activity.</summary>
        static bool Start(string activity)
        {
            try
            {
                if (activity == null) AndroidRuntime.Launch(AndroidRuntime.AppAssembly);
                else AndroidRuntime.StartActivity(activity);
                return true;
            }
            catch (ArgumentException) { return false; }
        }

        static bool Sleep() { Thread.Sleep(50); return true; }

        /// <summary>Does one thing as the person at the phone (on the UI thread), then lets the app run until it is idle.</summary>
        void Act(Func<bool> action, Func<string> whyNot)
        {
            var old = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(ui);
            bool done = false;
            try
            {
                ui.PumpUntilIdle(Limit);
                done = action();
            }
            catch (Exception e) { Report(e); done = true; }
            finally { SynchronizationContext.SetSynchronizationContext(old); }
            if (!ui.PumpUntilIdle(Limit)) output.AppendLine("(the app is still busy after " + Limit.TotalSeconds + " s; 'wait' lets it go on)");
            if (!done && whyNot != null) output.AppendLine(whyNot());
        }

        static string Why(string id, bool typing)
        {
            var v = AndroidRuntime.FindView(id);
            if (v == null) return "no view " + id + " on this screen";
            if (typing && !(v is EditText)) return id + " is not a text field";
            if (!v.Enabled) return id + " is disabled";
            if (!v.IsShown) return id + " is not shown";
            return "nothing happens when " + id + " is tapped";
        }

        /// <summary>An exception out of the app's code: on a phone, the app would stop here.</summary>
        void Report(Exception e)
        {
            var at = e.StackTrace?.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Contains("Hamper.")) ?? "";
            output.AppendLine("app crashed: " + e.GetType().FullName + ": " + e.Message + (at != "" ? " (" + at + ")" : ""));
        }

        public void Dispose()
        {
            AndroidRuntime.Reset();
            ui.Dispose();
        }
    }
}
