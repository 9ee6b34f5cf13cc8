/*
 * Tests for the plug-in. Each test builds a Host, which gives the plug-in an in-memory Entry
 * profile and a fresh Dongle in the static Dongle.Current; test parallelization is off so tests
 * never share that static. Tests run Loop_in_main passes by hand instead of the host's timer
 * thread. They change the pendant's keys, wheel, link or plug state between passes. Results are
 * read from Entry's recorded actions, DisplayData fields, the dongle's received settings, or the
 * form's labels.
 */
using System.Linq;
using Pendant;
using Plugininterface;
using Plugins;
using Xunit;

public class PluginTests
{
    [Fact]
    public void Getproperties_event_fills_in_the_host_plugin_list()
    {
        Entry.Pluginproperties properties = new UCCNCplugin().Getproperties_event(new Entry.Pluginproperties());

        Assert.Equal("UCR201 Plugin", properties.pluginname);
        Assert.Equal("Beta 1.2", properties.pluginversion);
        Assert.Equal("ValbeFen Kft.", properties.author);
    }

    [Fact]
    public void Init_event_reads_and_clamps_the_settings_and_Shutdown_event_writes_them_back()
    {
        // The test expects RFChannel 9 to be clamped to 7 and SpeedMultiplier 0 to be raised to
        // 0.001; Filter 3 stays as given.
        Host host = new Host("RFChannel=9", "SpeedMultiplier=0", "Filter=3");
        Assert.Equal(7, host.LCD.RFCH);
        Assert.Equal(0.001, host.LCD.MPGSpeedMultiplier);

        host.Plugin.Shutdown_event();

        // Every key must come back exactly, so Shutdown_event has to write all thirteen keys.
        // Readkey's null default turns a missing key into "Key=", which fails the comparison.
        foreach (string setting in ("PowerTime=1 BackgroundBrightness=10 NumberOfDecimalPlace=2 RFChannel=7 Region=0 Filter=3 " +
                 "SpeedMultiplier=0.001 MPGEnableButton=0 F1Macro=0 F2Macro=0 F3Macro=0 F4Macro=0 F5Macro=0").Split(' '))
            Assert.Equal(setting, setting.Split('=')[0] + "=" + host.UC.Readkey("UCR201", setting.Split('=')[0], null));
    }

    [Fact]
    public void Window_hides_when_closed_by_hand_shows_the_link_and_is_built_anew_after_Closeform()
    {
        Host host = new Host();
        host.Plugin.Startup_event();
        PluginForm form = host.Plugin.myform;
        Assert.True(form.Visible);

        // Close from code still counts as UserClosing, so the form only hides and can be shown
        // again.
        form.Close();
        Assert.False(form.Visible);
        Assert.False(form.IsDisposed);
        host.Plugin.Showup_event();
        Assert.True(form.Visible);

        // The link is up on pass 14, so pass 15 has refreshed the labels. The default Signal of 60
        // is expected to show as 552.
        host.Pass(15);
        Assert.Equal("USB: connected, radio: linked", form.label1.Text);
        Assert.Equal("Signal: 552 / 1000", form.label2.Text);

        form.Closeform();
        Assert.True(form.IsDisposed);
        host.Plugin.Showup_event();
        Assert.NotSame(form, host.Plugin.myform);
        Assert.True(host.Plugin.myform.Visible);
        host.Plugin.myform.Closeform();
    }

    [Fact]
    public void Link_sends_the_settings_opens_maps_the_signal_and_searches_again_when_unplugged()
    {
        Host host = new Host("RFChannel=3", "Region=1", "PowerTime=4", "BackgroundBrightness=6");
        // After 13 passes the dongle is open (pass 12) but USBState is still 0. PowerTime fills
        // both LEDTime and LCDTime, because UCR201Settings passes LCDido twice.
        host.Pass(13);
        Assert.Equal(new[] { 4, 4, 6, 3, 1 }, new[] { host.Pendant.LEDTime, host.Pendant.LCDTime, host.Pendant.LCDBrightness, host.Pendant.RFCh, host.Pendant.Region });
        Assert.True(host.Pendant.IsOpen);
        Assert.Equal(0, host.LCD.USBState);

        // Two more passes reach state 1, and raw signal 50 is expected as RFant 322.
        host.Pendant.Signal = 50;
        host.Pass(2);
        Assert.Equal(1, host.LCD.USBState);
        Assert.Equal(322, host.LCD.RFant);

        // While unplugged, Status fails; 14 passes are enough to close the dongle and drop back to
        // the search. After replugging, the same 14 passes reconnect it.
        host.Pendant.Plugged = false;
        host.Pass(14);
        Assert.Equal(0, host.LCD.USBState);
        Assert.False(host.Pendant.IsOpen);
        host.Pendant.Plugged = true;
        host.Pass(14);
        Assert.Equal(1, host.LCD.USBState);
    }

