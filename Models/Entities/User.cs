/*
 * An account as read from login JSON: id, username, nickname and a sex code, each starting empty.
 */
namespace Models.Entities
{
    public class User
    {
        public string id { get; set; } = string.Empty;
        public string username { get; set; } = string.Empty;
        public string nickname { get; set; } = string.Empty;
        /// <summary>
        /// "g" 男，"m" 女
        /// </summary>
        public string sex { get; set; } = string.Empty;
    }
}
