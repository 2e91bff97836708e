/*
 * Runs a tray program whose one App instance owns all shared state in static fields that other
 * windows read and write. At startup it exits if another process runs the same executable, checks
 * the installed runtime and picks German or English from the culture. It then loads the ini file
 * that sits beside the executable into those statics, prepares a per-user folder under AppData
 * holding an ini file and icon images of the programs found, builds the windows and wires the
 * timers. Moving the mouse over the tray icon shows two small menu windows and a click shows the
 * main menu; each window is hidden by its own timer. The Tag of each timer is non-null while its
 * window is shown, and the base icon image comes back only when all three Tags are null. A
 * six-hour timer saves the history and restarts the whole process.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Diagnostics;
using System.IO;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace Wpf
{
    public class App : System.Windows.Application
    {
        #region Variables and Constants

        /// <summary>
        /// Shared tray icon; its image is swapped by notifyIcon1/2, and its mouse events are wired
        /// in init only when the showatstart key is positive.
        /// </summary>
        public static System.Windows.Forms.NotifyIcon notifyIcon = new System.Windows.Forms.NotifyIcon();
        /// <summary>
        /// Set to false in OnStartup when the culture name starts with "de".
        /// </summary>
        public static bool english = true;

        /// <summary>
        /// Window whose zeit and max fields are set in init and whose PID is set in makeIt before
        /// it opens a link.
        /// </summary>
        private static Window1 linkOpen = new Window1();
        static menuhide MainMenuHide = new menuhide();
        private static menu MainMenuExit = new menu();

        public static string appName = "ClipMon";

        static IconHandler icons = new IconHandler();
        static Helper help = new Helper();
        /// <summary>
        /// dTimer hides MainMenuExit, dTimer2 hides MainMenuHide and dTimerm hides MainMenu; all
        /// three run for zeit2 milliseconds.
        /// </summary>
        public static DispatcherTimer dTimer = new DispatcherTimer();
        public static DispatcherTimer dTimer2 = new DispatcherTimer();
        public static DispatcherTimer dTimerm = new DispatcherTimer();

        /// <summary>
        /// Fires every restartTime hours and calls reRegisterClipboard, which restarts the process.
        /// </summary>
        public static DispatcherTimer mainTimer = new DispatcherTimer();
        /// <summary>
        /// Ticks once a second and calls RestartApp.
        /// </summary>
        public static DispatcherTimer restartTimer = new DispatcherTimer();

        /// <summary>
        /// Only "png", "jpg" or "bmp" survive init; any other ini value becomes "png".
        /// </summary>
        public static string bitmapFile = "png";
        /// <summary>
        /// Per-user folder: the AppData folder from Helper.GetAppPath joined with appName.
        /// </summary>
        public static string path;
        public static string lastentry = string.Empty;
        IniFile i;

        public static bool save = true;        
        public static bool error = false;
        public static bool debug = false;        
        public static bool onlyText = false;
        public static bool bitmapOpen = false;        
        public static bool withdays = false;
        public static bool boldfont = false;
        public static bool enabletel = false;
        public static string telexepath = string.Empty;
        public static string websearchurl = string.Empty;
        public static bool enableftp = false;
        public static bool enablewebsearch = false;
        public static bool enablesmartdetection = false;
        public static bool enabledirectorycreation = false;
        public static bool showtopentries = true;
        public static bool savenotclickedtext = false;

        /// <summary>
        /// These four counts keep their defaults unless the ini gives a positive number.
        /// </summary>
        public static int maxsearchlength = 10;
        public static int historyentries = 5;
        public static int topentries = 5;
        public static int nullentries = 5;

        static IniFile errorfile = null;
        static IniFile debugfile = null;

        public static string browser;
        public static string emailclient;
        public static string explorer;
        public static string bmp;

        /// <summary>
        /// Created in OnStartup only when the ini file exists; ShutDown, reRegisterClipboard and
        /// makeIt use it without a null check.
        /// </summary>
        public static history myhistory;
        public static mainmenu MainMenu;

        /// <summary>
        /// Hours between automatic restarts, used for mainTimer.
        /// </summary>
        double restartTime = 6;
        /// <summary>
        /// Milliseconds the hover and main menus stay visible; replaced by the positive
        /// times/showtime value.
        /// </summary>
        int zeit2 = 1700;

        #endregion


        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool GetCursorPos(ref System.Drawing.Point lpPoint);

        /// <summary>
        /// Every image CreateBitmap writes is JPEG encoded, whatever extension the target file has.
        /// </summary>
        private static JpegBitmapEncoder GetEnc()
        {
            return new JpegBitmapEncoder();
        }

        /// <summary>
        /// A process counts as a prior instance only when its name and its full executable path
        /// match this one, so a copy started from another folder is not found; returns null when
        /// none match.
        /// </summary>
        public static System.Diagnostics.Process PriorProcess()
        {
            System.Diagnostics.Process curr = System.Diagnostics.Process.GetCurrentProcess();
            System.Diagnostics.Process[] procs = System.Diagnostics.Process.GetProcessesByName(curr.ProcessName);
            foreach (System.Diagnostics.Process p in procs)
            {
                if ((p.Id != curr.Id) &&
                    (p.MainModule.FileName == curr.MainModule.FileName))
                    return p;
            }
            return null;
        }    

        /// <summary>
        /// Order matters: instance and runtime checks, language, then ini settings, user folder and
        /// images, then windows.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // A restart starts this process while the one it replaces is still ending, so that
            // one is given a few seconds to exit before it counts as a running instance.
            System.Diagnostics.Process prior = PriorProcess();
            if (prior != null && !prior.WaitForExit(5000))
            {
                Shutdown();
                return;
            }

            // Only the first character of the runtime version is parsed, e.g. "4.0.30319.42000"
            // gives 4.
            if ((int.Parse(System.Environment.Version.ToString().Substring(0, 1)) < 2))
            {
                Shutdown();
            }

            int m = System.Environment.OSVersion.Version.Major;

            System.Diagnostics.FileVersionInfo f = null;
            try
            {
                // Reads the version of mscoree.dll in the system folder; any failure leaves f
                // null, which is handled just below.
                f = System.Diagnostics.FileVersionInfo.GetVersionInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "mscoree.dll"));
            }
            catch (Exception)
            {
            }

            if (f == null)
            {
                System.Windows.MessageBox.Show("Please install microsoft .net framework 3.5 or newer \n\n ------------------------------------\n Clipmon is Freeware \n Fabrikam Apps \n John Doe \n info@clipmon.example");
                App.Current.Shutdown();
                return;
            }
            else if (f != null)
            {
                // A file major version below 3 is treated like a missing runtime: message and
                // exit.
                if (f.FileMajorPart < 3)
                {
                    System.Windows.MessageBox.Show("Please install microsoft .net framework 3.5 or newer \n\n ------------------------------------\n Clipmon is Freeware \n Fabrikam Apps \n John Doe \n info@clipmon.example");
                    App.Current.Shutdown();
                    return;
                }
            }

            // Compares the first two letters of the culture name, e.g. "de-DE" gives "de".
            if (System.Globalization.CultureInfo.CurrentCulture.ToString().Substring(0, 2).Equals("de"))
            {
                english = false;
            }

            path = System.IO.Path.Combine(help.GetAppPath(), appName);

            // The ini path is the executable path with its last three characters "exe" replaced by
            // "ini", e.g. app.exe becomes app.ini.
            if (System.IO.File.Exists(System.Windows.Forms.Application.ExecutablePath.Substring(0, System.Windows.Forms.Application.ExecutablePath.Length - 3) + "ini"))
            {
                i = new IniFile(System.Windows.Forms.Application.ExecutablePath.Substring(0, System.Windows.Forms.Application.ExecutablePath.Length - 3) + "ini");
                // init fills the static settings before the history and menu windows are built.
                init();
                // Creates the user folder, an empty user ini and the icon images of the programs
                // that init found.
                MakeConfig(path);

                myhistory = new history();
                MainMenu = new mainmenu();

                linkOpen.Show();
                MainMenuExit.Show();
                MainMenuHide.Show();
                MainMenu.Show();
                // The history is filled only after all windows are shown.
                myhistory.fillHistory();
            }
            else
            {
                System.Windows.MessageBox.Show("Config-File not found! \n \n --> please visit www.clipmon.example \n to download the program's complete version \n\n ------------------------------------\n Clipmon is Freeware \n Fabrikam Apps \n John Doe \n info@clipmon.example");
                App.Current.Shutdown();
            }
        }

        /// <summary>
        /// Saves the history before logging and ending the application.
        /// </summary>
        public static void ShutDown()
        {
            myhistory.Saveall();
            logDebug("--- exit app ---");
            App.Current.Shutdown();
        }

        /// <summary>
        /// Writes a small and a large icon image for the explorer, email, browser and telephone
        /// programs into the user folder; the first failure logs IDX1 and skips the remaining
        /// images.
        /// </summary>
        private static void MakeConfig(string path)
        {
            try
            {
                FileInfo userFile = new FileInfo(path + @"\" + App.appName + ".ini");

                if (!Directory.Exists(userFile.DirectoryName))
                    Directory.CreateDirectory(userFile.DirectoryName);

                // Created only when missing, so an existing user ini is kept.
                if (!File.Exists(userFile.FullName))
                    File.Create(userFile.FullName).Close();

                string temppath = App.explorer;

                CreateBitmap(Wpf.IconHandler.IconFromFile(temppath, IconSize.Small, 0).ToBitmap(), new FileInfo(System.IO.Path.Combine(path, "explorer.gif")));
                CreateBitmap(Wpf.IconHandler.IconFromFile(temppath, IconSize.Large, 0).ToBitmap(), new FileInfo(System.IO.Path.Combine(path, "explorer2.gif")));
                                
                temppath = App.emailclient;
                CreateBitmap(Wpf.IconHandler.IconFromFile(temppath, IconSize.Small, 0).ToBitmap(), new FileInfo(System.IO.Path.Combine(path, "email.gif")));
                CreateBitmap(Wpf.IconHandler.IconFromFile(temppath, IconSize.Large, 0).ToBitmap(), new FileInfo(System.IO.Path.Combine(path, "email2.gif")));
                
                temppath = App.browser;
                CreateBitmap(Wpf.IconHandler.IconFromFile(temppath, IconSize.Small, 0).ToBitmap(), new FileInfo(System.IO.Path.Combine(path, "browser.gif")));
                CreateBitmap(Wpf.IconHandler.IconFromFile(temppath, IconSize.Large, 0).ToBitmap(), new FileInfo(System.IO.Path.Combine(path, "browser2.gif")));

                temppath = App.telexepath;
                CreateBitmap(Wpf.IconHandler.IconFromFile(temppath, IconSize.Small, 0).ToBitmap(), new FileInfo(System.IO.Path.Combine(path, "tel.gif")));
                CreateBitmap(Wpf.IconHandler.IconFromFile(temppath, IconSize.Large, 0).ToBitmap(), new FileInfo(System.IO.Path.Combine(path, "tel2.gif")));
                
            }
            catch (Exception ex)
            { 
                logError("IDX1: " + ex.Message);
            }
        }

        /// <summary>
        /// Converts the drawing bitmap to a WPF BitmapSource through a GDI bitmap handle, encodes
        /// it as one frame and overwrites the target file; any failure is logged as IDX2 and leaves
        /// no exception for the caller.
        /// </summary>
        private static void CreateBitmap(System.Drawing.Bitmap bitmap, FileInfo filename)
        {
            if (!Directory.Exists(filename.DirectoryName))
                Directory.CreateDirectory(filename.DirectoryName);             
            BitmapSource bitmapSource = null;

            try
            {
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(bitmap);
                IntPtr hBitmap = bmp.GetHbitmap();
                bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                IconHandler.DeleteObject(hBitmap);
                bmp.Dispose();

                // FileMode.Create truncates an existing file; FileShare.Read lets other readers
                // open it while it is written.
                using (FileStream fileStream = new FileStream(filename.FullName, FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    JpegBitmapEncoder enc = GetEnc();
                    enc.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmapSource));
                    enc.Save(fileStream);

                    fileStream.Close();
                    fileStream.Dispose();
                }
            }
            catch (Exception ex2)
            {
                logError("IDX2: " + ex2.Message);
            }
        }


        #region config o. indizes

        /// <summary>
        /// Each int.TryParse sets a to 0 when a key is missing or not numeric, so every missing key
        /// behaves like 0.
        /// </summary>
        private void init()
        {
            int a = 0;

            int.TryParse(i.IniReadValue("main", "autostart"), out a);
            // A positive autostart writes the Run registry entry; anything else removes it when it
            // points to this assembly.
            if (a > 0)
            {
                autoStartup(true);
            }
            else
            {
                autoStartup(false);
            }

            int.TryParse(i.IniReadValue("times", "showtime"), out a);
            if (a > 0)
            {
                zeit2 = a;
            }

            int.TryParse(i.IniReadValue("times", "mainshowtime"), out a);
            if (a > 0)
            {
                linkOpen.zeit = a;
            }

            int.TryParse(i.IniReadValue("main", "transparencypercent"), out a);
            // Only 11 to 100 percent is used, as a fraction, e.g. 80 gives 0.8; 10 or less keeps
            // the window's own value.
            if (a > 10 && a <= 100)
            {
                linkOpen.max = (Convert.ToDouble(a) / Convert.ToDouble(100));
            }
            

            int.TryParse(i.IniReadValue("main", "logerrors"), out a);
            if (a == 0)
            {
                error = false;
            }
            else
            {
                error = true;
                // The error log sits in the executable's folder.
                errorfile = new IniFile(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, "error.log"));
            }

            int.TryParse(i.IniReadValue("main", "logdebug"), out a);
            if (a == 0)
            {
                debug = false;
            }
            else
            {
                debug = true;
                // The debug log sits in the user folder; logDebug calls made before this line
                // write nothing because debug is still false.
                debugfile = new IniFile(System.IO.Path.Combine(path, "debug.log"));
                logDebug("--- new start ---");
            }

            // The extended switches can only be turned on here; a 0 or missing key keeps them
            // false.
            int.TryParse(i.IniReadValue("extended", "enablesmartdetection"), out a);
            if (a != 0)
            {
                enablesmartdetection = true;
            }

            int.TryParse(i.IniReadValue("extended", "enabledirectorycreation"), out a);
            if (a != 0)
            {
                enabledirectorycreation = true;
            }

            int.TryParse(i.IniReadValue("extended", "enablewebsearch"), out a);
            if (a != 0)
            {
                enablewebsearch = true;
            }

            int.TryParse(i.IniReadValue("extended", "enableftp"), out a);
            if (a != 0)
            {
                enableftp = true;
            }

            int.TryParse(i.IniReadValue("extended", "enabletel"), out a);
            if (a != 0)
            {
                enabletel = true;                
            }
            // The telephone program path is read only when enabletel is set and is cleared when no
            // file exists at that path.
            if (enabletel)
            {
                telexepath = i.IniReadValue("extended", "telexepath");
            }
            if (string.IsNullOrEmpty(telexepath) || !System.IO.File.Exists(telexepath))
            {
                telexepath = string.Empty;
            }


            if (enablewebsearch)
            {
                websearchurl = i.IniReadValue("extended", "websearchurl");
            }
            if (string.IsNullOrEmpty(websearchurl) || !websearchurl.StartsWith("http://"))
            {
                websearchurl = string.Empty;
            }

            int.TryParse(i.IniReadValue("extended", "maxsearchlength"), out a);
            if (a > 0)
            {
                maxsearchlength = a;
            }

            int.TryParse(i.IniReadValue("extended", "enableonlytextcopy"), out a);
            if (a == 0)
            {
                onlyText = false;
            }
            else
            {
                onlyText = true;
            }


            int.TryParse(i.IniReadValue("extended", "enablebitmapopen"), out a);
            if (a == 0)
            {
                bitmapOpen = false;
            }
            else
            {
                bitmapOpen = true;
            }

            try
            {
                // The temp image path becomes temp.png, temp.jpg or temp.bmp in the user folder.
                bitmapFile = i.IniReadValue("extended", "bitmapfile");

                if (string.IsNullOrEmpty(bitmapFile) || !(bitmapFile.Equals("jpg") || bitmapFile.Equals("bmp")))
                {
                    bitmapFile = "png";
                }
            }
            catch
            {
                bitmapFile = "png";
            }            
            bmp = System.IO.Path.Combine(path, "temp." + bitmapFile);
            

            int.TryParse(i.IniReadValue("main", "boldfont"), out a);
            if (a != 0)
            {
                boldfont = true;
            }

            int.TryParse(i.IniReadValue("history", "historydateentries"), out a);
            if (a > 0)
            {
                historyentries = a;
            }

            int.TryParse(i.IniReadValue("history", "savehistory"), out a);
            // Because a missing key parses to 0, save ends up false unless savehistory is set
            // non-zero; showdays and showtopentries below follow the same rule.
            if (a == 0)
            {
                save = false;
            }
            else
            {
                save = true;
            }

            int.TryParse(i.IniReadValue("history", "showdays"), out a);
            if (a == 0)
            {
                withdays = false;
            }
            else
            {
                withdays = true;
            }

            int.TryParse(i.IniReadValue("entries", "showtopentries"), out a);
            if (a == 0)
            {
                showtopentries = false;
            }
            else
            {
                showtopentries = true;
            }


            int.TryParse(i.IniReadValue("entries", "savenotclickedtext"), out a);
            if (a != 0)
            {
                savenotclickedtext = true;
            }


            int.TryParse(i.IniReadValue("entries", "topentries"), out a);
            if (a > 0)
            {
                topentries = a;
            }

            int.TryParse(i.IniReadValue("entries", "nullentries"), out a);
            if (a > 0)
            {
                nullentries = a;
            }

            int.TryParse(i.IniReadValue("icon", "showatstart"), out a);
            // With showatstart 0 or missing, the icon is never made visible and no mouse handlers
            // are attached.
            if (a > 0)
            {
                notifyIcon1();
                notifyIcon.Text = appName;
                notifyIcon.MouseMove += new System.Windows.Forms.MouseEventHandler(notifyIcon_Move);
                notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(notifyIcon_Click);
                notifyIcon.Visible = true;
            }

            // timer
            mainTimer.Interval = TimeSpan.FromHours(restartTime);
            mainTimer.Tick += new EventHandler(MainEvent);
            

            // All three menu timers share the same interval, zeit2.
            dTimer.Interval = TimeSpan.FromMilliseconds(zeit2);
            dTimer.Tick += new EventHandler(TimedEvent);

            dTimer2.Interval = TimeSpan.FromMilliseconds(zeit2);
            dTimer2.Tick += new EventHandler(TimedEvent2);

            dTimerm.Interval = TimeSpan.FromMilliseconds(zeit2);
            dTimerm.Tick += new EventHandler(TimedEventm);

            restartTimer.Interval = TimeSpan.FromMilliseconds(1000);
            restartTimer.Tick += new EventHandler(RestartApp);

            // The default program paths are read from the registry through Helper.
            browser = help.getDefaultBrowser();
            emailclient = help.getDefaultEmailClient();
            explorer = help.getDefaultExplorer();
            // Starts the six-hour restart cycle.
            mainTimer.Start();

            // Logs a summary of the settings; it writes only when logdebug enabled debug above.
            logDebug("savehistory " + save.ToString() + " | logerrors " + error.ToString() + " | userpath " + path + " | programpath " + System.Windows.Forms.Application.StartupPath + " ");
            
        }

        /// <summary>
        /// Puts back the base arrow only when none of the three menu timers is marked active, so
        /// the icon stays highlighted while any menu is shown. Each call makes a new icon handle
        /// from the resource bitmap and destroys the one it replaces.
        /// </summary>
        public static void notifyIcon1()
        {

            if (dTimer.Tag == null && dTimer2.Tag == null && dTimerm.Tag == null)
            {
                System.Drawing.Bitmap btmap = new System.Drawing.Bitmap(Wpf.Properties.Resources.pfeil31);
                IntPtr Hicon = btmap.GetHicon();
                btmap.Dispose();
                System.Drawing.Icon old = notifyIcon.Icon;
                notifyIcon.Icon = System.Drawing.Icon.FromHandle(Hicon);
                if (old != null) IconHandler.DestroyIcon(old.Handle);
            }
        }

        /// <summary>
        /// Shows the highlighted arrow when the mouse moves over the tray icon or clicks it.
        /// </summary>
        public static void notifyIcon2()
        {
            System.Drawing.Bitmap btmap = new System.Drawing.Bitmap(Wpf.Properties.Resources.pfeil41);
            IntPtr Hicon = btmap.GetHicon();
            btmap.Dispose();
            System.Drawing.Icon old = notifyIcon.Icon;
            notifyIcon.Icon = System.Drawing.Icon.FromHandle(Hicon);
            if (old != null) IconHandler.DestroyIcon(old.Handle);
        }

        /// <summary>
        /// Sets a third arrow image from the resources in the same way.
        /// </summary>
        public static void notifyIcon3()
        {
            System.Drawing.Bitmap btmap = new System.Drawing.Bitmap(Wpf.Properties.Resources.pfeil51);
            IntPtr Hicon = btmap.GetHicon();
            btmap.Dispose();
            System.Drawing.Icon old = notifyIcon.Icon;
            notifyIcon.Icon = System.Drawing.Icon.FromHandle(Hicon);
            if (old != null) IconHandler.DestroyIcon(old.Handle);
        }

        #endregion

        #region aut startup

        /// <summary>
        /// Always writes the Run entry when setit is true; when false it removes it only if the
        /// stored path equals this assembly's location, so an entry pointing elsewhere is left
        /// alone.
        /// </summary>
        private void autoStartup(bool setit)
        {
            string name = App.appName;
            string path = System.Reflection.Assembly.GetExecutingAssembly().Location;
            if (setit)
            {
                Helper.SetAutoStart(name, path);
            }
            if (Helper.IsAutoStartEnabled(name, path) && setit == false)
            {
                Helper.UnSetAutoStart(name);
            }
        }

        #endregion

        #region log

        /// <summary>
        /// Appends a line stamped with the short date and time to the debug log when debug is on;
        /// all exceptions are swallowed so logging never breaks the caller.
        /// </summary>
        public static void logDebug(string ex)
        {
            if (debug)
            {
                try
                {
                    using (StreamWriter sw = File.AppendText(debugfile.path))
                    {
                        sw.WriteLine("[" + System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToShortTimeString() + "] " + ex);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Error messages always go to the debug log too, then to the error log when error is on.
        /// </summary>
        public static void logError(string ex)
        {
            logDebug(ex);

            if (error)
            {
                try
                {
                    using (StreamWriter sw = File.AppendText(errorfile.path))
                    {
                        sw.WriteLine("[" + System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToShortTimeString() + "] " + ex);
                    }
                }
                catch { }
            }
        }

        #endregion

        #region mainEvent - mouseMove

        /// <summary>
        /// Tick of mainTimer: logs, then saves the history and restarts the process.
        /// </summary>
        void MainEvent(object sender, EventArgs e)
        {
            logDebug("reRegisterClipboard mainTimer...");
            reRegisterClipboard();
        }

        /// <summary>
        /// When the hover time ends, hides the exit menu and clears the Tag so the next mouse move
        /// can show it again.
        /// </summary>
        void TimedEvent(object sender, EventArgs e)
        {
            MainMenuExit.hide();
            dTimer.Stop();
            dTimer.Tag = null;
            notifyIcon1();
        }

        void TimedEvent2(object sender, EventArgs e)
        {
            MainMenuHide.hide();
            dTimer2.Stop();
            dTimer2.Tag = null;
            notifyIcon1();
        }
        void TimedEventm(object sender, EventArgs e)
        {
            MainMenu.hide();
            dTimerm.Stop();
            dTimerm.Tag = null;
            notifyIcon1();
        }

        // mouse bewegt
        void notifyIcon_Move(object sender, EventArgs e)
        {
            // pfeil anzeigen
            notifyIcon2();

            // menu1 anzeigen
            if (dTimer.Tag == null)
            {
                // The Tag marks the menu as shown; because it is set only when null, further mouse
                // moves don't restart the timer, so the menu hides zeit2 ms after the first move.
                dTimer.Tag = "1";
                MainMenuExit.show();
                dTimer.Start();
            }

            // menu2 anzeigen
            if (dTimer2.Tag == null)
            {
                dTimer2.Tag = "1";
                MainMenuHide.show();
                dTimer2.Start();
            }
        }

        // link klicks
        void notifyIcon_Click(object sender, EventArgs e)
        {
            // pfeil anzeigen
            notifyIcon2();

            // A click closes both hover menus and clears their Tags, then shows the main menu for
            // zeit2 milliseconds.
            MainMenuExit.hide();
            dTimer.Stop();
            dTimer.Tag = null;
            MainMenuHide.hide();
            dTimer2.Stop();
            dTimer2.Tag = null;
            dTimerm.Tag = "1";
            MainMenu.show();
            dTimerm.Start();
        }


        /// <summary>
        /// Hides the tray icon and has the main menu show its exit option instead.
        /// </summary>
        public static void hideIcon()
        {
            notifyIcon.Visible = false;

            MainMenu.ShowExit();
        }       

        #endregion

        /// <summary>
        /// Hides the main menu while its history part is rebuilt, then shows it again.
        /// </summary>
        public static void ReloadHistory()
        {
            MainMenu.Hide();
            MainMenu.updatehistorymenu();
            MainMenu.Show();
        }

        #region importantfunctions

        /// <summary>
        /// Disposes the tray icon and saves the history before asking Windows Forms to restart the
        /// process, then ends this application.
        /// </summary>
        public static void reRegisterClipboard()
        {
            if (notifyIcon != null)
            {
                notifyIcon.Dispose();
            }
            myhistory.Saveall();
            System.Windows.Forms.Application.Restart();
            restartTimer.Start();

            App.Current.Shutdown();

            try {
            // Clears all menu Tags so notifyIcon1 can set the base arrow; any exception here is
            // ignored.
            dTimer.Tag = dTimer2.Tag = dTimerm.Tag = null;
            notifyIcon1();
            }
            catch{}
        }

        /// <summary>
        /// Logs the exit, stops the timer so it fires once, and restarts the process.
        /// </summary>
        void RestartApp(object sender, EventArgs e)
        {
            logDebug("--- exit app ---");
            restartTimer.Stop();
            System.Windows.Forms.Application.Restart();
        }

        #endregion

        #region main

        /// <summary>
        /// The type checkString finds is stored in PID before OpenAndMakeIt uses it; the history is
        /// saved after every opened entry.
        /// </summary>
        public static void makeIt(string link)
        {           
            linkOpen.PID = linkOpen.checkString(link);
            linkOpen.OpenAndMakeIt(link, false); 
            myhistory.Saveall();
        }

        /// <summary>
        /// WPF windows, the clipboard and Windows Forms all need a single-threaded apartment.
        /// </summary>
        [STAThread]
        [System.Diagnostics.DebuggerNonUserCode]
        public static void Main()
        {
            App app = new App();
            app.Run();
        }
        #endregion
    }
}
