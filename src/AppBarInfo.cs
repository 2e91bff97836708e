/*
 * Asks the shell at which screen edge the taskbar stands, and gives the primary screen's work
 * area, for TrayInfo to place the popups beside the tray.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Wpf
{
    public class AppBarInfo
    {
        private const uint ABM_GETTASKBARPOS = 5;

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int left, top, right, bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct APPBARDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public uint uCallbackMessage;
            public uint uEdge;
            public RECT rc;
            public IntPtr lParam;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("shell32.dll")]
        private static extern IntPtr SHAppBarMessage(uint dwMessage, ref APPBARDATA pData);

        /// <summary>
        /// The ABE_ values of the taskbar edge.
        /// </summary>
        public enum ScreenEdge
        {
            Undefined = -1,
            Left = 0,
            Top = 1,
            Right = 2,
            Bottom = 3
        }

        private ScreenEdge edge = ScreenEdge.Undefined;

        public ScreenEdge Edge
        {
            get { return edge; }
        }

        public Rectangle WorkArea
        {
            get { return System.Windows.Forms.Screen.PrimaryScreen.WorkingArea; }
        }

        /// <summary>
        /// Keeps the edge the shell reports; it stays Undefined when the shell gives none.
        /// </summary>
        public void GetSystemTaskBarPosition()
        {
            APPBARDATA data = new APPBARDATA();
            data.cbSize = Marshal.SizeOf(data);
            data.hWnd = FindWindow("Shell_TrayWnd", null);
            if (SHAppBarMessage(ABM_GETTASKBARPOS, ref data) != IntPtr.Zero)
            {
                edge = (ScreenEdge)data.uEdge;
            }
        }
    }
}
