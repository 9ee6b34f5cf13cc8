using System.Collections.Generic;
using Pendant;
using Plugininterface;
using Plugins;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Joins the plug-in as the host does: a profile with the given "Key=Value" settings, Callbutton's
// echo to Buttonpress_event, Init_event, and Loop_in_main passes on a new pendant stand-in.
class Host
{
    public Entry UC = new Entry();
    public UCCNCplugin Plugin = new UCCNCplugin();
    public Dongle Pendant = Dongle.Current = new Dongle();

    public Host(params string[] settings)
    {
        foreach (string setting in settings)
            UC.Writekey("UCR201", setting.Split('=')[0], setting.Split('=')[1]);
        UC.Buttonpress = Plugin.Buttonpress_event;
        Plugin.Init_event(UC);
    }

    public DisplayData LCD => Plugin.LCD;

    public void Pass(int count = 1)
    {
        for (int i = 0; i < count; i++)
            Plugin.Loop_in_main();
    }

    // The search opens the pendant on pass 12 and moves to state 1 on pass 14.
    public Host Connected()
    {
        Pass(14);
        return this;
    }

    public void Press(int key)
    {
        Pendant.Keys = 1 << key;
        Pass();
        Pendant.Keys = 0;
        Pass();
    }

    // The host actions since the last call.
    public List<string> Actions()
    {
        List<string> actions = new List<string>(UC.Actions);
        UC.Actions.Clear();
        return actions;
    }
}
