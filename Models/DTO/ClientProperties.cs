/*
 * Plain data classes for a pet as the client holds it: text labels, two experience counts, and
 * integer stats split into four group classes, with each group held as its own nested object.
 * Every string starts empty and every group starts as a new instance, so an object read from JSON
 * that lacks a key keeps a non-null default. The login window fills one of these from the server's
 * "mpet" JSON using System.Text.Json defaults, which match property names by exact case.
 */
namespace Models.DTO
{
    /// <summary>
    /// 宠物在客户端显示的属性
    /// </summary>
    public class ClientProperties
    {
        public string Nickname { get; set; } = string.Empty;
        public string Jingjie { get; set; } = string.Empty;
        /// <summary>
        /// Level is text, not a number, so it must be parsed before any comparison or arithmetic.
        /// </summary>
        public string Level { get; set; } = string.Empty;
        public string Remark { get; set; } = string.Empty;
        public string Status { get; set; } = string.Empty;
        public string Category { get; set; } = string.Empty;
        public int Jingyan { get; set; }
        public int NextJingyan { get; set; }
        public LifeProperties FinalLifeProperties { get; set; } = new LifeProperties();
        public LifeProperties ActureLifeProperties { get; set; } = new LifeProperties();
        public LiveProperties FinalLiveProperties { get; set; } = new LiveProperties();
        public LiveProperties ActureLiveProperties { get; set; } = new LiveProperties();
        public FirstProperties FinalFirstProperties { get; set; } = new FirstProperties();
        public SecondProperties FinalSecondProperties { get; set; } = new SecondProperties();
    }

    //生命
    public class LifeProperties
    {
        public int tili { get; set; }
        public int yaoyuan { get; set; }
    }

    //生活
    public class LiveProperties
    {
        public int wenbao { get; set; }
        public int qingjie { get; set; }
        public int jiankang { get; set; }
    }

    //一级属性
    public class FirstProperties
    {
        public int tige { get; set; }
        public int zhihui { get; set; }
        public int liliang { get; set; }
        public int dingli { get; set; }
        public int shenfa { get; set; }
    }

    //二级属性
    public class SecondProperties
    {
        public int neigong { get; set; }
        public int waigong { get; set; }
        public int neifang { get; set; }
        public int waifang { get; set; }
        public int mingzhong { get; set; }
        public int shanbi { get; set; }
        public int baoji { get; set; }
        public int baofang { get; set; }
    }
}
