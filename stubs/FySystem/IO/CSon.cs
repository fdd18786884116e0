// Replacement for FySystem's CSon (FySystem is served by no registry): a JSON value held by System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace FySystem.IO
{
    public class CSon
    {
        public enum CSonTypes { Object, Array }

        internal JsonNode? Node { get; }

        public CSon(CSonTypes type)
        {
            this.Node = type == CSonTypes.Object ? new JsonObject() : new JsonArray();
        }

        internal CSon(JsonNode? node)
        {
            this.Node = node;
        }

        /// <summary>
        /// A missing key gives a null CSon.
        /// </summary>
        public CSon this[string key] => new CSon(this.Node is JsonObject obj && obj.TryGetPropertyValue(key, out JsonNode? value) ? value : null);

        public string? StringValue => this.Node is JsonValue value && value.TryGetValue(out string? text) ? text : this.Node?.ToJsonString();

        /// <summary>
        /// The items of an array, or none.
        /// </summary>
        public IEnumerable<CSon> Values => this.Node is JsonArray array ? array.Select(item => new CSon(item)) : Enumerable.Empty<CSon>();

        public bool IsCSonNull => this.Node == null;

        public bool IsContainKey(string key) => this.Node is JsonObject obj && obj.ContainsKey(key);

        public void Add(string key, string? value) => ((JsonObject)this.Node!)[key] = value;

        public void Add(string key, CSon value) => ((JsonObject)this.Node!)[key] = value.Node?.DeepClone();

        public void Add(string? item) => ((JsonArray)this.Node!).Add(item);

        public void Add(CSon item) => ((JsonArray)this.Node!).Add(item.Node?.DeepClone());
    }
}
