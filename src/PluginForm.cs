using System.Windows.Forms;

namespace Plugins
{
    public class PluginForm : Form
    {
        UCCNCplugin Pluginmain;
        UCR201 Vezerlo = new UCR201();                 // the pendant's driver functions
        bool Bezaras;                                  // set by Closeform: the window closes for good

        public int MPGmode;                            // 0 off, 1 continuous, 2 step, 3 THC emulation
        public Label label1 = new Label();             // USB and radio link
        public Label label2 = new Label();             // signal strength
        public Label label3 = new Label();             // MPG mode
        public Label label4 = new Label();             // last error of Loop_in_main
        public Label label5 = new Label();             // jog axis and speed choice
        public Label label20 = new Label();            // ms from Loop_in_main's stopwatch

        public PluginForm(UCCNCplugin Pluginmain)
        {
            this.Pluginmain = Pluginmain;
            Text = "UCR201 Plugin " + Pluginmain.Ver;
            Label[] cimkek = { label1, label2, label3, label5, label4, label20 };
            for (int i = 0; i < cimkek.Length; i++)
            {
                cimkek[i].SetBounds(12, 12 + i * 24, 360, 20);
                Controls.Add(cimkek[i]);
            }
            ClientSize = new System.Drawing.Size(384, 12 + cimkek.Length * 24);
        }

        public void PluginformUpdate()
        {
            DisplayData LCD = Pluginmain.LCD;
            label1.Text = "USB: " + (LCD.USBState == 1 ? "connected" : "searching") + ", radio: " + (LCD.RFconnect ? "linked" : "no link");
            label2.Text = "Signal: " + LCD.RFant + " / 1000";
            label3.Text = "MPG mode: " + new[] { "off", "continuous", "step", "THC emulation" }[MPGmode];
            label5.Text = "Jog axis: " + LCD.EncJogAxis + ", speed choice: " + LCD.MPGseb;
        }

        // Closing by hand only hides the window, so the loop and the pendant go on.
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!Bezaras && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }

        public void Closeform()
        {
            Bezaras = true;
            Close();
        }

        public int UCR201Open() { return Vezerlo.UCR201Open(); }

        public int UCR201Close() { return Vezerlo.UCR201Close(); }

        // ch: RF channel in bits 0..2, region in bit 3.
        public int UCR201Settings(byte ch)
        {
            DisplayData LCD = Pluginmain.LCD;
            return Vezerlo.UCR201Settings(LCD.LCDido, LCD.LCDido, LCD.LEDfeny, ch & 7, ch >> 3);
        }

        public int UCR201Status(ref long Keyboard, ref short MPG, ref bool RFConnect, ref int RFSignal)
        {
            int Billentyu = 0, Kerek = 0;
            int Hiba = Vezerlo.UCR201Status(ref Billentyu, ref Kerek, ref RFConnect, ref RFSignal);
            Keyboard = Billentyu;
            MPG = (short)Kerek;                        // a counter wrap stays a small delta in short
            return Hiba;
        }

        // Axis 3..5 is a slave when its slave checkbox on the host's settings page is checked:
        // Getcheckboxstate(true, 2 + axis*9), numbers 29, 38 and 47.
        public bool CheckSlave(int axis)
        {
            return axis >= 3 && axis <= 5 && Pluginmain.UC.Getcheckboxstate(true, 2 + axis * 9);
        }
    }
}
