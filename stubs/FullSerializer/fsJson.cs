// Stand-in for FullSerializer's JSON text reader and writer (fsJsonParser, fsJsonPrinter), on Newtonsoft.Json.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FullSerializer
{
    public static class fsJsonParser
    {
        /// <summary>Parses JSON text; throws JsonReaderException on malformed input. Date-like strings stay strings.</summary>
        public static fsData Parse(string input)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(input)) { DateParseHandling = DateParseHandling.None })
                return fsData.FromToken(JToken.ReadFrom(reader));
        }
    }

    public static class fsJsonPrinter
    {
        /// <summary>JSON text without any whitespace.</summary>
        public static string CompressedJson(fsData data)
        {
            return data.ToToken().ToString(Formatting.None);
        }
    }
}
