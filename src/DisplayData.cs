/*
 * Each call to GetDisplayStatus polls myform.UCR201Status for a key bitmask, an MPG counter, a
 * link flag and a signal value. It debounces the link, turns the counter into a per-poll delta
 * (MPG) that can be gated by enable keys, and then runs KeyEvent and MPGkezeles in that order.
 * KeyEvent turns key edges in KeyKod into Callbutton calls, State changes and myform.MPGmode
 * changes. MPGkezeles turns the delta into a continuous jog speed (mode 1), whole-step relative
 * moves (mode 2), or button calls when EncJogAxis is 6 or 7. InitializeComponent must run first to
 * set UC and myform, and the previous-poll fields (KeyKodL, MPGL, RFconnectL) carry state between
 * polls.
 */
using System;

namespace Plugins
{
    public class DisplayData
    {
        public char[,] DD = new char[4, 25];
        public char[] DDI = new char[4];
        private int[] TG = new int[10];
        private char[] Txt = new char[30];
        private char[] ADS = new char[30];
        private char[] Sz = new char[20];
        private long[] KeyB = new long[9] { 1, 2, 4, 8, 16, 32, 64, 128, 256 };
        /// <summary>
        /// Ring buffer of recent MPG deltas for MPGkezeles; the write index wraps at MPGFilter or
        /// after 25, so at most slots 0 to 25 are written.
        /// </summary>
        private int[] MPGStepCount = new int[28];
        /// <summary>
        /// Turns the averaged delta into a jog percentage, e.g. an average of 4 counts gives 4*5 =
        /// 20, which GetMPGSpeed then scales and which is clipped to ±100.
        /// </summary>
        public double MPGSpeedMultiplier = 5; 


        private Plugininterface.Entry UC;
        PluginForm myform;

        public int OpenCounter;
        public int Sor;
        public byte[] Sorszam;
        /// <summary>
        /// Current key bits, bit n for key n; GetDisplayStatus forces it to 0 unless the link is up
        /// and USBState is 1, so a lost link reads as every key released.
        /// </summary>
        public long KeyKod;
        /// <summary>
        /// Latched key bits shared by KeyCheckDown and KeyCheckUp; the first of them called for a
        /// bit in a poll consumes that bit's edge, so each bit should be tested by only one of
        /// them.
        /// </summary>
        public long KeyKodL;
        /// <summary>
        /// Counter delta for the current poll, in raw counts or, in mode 2 or on axis 6 or 7, in
        /// groups of four counts.
        /// </summary>
        public short MPG;
        /// <summary>
        /// Counter value from the previous poll, the base for the next delta.
        /// </summary>
        public short MPGL;
        public bool PLoad;
        /// <summary>
        /// Set to 0 to 3 by KeyEvent; several keys act only while it is 0.
        /// </summary>
        public int State;
        public int USBRXerror;
        public int USBTXerror;
        public bool RFconnect;
        /// <summary>
        /// Link state from the previous poll, used to detect connect and disconnect edges.
        /// </summary>
        private bool RFconnectL;
        public int LCDido;
        public int LEDfeny;
        public int Tizedes;
        public int MPGseb;
        public int RFant;
        public int RFCH;
        public int Region;
        public int USBState; // 0 hiba 1 mukszik 2 inicializalodik
        /// <summary>
        /// 0 passes the wheel always, 1 needs key bit 18 held, 2 needs bit 17, and any other value
        /// needs both.
        /// </summary>
        public int MPGEnableButton;
        public int F1Macro;
        public int F2Macro;
        public int F3Macro;
        public int F4Macro;
        public int F5Macro;
        /// <summary>
        /// Consecutive polls without a link; six in a row clear RFconnect.
        /// </summary>
        private int RFconnectCount;
        public int Temp1;
        public int Temp2;
        public int Temp3;
        public int Temp4;
        public int Temp5;
        public int Temp6;
        public int Temp7;
        public int Temp8;
        public int Temp9;
        public bool THCEmulation;
        private int LEncJogAxis;
        /// <summary>
        /// 0 to 5 select an axis for jogging; 6 and 7 make wheel motion call button pairs instead.
        /// </summary>
        public  int EncJogAxis;

