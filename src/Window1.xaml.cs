/*
 * Watches the clipboard and pops up what was copied. Copied text is checked for its kind (mail
 * address, web link, ftp link, file, directory, telephone number or a short search text); a
 * recognised link becomes the last entry, goes into the history among the never-opened entries
 * and is shown near the tray, where a click opens it with the right program. A copied image is
 * saved to the temp image file and offered in the same way, without going into the history.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Wpf
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        /// <summary>
        /// The kinds that checkString finds and PID holds; 0 is none.
        /// </summary>
        public const int EMAIL = 1, WEB = 2, FTP = 3, FILE = 4, DIRECTORY = 5, NEWDIRECTORY = 6, TEL = 7, SEARCH = 8, IMAGE = 9;

        private const int WM_CLIPBOARDUPDATE = 0x031D;

        [DllImport("user32.dll")]
        private static extern bool AddClipboardFormatListener(IntPtr hwnd);

        [DllImport("user32.dll")]
        private static extern uint GetClipboardSequenceNumber();

        /// <summary>
        /// Milliseconds the pop-up stays before it fades out.
        /// </summary>
        public int zeit = 3000;
        /// <summary>
        /// Opacity the pop-up fades in to.
        /// </summary>
        public double max = 0.99;
        public int PID;

        private static Helper help = new Helper();
        private DispatcherTimer showTimer = new DispatcherTimer();
        private int top = 70, left = 300;
        /// <summary>
        /// The link the pop-up shows, and its kind.
        /// </summary>
        private string link = string.Empty;
        private int linkPID;
        /// <summary>
        /// Clipboard sequence number after this window put text back on the clipboard, so that
        /// change is not handled as a new copy.
        /// </summary>
        private uint ownCopy;

        public Window1()
        {
            InitializeComponent();
            showTimer.Tick += new EventHandler(showTimer_Tick);
        }

        private void ich_SourceInitialized(object sender, EventArgs e)
        {
            IntPtr handle = new WindowInteropHelper(this).Handle;
            HwndSource.FromHwnd(handle).AddHook(WndProc);
            if (!AddClipboardFormatListener(handle))
            {
                App.logError("Warning: couldnt register clipboard listener");
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_CLIPBOARDUPDATE)
            {
                clipboardChanged();
            }
            return IntPtr.Zero;
        }

        private void clipboardChanged()
        {
            if (GetClipboardSequenceNumber() == ownCopy) return;
            try
            {
                if (Clipboard.ContainsText())
                {
                    string raw = Clipboard.GetText();
                    string text = raw.Trim();
                    if (text.Length == 0) return;

                    if (App.onlyText)
                    {
                        Clipboard.SetText(raw);
                        ownCopy = GetClipboardSequenceNumber();
                    }

                    PID = checkString(text);
                    if (PID == 0 && App.enablesmartdetection)
                    {
                        // A word counts only as a link, not as a search text, or every longer
                        // text would give its first word.
                        foreach (string word in text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                        {
                            int kind = checkString(word);
                            if (kind != 0 && kind != SEARCH)
                            {
                                PID = kind;
                                text = word;
                                break;
                            }
                        }
                    }

                    if (PID != 0)
                    {
                        App.lastentry = text;
                        if (App.save)
                        {
                            App.myhistory.addentry(text, false);
                            App.ReloadHistory();
                        }
                        showLink(text);
                    }
                }
                else if (App.bitmapOpen && Clipboard.ContainsImage())
                {
                    saveImage(Clipboard.GetImage());
                }
            }
            catch (Exception ex)
            {
                App.logError("IDX4: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes the image to App.bmp with the encoder of App.bitmapFile and offers that file.
        /// </summary>
        private void saveImage(BitmapSource image)
        {
            try
            {
                BitmapEncoder enc = new PngBitmapEncoder();
                if (App.bitmapFile == "jpg") enc = new JpegBitmapEncoder();
                if (App.bitmapFile == "bmp") enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(image));
                using (FileStream fileStream = new FileStream(App.bmp, FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    enc.Save(fileStream);
                }
                PID = IMAGE;
                showLink(App.bmp);
            }
            catch (Exception ex)
            {
                App.logError("IDX7: " + ex.Message);
            }
        }

        /// <summary>
        /// The kind of the text, tested in this order; the ftp, new directory, telephone and
        /// search kinds count only when their settings are on.
        /// </summary>
        public int checkString(string s)
        {
            if (mainmenu.isEmail(s)) return EMAIL;
            if (mainmenu.isWeb(s)) return WEB;
            if (App.enableftp && (s.StartsWith("ftp://") || s.StartsWith("ftps://"))) return FTP;
            if (File.Exists(s)) return FILE;
            if (Directory.Exists(s)) return DIRECTORY;
            if (App.enabledirectorycreation && s.IndexOfAny(Path.GetInvalidPathChars()) < 0 && Path.IsPathRooted(s)) return NEWDIRECTORY;
            if (App.enabletel && !string.IsNullOrEmpty(App.telexepath) && mainmenu.isTelnumber(s)) return TEL;
            if (App.enablewebsearch && !string.IsNullOrEmpty(App.websearchurl) && s.Length <= App.maxsearchlength) return SEARCH;
            return 0;
        }

        /// <summary>
        /// Opens the link with the program for its kind in PID, then records the use. clicked is
        /// true when the pop-up was clicked for a fresh copy, which moves the entry under today's
        /// history first. Images are not recorded.
        /// </summary>
        public void OpenAndMakeIt(string link, bool clicked)
        {
            try
            {
                switch (PID)
                {
                    case WEB:
                        start(App.browser, link);
                        break;
                    case SEARCH:
                        start(App.browser, App.websearchurl + Uri.EscapeDataString(link));
                        break;
                    case EMAIL:
                        Process.Start(link.StartsWith("mailto:") ? link : "mailto:" + link);
                        break;
                    case NEWDIRECTORY:
                        Directory.CreateDirectory(link);
                        start(App.explorer, link);
                        break;
                    case FTP:
                    case DIRECTORY:
                        start(App.explorer, link);
                        break;
                    case FILE:
                    case IMAGE:
                        start(programFor(link), link);
                        break;
                    case TEL:
                        start(App.telexepath, link);
                        break;
                    default:
                        return;
                }
                if (PID == IMAGE) return;
                if (clicked && App.save)
                {
                    App.myhistory.addentry(link, true);
                }
                App.myhistory.count(link);
                App.lastentry = link;
                App.ReloadHistory();
            }
            catch (Exception ex)
            {
                App.logError("IDX8: " + ex.Message);
            }
        }

        /// <summary>
        /// The program registered for the file's extension, or empty when none is found.
        /// </summary>
        private static string programFor(string file)
        {
            try
            {
                return help.getDefaultProgram(Path.GetExtension(file));
            }
            catch (Exception ex)
            {
                App.logError("IDX9: " + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Starts the program with the quoted argument, or hands the argument to the shell when
        /// there is no program.
        /// </summary>
        private static void start(string program, string argument)
        {
            if (string.IsNullOrEmpty(program))
            {
                Process.Start(argument);
            }
            else
            {
                Process.Start(program, "\"" + argument + "\"");
            }
        }

        private void showLink(string s)
        {
            link = s;
            linkPID = PID;
            linkText.Text = (PID == IMAGE) ? Path.GetFileName(s) : s;

            System.Drawing.Point upperLeft = TrayInfo.GetTrayLocation(left, top);
            Left = upperLeft.X;
            Top = upperLeft.Y;

            this.BeginAnimation(Window.OpacityProperty,
                         new DoubleAnimation(ich.Opacity, max, new Duration(new TimeSpan(0, 0, 0, 0, 500))));
            App.notifyIcon3();
            showTimer.Stop();
            showTimer.Interval = TimeSpan.FromMilliseconds(zeit);
            showTimer.Start();
        }
        private void hide()
        {
            showTimer.Stop();
            this.BeginAnimation(Window.OpacityProperty,
                          new DoubleAnimation(ich.Opacity, 0, new Duration(new TimeSpan(0, 0, 0, 1))));
            App.notifyIcon1();
        }
        private void showTimer_Tick(object sender, EventArgs e)
        {
            hide();
        }

        private void ich_MouseUp(object sender, MouseButtonEventArgs e)
        {
            hide();
            PID = linkPID;
            OpenAndMakeIt(link, true);
        }
        private void ich_Loaded(object sender, RoutedEventArgs e)
        {
            menu.toolWindow(this);
        }

        private void ich_MouseMove(object sender, MouseEventArgs e)
        {
            showTimer.Stop();
        }

        private void ich_MouseLeave(object sender, MouseEventArgs e)
        {
            showTimer.Start();
        }
    }
}
