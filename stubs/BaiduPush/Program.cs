// Stand-in for Baidu's link-submission API (POST /urls?site=SITE&token=TOKEN), listening on
// http://127.0.0.1:PORT/ until stopped: dotnet run --project stubs/BaiduPush -- PORT QUOTA
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace BaiduPush
{
    /// <summary>
    /// The site and token in the query are never read here, unlike Baidu's service, which rejects
    /// an unknown site or a token that does not match it.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            int remain = int.Parse(args[1]);
            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", args[0]));
            listener.Start();
            while (true)
            {
                var context = listener.GetContext();
                // One address a line; blank lines are dropped.
                var urls = new StreamReader(context.Request.InputStream).ReadToEnd()
                    .Split('\n').Select(l => l.Trim()).Where(l => l != "").ToArray();
                string reply;
                if (urls.Length == 0 || urls.Length > remain)
                {
                    context.Response.StatusCode = 400;
                    reply = string.Format("{{\"error\":400,\"message\":\"{0}\"}}", urls.Length == 0 ? "empty content" : "over quota");
                }
                else
                {
                    remain -= urls.Length;
                    foreach (var url in urls)
                    {
                        Console.WriteLine(url);
                    }
                    reply = string.Format("{{\"remain\":{0},\"success\":{1}}}", remain, urls.Length);
                }
                var body = Encoding.UTF8.GetBytes(reply);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