        /// <summary>
        /// Countdown decremented once per poll; the poll on which it reads 1 calls MPGJogOff.
        /// </summary>
        public int KeyTime;
        private int MPGFilterCount;
        public int MPGFilter;
        private int Summa;
        private double MPGVel;
        private double JogVelMax;
        /// <summary>
        /// Mode 2 distance not yet issued as whole steps; the remainder carries over to later
        /// polls.
        /// </summary>
        public double MPGsumma;
        /// <summary>
        /// Sets up the variables needed to communicate with the main program
        /// This Function must be included in all plug-ins
        /// </summary>
        /// <param name="Pluginmain">Pluginmain class</param>
        public void InitializeComponent(UCCNCplugin Pluginmain)
        {
            UC = Pluginmain.UC;
            myform= Pluginmain.myform;
            for (int i = 0; i < 24; i++)
            {
                DD[0, i] = ' ';
                DD[1, i] = ' ';
                DD[2, i] = ' ';
                DD[3, i] = ' ';
            }
            DDI[0]=' ' ;
            DDI[1]=' ' ;
            DDI[2]=' ' ;
            DDI[3]=' ' ;
            Sorszam = new byte[6];
            KeyKod = 0;
            MPG = 0;
            PLoad = false;
            State = 0;
            RFconnect = false;
            MPGseb = 0;
            RFant = 0;
            USBState = 0;
        }
        /// <summary>
        /// Returns 0 to 5 for the first lit LED among 155 to 160, checked in that order, and 0 if
        /// none is lit.
        /// </summary>
        private int GetEncJogAxis()
        {
            if (UC.GetLED(155))
                return 0;
            if (UC.GetLED(156))
                return 1;
            if (UC.GetLED(157))
                return 2;
            if (UC.GetLED(158))
                return 3;
            if (UC.GetLED(159))
                return 4;
            if (UC.GetLED(160))
                return 5;
            return 0;
        }
        /// <summary>
        /// Clamps to 0..5 before calling button 220 + Axis, so axes 6 and 7 both call 225 while
        /// EncJogAxis itself keeps its value.
        /// </summary>
        private void SetEncJogAxis(int Axis)
        {
            if (Axis < 0)
                Axis = 0;
            if (Axis > 5)
            {
                Axis = 5;
            }
            UC.Callbutton(220 + Axis);
        }
        private int GetJogMode()
        {
            if (UC.GetLED(145))
                return 0;
            if (UC.GetLED(146))
                return 0;
            if (UC.GetLED(152))
                return 1;
            if (UC.GetLED(153))
                return 2;
            if (UC.GetLED(154))
                return 3;
            return 0;
        }
        /// <summary>
        /// This loop can change the settings of the USBMPGmain from the plugin. 
        /// </summary>
        public bool DisplaySetting()
        {
            // Region 0 passes the channel as is; any other region adds 8, e.g. RFCH 3 is sent as
            // 11.
            if (Region == 0)
                myform.UCR201Settings((byte)RFCH);
            else
                myform.UCR201Settings((byte)(RFCH + 8));
            PLoad = false;
            return false;
        }
        /// <summary>
        /// This loop must be included in a plugin. It is automatically called by UCCNC.
        /// </summary>
        public bool GetDisplayStatus() 
        {
            // These locals are filled by the ref arguments of UCR201Status.
            long Keyboard = 0;
            short MPGCounter = 0;
            bool RFLink = false;
            int RFrssi=0;

            // Until the form exists there is nothing to poll, so the call returns true at once.
            if (myform == null)
            {
                RFconnectL = RFconnect;
                return true;
            }
            // A nonzero status skips this poll, but stops a continuous jog, because the search that
            // follows sends no deltas to stop it. RFconnectL is still synced so that no false
            // connect or disconnect edge is seen on the next poll.
            if ((myform.UCR201Status(ref Keyboard, ref MPGCounter, ref RFLink, ref RFrssi))>0) //csomagvesztes, ideiglenesen kimaradhat
            {
                if (myform.MPGmode == 1)
                    UC.JogOnSpeed(EncJogAxis, false, 0);
                RFconnectL = RFconnect;
                return true;
            }
            // The link must be missing for six polls in a row before RFconnect drops, while one
            // good poll restores it at once.
            if (RFLink == false)
            {
                RFconnectCount++;
                if (RFconnectCount > 5)
                {
                    RFconnect = false;
                    RFconnectCount = 0;
                }
            }
            else
            {
                RFconnect = true;
                RFconnectCount = 0;
            }
            if (USBState == 1)
            {
                // Maps the signal to 0..1000, e.g. 60 gives (60-36)*23 = 552 and 80 gives 1012,
                // clipped to 1000; without USBState 1 a fixed 500 is shown.
                RFrssi = (RFrssi - 36) * 23;
                if (RFrssi > 1000)
                    RFant = 1000;
                else if (RFrssi < 0)
                    RFant = 0;
                else
                    RFant = RFrssi;
            }
            else
                RFant = 500;

            if ((RFconnect == true) && (USBState == 1))
                KeyKod = Keyboard;
            else
                KeyKod = 0;

            // Rounds the counter to the nearest multiple of 4 by adding 2 and clearing the low two
            // bits, e.g. 13 gives 12 and 14 gives 16, so the division at the end yields whole
            // groups of four.
            if ((myform.MPGmode == 2) || (EncJogAxis == 6) || (EncJogAxis == 7))
            {
                MPGCounter+=2;
                MPGCounter = (short)(MPGCounter>>2);
                MPGCounter = (short)(MPGCounter<<2);
            }
            // On a new link the base is taken from the current counter, so the first delta is 0
            // and not the whole counter value.
            if (!RFconnectL && RFconnect)
            {
                MPGL = MPGCounter;
            }

            if (RFconnect)
            {
                if (MPGEnableButton == 0)
                {
                    // The cast back to short keeps the delta right across counter wrap, e.g. 32767
                    // to -32768 gives (short)(-65535) = 1.
                    MPG = (short)(MPGCounter - MPGL);
                    MPGL = MPGCounter;
                }
                else if (MPGEnableButton == 1)
                {
                    // 2 << 17 is bit 18. When the gate is closed, MPGL still follows the counter,
                    // so wheel motion while the key is released is discarded and not replayed
                    // later.
                    if ((KeyKod & (2 << 17)) > 0)
                    {
                        MPG = (short)(MPGCounter - MPGL);
                        MPGL = MPGCounter;
                    }
                    else
                    {
                        MPG = 0;
                        MPGL = MPGCounter;
                    }
                }
                else if (MPGEnableButton == 2)
                {
                    if ((KeyKod & (2 << 16)) > 0)
                    {
                        MPG = (short)(MPGCounter - MPGL);
                        MPGL = MPGCounter;
                    }
                    else
                    {
                        MPG = 0;
                        MPGL = MPGCounter;
                    }
                }
                else
                {
                    if (((KeyKod & (2 << 17)) > 0) && ((KeyKod & (2 << 16)) > 0))
                    {
                        MPG = (short)(MPGCounter - MPGL);
                        MPGL = MPGCounter;
                    }
                    else
                    {
                        MPG = 0;
                        MPGL = MPGCounter;
                    }
                }
            }
            else
            {
                // With no link the base is zeroed; the connect edge above sets it again before any
                // delta is used.
                MPG = 0;
                MPGL = 0;
            }


            // Both counters are multiples of 4 here, so this integer division is exact.
            if ((myform.MPGmode == 2) || (EncJogAxis == 6) || (EncJogAxis == 7))
                MPG /= 4;

            // KeyEvent runs first so that axis and mode changes from this poll's keys apply to the
            // wheel motion below.
            KeyEvent();

            MPGkezeles();
            // Updated last because MPGkezeles compares RFconnectL with RFconnect to spot a lost
            // link.
            RFconnectL = RFconnect;

            return false;
        }
        private void MPGkezeles()
        {
            if (myform.MPGmode == 1)
            {
                // On the poll where the link drops, the running jog on the current axis is
                // stopped.
                if (RFconnectL == true && RFconnect == false)
                {
                    UC.JogOnSpeed(EncJogAxis, false, 0);
                }
                else
                {
                    bool irany = false;
                    int i = 0;
                    // The newest delta replaces the oldest slot; with MPGFilter 0 or 1 the index
                    // is always 0, which is why slot 0 alone is used below.
                    MPGFilterCount++;
                    if ((MPGFilterCount >= MPGFilter) || (MPGFilterCount > 25))
                        MPGFilterCount = 0;

                    MPGStepCount[MPGFilterCount] = MPG;
                    if (MPGFilter > 1)
                    {
                        Summa = 0;
                        for (i = 0; i < MPGFilter; i++)
                        {
                            Summa += MPGStepCount[i];
                        }
                        // Mean over MPGFilter slots, e.g. deltas 4, 2 and 0 with MPGFilter 3 give
                        // 2.
                        MPGVel = (double)Summa / MPGFilter;
                    }
                    else
                        MPGVel = MPGStepCount[0];

                    // E.g. an average of 3 with multiplier 5 and MPGseb 1 (speed 10) gives
                    // 3*5*10/100 = 1.5; a negative result sets the direction flag and passes its
                    // magnitude.
                    JogVelMax = MPGVel * MPGSpeedMultiplier;
                    JogVelMax = JogVelMax * GetMPGSpeed() / 100;
                    if (JogVelMax > 100)
                        JogVelMax = 100;
                    if (JogVelMax < -100)
                        JogVelMax = -100;
                    if (JogVelMax < 0)
                    {
                        JogVelMax = Math.Abs(JogVelMax);
                        irany = true;
                    }
                    UC.JogOnSpeed(EncJogAxis,irany, JogVelMax);
                }
            }
            if (myform.MPGmode == 2)
            {
                // Adds detents times the step size from the lit step LED; with no step LED lit the
                // step is 0 and nothing accumulates.
                MPGsumma += MPG * GetMPGStep();
                MPG = 0;
                // Only once at least one axis step is pending is anything issued; the rest stays
                // in MPGsumma.
                if (Math.Abs(MPGsumma) >= GetAxisStepPer(EncJogAxis))
                {
                    double Temp = 0;
                    if (MPGsumma > 0)
                    {
                        // Rounds to whole steps, with ±0.5 because the short cast truncates toward
                        // zero; e.g. a summa of 0.01 and an axis step of 0.001 give 10.5, so 10
                        // steps, and the remainder near 0 stays.
                        Temp = MPGsumma / GetAxisStepPer(EncJogAxis) + 0.5 ;
                    }
                    else
                    {
                        Temp = MPGsumma / GetAxisStepPer(EncJogAxis) - 0.5;
                    }
                    MPG = (short)Temp;
                    MPGsumma -= MPG * GetAxisStepPer(EncJogAxis);
                }
                if (MPG > 0)
                {
                    UC.AddLinearMoveRel(EncJogAxis, GetAxisStepPer(EncJogAxis), Math.Abs(MPG), GetMPGSpeed(), false);
                }
                if (MPG < 0)
                {
                    UC.AddLinearMoveRel(EncJogAxis, GetAxisStepPer(EncJogAxis), Math.Abs(MPG), GetMPGSpeed(), true);
                }
            }
            // One button call per poll, whatever the size of the delta; 133 for negative and 132
            // for positive motion.
            if (EncJogAxis == 6)
            {
                if (MPG < 0)
                    UC.Callbutton(133);
                if (MPG > 0)
                    UC.Callbutton(132);
            }

            if (EncJogAxis == 7)
            {
                if (MPG < 0)
                    UC.Callbutton(135);
                if (MPG > 0)
                    UC.Callbutton(134);
            }
        }

