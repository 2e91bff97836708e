using System.IO;
using Wpf;
using Xunit;

namespace ClipMon.Tests
{
    public class IniFileTests
    {
        [Fact]
        public void ValueIsReadFromItsOwnSectionOnly()
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, new[] { "[main]", "showtime=1", "[times]", "showtime = 1700", "other=2" });
            try
            {
                IniFile ini = new IniFile(path);
                Assert.Equal("1700", ini.IniReadValue("times", "showtime"));
                Assert.Equal("", ini.IniReadValue("main", "other"));
                Assert.Equal("", new IniFile(path + ".missing").IniReadValue("times", "showtime"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
