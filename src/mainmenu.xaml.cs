/*
 * Runs the main popup menu window. It registers four global Ctrl+Shift hotkeys and fills the
 * history, top and "0-er" submenus from App.myhistory. Each entry gets an icon chosen from what
 * its header text looks like. Hotkey F12 moves the window to the cursor and fades it in. Clicking
 * an entry passes its header text to App.makeIt and fades the window out. Showing and hiding only
 * animate opacity, and closing is cancelled, so this code never closes the window;
 * updatehistorymenu must run again whenever the history changes, since it rebuilds all three
 * submenus.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Drawing = System.Drawing;
using forms = System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Wpf
{
    /// <summary>
    /// Interaction logic for mainmenu.xaml
    /// </summary>
    public partial class mainmenu : Window
    {
        // Define the Extended Window Styles  
        [Flags]
        public enum ExtendedWindowStyles
        {
            /// <summary>
            /// Tool-window extended style bit. ich_Loaded ORs it into the window's style, which
            /// keeps the window off the taskbar and out of the Alt+Tab list.
            /// </summary>
            WS_EX_TOOLWINDOW = 0x00000080,
        }

        // Define the fields used in GetWindowLong  
        public enum GetWindowLongFields
        {
            /// <summary>
            /// Index passed to GetWindowLong and SetWindowLong so they read or write the extended
            /// window style.
            /// </summary>
            GWL_EXSTYLE = (-20),
        }

        private static Helper help = new Helper();
        private static WindowInfo infoWindow = new WindowInfo();
        /// <summary>
        /// One hook per hotkey. Being static, they belong to the class rather than to an instance,
        /// and registerKeys registers on the same four hooks on every retry.
        /// </summary>
        private static KeyboardHook hook = new KeyboardHook();
        private static KeyboardHook hook2 = new KeyboardHook();
        private static KeyboardHook hook3 = new KeyboardHook();
        private static KeyboardHook hook4 = new KeyboardHook();
        /// <summary>
        /// Retry timer. The constructor starts it only when some hotkey failed to register; it
        /// ticks every two seconds, and regKeys stops it once a pass registers all four.
        /// </summary>
        public static DispatcherTimer keyTimer = new DispatcherTimer();

        /// <summary>
        /// Offsets handed to TrayInfo.GetTrayLocation in show() to find the tray-side anchor point.
        /// </summary>
        private int top = 110, left = 250;

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(ref Drawing.Point lpPoint);

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// Entry point used in a 64-bit process; the SetWindowLong wrapper below chooses between
        /// this and IntSetWindowLong by pointer size.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", SetLastError = true)]
        static extern IntPtr IntSetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong", SetLastError = true)]
        static extern int IntSetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("kernel32.dll")]
        public static extern void SetLastError(int dwErrorCode);

        private static System.Windows.Media.Imaging.JpegBitmapEncoder GetEnc()
        {
            return new System.Windows.Media.Imaging.JpegBitmapEncoder();
        }
        public mainmenu()
        {
            InitializeComponent();
            // registerKeys returns true when at least one hotkey failed, so the retry timer only
            // starts in that case.
            if (registerKeys())
            {
                keyTimer.Interval = TimeSpan.FromMilliseconds(2000);
                keyTimer.Tick += new EventHandler(regKeys);
                keyTimer.Start();
            }
            // Outside English mode the menu headers are replaced with German text.
            if (!App.english)
            {
                donateitem.Header = "Spenden";
                history.Header = "Historie";
                nullmenu.Header = "0-er";
                exit.Header = "Exit Menu";
                exit2.Header = "Exit " + App.appName;
            }

            if (App.boldfont)
            {
                donateitem.FontWeight = FontWeights.Bold;
                history.FontWeight = FontWeights.Bold;
                exit.FontWeight = FontWeights.Bold;
                exit2.FontWeight = FontWeights.Bold;
                info.FontWeight = FontWeights.Bold;
            }
            else
            {
                donateitem.FontWeight = FontWeights.Normal;
                history.FontWeight = FontWeights.Normal;
                exit.FontWeight = FontWeights.Normal;
                exit2.FontWeight = FontWeights.Normal;
                info.FontWeight = FontWeights.Normal;
            }

            // Fills all three submenus before first display, then shows the shared static info
            // window.
            updatehistorymenu();
            infoWindow.Show();
        }

        private void regKeys(object sender, EventArgs e)
        {
            // Each tick retries every hotkey; the timer stops on the first pass where none fail.
            if (!registerKeys()) keyTimer.Stop();
        }
        private bool registerKeys()
        {
            // Set to true by any failed registration, so false means all four hotkeys are held.
            bool erg = false;
            // Removing before adding keeps exactly one subscription per handler, even when the
            // timer calls this method repeatedly.
            hook.KeyPressed -= new EventHandler<KeyPressedEventArgs>(hook_KeyPressed);
            hook.KeyPressed += new EventHandler<KeyPressedEventArgs>(hook_KeyPressed);
            // Ctrl+Shift+F12. A failure is only logged, and the remaining hotkeys are still
            // attempted.
            if (!hook.RegisterHotKey(ModifierKeys.Control | ModifierKeys.Shift, System.Windows.Forms.Keys.F12))
            {
                App.logError("Warning: couldnt register hotkey F12");
                erg = true;
            }
            hook2.KeyPressed -= new EventHandler<KeyPressedEventArgs>(hook_KeyPressed2);
            hook2.KeyPressed += new EventHandler<KeyPressedEventArgs>(hook_KeyPressed2);
            if (!hook2.RegisterHotKey(ModifierKeys.Control | ModifierKeys.Shift, System.Windows.Forms.Keys.L))
            {
                App.logError("Warning: couldnt register hotkey L");
                erg = true;
            }
            hook3.KeyPressed -= new EventHandler<KeyPressedEventArgs>(hook_KeyPressed3);
            hook3.KeyPressed += new EventHandler<KeyPressedEventArgs>(hook_KeyPressed3);
            if (!hook3.RegisterHotKey(ModifierKeys.Control | ModifierKeys.Shift, System.Windows.Forms.Keys.R))
            {
                App.logError("Warning: couldnt register hotkey R");
                erg = true;
            }
            hook4.KeyPressed -= new EventHandler<KeyPressedEventArgs>(hook_KeyPressed4);
            hook4.KeyPressed += new EventHandler<KeyPressedEventArgs>(hook_KeyPressed4);
            if (!hook4.RegisterHotKey(ModifierKeys.Control | ModifierKeys.Shift, System.Windows.Forms.Keys.O))
            {
                App.logError("Warning: couldnt register hotkey O");
                erg = true;
            }
            return erg;
        }

        private void hook_KeyPressed(object sender, KeyPressedEventArgs e)
        {
            Drawing.Point pt;
            pt = new Drawing.Point();
            // GetCursorPos fills pt with the screen cursor position; the window's top-left corner
            // is then placed there.
            GetCursorPos(ref pt);

            this.Left = pt.X;
            this.Top = pt.Y;

            // appear...
            this.BeginAnimation(Window.OpacityProperty, new DoubleAnimation(ich.Opacity, 0.99, new Duration(new TimeSpan(0, 0, 0, 0, 500))));
            // ich_MouseMove stops this timer again once the pointer is over the window, and
            // ich_MouseLeave restarts it.
            App.dTimerm.Start();
        }

        private void hook_KeyPressed2(object sender, KeyPressedEventArgs e)
        {
            // Ctrl+Shift+L reopens App.lastentry; nothing happens while it is empty.
            if (App.lastentry != string.Empty)
            {
                App.makeIt(App.lastentry);
                App.logDebug("open last entry: " + App.lastentry);
            }
        }

        private void hook_KeyPressed3(object sender, KeyPressedEventArgs e)
        {
            // Ctrl+Shift+R asks App to register its clipboard handling again.
            App.logDebug("reRegisterClipboard...");
            App.reRegisterClipboard();
        }

        private void hook_KeyPressed4(object sender, KeyPressedEventArgs e)
        {
            // Ctrl+Shift+O opens the folder the executable started from.
            App.logDebug("open program path");
            App.makeIt(System.Windows.Forms.Application.StartupPath);
        }

        public void ShowExit()
        {
            // Only makes the exit2 entry visible; Menu_Click shuts the application down when exit2
            // is clicked.
            exit2.Visibility = Visibility.Visible;
        }
        public void updatehistorymenu()
        {
            // ItemsSource must be cleared before Items.Clear, because WPF rejects direct changes
            // to Items while an ItemsSource is bound.
            history.ItemsSource = null;
            history.Items.Clear();
            history.ItemsSource = App.myhistory.getentries();
            history.Style = mymenu.Style;
            // The foreach casts each item to MenuItem, so getentries must yield MenuItem objects.
            // Each top-level entry gets a numbered icon showing how many child entries it holds;
            // for example, 12 children give a box reading 12.
            foreach (MenuItem n in history.Items)
            {
                n.Style = mymenu.Style;
                n.Icon = MakeIcon(n.Items.Count);
                foreach (MenuItem m in n.Items)
                {
                    layoutItem(m);
                }
            }
            history.UpdateLayout();
            // Refreshes the other two submenus as well, so one call rebuilds all three.
            updatetopmenu();
            updatenullmenu();
        }
        public void updatetopmenu()
        {
            if (App.showtopentries)
            {
                // With App.topentries at 10, the header reads "Top 10".
                topmenu.Header = "Top " + App.topentries;
                topmenu.ItemsSource = null;
                topmenu.Items.Clear();
                topmenu.ItemsSource = App.myhistory.gettopentries();
                topmenu.Style = mymenu.Style;
                foreach (MenuItem m in topmenu.Items) layoutItem(m);
                topmenu.UpdateLayout();
            }
            else
            {
                // When top entries are off, the submenu is removed from mymenu by position, which
                // relies on topmenu being mymenu's first item. The null header marks it as already
                // removed, so later calls do not remove another item.
                if (topmenu.Header != null) { topmenu.Header = null; mymenu.Items.RemoveAt(0); }
            }
        }
        public void updatenullmenu()
        {
            if (App.savenotclickedtext)
            {
                nullmenu.ItemsSource = null;
                nullmenu.Items.Clear();
                nullmenu.ItemsSource = App.myhistory.getnullentries();
                nullmenu.Style = mymenu.Style;
                foreach (MenuItem m in nullmenu.Items) layoutItem(m);
                nullmenu.UpdateLayout();
            }
            else
            {
                // Same guard as in updatetopmenu, but nullmenu is removed by reference rather than
                // by position.
                if (nullmenu.Header != null) { nullmenu.Header = null; mymenu.Items.Remove(nullmenu); }
            }
        }
        /// <summary>
        /// Runs F on a new thread and waits at most Timeout milliseconds, reporting in finished
        /// whether F completed. If it did not, the thread is aborted and the returned value is
        /// default(T) unless F had already stored a result; for bool that default is false.
        /// </summary>
        public static T RunWithTimeout<T>(Func<T> F, int Timeout, out bool finished)
        {
            T result = default(T);
            Thread thrWorker = new Thread(delegate()
            {
                result = F.Invoke();
            });

            thrWorker.Start();
            finished = thrWorker.Join(Timeout);

            if (!finished)
                thrWorker.Abort();
            return result;
        }
        /// <summary>
        /// Overload that drops the finished flag, so a timeout cannot be told apart from a genuine
        /// default result.
        /// </summary>
        public static T RunWithTimeout<T>(Func<T> F, int Timeout)
        {
            bool tmp;
            return RunWithTimeout<T>(F, Timeout, out tmp);
        }
        /// <summary>
        /// Picks an icon from the header text, testing in this order: email, web link, ftp/ftps,
        /// existing directory, phone number. Each kind first looks for a gif of its own name in
        /// App.path and falls back to the small icon of the matching program. Text naming an
        /// existing file, or matching no kind, gets no icon here.
        /// </summary>
        private void layoutItem(MenuItem mi)
        {
            string url = mi.Header.ToString();
            if (isEmail(url))
            {
                // A local email.gif overrides the default mail client's icon.
                FileInfo lFile = new FileInfo(System.IO.Path.Combine(App.path, "email.gif"));
                if (!File.Exists(lFile.FullName))
                {
                    mi.Icon = GetIcon(IconHandler.IconFromFile(help.getDefaultEmailClient(), IconSize.Small).ToBitmap());
                }
                else
                {
                    mi.Icon = GetIcon(new Drawing.Bitmap(lFile.FullName));
                }
            }
            else
            {
                if (isWeb(url))
                {
                    FileInfo lFile = new FileInfo(System.IO.Path.Combine(App.path, "browser.gif"));
                    if (!File.Exists(lFile.FullName))
                    {
                        mi.Icon = GetIcon(IconHandler.IconFromFile(help.getDefaultBrowser(), IconSize.Small).ToBitmap());
                    }
                    else
                    {
                        mi.Icon = GetIcon(new Drawing.Bitmap(lFile.FullName));
                    }
                }
                else if (url.StartsWith("ftp://") || url.StartsWith("ftps://"))
                {
                    FileInfo lFile = new FileInfo(System.IO.Path.Combine(App.path, "explorer.gif"));
                    if (!File.Exists(lFile.FullName))
                    {
                        mi.Icon = GetIcon(IconHandler.IconFromFile(App.explorer, IconSize.Small).ToBitmap());
                    }
                    else
                    {
                        mi.Icon = GetIcon(new Drawing.Bitmap(lFile.FullName));
                    }
                }
                else
                {
                    bool bFile = false;
                    bool bDirectory = false;
                    // The file check runs only for text containing a dot. Both existence checks
                    // are capped at 100 ms through RunWithTimeout, so a slow path cannot stall
                    // menu building; a timed-out check counts as false.
                    if (url.Contains("."))
                        bFile = RunWithTimeout<bool>(() => { return File.Exists(url); }, 100);
                    if (!bFile)
                    {
                        bDirectory = RunWithTimeout<bool>(() => { return Directory.Exists(url); }, 100);
                        // Directories share the explorer icon used for ftp entries.
                        if (bDirectory)
                        {
                            FileInfo lFile = new FileInfo(System.IO.Path.Combine(App.path, "explorer.gif"));
                            if (!File.Exists(lFile.FullName))
                            {
                                mi.Icon = GetIcon(IconHandler.IconFromFile(App.explorer, IconSize.Small).ToBitmap());
                            }
                            else
                            {
                                mi.Icon = GetIcon(new Drawing.Bitmap(lFile.FullName));
                            }
                        }
                        else
                        {
                            // Reached only when the text names neither an existing file nor a
                            // directory.
                            if (isTelnumber(url))
                            {
                                FileInfo lFile = new FileInfo(System.IO.Path.Combine(App.path, "tel.gif"));
                                if (!File.Exists(lFile.FullName))
                                {
                                    mi.Icon = GetIcon(IconHandler.IconFromFile(App.telexepath, IconSize.Small).ToBitmap());
                                }
                                else
                                {
                                    mi.Icon = GetIcon(new Drawing.Bitmap(lFile.FullName));
                                }
                            }
                        }
                    }
                }
            }
            // Every entry gets the menu style, whether or not an icon was found.
            mi.Style = mymenu.Style;
        }

        /// <summary>
        /// Draws a 16×16 bitmap: a white 14×14 box with a gray border and the count in dark blue
        /// Times. Numbers above 9 use 9-point text at x 0; single digits use 10-point text shifted
        /// 2 pixels right.
        /// </summary>
        private object MakeIcon(int nr)
        {
            Drawing.Bitmap bitm = new Drawing.Bitmap(16,16);
            Drawing.Graphics g = Drawing.Graphics.FromImage(bitm);
            g.FillRectangle(new Drawing.SolidBrush(Drawing.Color.White),0,0,14,14);
            if (nr > 9) g.DrawString(nr.ToString(), new Drawing.Font("Times", 9),
            new Drawing.SolidBrush(Drawing.Color.DarkBlue),
            0f, 0f);
            else
            g.DrawString(nr.ToString(), new Drawing.Font("Times", 10),
            new Drawing.SolidBrush(Drawing.Color.DarkBlue),
            2f, 0f);
            g.DrawRectangle(new Drawing.Pen(Drawing.Brushes.Gray, 1), new Drawing.Rectangle(0, 0, 14, 14));
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.DrawImage(bitm,0,0);

            // Converts through a GDI bitmap handle. The handle goes to IconHandler.DeleteObject
            // only after the BitmapSource has been created from it.
            IntPtr handle = bitm.GetHbitmap();
            System.Windows.Media.Imaging.BitmapSource bs = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            IconHandler.DeleteObject(handle);
            g.Dispose();
            bitm.Dispose();
            return new Image { Source = bs };
        }

        /// <summary>
        /// Turns a GDI+ bitmap into a WPF Image for MenuItem.Icon and disposes the bitmap, so
        /// callers must pass one they no longer need. On an exception the error is logged and null
        /// is returned, leaving the item without an icon.
        /// </summary>
        private object GetIcon(System.Drawing.Bitmap bitmap)
        {
            System.Windows.Media.Imaging.BitmapSource bs =null;
            try
            {
                IntPtr handle = bitmap.GetHbitmap();
                bs = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                IconHandler.DeleteObject(handle);
                bitmap.Dispose();
            }
            catch (Exception exc)
            {
                App.logError("IDX6: " + exc.Message);
                return null;
            }
            return new Image { Source = bs };
        }

        /// <summary>
        /// Tries three patterns in turn. The first is tested on the raw text: a plus sign, three
        /// digits, then groups of three and four, as in +123-456-7890. The later two see "+"
        /// replaced by "00". The second accepts digits with at most one hyphen, space and slash
        /// between them, so "+49 30" becomes "0049 30" and matches.
        /// </summary>
        internal static bool isTelnumber(string s)
        {
            string pattern;
            pattern = "^[+][0-9]\\d{2}-\\d{3}-\\d{4}$";
            Regex r = new Regex(pattern);
            if (r.IsMatch(s)) return true;
            s = s.Replace("+", "00");
            pattern = "^([0-9]*\\-?\\ ?\\/?[0-9]*)$";
            r = new Regex(pattern);
            if (r.IsMatch(s)) return true;
            // Optional parentheses or hyphen around one of two fixed three-digit prefixes, then
            // three and four digits, as in (787)555-1234.
            pattern = "^(\\()?(787|939)(\\)|-)?([0-9]{3})(-)?([0-9]{4}|[0-9]{4})$";
            r = new Regex(pattern);
            if (r.IsMatch(s)) return true;
            return false;
        }
        /// <summary>
        /// A web link: longer than nine characters and starting with www., http:// or https://.
        /// </summary>
        internal static bool isWeb(string url)
        {
            return url.Length > 9 && (url.StartsWith("www.") || url.StartsWith("http://") || url.StartsWith("https://"));
        }
        internal static bool isEmail(string emailAddress)
        {
            // The 7-character "mailto:" prefix is stripped first. The local part may be
            // dot-separated atoms or a quoted string; the domain may be a bracketed IPv4 literal
            // or labels ending in a two-or-more-letter suffix.
            if (emailAddress.StartsWith("mailto:")) emailAddress = emailAddress.Substring(7);
            string emailPattern = "^(([^<>()[\\]\\\\.,;:\\s@\\\"]+(\\.[^<>()[\\]\\\\.,;:\\s@\\\"]+)*)|(\\\".+\\\"))@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\])|(([a-zA-Z\\-0-9]+\\.)+[a-zA-Z]{2,}))$";
            Regex emailAddressRegex = new Regex(emailPattern);
            return emailAddressRegex.IsMatch(emailAddress);
        }
        public void hide()
        {
            // Fades to opacity 0 over one second. The window stays open and in place; it only
            // becomes transparent.
            this.BeginAnimation(Window.OpacityProperty,
                          new DoubleAnimation(ich.Opacity, 0, new Duration(new TimeSpan(0, 0, 0, 1))));
        }
        public void show()
        {
            // Repositions and fades in only when the window is mostly transparent (opacity below
            // 0.7), so a visible menu is not moved.
            if (ich.Opacity < 0.7)
            {
                Drawing.Point pt;
                pt = new Drawing.Point();
                GetCursorPos(ref pt);

                Drawing.Point upperLeft = TrayInfo.GetTrayLocation(left, top);
                // Halfway between the tray point and the cursor. With the tray point at (1000,
                // 700) and the cursor at (1200, 800), the window lands at Left 1100, Top 750.
                Left = (upperLeft.X + pt.X) / 2;
                Top = (upperLeft.Y + pt.Y) / 2;

                this.BeginAnimation(Window.OpacityProperty,
                             new DoubleAnimation(ich.Opacity, 0.99, new Duration(new TimeSpan(0, 0, 0, 0, 500))));
            }
        }
        private void ich_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps this single instance alive; the window only fades out.
            e.Cancel = true;
            hide();
        }
        private void ich_Loaded(object sender, RoutedEventArgs e)
        {
            WindowInteropHelper wndHelper = new WindowInteropHelper(this);
            // Reads the current extended style and ORs in the tool-window bit, so every other bit
            // is preserved when the value is written back.
            int exStyle = (int)GetWindowLong(wndHelper.Handle, (int)GetWindowLongFields.GWL_EXSTYLE);

            exStyle |= (int)ExtendedWindowStyles.WS_EX_TOOLWINDOW;
            SetWindowLong(wndHelper.Handle, (int)GetWindowLongFields.GWL_EXSTYLE, (IntPtr)exStyle);

        }

        private void ich_MouseMove(object sender, MouseEventArgs e)
        {
            // Stops App.dTimerm while the pointer moves over the window.
            App.dTimerm.Stop();
        }

        private void ich_MouseLeave(object sender, MouseEventArgs e)
        {
            // Restarts App.dTimerm once the pointer leaves the window.
            App.dTimerm.Start();
        }

        private void Menu_Click(object sender, RoutedEventArgs e)
        {
            // Dispatches on the x:Name of the MenuItem the routed Click event is attributed to.
            var menuitem = e.Source as MenuItem;
            switch (menuitem.Name)
            {
                case "donateitem":
                    string donatingurl="";
                    // English mode appends "_en" to the page name before opening it.
                    if (App.english) donatingurl = "_en";
                    App.makeIt("http://www.donation-page.example/spenden" + donatingurl + ".htm");
                    App.logDebug("open donate :-) : http://www.donation-page.example/spenden" + donatingurl + ".htm");
                    hide();
                    break;
                case "info":
                    // The info window is a static instance shared by the class, so it is shown
                    // again rather than created anew.
                    infoWindow.show();
                    hide();
                    break;
                case "exit":
                    hide();
                    break;
                case "exit2":
                    // exit2 shuts the application down, whereas exit only fades the menu out.
                    App.ShutDown();
                    break;
            }
        }
        private void history_Click(object sender, RoutedEventArgs e)
        {
            var menuitem = e.Source as MenuItem;
            // e.Source names the submenu that handles the click, while e.OriginalSource is the
            // entry actually clicked; that entry's header text is what App.makeIt receives.
            var clickedMenuItem = e.OriginalSource as MenuItem;
            switch (menuitem.Name)
            {
                case "history":
                    App.makeIt(clickedMenuItem.Header.ToString());
                    hide();
                    break;
                case "exit":
                    hide();
                    break;
            }
        }
        private void nullmenu_Click(object sender, RoutedEventArgs e)
        {
            var menuitem = e.Source as MenuItem;
            // Same pattern as history_Click: the submenu's name selects the case, and the clicked
            // entry's header is opened.
            var clickedMenuItem = e.OriginalSource as MenuItem;
            switch (menuitem.Name)
            {
                case "nullmenu":
                    App.makeIt(clickedMenuItem.Header.ToString());
                    hide();
                    break;
            }
        }
        private void topmenu_Click(object sender, RoutedEventArgs e)
        {
            var menuitem = e.Source as MenuItem;
            // Same pattern as history_Click, applied to the top-entries submenu.
            var clickedMenuItem = e.OriginalSource as MenuItem;
            switch (menuitem.Name)
            {
                case "topmenu":
                    App.makeIt(clickedMenuItem.Header.ToString());
                    hide();
                    break;
                case "exit":
                    hide();
                    break;
            }
        }
        private void history2_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            App.myhistory.getentries();
        }

        public static IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
        {
            // Last error is reset to 0 first because a zero return can be a valid previous value.
            // Only zero together with a nonzero last error counts as a failure and raises
            // Win32Exception; otherwise the previous value is returned.
            int error = 0; IntPtr result = IntPtr.Zero; SetLastError(0);
            // A pointer size of 4 means a 32-bit process, where only SetWindowLong exists and
            // takes an int.
            if (IntPtr.Size == 4)
            {
                int tempResult = IntSetWindowLong(hWnd, nIndex, IntPtrToInt32(dwNewLong));
                error = Marshal.GetLastWin32Error(); result = new IntPtr(tempResult);
            }
            else
            {
                result = IntSetWindowLongPtr(hWnd, nIndex, dwNewLong);
                error = Marshal.GetLastWin32Error();
            }
            if ((result == IntPtr.Zero) && (error != 0))
            {
                throw new System.ComponentModel.Win32Exception(error);
            } return result;
        }
        private static int IntPtrToInt32(IntPtr intPtr)
        {
            // Keeps the low 32 bits; unchecked stops an OverflowException in checked builds when
            // the value does not fit.
            return unchecked((int)intPtr.ToInt64());
        }
    }
}
