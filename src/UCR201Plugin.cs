/*
 * Connects a USB pendant with an LCD to the host CNC program as a plugin. UCR201 passes display,
 * status and connection calls straight to Dongle.Current. UCCNCplugin handles the host's events:
 * Init_event builds the shared DisplayData and the form and loads the stored settings. Loop_event
 * moves each host tick onto the form's thread, where Loop_in_main steps a small connection state
 * machine and refreshes the form. Button presses reset or select jog state in DisplayData, and
 * Shutdown_event saves the settings back to the host's key store.
 */
using System;
using System.Windows.Forms;
using Plugininterface;
using System.Threading;
using System.Globalization;
using Pendant;


namespace Plugins
{   
    /// <summary>
    /// Thin wrappers that forward each call to Dongle.Current and return its int result unchanged;
    /// Status fills the four ref arguments through the same call.
    /// </summary>
    public class UCR201
    {        
        //Funkciók Fejlesztőknek




//LCD beállítása,    
        public int UCR201Settings(int LEDTime, int LCDTime, int LCDBrightness, int RFCh,int Region)
    {return Dongle.Current.Settings(LEDTime, LCDTime, LCDBrightness, RFCh, Region);}
    
//Sor kiirataasa lépasa LCD,       
        public int UCR201Display(int Line, char[] Txt, int InvStart, int InvStop)
    {return Dongle.Current.Display(Line, Txt, InvStart, InvStop);}
//Csatlakozás LCD
        public int UCR201Open()
    {return Dongle.Current.Open();} 
//Lecsatlakozás LCD-ről
        public int UCR201Close()
    {return Dongle.Current.Close();}   
//LCD állapot                        
        public int UCR201Status(ref int Keyboard, ref int MPG, ref bool RFConnect, ref int RFSignal)
    {return Dongle.Current.Status(ref Keyboard, ref MPG, ref RFConnect, ref RFSignal);}
    
    }


public class UCCNCplugin
    {
        /// <summary>
        /// Host entry object, set in Init_event and used for key storage and check box queries.
        /// </summary>
        public Plugininterface.Entry UC;
        /// <summary>
        /// State shared by the loop, the button handler and the settings code; it must exist before
        /// LoadParam writes into it.
        /// </summary>
        public DisplayData LCD;
        public PluginForm myform;
        /// <summary>
        /// While true, Loop_in_main returns right after starting the stopwatch, so no state machine
        /// step or form update runs.
        /// </summary>
        public bool loopstop = true;
        /// <summary>
        /// True only while a Loop_in_main pass is past the loopstop check; it is cleared at the end
        /// even after an exception, because the catch swallows it.
        /// </summary>
        public bool loopworking = false;

        private bool firstrun = true;

        public bool fr = true;
        /// <summary>
        /// Result of the form's UCR201Open on the last attempt; nonzero makes the search start
        /// over.
        /// </summary>
        public int Hiba;
        public string Ver = "Beta 1.2";
        System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();      //sebességméréshez, plugin idejének érzékeléséhez
        /// <summary>
        /// Cumulative stopwatch milliseconds seen on the previous measured pass, used to derive the
        /// per-pass delta.
        /// </summary>
        int Tlast;

        /// <summary>
        /// Sets en-US culture on the constructing thread, so Convert and ToString calls on that
        /// thread, such as SpeedMultiplier in LoadParam and SaveParam, use a period as the decimal
        /// separator.
        /// </summary>
        public UCCNCplugin()
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US", false);
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US", false);
        }

        //Plugin létrehozás        
        public void Init_event(Plugininterface.Entry UC)
        {
            // The order matters: LCD is created before LoadParam fills its fields, and the form is
            // built before LCD.InitializeComponent receives this plugin. PLoad makes the first
            // state 1 pass resend the display settings.
            this.UC = UC;                                   //megkapjuk az UCcontrol objektumat
            LCD = new DisplayData();
            LoadParam();
            myform = new PluginForm(this);                  //megkapjuk a form-ot
            LCD.InitializeComponent(this);                  // Pluginform forditása
            loopstop = false;
            LCD.PLoad = true;
        }

        //general information        
        public Entry.Pluginproperties Getproperties_event(Plugininterface.Entry.Pluginproperties Properties)
        {
            Properties.author = "ValbeFen Kft.";
            Properties.pluginname = "UCR201 Plugin";
            // Reports the Ver field, so changing Ver changes the version the host shows.
            Properties.pluginversion = Ver;      
            return Properties;
        }

        //click event on the configure button on the plugin dialog box
        public void Configure_event()
        {
                Showup_event();
        }


