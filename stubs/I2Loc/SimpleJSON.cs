// Stand-in for the SimpleJSON reader bundled with I2 Localization, on Newtonsoft.Json. A node is indexed by key;
// a missing key gives a node whose value is null, so chains of lookups never throw.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace I2.Loc.SimpleJSON
{
    public static class JSON
    {
        /// <summary>Throws on malformed JSON.</summary>
        public static JSONNode Parse(string aJSON)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None })
                return new JSONNode(JToken.ReadFrom(reader));
        }
    }

    public class JSONNode
    {
        readonly JToken token;

        internal JSONNode(JToken token) { this.token = token; }

        public JSONNode this[string aKey] => new JSONNode(token is JObject o ? o[aKey] : null);

        /// <summary>The text of a string or number; JSON text for objects and arrays; null when missing or null.</summary>
        public string Value => token == null || token.Type == JTokenType.Null ? null
            : token is JValue v ? System.Convert.ToString(v.Value, System.Globalization.CultureInfo.InvariantCulture) : token.ToString(Formatting.None);

        public static explicit operator string(JSONNode d) => d == null ? null : d.Value;
    }
}
