/*
 * Reads a mode choice from the console, then builds or loads a list of addresses and posts each
 * one as a plain-text body to the endpoint read from api.txt. Mode 1 generates numbered addresses
 * from a typed domain, count and prefix, and any other number reads url.txt line by line. Each
 * reply is parsed as JSON for its "remain" value, and one line is printed per address.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace 百度提交
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("欢迎使用：收录宝V2.0");
            Console.WriteLine("\n1.将百度的api接口地址放到程序目录的api.txt");
            Console.WriteLine("2.将需要提交的网址放到url.txt（动态提交不用）");
            Console.WriteLine("3.选择模式运行");
            Console.WriteLine("反馈BUG者拉出去暴打两个小时\n\n\n");
            Console.Write("请选择模式（1.动态URL提交\t2.文本url提交）：");
            // int.Parse throws on empty or non-numeric input, so the program stops before either
            // mode runs.
            int md = int.Parse(Console.ReadLine());
            if (md == 1)
            {
                urls();
            }
            else
            {
                txt();
            }
            // Waiting for a key keeps the window open once every post has printed its line.
            Console.ReadKey();
        }

        static void urls()
        {
            // The file's whole text, including any trailing newline, is used as the endpoint.
            var api = File.ReadAllText("api.txt");
            Console.Write("请输入域名：");
            var http = Console.ReadLine();
            Console.Write("请输入动态提交数量：");
            int nums =  int.Parse(Console.ReadLine());
            Console.Write("请输入组合ID（如：id）：");
            string id = Console.ReadLine();
            Console.WriteLine();

            for (int i = 1; i < nums+1; i++)
            {
                var url = string.Format("http://{0}/?{1}{2}.html", http,id,i);
                baidu(api,url).Wait();
            }
        }
        static void txt()
        {
            List<string> url = new List<string>();

            // Blank lines are kept, and each one is posted as an empty body.
            url.AddRange(File.ReadAllLines("url.txt"));
            var api = File.ReadAllText("api.txt");
            foreach (var item in url)
            {
                baidu(api,item).Wait();
            }
        }
        /// <summary>
        /// Callers wait for each post in turn, so the output lines come in order. Any failure,
        /// including a reply without "remain", prints 失败 with the address.
        /// </summary>
        static async Task baidu(string api, string urls)
        {
            using(HttpClient http = new HttpClient())
            {
                var text = new StringContent(urls);

                try
                {
                    var msg = await http.PostAsync(api, text);
                    string bd = await msg.Content.ReadAsStringAsync();
                    // A reply that is not a JSON object fails this cast, and the catch reports the
                    // address as failed.
                    JObject jarr = (JObject)JsonConvert.DeserializeObject(bd);
                    var remain = jarr["remain"].ToString();
                    Console.WriteLine(string.Format("成功：{0}\t\t剩余额度：{1}",urls,remain));
                }
                catch (Exception)
                {
                    Console.WriteLine(string.Format("失败：{0}",urls));
                }
            }
        }
    }
}
