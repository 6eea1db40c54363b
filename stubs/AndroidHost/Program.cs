// Stand-in for the phone and the person holding it: starts the app as Android does (its
// [Application] class, then the MainLauncher activity) and reads the person's commands from
// standard input, one a line, so a run can be typed or scripted.
//   dotnet run --project stubs/AndroidHost [-- --device DIR]
using System;
using AndroidHost;

string device = null;
for (int i = 0; i + 1 < args.Length; i++)
    if (args[i] == "--device") device = args[++i];

Host host;
try { host = new Host(device); }
catch (InvalidOperationException e) { Console.Error.WriteLine(e.Message); return 2; }

// What the app itself writes to the console is its log (logcat on a phone): it goes to standard
// error, so standard output holds only the commands and what the host prints for them.
var screen = Console.Out;
Console.SetOut(Console.Error);
using (host)
{
    bool scripted = Console.IsInputRedirected;
    screen.WriteLine("phone: device folder " + Android.App.AndroidRuntime.DeviceDir + "; " + Host.Help);
    screen.Write(host.Execute("start"));
    while (!host.Quit)
    {
        if (!scripted) { screen.Write("> "); screen.Flush(); }
        var line = Console.ReadLine();
        if (line == null) break;
        if (scripted && line.Trim() != "") screen.WriteLine("> " + line);
        screen.Write(host.Execute(line));
        screen.Flush();
    }
}
return 0;
