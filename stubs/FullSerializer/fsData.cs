// Stand-in for FullSerializer's fsData: one JSON value (object, array, string, number, bool or null).
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace FullSerializer
{
    public sealed class fsData
    {
        readonly object _value; // Dictionary<string, fsData>, List<fsData>, string, double, long, bool or null

        /// <summary>
        /// Values are built only through FromToken (and so through the parser and serializer),
        /// because this constructor is private, whereas FullSerializer's fsData offers public
        /// constructors for each kind of value.
        /// </summary>
        fsData(object value) { _value = value; }

        public bool IsNull => _value == null;

        public Dictionary<string, fsData> AsDictionary => As<Dictionary<string, fsData>>("Dictionary");

        public string AsString => As<string>("String");

        T As<T>(string name) where T : class
        {
            if (_value is T v) return v;
            throw new InvalidCastException("Unable to cast <" + this + "> (with type = " + (_value == null ? "Null" : _value.GetType().Name) + ") to type " + name);
        }

        public override string ToString() => fsJsonPrinter.CompressedJson(this);

        internal static fsData FromToken(JToken token)
        {
            switch (token?.Type)
            {
                case JTokenType.Object:
                    Dictionary<string, fsData> dict = new Dictionary<string, fsData>();
                    foreach (JProperty p in ((JObject)token).Properties()) dict[p.Name] = FromToken(p.Value);
                    return new fsData(dict);
                case JTokenType.Array:
                    List<fsData> list = new List<fsData>();
                    foreach (JToken item in (JArray)token) list.Add(FromToken(item));
                    return new fsData(list);
                case JTokenType.Integer: return new fsData(token.Value<long>());
                case JTokenType.Float: // a float keeps its shortest text (0.15f gives 0.15, not 0.150000006)
                    object f = ((JValue)token).Value;
                    return new fsData(f is float single ? double.Parse(single.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture) : token.Value<double>());
                case JTokenType.Boolean: return new fsData(token.Value<bool>());
                case null: case JTokenType.Null: case JTokenType.Undefined: return new fsData(null);
                default: return new fsData(token.Type == JTokenType.Date ? ((JValue)token).ToString("o", null) : token.ToString());
            }
        }

        internal JToken ToToken()
        {
            switch (_value)
            {
                case Dictionary<string, fsData> dict:
                    JObject obj = new JObject();
                    foreach (KeyValuePair<string, fsData> p in dict) obj[p.Key] = p.Value == null ? JValue.CreateNull() : p.Value.ToToken();
                    return obj;
                case List<fsData> list:
                    JArray array = new JArray();
                    foreach (fsData item in list) array.Add(item == null ? JValue.CreateNull() : item.ToToken());
                    return array;
                case null: return JValue.CreateNull();
                default: return new JValue(_value);
            }
        }
    }
}