    [Fact]
    public void Jog_mode_key_cycles_the_modes_with_their_buttons_and_turns_the_jog_off_when_KeyTime_runs_down()
    {
        // Press spends two passes, key down then key up. The jog mode key cycles 0, 1, 2, 0, and
        // each step calls its own host buttons.
        Host host = new Host().Connected();
        host.Press(10);
        Assert.Equal(1, host.Plugin.myform.MPGmode);
        Assert.Equal(new[] { "Callbutton 220", "Callbutton 226" }, host.Actions().Where(a => a.StartsWith("Callbutton")));
        // One pass later the jog is still on; it turns off on the second pass, as KeyTime runs
        // out.
        host.Pass();
        Assert.DoesNotContain("MPGJogOff 0", host.Actions());
        host.Pass();
        Assert.Contains("MPGJogOff 0", host.Actions());

        host.Press(10);
        Assert.Equal(2, host.Plugin.myform.MPGmode);
        Assert.Equal("Callbutton 228", host.Actions().First());
        host.Press(10);
        Assert.Equal(0, host.Plugin.myform.MPGmode);
        Assert.Equal("Callbutton 161", host.Actions().First());
    }

    [Fact]
    public void Function_keys_call_their_macro_or_nothing_and_key_7_sends_G0_to_field_225()
    {
        // F1Macro 200 calls button 200. F2Macro 0 calls nothing, so the exact list holds just two
        // actions.
        Host host = new Host("F1Macro=200", "F2Macro=0").Connected();
        host.UC.Fields[(true, 225)] = "12.5";

        host.Press(0);
        host.Press(1);
        host.Press(7);

        Assert.Equal(new[] { "Callbutton 200", "Code G0 Z12.5" }, host.Actions());
    }

    [Fact]
    public void Axis_key_skips_disabled_and_slave_axes()
    {
        Host host = new Host().Connected();
        // Checkbox 29 is axis 3's slave checkbox, so axis 3 is passed over even though other
        // checkboxes are set.
        host.UC.Checkboxes.UnionWith(new[] { (true, 1), (true, 19), (true, 28), (true, 29), (true, 37) });
        host.Press(10);

        host.Press(9);
        Assert.Equal(2, host.LCD.EncJogAxis);
        host.Press(9);
        Assert.Equal(4, host.LCD.EncJogAxis);
        host.Press(9);
        Assert.Equal(6, host.LCD.EncJogAxis);
        Assert.Contains("Callbutton 225", host.Actions());
    }

    [Fact]
    public void Continuous_jog_follows_the_wheel_and_stops_when_the_link_is_lost_for_more_than_5_polls_or_the_dongle_fails()
    {
        Host host = new Host();
        // The counter starts at 32766 so the next detent carries it past short's maximum. The
        // short cast in UCR201Status keeps the step a delta of +4 and a normal jog.
        host.Pendant.Wheel = 32766;
        host.Connected().Press(10);

        host.Pendant.Wheel += 4;
        host.Pass();
        Assert.Equal("JogOnSpeed 0 False 16", host.Actions().Last());

        // With the link lost, the jog goes on for five polls; the sixth sends speed 0.
        host.Pendant.InReach = false;
        for (int i = 0; i < 5; i++)
        {
            host.Pendant.Wheel += 4;
            host.Pass();
        }
        Assert.Equal("JogOnSpeed 0 False 80", host.Actions().Last());
        host.Pendant.Wheel += 4;
        host.Pass();
        Assert.Equal("JogOnSpeed 0 False 0", host.Actions().Last());

        host.Pendant.InReach = true;
        host.Pendant.Wheel += 4;
        host.Pass();
        // A failing Status also stops the jog at speed 0.
        host.Pendant.Plugged = false;
        host.Pass();
        Assert.Equal("JogOnSpeed 0 False 0", host.Actions().Last());
    }

