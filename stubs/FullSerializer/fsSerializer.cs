// Stand-in for FullSerializer's fsSerializer, on Newtonsoft.Json. What it writes: public fields and
// [SerializeField] fields (not [NonSerialized]), auto-properties (or [fsProperty] ones) with a public getter and a
// setter of any access (private setters included; indexers excluded; as fsConfig.SerializeNonAutoProperties = false), enums by name, lists, arrays, dictionaries,
// nullable DateTime (ISO 8601), "$type" where the runtime type differs from the declared one. Unity
// structs (Vector2/3/4, Quaternion, Color, Color32, ...) are written as their fields (x/y/z/w, r/g/b/a);
// members holding Unity objects (GameObject, Sprite, ...) are left out. Types without a parameterless
// constructor are created uninitialised, as FullSerializer does. TryDeserialize takes `out`, the form src/ calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace FullSerializer
{
    public class fsSerializer
    {
        readonly JsonSerializer _json = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new Resolver(),
            Converters = { new StringEnumConverter() },
            TypeNameHandling = TypeNameHandling.Auto,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            FloatParseHandling = FloatParseHandling.Double,
        });

        public fsResult TrySerialize<T>(T instance, out fsData data)
        {
            try
            {
                data = fsData.FromToken(instance == null ? JValue.CreateNull() : JToken.FromObject(instance, _json));
                return fsResult.Success;
            }
            catch (Exception ex)
            {
                data = null;
                return fsResult.Fail(ex.Message);
            }
        }

        public fsResult TryDeserialize<T>(fsData data, out T instance)
        {
            try
            {
                instance = data.ToToken().ToObject<T>(_json);
                return fsResult.Success;
            }
            catch (Exception ex)
            {
                instance = default(T);
                return fsResult.Fail(ex.Message);
            }
        }

        sealed class Resolver : DefaultContractResolver
        {
            /// <summary>Unity objects and delegates are not data, so members of those types are left out.</summary>
            static bool Skipped(Type t)
            {
                if (typeof(Delegate).IsAssignableFrom(t)) return true;
                for (; t != null; t = t.BaseType)
                    if (t.FullName == "UnityEngine.Object") return true;
                return false;
            }

            static bool IsUnityStruct(Type t) => t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.Namespace == "UnityEngine";

            static bool Has(MemberInfo m, string attributeName)
            {
                foreach (object a in m.GetCustomAttributes(true))
                    if (a.GetType().Name == attributeName) return true;
                return false;
            }

            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(flags | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || Has(f, "SerializeField")) && !f.IsNotSerialized && !f.IsStatic && !f.Name.Contains("<"))
                            members.Add(f);
                    if (IsUnityStruct(type)) continue;
                    foreach (PropertyInfo p in t.GetProperties(flags | BindingFlags.DeclaredOnly))
                        if (p.GetMethod != null && p.GetMethod.IsPublic && p.SetMethod != null && p.GetIndexParameters().Length == 0
                            && (t.GetField("<" + p.Name + ">k__BackingField", flags | BindingFlags.DeclaredOnly) != null || Has(p, "fsPropertyAttribute")))
                            members.Add(p);
                }
                HashSet<string> names = new HashSet<string>();
                return members.FindAll(m => names.Add(m.Name) && !Skipped(m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType));
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                property.Ignored = false;
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (!objectType.IsValueType && !objectType.IsAbstract && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                {
                    contract.OverrideCreator = null;
                    contract.CreatorParameters.Clear();
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }
                return contract;
            }
        }
    }
}
