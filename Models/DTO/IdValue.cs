/*
 * A pair of strings, id and value, both starting empty.
 */
namespace Models.DTO
{
    public class IdValue
    {
        public string id { get; set; } = string.Empty;
        public string value { get; set; } = string.Empty;
    }
}