        /// <summary>
        /// Clamps to 0..5 and reads field 8 + 15*Axis, e.g. field 38 for axis 2, returning its
        /// reciprocal.
        /// </summary>
        private double GetAxisStepPer(int Axis)
        {
            if (Axis < 0)
                Axis = 0;
            if (Axis > 5)
            {
                Axis = 5;
            }
            Axis = 8 + Axis * 15;
            return 1 / UC.Getfielddouble(true, Axis);
        }
        /// <summary>
        /// MPGseb 0, 1 and 2 give 100, 10 and 1; 3, the last value key 11 cycles to, reads field
        /// 913.
        /// </summary>
        private double GetMPGSpeed()
        {
            if (MPGseb == 0)
                return 100;
            else if (MPGseb == 1)
                return 10;
            else if (MPGseb == 2)
                return 1;
            else
                return UC.Getfielddouble(false, 913);
        }
        /// <summary>
        /// Step LEDs 148 to 151 map to 0.001, 0.01, 0.1 and 1, checked in that order.
        /// </summary>
        private double GetMPGStep()
        {
            if (UC.GetLED(148))
                return 0.001;
            else
            if (UC.GetLED(149))
                return 0.01;
            else
            if (UC.GetLED(150))
                return 0.1;
            else
            if (UC.GetLED(151))
                return 1;
            else
                return 0;
        }
        /// <summary>
        /// Ez intézi a kulcsok kiértékelését
        /// </summary>
        private void KeyEvent()
        {
            // LED 236, or KeyTime reaching 1, stops the wheel jog; KeyTime then counts down and
            // stays at 0.
            if ((KeyTime == 1) || (UC.GetLED(236)))
            {
                UC.MPGJogOff(0);
            }
            if (KeyTime != 0)
                KeyTime--;

            // Key 5 picks one of three branches in order: LED 18 lit resets MPGmode and sets State
            // 1, LED 217 lit while State is 2 sets State 1, and otherwise State becomes 2.
            if (KeyCheckDown(5))
            {
                if (UC.GetLED(18))
                {
                    myform.MPGmode = 0;                    
                    State = 1;
                    UC.Callbutton(128);
                }
                else if (UC.GetLED(217) && (State == 2))
                {
                    State = 1;
                    UC.Callbutton(524);
                }
                else
                {
                    State = 2;
                    UC.Callbutton(523);
                }
            }
            if (KeyCheckDown(6))
            {
                if (UC.GetLED(54))
                {
                    UC.Callbutton(130);
                    State = 0;
                }
                else if (UC.GetLED(18))
                {
                    UC.Callbutton(127);
                    State = 0;
                }
                else
                    UC.Callbutton(130);


            }
            // Acts on release of bit 19, the same key whose held level is handled just below, so
            // holding it calls 512 and releasing it calls 513 and 130.
            if (KeyCheckUp(19))
            {
                if (UC.GetLED(25))
                {
                    UC.Callbutton(513);
                    UC.Callbutton(130);
                    State = 0;
                }

            }


            // 2 << 18 is bit 19, tested as a level and not an edge, so this runs on every poll
            // while the key is held.
            if ((KeyKod & (2 << 18)) > 0)
            {
                if (UC.GetLED(25) == false)
                {
                    UC.Callbutton(512);
                }
                State = 3;
            }

            if (KeyCheckDown(8))
            {
                UC.Callbutton(114);
            }
            // Calls 100 + n for each lit LED 155 + n, only in State 0 with a nonzero mode.
            if (KeyCheckDown(14))
            {
                if (State == 0)
                {
                    if (myform.MPGmode != 0)
                    {
                        if (UC.GetLED(155))
                            UC.Callbutton(100);
                        if (UC.GetLED(156))
                            UC.Callbutton(101);
                        if (UC.GetLED(157))
                            UC.Callbutton(102);
                        if (UC.GetLED(158))
                            UC.Callbutton(103);
                        if (UC.GetLED(159))
                            UC.Callbutton(104);
                        if (UC.GetLED(160))
                            UC.Callbutton(105);
                    }
                }
            }
 
            //select mpg axis
            if (KeyCheckDown(9))
            {
                if (myform.MPGmode != 0)
                {
                    // Stops any jog on the old axis before the axis is changed.
                    UC.JogOnSpeed(EncJogAxis, false, 0);
                    if (EncJogAxis < 7)
                        EncJogAxis++;
                    else
                        EncJogAxis = 0;
                    // These checks run in order, so several disabled axes in a row are skipped in
                    // one press, e.g. from 1 with axes 2 and 3 disabled the result is 4; axes 3 to
                    // 5 are also skipped when CheckSlave is true.
                    if ((EncJogAxis == 0) && (UC.Getcheckboxstate(true, 1 + EncJogAxis * 9) == false))
                        EncJogAxis++;
                    if ((EncJogAxis == 1) && (UC.Getcheckboxstate(true, 1 + EncJogAxis * 9) == false))
                        EncJogAxis++;
                    if ((EncJogAxis == 2) && (UC.Getcheckboxstate(true, 1 + EncJogAxis * 9) == false))
                        EncJogAxis++;
                    if ((EncJogAxis == 3) && (myform.CheckSlave(EncJogAxis) || (UC.Getcheckboxstate(true, 1 + EncJogAxis * 9) == false)))
                        EncJogAxis++;
                    if ((EncJogAxis == 4) && (myform.CheckSlave(EncJogAxis) || (UC.Getcheckboxstate(true, 1 + EncJogAxis * 9) == false)))
                        EncJogAxis++;
                    if ((EncJogAxis == 5) && (myform.CheckSlave(EncJogAxis) || (UC.Getcheckboxstate(true, 1 + EncJogAxis * 9) == false)))
                        EncJogAxis++;
                    SetEncJogAxis(EncJogAxis);
                }
                else
                {
                    // In mode 0 only 6, 7 and 0 are cycled: 7 goes to 0, 6 goes to 7, and any
                    // other axis goes to 6.
                    if (EncJogAxis == 7)
                        EncJogAxis = 0;
                    else if (EncJogAxis != 6)
                        EncJogAxis = 6;
                    else EncJogAxis = 7;
                    SetEncJogAxis(EncJogAxis);
                }
            }
            if (KeyCheckDown(10))
            {
                if (State == 0)
                {
                    if (THCEmulation)
                    {
                        // Cycles the mode 0, 1, 2 (and 3 with THCEmulation) and back to 0; on the
                        // way to 0 the lit axis is saved, and it is restored when mode 1 is
                        // entered again.
                        if (myform.MPGmode >= 3)
                        {
                            LEncJogAxis = GetEncJogAxis();
                            myform.MPGmode = 0;
                        }
                        else
                            myform.MPGmode += 1;
                    }
                    else
                    {
                        if (myform.MPGmode >= 2)
                        {
                            LEncJogAxis = GetEncJogAxis();
                            myform.MPGmode = 0;
                        }
                        else
                            myform.MPGmode += 1;
                    }
                    if (myform.MPGmode == 0)
                    {
                        UC.Callbutton(161);
                    }
                    if (myform.MPGmode == 1)
                    {
                        SetEncJogAxis(LEncJogAxis);
                        UC.Callbutton(226);
                    }
                    if (myform.MPGmode == 2)
                    {
                        UC.Callbutton(228);
                    }
                    if (myform.MPGmode == 3)
                    {
                    }
                }
                else
                {
                    // Outside State 0, the key only toggles between modes 0 and 3, and only with
                    // THCEmulation on.
                    if (THCEmulation)
                    {
                        if (myform.MPGmode == 0)
                            myform.MPGmode = 3;
                        else myform.MPGmode = 0;
                    }
                }
            }
            //set MPG
            if (KeyCheckDown(11))
            {
                if (State == 0)
                {
                    if (myform.MPGmode == 1)
                    {
                        MPGseb++;
                        if (MPGseb > 3)
                            MPGseb = 0;
                    }
                    else if (myform.MPGmode == 2)
                    {                        
                        // The button is chosen by which step LED is lit; with none lit it falls
                        // back to 241, the same as LED 151.
                        if (UC.GetLED(148))
                            UC.Callbutton(164);
                        else if (UC.GetLED(149))
                            UC.Callbutton(165);
                        else if (UC.GetLED(150))
                            UC.Callbutton(166);
                        else if (UC.GetLED(151))
                            UC.Callbutton(241);
                        else
                            UC.Callbutton(241);
                    }
                }
            }
            //USER BUTTONS
            if (KeyCheckDown(0))
            {
                // A macro number of 0 or less, or int.MaxValue, calls nothing.
                if ((F1Macro > 0) && (F1Macro < int.MaxValue))
                    UC.Callbutton(F1Macro);
            }
            if (KeyCheckDown(1))
            {
                if ((F2Macro > 0) && (F2Macro < int.MaxValue))
                    UC.Callbutton(F2Macro);
            }
            if (KeyCheckDown(2))
            {
                if ((F3Macro > 0) && (F3Macro < int.MaxValue))
                    UC.Callbutton(F3Macro);
            }
            if (KeyCheckDown(3))
            {
                if ((F4Macro > 0) && (F4Macro < int.MaxValue))
                    UC.Callbutton(F4Macro);
            }
            if (KeyCheckDown(4))
            {
                if ((F5Macro > 0) && (F5Macro < int.MaxValue))
                    UC.Callbutton(F5Macro);
            }


            if ((KeyCheckDown(7)) && (State == 0))
                UC.Code("G0 Z" + UC.Getfield(true, 225));
            if ((KeyCheckDown(12)))
                UC.Callbutton(197);
            if ((KeyCheckDown(13)) && (State == 0))
                UC.Callbutton(113);
            if ((KeyCheckDown(15)) && (State == 0))
                UC.Callbutton(196);
            if ((KeyCheckDown(16))&&(State == 0))
                UC.Callbutton(131);
        } //Function KeyEvent

