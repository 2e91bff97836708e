/*
 * Wraps registry and shell calls: it sets, checks and removes the per-user Run entry for
 * autostart, finds the programs registered for http, mailto, shell and file extensions, and gets
 * the roaming AppData and Windows folders. The lookups read the default value of a
 * shell\open\command key, drop quotes and cut the command after its last ".exe" to leave just the
 * program path. App calls these once at startup to fill its browser, email and explorer paths.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace Wpf
{
    class Helper
    {
        #region for autostart
        /// <summary>
        /// Relative to HKEY_CURRENT_USER, so autostart applies only to the current user.
        /// </summary>
        private const string RUN_LOCATION = @"Software\Microsoft\Windows\CurrentVersion\Run";

        [DllImport("shell32.dll")]
        static extern int SHGetKnownFolderPath(ref Guid rfid, int dwFlags, int hToken, out IntPtr path);

        [DllImport("ole32.dll")]
        static extern void CoTaskMemFree(IntPtr pv);

        [DllImport("shell32.dll")]
        private static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, uint dwFlags, [Out] StringBuilder pszPath);
 

        /// <summary>
        /// Creates the Run key if needed and overwrites any existing value of the same name.
        /// </summary>
        public static void SetAutoStart(string keyName, string assemblyLocation)
        {
            using (RegistryKey rkApp = Registry.CurrentUser.CreateSubKey(RUN_LOCATION))
                rkApp.SetValue(keyName, assemblyLocation);
        }

        /// <summary>
        /// True only when a value exists and matches the given path exactly.
        /// </summary>
        public static bool IsAutoStartEnabled(string keyName, string assemblyLocation)
        {
            using (RegistryKey rkApp = Registry.CurrentUser.OpenSubKey(RUN_LOCATION))
            {
                if (rkApp == null) return false;
                string value = (string)rkApp.GetValue(keyName);
                if (value == null) return false;
                return (value == assemblyLocation);
            }
        }

        /// <summary>
        /// DeleteValue throws when the value is missing; App calls this only after
        /// IsAutoStartEnabled returned true.
        /// </summary>
        public static void UnSetAutoStart(string keyName)
        {
            using (RegistryKey rkApp = Registry.CurrentUser.CreateSubKey(RUN_LOCATION))
                rkApp.DeleteValue(keyName);
        }

        
        #endregion

        /// <summary>
        /// Lowercases the open command and removes quotes, e.g. "c:\app\web.exe" -url "%1" becomes
        /// c:\app\web.exe -url %1 and then c:\app\web.exe. No catch: errors reach the caller after
        /// the key is closed.
        /// </summary>
        public string getDefaultBrowser()
        {

            string browser = string.Empty;
            RegistryKey key = null;
            try
            {
                key = Registry.ClassesRoot.OpenSubKey(@"HTTP\shell\open\command", false);

                //trim off quotes
                browser = key.GetValue(null).ToString().ToLower().Replace("\"", "");              
                if (!browser.EndsWith("exe"))
                {
                    //get rid of everything after the ".exe"
                    browser = browser.Substring(0, browser.LastIndexOf(".exe") + 4);
                }
            }

            finally
            {
                if (key != null)
                {
                    key.Close();
                }
            }
            return browser;
        }

        public string getDefaultEmailClient()
        {
            string emailapp = string.Empty;
            RegistryKey key = null;
            try
            {
                key = Registry.ClassesRoot.OpenSubKey(@"mailto\shell\open\command", false);

                //trim off quotes
                emailapp = key.GetValue(null).ToString().ToLower().Replace("\"", "");
                if (!emailapp.EndsWith("exe"))
                {
                    //get rid of everything after the ".exe"
                    emailapp = emailapp.Substring(0, emailapp.LastIndexOf(".exe") + 4);
                }
            }
            finally
            {
                if (key != null)
                {
                    key.Close();
                }
            }
            return emailapp;
        }

        /// <summary>
        /// When the Shell command key is absent, falls back to explorer.exe in the Windows folder.
        /// </summary>
        internal string getDefaultExplorer()
        {
            string app = string.Empty;
            RegistryKey key = null;
            try
            {
                key = Registry.ClassesRoot.OpenSubKey(@"Shell\shell\open\command", false);
                
                if (key != null)
                {
                    //trim off quotes
                    app = key.GetValue(null).ToString().ToLower().Replace("\"", "");
                    if (!app.EndsWith("exe"))
                    {
                        //get rid of everything after the ".exe"
                        app = app.Substring(0, app.LastIndexOf(".exe") + 4);
                    }
                }
                else
                { 
                    StringBuilder sb = new StringBuilder(260);
                    SHGetFolderPath(IntPtr.Zero, (int)CSIDL.WINDOWS, IntPtr.Zero, 0, sb);
                    app = sb.ToString() + @"\explorer.exe";
                }                   
            }

            finally
            {
                if (key != null)
                {
                    key.Close();
                }
            }
            return app;
        }

        /// <summary>
        /// Takes an extension such as ".txt", reads its class name from HKEY_CLASSES_ROOT, then
        /// that class's open command. For "c:\x\ed.exe" "%1", the cut after .exe leaves
        /// "c:\x\ed.exe, and splitting on quotes gives an empty string and c:\x\ed.exe, so the
        /// second part is returned. An extension or class without a registry key gives an empty
        /// string.
        /// </summary>
        internal string getDefaultProgram(string end)
        {
            string res = string.Empty;

            var dxExt = Convert.ToString(Registry.GetValue(@"HKEY_CLASSES_ROOT\" + end, "", ""));
            if (!string.IsNullOrEmpty(dxExt))
            {
                res = Convert.ToString(Registry.GetValue(@"HKEY_CLASSES_ROOT\" + dxExt + @"\SHELL\Open\COMMAND", "", " ")).ToLower();
            }
            if (!string.IsNullOrEmpty(res))
            {
                if (!res.EndsWith("exe"))
                {
                    //get rid of everything after the ".exe"
                    res = res.Substring(0, res.LastIndexOf(".exe") + 4);
                }
                string[] s = res.Split(new Char[] {'"'});
                if (s.Length >= 2)
                    return s[1];
                else
                    return s[0];
            }
            return res;
        }

        /// <summary>
        /// Returns the current user's roaming AppData folder.
        /// </summary>
        internal string GetAppPath()
        {
            StringBuilder sb = new StringBuilder(260);
            SHGetFolderPath(IntPtr.Zero, (int)CSIDL.APPDATA, IntPtr.Zero, 0, sb);
            return sb.ToString();
        }

        /// <summary>
        /// Returns the same path as getDefaultExplorer.
        /// </summary>
        internal string getDefaultTel()
        {
            return this.getDefaultExplorer();
        }
    }

    /// <summary>
    /// Passed to IconHandler.IconFromFile to choose the small or large icon.
    /// </summary>
    public enum IconSize : uint
    {
        Large = 0,
        Small = 1
    }

    /// <summary>
    /// Folder ids that Helper passes to SHGetFolderPath.
    /// </summary>
    public enum CSIDL
    {
        APPDATA = 0x1A,
        WINDOWS = 0x24
    }

    /// <summary>
    /// Flag values can be combined, e.g. Control | Shift is 6.
    /// </summary>
    [Flags]
    public enum ModifierKeys : uint
    {
        Alt = 1,
        Control = 2,
        Shift = 4,
        Win = 8
    }

    /// <summary>
    /// Field layout of the shell file-info structure, with fixed 260- and 80-character text
    /// buffers.
    /// </summary>
    struct SHFILEINFO
    {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }
}
