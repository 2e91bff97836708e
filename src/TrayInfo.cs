/*
 * Computes the popup's screen point from the taskbar edge and work area, applying the caller's
 * offsets plus fixed margins per edge.
 */
using System.Windows.Interop;
using System.Drawing;

namespace Wpf
{
    public static class TrayInfo
    {
        /// <summary>
        /// Calculates the x and y location for the popup window
        /// </summary>
        /// <param name="dx">horizontal offset of the popup window</param>
        /// <param name="dy">vertical offset of the popup window</param>
        /// <returns>location of the popup window</returns>
        public static Point GetTrayLocation(int dx, int dy)
        {
            AppBarInfo ABInfo = new AppBarInfo();
            // Must run before WorkArea and Edge are read.
            ABInfo.GetSystemTaskBarPosition();
            Rectangle wa = ABInfo.WorkArea;

            int x = 0;
            int y = 0;
            // position depends on the taskbar edge
            if (ABInfo.Edge == AppBarInfo.ScreenEdge.Left)
            {
                x = wa.Left + dx - 45;
                y = wa.Bottom - dy-40;
            }
            else if (ABInfo.Edge == AppBarInfo.ScreenEdge.Bottom)
            {
                // Bottom edge: larger offsets move the popup left from the right edge and up from
                // the bottom.
                x = wa.Right - dx;
                y = wa.Bottom - dy-20;
            }
            else if (ABInfo.Edge == AppBarInfo.ScreenEdge.Top)
            {
                x = wa.Right + dx-420;
                // Top edge: dy moves the popup down from the work area's top.
                y = wa.Top + dy+20;
            }
            else if (ABInfo.Edge == AppBarInfo.ScreenEdge.Right)
            {
                x = wa.Right - dx - 10;
                y = wa.Bottom - dy - 160;
            }
            // An edge matching none of the cases leaves the point at (0, 0).
            return new Point(x, y);
        }
    }
}
