/*
 * Holds server, login and ordering settings, read from and written to settings.json beside the
 * program with System.Text.Json.
 */
using System;
using System.IO;
using System.Text.Json;

namespace FPet.Global
{
    /// <summary>
    /// settings.json 程序目录下的配置
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// BaseDirectory ends with a separator, so plain concatenation lands inside the program
        /// folder.
        /// </summary>
        private static string FILE_PATH = AppDomain.CurrentDomain.BaseDirectory + "settings.json";

        public string ServerIP { get; set; } = string.Empty;
        public int ServerPort { get; set; }
        //登录
        public string UserName { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public bool IsRememberMe { get; set; }
        public bool IsAutoLogin { get; set; }
        //点餐
        public string ParkId { get; set; } = string.Empty;
        public string CompanyId { get; set; } = string.Empty;
        public string DinnerUserName { get; set; } = string.Empty;

        public static Settings Load()
        {
            // Throws on a missing or malformed file; keys match by exact case, and absent ones
            // keep their defaults.
            return JsonSerializer.Deserialize<Settings>(File.ReadAllText(FILE_PATH))!;
        }

        public void Save()
        {
            // Rewrites the whole file from every property, indented.
            File.WriteAllText(FILE_PATH, JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