    [Fact]
    public void Step_jog_queues_whole_axis_steps_for_the_lit_step_size()
    {
        Host host = new Host().Connected();
        host.UC.Fields[(true, 8)] = "400";
        host.Press(10);
        host.Press(10);

        // No step-size LED is lit, so the detent queues no move.
        host.Pendant.Wheel += 4;
        host.Pass();
        Assert.DoesNotContain(host.Actions(), a => a.StartsWith("AddLinearMoveRel"));

        // With LED 149 lit and field 8 at 400, the detent queues 4 steps of 0.0025 (that is,
        // 1/400) at speed 100.
        host.UC.LEDs.Add(149);
        host.Pendant.Wheel += 4;
        host.Pass();
        Assert.Equal("AddLinearMoveRel 0 0.0025 4 100 False", host.Actions().Last());
    }

    [Fact]
    public void Override_pseudo_axes_turn_the_wheel_into_buttons()
    {
        Host host = new Host().Connected();
        foreach (int[] buttons in new[] { new[] { 132, 133 }, new[] { 134, 135 } })
        {
            // With no axis checkboxes set, the axis key lands on pseudo axes. The first turns +4
            // and -4 detents into buttons 132 and 133, and the next one into 134 and 135.
            host.Press(9);
            host.Actions();
            host.Pendant.Wheel += 4;
            host.Pass();
            host.Pendant.Wheel -= 4;
            host.Pass();
            Assert.Equal(new[] { "Callbutton " + buttons[0], "Callbutton " + buttons[1] }, host.Actions().Where(a => a.StartsWith("Callbutton")));
        }
    }

    /// <summary>
    /// Setting 1 needs key 18, setting 2 needs key 17, and setting 3 needs both.
    /// </summary>
    [Theory]
    [InlineData(1, 1 << 18)]
    [InlineData(2, 1 << 17)]
    [InlineData(3, 3 << 17)]
    public void MPGEnableButton_lets_the_wheel_jog_only_while_its_keys_are_held(int button, int keys)
    {
        Host host = new Host("MPGEnableButton=" + button).Connected();
        host.Press(10);

        host.Pendant.Wheel += 4;
        host.Pass();
        Assert.Equal("JogOnSpeed 0 False 0", host.Actions().Last());

        host.Pendant.Keys = keys;
        host.Pendant.Wheel += 4;
        host.Pass();
        Assert.Equal("JogOnSpeed 0 False 16", host.Actions().Last());
    }

    [Fact]
    public void Host_axis_buttons_select_the_jog_axis_only_for_enabled_axes()
    {
        Host host = new Host();
        host.UC.Checkboxes.Add((true, 19));

        // Checkbox 19 lets button 222 pick axis 2. Button 223 leaves the axis unchanged because no
        // checkbox for it is set.
        host.Plugin.Buttonpress_event(222, false);
        Assert.Equal(2, host.LCD.EncJogAxis);
        host.Plugin.Buttonpress_event(223, false);
        Assert.Equal(2, host.LCD.EncJogAxis);
    }

    [Fact]
    public void Pendant_functions_reach_the_dongle()
    {
        // The driver is called directly, with no plug-in, and reaches Dongle.Current. Key 5 reads
        // back as 32, and Signal keeps its default of 60.
        Dongle pendant = Dongle.Current = new Dongle { Keys = 1 << 5, Wheel = 8 };
        UCR201 driver = new UCR201();
        int keys = 0, wheel = 0, signal = 0;
        bool link = false;

        Assert.Equal(0, driver.UCR201Open());
        Assert.Equal(0, driver.UCR201Display(1, "X 12.500".ToCharArray(), 0, 1));
        Assert.NotEqual(0, driver.UCR201Display(4, "X".ToCharArray(), 0, 0));
        Assert.Equal(0, driver.UCR201Status(ref keys, ref wheel, ref link, ref signal));
        Assert.Equal(0, driver.UCR201Close());

        Assert.Equal("X 12.500", pendant.Lines[1]);
        Assert.Equal(new[] { 32, 8, 60 }, new[] { keys, wheel, signal });
        Assert.True(link);
        Assert.False(pendant.IsOpen);
    }
}
