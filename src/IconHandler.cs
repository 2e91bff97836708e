/*
 * Gets icons from the shell: the icon at an index inside a program or library file, and the icon
 * the shell shows for a file. Each icon handle is copied into a managed Icon and then freed.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace Wpf
{
    public class IconHandler
    {
        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x10;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x80;

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern uint ExtractIconEx(string szFileName, int nIconIndex, IntPtr[] phiconLarge, IntPtr[] phiconSmall, uint nIcons);

        [DllImport("shell32.dll")]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        internal static extern bool DestroyIcon(IntPtr hIcon);

        [DllImport("gdi32.dll")]
        internal static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Throws for a null, empty or missing file, and when the file has no icon at that index.
        /// </summary>
        public static Icon IconFromFile(string file, IconSize size, int index)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                throw new FileNotFoundException("no icon file", file);

            IntPtr[] large = new IntPtr[1];
            IntPtr[] small = new IntPtr[1];
            ExtractIconEx(file, index, large, small, 1);
            if (size == IconSize.Small)
            {
                DestroyIcon(large[0]);
                return ToIcon(small[0]);
            }
            DestroyIcon(small[0]);
            return ToIcon(large[0]);
        }

        /// <summary>
        /// An existing file gives its own icon; a null, empty or missing path is asked with the
        /// file attributes alone, so it still gives the generic icon for its extension.
        /// </summary>
        public static Icon IconFromFile(string file, IconSize size)
        {
            SHFILEINFO info = new SHFILEINFO();
            uint byAttributes = File.Exists(file) ? 0 : SHGFI_USEFILEATTRIBUTES;
            SHGetFileInfo(file ?? string.Empty, FILE_ATTRIBUTE_NORMAL, ref info, (uint)Marshal.SizeOf(info), SHGFI_ICON | byAttributes | (uint)size);
            return ToIcon(info.hIcon);
        }

        private static Icon ToIcon(IntPtr hIcon)
        {
            Icon icon = (Icon)Icon.FromHandle(hIcon).Clone();
            DestroyIcon(hIcon);
            return icon;
        }
    }
}
