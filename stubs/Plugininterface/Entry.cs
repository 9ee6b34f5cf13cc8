// Stand-in for the host program's plug-in interface: the CNC control program that loads the
// plug-in is not part of this project. It holds only the members that the plug-in calls: the
// host's profile (an INI-style text file, or memory when no path is given), the host's LEDs,
// checkboxes and fields as values that the loader or a test sets, and the host's actions, each
// written to the console and kept in Actions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Plugininterface
{
    public class Entry
    {
        public class Pluginproperties
        {
            public string author;
            public string pluginname;
            public string pluginversion;
        }

        private readonly string profilePath;
        private readonly Dictionary<string, Dictionary<string, string>> profile = new Dictionary<string, Dictionary<string, string>>();

        // The host's screens: lit LEDs, checked checkboxes and field texts by (settings page, number).
        public HashSet<int> LEDs = new HashSet<int>();
        public HashSet<(bool, int)> Checkboxes = new HashSet<(bool, int)>();
        public Dictionary<(bool, int), string> Fields = new Dictionary<(bool, int), string>();

        public List<string> Actions = new List<string>();
        // The plug-in's Buttonpress_event, which the host calls for every button.
        public Action<int, bool> Buttonpress;

        public Entry(string profilePath = null)
        {
            this.profilePath = profilePath;
            if (profilePath == null || !File.Exists(profilePath))
                return;
            Dictionary<string, string> section = null;
            foreach (string line in File.ReadAllLines(profilePath).Select(l => l.Trim()))
            {
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = Section(line.Substring(1, line.Length - 2));
                else if (section != null && equals > 0)
                    section[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
            }
        }

        private Dictionary<string, string> Section(string name)
        {
            if (!profile.TryGetValue(name, out Dictionary<string, string> section))
                profile[name] = section = new Dictionary<string, string>();
            return section;
        }

        public string Readkey(string section, string key, string defaultvalue)
        {
            return profile.TryGetValue(section, out Dictionary<string, string> keys) && keys.TryGetValue(key, out string value) ? value : defaultvalue;
        }

        public void Writekey(string section, string key, string value)
        {
            Section(section)[key] = value;
            if (profilePath != null)
                File.WriteAllLines(profilePath, profile.SelectMany(s => new[] { "[" + s.Key + "]" }.Concat(s.Value.Select(k => k.Key + "=" + k.Value))));
        }

        public bool GetLED(int number) { return LEDs.Contains(number); }

        public bool Getcheckboxstate(bool settingsPage, int number) { return Checkboxes.Contains((settingsPage, number)); }

        public string Getfield(bool settingsPage, int number)
        {
            return Fields.TryGetValue((settingsPage, number), out string text) ? text : "";
        }

        public double Getfielddouble(bool settingsPage, int number)
        {
            double.TryParse(Getfield(settingsPage, number), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double value);
            return value;
        }

        public void Callbutton(int number)
        {
            Act($"Callbutton {number}");
            Buttonpress?.Invoke(number, false);
        }

        public void JogOnSpeed(int axis, bool direction, double speed) { Act($"JogOnSpeed {axis} {direction} {speed}"); }

        public void AddLinearMoveRel(int axis, double step, int numberofsteps, double speed, bool direction)
        {
            Act($"AddLinearMoveRel {axis} {step} {numberofsteps} {speed} {direction}");
        }

        public void MPGJogOff(int axis) { Act($"MPGJogOff {axis}"); }

        public void Code(string code) { Act($"Code {code}"); }

        private void Act(FormattableString action)
        {
            string text = FormattableString.Invariant(action);
            Console.WriteLine(text);
            Actions.Add(text);
        }
    }
}
