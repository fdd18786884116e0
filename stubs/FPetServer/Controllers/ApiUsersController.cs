// Plain stand-in for the FPet game server: register and login, kept in memory.
using FySystem.IO;
using FySystem.Net.LSTP.MC;
using FySystem.Secure;
using Models.DTO;
using Models.Entities;
using System;
using System.Text.Json;

namespace FPetServer.Controllers
{
    public class ApiUsersController : LSTPControllerBase
    {
        [LSTPApi]
        public void Register(CSon data)
        {
            string username = data["username"].StringValue ?? "";
            lock (Store.Accounts)
            {
                if (Store.Accounts.ContainsKey(username))
                {
                    this.Response.WriteError(1, "用户名已存在~");
                    return;
                }
                if (data["password"].StringValue != data["pwdconfirm"].StringValue)
                {
                    this.Response.WriteError(2, "两次输入的密码不一致~");
                    return;
                }
                User user = new User { id = Guid.NewGuid().ToString("N"), username = username, nickname = data["nickname"].StringValue ?? "", sex = data["sex"].StringValue ?? "" };
                Store.Accounts[username] = new Account { PasswordMD5 = data["password"].StringValue ?? "", User = user, Pet = NewPet(user.nickname) };
            }
        }

        /// <summary>
        /// 登录成功后记下连接，推送时用
        /// </summary>
        [LSTPApi]
        public void Login(CSon data)
        {
            lock (Store.Accounts)
            {
                if (!Store.Accounts.TryGetValue(data["username"].StringValue ?? "", out Account? account) || account.PasswordMD5 != MD5.MD5Encrypt(data["pwd"].StringValue ?? ""))
                {
                    this.Response.WriteError(1, "用户名或密码错误~");
                    return;
                }
                Store.Logins[account.User.id] = this.Connection;
                CSon body = new CSon(CSon.CSonTypes.Object);
                body.Add("user", JsonSerializer.Serialize(account.User));
                body.Add("mpet", JsonSerializer.Serialize(account.Pet));
                this.Response.Body = body;
            }
        }

        private static ClientProperties NewPet(string nickname)
        {
            return new ClientProperties
            {
                Nickname = nickname,
                Jingjie = "炼气",
                Level = "一层",
                Remark = "新来的小宠物",
                Status = "0",
                Category = "0",
                NextJingyan = 100,
                FinalLifeProperties = new LifeProperties { tili = 100, yaoyuan = 100 },
                ActureLifeProperties = new LifeProperties { tili = 100, yaoyuan = 100 },
                FinalLiveProperties = new LiveProperties { wenbao = 100, qingjie = 100, jiankang = 100 },
                ActureLiveProperties = new LiveProperties { wenbao = 80, qingjie = 80, jiankang = 80 },
                FinalFirstProperties = new FirstProperties { tige = 10, zhihui = 10, liliang = 10, dingli = 10, shenfa = 10 },
                FinalSecondProperties = new SecondProperties { neigong = 20, waigong = 20, neifang = 10, waifang = 10, mingzhong = 5, shanbi = 5, baoji = 5, baofang = 5 },
            };
        }
    }
}
