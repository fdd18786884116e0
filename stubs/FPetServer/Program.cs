// Plain stand-in for the FPet game server: answers the client's calls (stubs/FySystem) from what it
// keeps in memory, serves the order console on 8082 and pushes on typed commands.
// Start: FPetServer [version folder]   Commands: pet <username> <property> <value>, lottery
using FySystem.IO;
using FySystem.Net.LSTP;
using FySystem.Net.LSTP.MC;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Models.DTO;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;

namespace FPetServer
{
    public class Program
    {
        //与客户端 settings.json 的 ServerPort 一致
        public const int PORT = 8081;

        public static void Main(string[] args)
        {
            if (args.Length == 2)
            {
                Store.Version = args[0];
                Store.UpdateDir = Path.GetFullPath(args[1]);
            }
            LSTPMCServer server = new LSTPMCServer(IPAddress.Loopback, PORT, typeof(Program).Assembly);
            server.Start();

            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            WebApplication web = builder.Build();
            web.MapGet("/dinners/console", () => Results.Content(GetConsolePage(), "text/html; charset=utf-8"));
            web.Lifetime.ApplicationStopped.Register(() => Environment.Exit(0));
            web.RunAsync("http://127.0.0.1:8082");
            Console.WriteLine($"FPet 服务（替身）已启动：127.0.0.1:{PORT}，后台 http://127.0.0.1:8082/dinners/console");
            Console.WriteLine("命令：pet <用户名> <属性> <值> | lottery");

            string? line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 4 && words[0] == "pet")
                        PushPet(words[1], words[2], int.Parse(words[3]));
                    else if (words.Length == 1 && words[0] == "lottery")
                        PushLottery(server);
                    else if (words.Length > 0)
                        Console.WriteLine("命令：pet <用户名> <属性> <值> | lottery");
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            web.WaitForShutdown();
        }

        /// <summary>
        /// 改已登录用户宠物的一个属性（先找实际值，再找最终值），推送给该用户
        /// </summary>
        private static void PushPet(string username, string property, int value)
        {
            CSon body = new CSon(CSon.CSonTypes.Object);
            LSTPConnection? connection = null;
            lock (Store.Accounts)
            {
                if (!Store.Accounts.TryGetValue(username, out Account? account) || !Store.Logins.TryGetValue(account.User.id, out connection))
                    throw new Exception("用户未登录：" + username);
                object? group = typeof(ClientProperties).GetProperties().Where(p => p.Name.EndsWith("Properties")).OrderBy(p => !p.Name.StartsWith("Acture"))
                    .Select(p => p.GetValue(account.Pet)).FirstOrDefault(g => g!.GetType().GetProperty(property) != null);
                if (group == null)
                    throw new Exception("没有这个属性：" + property);
                group.GetType().GetProperty(property)!.SetValue(group, value);
                body.Add("mpet", JsonSerializer.Serialize(account.Pet));
            }
            connection.BeginCall(new LSTPWebRequest("/ApiPet/UpdateUIProperties") { Body = body }, PrintResponse);
        }

        /// <summary>
        /// 随机抽一个订单，推送给所有连接
        /// </summary>
        private static void PushLottery(LSTPMCServer server)
        {
            CSon body = new CSon(CSon.CSonTypes.Object);
            lock (Store.Orders)
            {
                if (Store.Orders.Count == 0)
                    throw new Exception("还没有订单");
                Order order = Store.Orders[Random.Shared.Next(Store.Orders.Count)];
                body.Add("name", order.name);
                body.Add("remark", order.remark);
            }
            lock (server.Connections)
                foreach (LSTPConnection connection in server.Connections.Where(c => c.Connected))
                    connection.BeginCall(new LSTPWebRequest("/ApiDinner/PushLotteryResult") { Body = body }, PrintResponse);
        }

        private static void PrintResponse(LSTPResponse response)
        {
            Console.WriteLine(response.Status == 0 ? "推送成功" : "推送失败：" + response.Error);
        }

        private static string GetConsolePage()
        {
            StringBuilder html = new StringBuilder("<html><head><meta charset=\"utf-8\"><title>点餐后台</title></head><body><table border=\"1\"><tr><th>企业</th><th>姓名</th><th>备注</th></tr>");
            lock (Store.Orders)
                foreach (Order order in Store.Orders)
                    html.Append($"<tr><td>{WebUtility.HtmlEncode(order.ename)}</td><td>{WebUtility.HtmlEncode(order.name)}</td><td>{WebUtility.HtmlEncode(order.remark)}</td></tr>");
            return html.Append("</table></body></html>").ToString();
        }
    }
}
