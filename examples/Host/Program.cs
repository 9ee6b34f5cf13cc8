// The host's part of starting the plug-in: loads it on the Entry stand-in, shows its window and
// runs its loop every 100 ms, until a line is entered on the console or the input ends.
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Plugininterface;
using Plugins;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        Entry UC = new Entry(args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "profile.ini"));
        UCCNCplugin plugin = new UCCNCplugin();
        Entry.Pluginproperties properties = plugin.Getproperties_event(new Entry.Pluginproperties());
        Console.WriteLine(properties.pluginname + " " + properties.pluginversion + ", " + properties.author);
        plugin.Init_event(UC);
        UC.Buttonpress = plugin.Buttonpress_event;
        plugin.Startup_event();

        bool running = true;
        Thread loop = new Thread(() => { while (running) { plugin.Loop_event(); Thread.Sleep(100); } });
        loop.Start();
        new Thread(() =>
        {
            Console.ReadLine();
            running = false;
            loop.Join();
            plugin.myform.Invoke((MethodInvoker)delegate { plugin.Shutdown_event(); Application.ExitThread(); });
        }) { IsBackground = true }.Start();
        Application.Run();
    }
}
