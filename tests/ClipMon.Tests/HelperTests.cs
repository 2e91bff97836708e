using Microsoft.Win32;
using Wpf;
using Xunit;

namespace ClipMon.Tests
{
    public class HelperTests
    {
        [Fact]
        public void AutoStartIsSetForItsPathAndRemoved()
        {
            Helper.SetAutoStart("ClipMonTest", @"C:\App\ClipMon.exe");
            try
            {
                Assert.True(Helper.IsAutoStartEnabled("ClipMonTest", @"C:\App\ClipMon.exe"));
                Assert.False(Helper.IsAutoStartEnabled("ClipMonTest", @"C:\Other\ClipMon.exe"));
            }
            finally
            {
                Helper.UnSetAutoStart("ClipMonTest");
            }
            Assert.False(Helper.IsAutoStartEnabled("ClipMonTest", @"C:\App\ClipMon.exe"));
        }

        [Fact]
        public void DefaultBrowserIsTheProgramOfTheOpenCommand()
        {
            bool existed = Registry.ClassesRoot.OpenSubKey("HTTP") != null;
            RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"HTTP\shell\open\command");
            object old = key.GetValue(null);
            key.SetValue(null, "\"C:\\App\\Web.exe\" -url \"%1\"");
            try
            {
                Assert.Equal(@"c:\app\web.exe", new Helper().getDefaultBrowser());
            }
            finally
            {
                if (!existed) Registry.ClassesRoot.DeleteSubKeyTree("HTTP");
                else if (old == null) key.DeleteValue("");
                else key.SetValue(null, old);
                key.Close();
            }
        }

        [Theory]
        [InlineData("\"C:\\App\\Edit.exe\" \"%1\"", @"c:\app\edit.exe")]
        [InlineData(@"C:\App\EDIT.EXE %1", @"c:\app\edit.exe")]
        public void DefaultProgramFollowsTheExtensionToItsOpenCommand(string command, string program)
        {
            Registry.ClassesRoot.CreateSubKey(".clipmontest").SetValue(null, "ClipMonTest.File");
            Registry.ClassesRoot.CreateSubKey(@"ClipMonTest.File\shell\open\command").SetValue(null, command);
            try
            {
                Assert.Equal(program, new Helper().getDefaultProgram(".clipmontest"));
            }
            finally
            {
                Registry.ClassesRoot.DeleteSubKeyTree(".clipmontest");
                Registry.ClassesRoot.DeleteSubKeyTree("ClipMonTest.File");
            }
        }
    }
}
