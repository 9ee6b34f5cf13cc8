// Stand-in for the pendant: the USB dongle with its driver's five functions, and the radio hand
// unit with its keys, handwheel and four-line LCD. The hardware is not part of this project: its
// state is public for the loader and tests to set, and what the plug-in sends stays readable.
namespace Pendant
{
    public class Dongle
    {
        // The dongle on this machine; a test plugs in a new one.
        public static Dongle Current = new Dongle();

        public bool Plugged = true;      // the dongle is in a USB port
        public bool InReach = true;      // the hand unit is in radio reach
        public int Signal = 60;          // raw signal strength
        public int Keys;                 // bit n is set while key n is held
        public int Wheel;                // handwheel counter, 4 counts a detent

        public bool IsOpen;
        public int LEDTime, LCDTime, LCDBrightness, RFCh, Region;
        public string[] Lines = new string[4];
        public int[] InvStart = new int[4], InvStop = new int[4];

        public int Settings(int LEDTime, int LCDTime, int LCDBrightness, int RFCh, int Region)
        {
            if (!Plugged)
                return 1;
            this.LEDTime = LEDTime;
            this.LCDTime = LCDTime;
            this.LCDBrightness = LCDBrightness;
            this.RFCh = RFCh;
            this.Region = Region;
            return 0;
        }

        public int Display(int Line, char[] Txt, int InvStart, int InvStop)
        {
            if (!IsOpen || !Plugged || Line < 0 || Line > 3)
                return 1;
            Lines[Line] = new string(Txt);
            this.InvStart[Line] = InvStart;
            this.InvStop[Line] = InvStop;
            return 0;
        }

        public int Open()
        {
            if (!Plugged)
                return 1;
            IsOpen = true;
            return 0;
        }

        public int Close()
        {
            IsOpen = false;
            return 0;
        }

        public int Status(ref int Keyboard, ref int MPG, ref bool RFConnect, ref int RFSignal)
        {
            if (!IsOpen || !Plugged)
                return 1;
            Keyboard = Keys;
            MPG = Wheel;
            RFConnect = InReach;
            RFSignal = Signal;
            return 0;
        }
    }
}