        //UCCNC program elindítása utáni event
        public void Startup_event()
        {
            // A disposed Form cannot be shown again, so a closed form is replaced by a new
            // instance before Show.
            if (myform.IsDisposed)
            {
                myform = new PluginForm(this);
            }
            Thread.Sleep(20);
            loopstop = false;
            myform.Show();
            loopstop = false;
        }

        //pluginok betöltése után kattintás event a plugin nevére
        public void Showup_event()
        {
            if (myform.IsDisposed)
            {
                myform = new PluginForm(this);
            }
            loopstop = false;
            myform.Show();
            if (!myform.Visible)
            {
                myform.Visible = true;
            }
            myform.BringToFront();
            // Requests that the next state 1 pass resend the display settings to the device.
            LCD.PLoad = true;

        }

        //Closing UCCNC event
        public void Shutdown_event()
        {
            // Settings are saved before the form closes; any exception from Closeform is ignored,
            // so shutdown goes on.
            SaveParam();
            try { myform.Closeform(); }
            catch (Exception) { }  
        }


        //Ez a plugin framerate-jéhez kötött folyamat,Ha szükséges rendszeresen végrehajtajuk
        public void Loop_event()
        {
            if (myform != null)
            {
                // Invoke is synchronous: the host's calling thread waits until Loop_in_main has
                // finished on the form's UI thread, so every pass touches form controls from that
                // thread.
                if (!(myform.IsDisposed)) { myform.Invoke((MethodInvoker)delegate 
                    {
                        Loop_in_main();
                    });}
            }
        }


        public void Loop_in_main()
        {
            //Itt van helyünk szabadon a loopban, amit az application.events alatt nem lehetne, fő loooptól független még képernyő sem vagyunk;
            Thread.CurrentThread.Priority = ThreadPriority.Highest;
            // The stopwatch is never reset, so it accumulates time across passes; the delta is
            // worked out at the end of the pass.
            sw.Start();

            if (loopstop) { return; }


            loopworking = true;
            if (myform != null)
            {
                if (!(myform.IsDisposed))
                {
                    
                    try
                    {


                        // On the first pass the state machine is forced into the search state with
                        // a zeroed counter, whatever DisplayData held before.
                        if (firstrun)
                        {
                            firstrun = false;
                            LCD.USBState = 0;
                            LCD.OpenCounter = 0;
                        }

                        switch (LCD.USBState)
                        {
                            // Search state counts one per pass. At count 10 it sends the display
                            // settings, at 12 it tries to open the device, and from 14 it checks
                            // the status. Example: an open that returns 3 at count 12 closes the
                            // device and resets the counter to 0, so another ten passes follow
                            // before the settings are sent again.
                            case 0:                                                     //USB keresés
                                {
                                LCD.OpenCounter++;
                                    if (LCD.OpenCounter == 10)
                                    {
                                        LCD.DisplaySetting();
                                    }
                                    else if (LCD.OpenCounter == 12)
                                    {
                                        Hiba=myform.UCR201Open();
                                        if (Hiba!=0)
                                        { myform.UCR201Close(); LCD.USBState = 0; LCD.OpenCounter = 0; }
                                    }
                                    else if (LCD.OpenCounter >= 14)      //1.4 mp-ig
                                    {
                                       // A true status sends the machine back to state 0 with a
                                       // zeroed counter, and a false one moves it to state 1; in
                                       // both cases the counter restarts from 0.
                                       if (LCD.GetDisplayStatus())      //Van LCD
                                       { LCD.USBState = 0; LCD.OpenCounter = 0; }
                                       else                             //LCD NINCS
                                       { LCD.USBState = 1; LCD.OpenCounter = 0; }
                                    }
                                    break;
                                }
                           case 1:                                               //állapotfigyelés                                
                                {
                                    // Monitoring state resends the settings once after each PLoad
                                    // request, then drops back to searching when GetDisplayStatus
                                    // returns true.
                                    if (LCD.PLoad) { LCD.DisplaySetting(); LCD.PLoad = false; }
                                    if (LCD.GetDisplayStatus()) { LCD.USBState = 0; LCD.OpenCounter = 0; }
                                    break;
                                }
                            case 2:                                                  // erőforrás foglalás
                                {
                                    break;
                                }
                            case 3:                                                  //Kivetelek
                                {
                                    break;
                                }
                        }
                        // Copies the state reached in this pass into LCD.Temp1.
                        LCD.Temp1 = LCD.USBState;

                        //form1 frissítése              
                        if (myform != null)
                        {
                            if (!(myform.IsDisposed))
                            {
                                myform.PluginformUpdate();
                            }
                        }



                        sw.Stop();
                        // Subtracting the previous cumulative total gives the time added since the
                        // last measured pass. Example: totals of 120 then 135 ms show 15 in
                        // label20, and 135 is kept for the next pass.
                        int Tmost = (int)sw.ElapsedMilliseconds;
                        Tlast = Tmost - Tlast;
                        myform.label20.Text = Tlast.ToString();
                        Tlast = Tmost;
                    }


                    catch (Exception err)
                        {
                            if (myform != null)
                            {
                                if (!(myform.IsDisposed))
                                {
                                    // Any exception in the pass is shown as text in label4 instead
                                    // of reaching the host; the rest of that pass, including the
                                    // timing update, is skipped.
                                    myform.label4.Text = err.Message;
                                }
                            }
                    }
                }  
            }
            loopworking = false;
        }


