// Plain stand-in for the FPet game server: what it keeps, in memory only.
using FySystem.Net.LSTP;
using Models.DTO;
using Models.Entities;
using System.Collections.Generic;

namespace FPetServer
{
    public class Account
    {
        public string PasswordMD5 { get; set; } = string.Empty;
        public User User { get; set; } = new User();
        public ClientProperties Pet { get; set; } = new ClientProperties();
    }

    public class Order
    {
        public string ename { get; set; } = string.Empty;
        public string name { get; set; } = string.Empty;
        public string remark { get; set; } = string.Empty;
    }

    public static class Store
    {
        //更新：版本和文件夹，由启动参数给出
        public static string Version { get; set; } = string.Empty;
        public static string UpdateDir { get; set; } = string.Empty;

        //用户名 -> 账户；用户 id -> 登录的连接
        public static Dictionary<string, Account> Accounts { get; } = new Dictionary<string, Account>();
        public static Dictionary<string, LSTPConnection> Logins { get; } = new Dictionary<string, LSTPConnection>();
        public static List<Order> Orders { get; } = new List<Order>();

        //固定的园区和企业：企业 id -> (园区 id, 企业名称)
        public static Dictionary<string, string> Parks { get; } = new Dictionary<string, string> { ["1"] = "软件园", ["2"] = "科技园" };
        public static Dictionary<string, (string ParkId, string Name)> Enterprises { get; } = new Dictionary<string, (string, string)>
        {
            ["11"] = ("1", "星火科技"),
            ["12"] = ("1", "云帆网络"),
            ["21"] = ("2", "青山软件"),
        };
    }
}