        /// <summary>
        /// Ez intézi a lenyomott kulcsok kiértékelését
        /// </summary>
        private bool KeyCheckDown(int Nyg)
        {
            // Returns true only on the poll where the bit goes from 0 to 1; e.g. a held key gives
            // true once, then false until it is released and pressed again. Bits above 19 always
            // give false.
            bool Temp = false;
            if (Nyg > 19)
                return Temp;
            if (((KeyKod & (1L << Nyg)) > 0) && ((KeyKodL & (1L << Nyg)) == 0))
            {
                Temp = true;
                KeyKodL |= 1L << Nyg;
            }
                
            if (((KeyKod & (1L << Nyg)) == 0) && ((KeyKodL & (1L << Nyg)) > 0))
            {
                KeyKodL &= ~(1L << Nyg);
            }

            return Temp;
        }
        private bool KeyCheckUp(int Nyg)
        {
            // The mirror of KeyCheckDown: the latch is set on press and true is returned once, on
            // the poll where the bit returns to 0.
            bool Temp = false;
            if (Nyg > 19)
                return Temp;
            if (((KeyKod & (1L << Nyg)) > 0) && ((KeyKodL & (1L << Nyg)) == 0))
            {
                KeyKodL |= 1L << Nyg;
            }

            if (((KeyKod & (1L << Nyg)) == 0) && ((KeyKodL & (1L << Nyg)) > 0))
            {
                Temp = true;
                KeyKodL &= ~(1L << Nyg);
            }

            return Temp;
        }

    }
}