        //gombnyomás eventre
        //A buttonnumber a konfiguráció alapján változhat érdemes a formban a definiált konstansokat használni
        public void Buttonpress_event(int buttonnumber, bool onscreen)
        {
            // Each of these thirteen button codes sets LCD.KeyTime to 3 and clears the accumulated
            // MPG count.
            if (buttonnumber == 226 ||              //Anyak kiválasztása
                buttonnumber == 227 ||
                buttonnumber == 228 ||
                buttonnumber == 220 ||
                buttonnumber == 221 ||
                buttonnumber == 222 ||
                buttonnumber == 223 ||
                buttonnumber == 224 ||
                buttonnumber == 225 || 
                buttonnumber == 159 || 
                buttonnumber == 160 ||
                buttonnumber == 167 ||
                buttonnumber == 168)
            {
                LCD.KeyTime = 3;
                LCD.MPGsumma = 0;
            }
            
            // Codes 100 to 105 clear only the accumulated MPG count and leave KeyTime unchanged.
            if (buttonnumber == 100 ||          //MPG kiválasztások
                buttonnumber == 101 ||
                buttonnumber == 102 || 
                buttonnumber == 103 || 
                buttonnumber == 104 || 
                buttonnumber == 105)
            {
                  LCD.MPGsumma = 0;
            }



            // Codes 220 to 225 select encoder jog axes 0 to 5, each only when the host reports
            // check box 1, 10, 19, 28, 37 or 46 true (a step of 9). A code whose check box is
            // false leaves EncJogAxis unchanged, even though the reset above still happened.
            if (buttonnumber == 220 && UC.Getcheckboxstate(true, 1))  //kiválasztás funkcionális lebonyolítása
            {LCD.EncJogAxis = 0;}
            if (buttonnumber == 221 && UC.Getcheckboxstate(true, 10)) 
            {LCD.EncJogAxis = 1;}
            if (buttonnumber == 222 && UC.Getcheckboxstate(true, 19))
            { LCD.EncJogAxis = 2; }
            if (buttonnumber == 223 && UC.Getcheckboxstate(true, 28))
            { LCD.EncJogAxis = 3; }
            if (buttonnumber == 224 && UC.Getcheckboxstate(true, 37))
            { LCD.EncJogAxis = 4; }
            if (buttonnumber == 225 && UC.Getcheckboxstate(true, 46))
            { LCD.EncJogAxis = 5; }
        }





