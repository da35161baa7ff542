/*
 * Connects the host's commands to the game server. PrintOperations subscribes once to
 * GameServer.OperationReceived and prints every operation received; Push turns an event command
 * into a parameter dictionary and pushes it as a Photon event. Value converts parsed JSON
 * recursively, and Typed reads prefixed strings such as short:5. Both look types up in HopeTypes,
 * filled once when the class is first used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServerStandIn;
using Hope.Common.Code;
using MongoDB.Bson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Host
{
    /// <summary>The game server's side of the host: the events it pushes and the operations it prints.</summary>
    public static class ServerEvents
    {
        /// <summary>
        /// Types whose namespace starts with Hope.Common, from the assembly that declares
        /// SubEventCode; the enum and $type lookups below search only these.
        /// </summary>
        static readonly Type[] HopeTypes = typeof(SubEventCode).Assembly.GetTypes().Where(t => t.Namespace?.StartsWith("Hope.Common") == true).ToArray();

        /// <summary>Prints each operation the game server receives as "op &lt;code&gt; &lt;args&gt;".</summary>
        public static void PrintOperations(TextWriter output)
        {
            GameServer.OperationReceived += parameters =>
            {
                // Key 0 holds the code; the remaining keys are arguments, printed in key order,
                // e.g. {0: code, 2: b, 1: a} prints [a, b].
                var args = parameters.Where(p => p.Key > 0).OrderBy(p => p.Key).Select(p => p.Value);
                // A code its own enum does not define is shown as AreaEventCode, e.g. 2000 sent as
                // an OperationEventCode prints as 切换至指定观察地点.
                object code = Enum.IsDefined(parameters[0].GetType(), parameters[0]) ? parameters[0] : (AreaEventCode)Convert.ToInt16(parameters[0]);
                // Uses Screen's converters only, so enums print as names and ObjectId as text, on
                // one line.
                output.WriteLine("op {0} {1}", code, JsonConvert.SerializeObject(args, Formatting.None, Commands.Screen.Converters.ToArray()));
            };
        }

        /// <summary>"SubEventCode.&lt;name or number&gt;" (or another *SubEventCode) as a sub-event, "EventCode.&lt;name or number&gt;" as a Photon event.</summary>
        public static void Push(string code, string json)
        {
            // E.g. SubEventCode.玩家信息 gives the enum name and the member; a code with no dot fails
            // at parts[1].
            string[] parts = code.Split('.', 2);
            Type type = HopeTypes.First(t => t.IsEnum && t.Name == parts[0]);
            // A number is taken as is, e.g. SubEventCode.1056; anything else is parsed as a member
            // name.
            object value = short.TryParse(parts[1], out short number) ? Enum.ToObject(type, number) : Enum.Parse(type, parts[1]);
            // The top level must be a JSON object with numeric keys, since Value turns only
            // objects without $type into a byte-keyed dictionary.
            var parameters = json == null ? new Dictionary<byte, object>() : (Dictionary<byte, object>)Value(JToken.Parse(json));
            if (type == typeof(EventCode))
            {
                // An EventCode is sent directly under its own byte value.
                GameServer.Push((byte)value, parameters);
                return;
            }
            // Any other enum's value becomes the SubEventCode in key 0, replacing a key 0 from the
            // JSON, e.g. AttackSubEventCode.城池详情 (2006) goes out as 2006.
            parameters[0] = (SubEventCode)Convert.ToInt16(value);
            GameServer.Push((byte)EventCode.SubEvent, parameters);
        }

        /// <summary>JSON to the values the server sends: see the README for the typed strings.</summary>
        static object Value(JToken token)
        {
            switch (token)
            {
                // $type names a Hope.Common type by its simple name; the key is removed before
                // deserializing into that type.
                case JObject o when o["$type"] != null:
                    Type type = HopeTypes.First(t => t.Name == (string)o["$type"]);
                    o.Remove("$type");
                    return o.ToObject(type);
                case JObject o:
                    // Keys must parse as bytes, e.g. {"1": 5} gives {1: 5}; a non-numeric or
                    // larger key throws.
                    return o.Properties().ToDictionary(p => byte.Parse(p.Name), p => Value(p.Value));
                case JArray a:
                    return a.Select(Value).ToList();
                case JValue { Type: JTokenType.Integer } v:
                    // JSON integers become int and fractions double; other widths need a typed
                    // string.
                    return (int)v;
                case JValue { Type: JTokenType.Float } v:
                    return (double)v;
                case JValue { Type: JTokenType.String } v:
                    return Typed((string)v);
                default:
                    // Booleans and null pass through as their raw values.
                    return ((JValue)token).Value;
            }
        }

        static object Typed(string text)
        {
            // Splits at the first colon only, so DateTime:12:30 keeps 12:30 whole for parsing.
            string[] parts = text.Split(':', 2);
            // A string without a colon stays plain text.
            if (parts.Length < 2) return text;
            switch (parts[0])
            {
                case "byte": return byte.Parse(parts[1]);
                case "short": return short.Parse(parts[1]);
                case "long": return long.Parse(parts[1]);
                case "double": return double.Parse(parts[1]);
                case "ObjectId": return ObjectId.Parse(parts[1]);
                case "DateTime": return DateTime.Parse(parts[1]);
            }
            // Any other prefix may name a Hope enum, e.g. ShopQuotaType:Daily; an unknown prefix
            // keeps the whole text, e.g. a:b stays a:b.
            Type type = HopeTypes.FirstOrDefault(t => t.IsEnum && t.Name == parts[0]);
            return type == null ? text : Enum.Parse(type, parts[1]);
        }
    }
}
