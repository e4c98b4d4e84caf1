using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace 百度提交.Tests
{
    // One class, so the tests never share Console or the working folder at the same time.
    public class ProgramTests
    {
        // Runs a job against a new stand-in with quota 10 and returns its 成功 lines.
        static string[] Run(string job, int port, string input, params string[] urlTxt)
        {
            Task.Run(() => BaiduPush.Program.Main(new[] { port.ToString(), "10" }));
            // The port is probed up to 100 times, 50 ms apart. On the 101st failure the filter is
            // false, so the SocketException escapes and the test fails.
            for (int i = 0; ; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) when (i < 100) { Thread.Sleep(50); }
            }
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
            File.WriteAllText("api.txt", string.Format("http://127.0.0.1:{0}/urls?site=example.com&token=test", port));
            File.WriteAllLines("url.txt", urlTxt);
            var output = new StringWriter();
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            Type.GetType("百度提交.Program, 百度提交").GetMethod(job, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            return output.ToString().Split('\n').Where(l => l.StartsWith("成功")).ToArray();
        }

        static string[] Field(string[] lines, int index)
        {
            // Lines are split on the full-width colon and on tab, and the chosen field is trimmed.
            // Sorting makes the check independent of the order in which lines were printed.
            return lines.Select(l => l.Split('：', '\t')[index].Trim()).Order().ToArray();
        }

        [Fact]
        public void DynamicUrlsArePostedWithTheirRemain()
        {
            var lines = Run("urls", 18301, "example.com\n3\nid\n");
            Assert.Equal(new[] { "http://example.com/?id1.html", "http://example.com/?id2.html", "http://example.com/?id3.html" }, Field(lines, 1));
            // Remain steps by one, 10→9→8→7, so each URL went in its own request.
            Assert.Equal(new[] { "7", "8", "9" }, Field(lines, 4));
        }

        [Fact]
        public void EachUrlTxtLineIsPostedAndTheBlankOneCostsNothing()
        {
            var lines = Run("txt", 18302, "", "http://example.com/a.html", "", "http://example.com/b.html");
            Assert.Equal(new[] { "http://example.com/a.html", "http://example.com/b.html" }, Field(lines, 1));
            // Two one-URL posts take the quota from 10 to 9 and then 8.
            Assert.Equal(new[] { "8", "9" }, Field(lines, 4));
        }
    }
}