        //Plugin beállítások olvasása fájlból
        public void LoadParam()
        {
            string lekerdezes;



           // Every value is read as a string from the "UCR201" section and converted; text that
           // isn't a valid number throws FormatException, which LoadParam does not catch.
           lekerdezes = UC.Readkey("UCR201", "PowerTime", "1");
            LCD.LCDido = Convert.ToInt32(lekerdezes);


            lekerdezes = UC.Readkey("UCR201", "BackgroundBrightness", "10");
            LCD.LEDfeny = Convert.ToInt32(lekerdezes);
            
            
            lekerdezes = UC.Readkey("UCR201", "NumberOfDecimalPlace", "2");
            LCD.Tizedes = Convert.ToInt32(lekerdezes);


            lekerdezes = UC.Readkey("UCR201", "RFChannel", "0");
            LCD.RFCH = Convert.ToInt32(lekerdezes);


            lekerdezes = UC.Readkey("UCR201", "Region", "0");
            LCD.Region = Convert.ToInt32(lekerdezes);

            lekerdezes = UC.Readkey("UCR201", "Filter", "5");
            LCD.MPGFilter = Convert.ToInt32(lekerdezes);

            lekerdezes = UC.Readkey("UCR201", "SpeedMultiplier", "20");
            LCD.MPGSpeedMultiplier = Convert.ToDouble(lekerdezes);

            lekerdezes = UC.Readkey("UCR201", "MPGEnableButton", "0");
            LCD.MPGEnableButton = Convert.ToInt32(lekerdezes);


            lekerdezes = UC.Readkey("UCR201", "F1Macro", "0");
            LCD.F1Macro = Convert.ToInt32(lekerdezes);

            lekerdezes = UC.Readkey("UCR201", "F2Macro", "0");
            LCD.F2Macro = Convert.ToInt32(lekerdezes);

            lekerdezes = UC.Readkey("UCR201", "F3Macro", "0");
            LCD.F3Macro = Convert.ToInt32(lekerdezes);

            lekerdezes = UC.Readkey("UCR201", "F4Macro", "0");
            LCD.F4Macro = Convert.ToInt32(lekerdezes);

            lekerdezes = UC.Readkey("UCR201", "F5Macro", "0");
            LCD.F5Macro = Convert.ToInt32(lekerdezes);


            //korlátozás:
            if (LCD.LCDido < 0) { LCD.LCDido=0; }
            // Clamps PowerTime to 0..23; for example a stored 30 becomes 23 and -2 becomes 0.
            if (LCD.LCDido > 23) { LCD.LCDido = 23; }

            if (LCD.LEDfeny < 0) { LCD.LEDfeny = 0; }
            // Background brightness is kept in 0..10.
            if (LCD.LEDfeny > 10) { LCD.LEDfeny = 10; }

            if (LCD.Tizedes < 0) { LCD.Tizedes = 0; }
            // Decimal places are kept in 0..4.
            if (LCD.Tizedes > 4) { LCD.Tizedes = 4; }

            if (LCD.RFCH < 0) { LCD.RFCH = 0; }
            // RF channel is kept in 0..7.
            if (LCD.RFCH > 7) { LCD.RFCH = 7; }

            if (LCD.Region < 0) { LCD.Region = 0; }
            // Region is kept at 0 or 1.
            if (LCD.Region > 1) { LCD.Region = 1; }

            if (LCD.MPGFilter < 0) { LCD.MPGFilter = 0; }
            // MPG filter is kept in 0..25.
            if (LCD.MPGFilter > 25) { LCD.MPGFilter = 25; }

            // The speed multiplier is kept between 0.001 and 10000, so it is never zero or
            // negative.
            if (LCD.MPGSpeedMultiplier < 0.001) { LCD.MPGSpeedMultiplier = 0.001; }
            if (LCD.MPGSpeedMultiplier > 10000) { LCD.MPGSpeedMultiplier = 10000; }

            // MPG enable button is kept in 0..3.
            if (LCD.MPGEnableButton > 3) { LCD.MPGEnableButton = 3; }
            if (LCD.MPGEnableButton < 0) { LCD.MPGEnableButton = 0; }



            // Macro numbers are only kept non-negative; they have no upper limit.
            if (LCD.F1Macro < 0) { LCD.F1Macro = 0; }
            if (LCD.F2Macro < 0) { LCD.F2Macro = 0; }
            if (LCD.F3Macro < 0) { LCD.F3Macro = 0; }
            if (LCD.F4Macro < 0) { LCD.F4Macro = 0; }
            if (LCD.F5Macro < 0) { LCD.F5Macro = 0; }


        }

        /// <summary>
        /// Writes the current DisplayData values under the same keys LoadParam reads. The values
        /// are written as they stand, so anything changed since loading is stored without clamping.
        /// </summary>
        public void SaveParam()
       {
           string lekerdezes;

            lekerdezes = LCD.LCDido.ToString();
            UC.Writekey("UCR201", "PowerTime", lekerdezes);

            lekerdezes = LCD.LEDfeny.ToString();
            UC.Writekey("UCR201", "BackgroundBrightness", lekerdezes);


            lekerdezes = LCD.Tizedes.ToString();
            UC.Writekey("UCR201", "NumberOfDecimalPlace", lekerdezes);


            lekerdezes = LCD.RFCH.ToString();
            UC.Writekey("UCR201", "RFChannel", lekerdezes);


            lekerdezes = LCD.Region.ToString();
            UC.Writekey("UCR201", "Region", lekerdezes);



            lekerdezes = LCD.MPGFilter.ToString();
            UC.Writekey("UCR201", "Filter", lekerdezes);

            lekerdezes = LCD.MPGSpeedMultiplier.ToString();
            UC.Writekey("UCR201", "SpeedMultiplier", lekerdezes);


            lekerdezes = LCD.MPGEnableButton.ToString();
            UC.Writekey("UCR201", "MPGEnableButton", lekerdezes);



            lekerdezes = LCD.F1Macro.ToString();
            UC.Writekey("UCR201", "F1Macro", lekerdezes);

            lekerdezes = LCD.F2Macro.ToString();
            UC.Writekey("UCR201", "F2Macro", lekerdezes);

            lekerdezes = LCD.F3Macro.ToString();
            UC.Writekey("UCR201", "F3Macro", lekerdezes);

            lekerdezes = LCD.F4Macro.ToString();
            UC.Writekey("UCR201", "F4Macro", lekerdezes);

            lekerdezes = LCD.F5Macro.ToString();
            UC.Writekey("UCR201", "F5Macro", lekerdezes);

          
        }




    }
}
