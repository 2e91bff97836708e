/*
 * Runs the small tray popup window. show fades it in halfway between the cursor and a tray-side
 * point, hide fades it out and calls App.notifyIcon1, and a close request is turned into hide so
 * the window is reused. The static fadeIn and toolWindow helpers work on any Window. App.dTimer is
 * stopped while the pointer moves over the window and restarted when it leaves, and the close
 * image disposes the tray icon before shutting the application down.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace Wpf
{
    /// <summary>
    /// Interaction logic for menu.xaml
    /// </summary>
    public partial class menu : Window
    {
        // Define the Extended Window Styles  
        [Flags]
        public enum ExtendedWindowStyles
        {
            WS_EX_TOOLWINDOW = 0x00000080,
        }

        // Define the fields used in GetWindowLong  
        public enum GetWindowLongFields
        {
            GWL_EXSTYLE = (-20),
        }
        /// <summary>
        /// Offsets handed to TrayInfo.GetTrayLocation by show().
        /// </summary>
        private int top = 60, left = 170;

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(ref System.Drawing.Point lpPoint);

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", SetLastError = true)]
        static extern IntPtr IntSetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong", SetLastError = true)]
        static extern int IntSetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("kernel32.dll")]
        public static extern void SetLastError(int dwErrorCode);

        public menu()
        {
            InitializeComponent();
        }
        public void hide()
        {
            this.BeginAnimation(Window.OpacityProperty,
                          new DoubleAnimation(ich.Opacity, 0, new Duration(new TimeSpan(0, 0, 0, 1))));
            // BeginAnimation returns at once, so notifyIcon1 runs while the fade is still in
            // progress.
            App.notifyIcon1();
        }
        public void show()
        {
            // Only a nearly transparent window (opacity below 0.1) is repositioned and faded in.
            if (ich.Opacity < 0.1)
            {
                fadeIn(this, left, top);
            }
        }
        /// <summary>
        /// Places the window halfway between the cursor and the tray point for these offsets, and
        /// fades it in.
        /// </summary>
        internal static void fadeIn(Window w, int left, int top)
        {
            System.Drawing.Point pt;
            pt = new System.Drawing.Point();
            GetCursorPos(ref pt);

            System.Drawing.Point upperLeft = TrayInfo.GetTrayLocation(left, top);
            // With the tray point at (800, 600) and the cursor at (1000, 700), Left becomes 900
            // and Top 650; integer division drops any half pixel.
            w.Left = (upperLeft.X + pt.X) / 2;
            w.Top = (upperLeft.Y + pt.Y) / 2;

            // Starts from the window's current opacity, so a half-faded window continues from
            // where it is.
            w.BeginAnimation(Window.OpacityProperty,
                         new DoubleAnimation(w.Opacity, 0.99, new Duration(new TimeSpan(0, 0, 0, 0, 500))));
        }
        private void ich_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            hide();
        }

        private void imgClose_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            App.logDebug("Icon exit clicked...");

            // The tray icon is disposed before shutdown so it is removed from the notification
            // area.
            App.notifyIcon.Dispose();
            App.ShutDown();
        }
        private void ich_Loaded(object sender, RoutedEventArgs e)
        {

            // Set in English first, then replaced with German text outside English mode.
            imgClose.ToolTip = "Exit " + App.appName;
            if (!App.english)
            {
                imgClose.ToolTip = App.appName + " beenden";
            }
            toolWindow(this);
        }
        /// <summary>
        /// Gives the window the tool-window style, which keeps it out of the task switcher.
        /// </summary>
        internal static void toolWindow(Window w)
        {
            WindowInteropHelper wndHelper = new WindowInteropHelper(w);
            int exStyle = (int)GetWindowLong(wndHelper.Handle, (int)GetWindowLongFields.GWL_EXSTYLE);

            exStyle |= (int)ExtendedWindowStyles.WS_EX_TOOLWINDOW;
            SetWindowLong(wndHelper.Handle, (int)GetWindowLongFields.GWL_EXSTYLE, (IntPtr)exStyle);

        }


        private void ich_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            App.dTimer.Stop();
        }

        private void ich_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            App.dTimer.Start();
        }
        /// <summary>
        /// Last error is reset to 0 first because a zero return can be a valid previous value; only
        /// zero with a nonzero error raises Win32Exception. A 32-bit process calls SetWindowLong
        /// and a 64-bit one SetWindowLongPtr.
        /// </summary>
        public static IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
        {
            int error = 0; IntPtr result = IntPtr.Zero; SetLastError(0);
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
            // Keeps the low 32 bits; unchecked prevents an OverflowException in checked builds.
            return unchecked((int)intPtr.ToInt64());
        }
    }
}
