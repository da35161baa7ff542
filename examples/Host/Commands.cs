/*
 * Parses and runs the host's text commands against live objects found by reflection. Run splits a
 * line with Split and dispatches on its first word. Call and Set resolve a dotted path with
 * Target, Parent and Walk, find the final member or method with Member or Methods, and turn text
 * arguments into typed values with Convert. Show and Call print their results as JSON through the
 * shared Screen settings, whose resolver and converters decide what appears; ServerEvents reuses
 * those converters. Output goes to the TextWriter given to the constructor, and failures are
 * thrown to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Peppermint.DataBinding;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>The host's commands: call, set, show, wait and event (see the README).</summary>
    public class Commands
    {
        /// <summary>
        /// DeclaredOnly limits each GetMember or GetMethods call to one class level; Member and
        /// Methods climb BaseType themselves, so private members declared on base classes are found
        /// too.
        /// </summary>
        const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
        readonly TextWriter output;

        /// <summary>
        /// Shared by show, by call results and, through its converters, by Convert and
        /// ServerEvents. Reference loops are skipped instead of thrown, and the Error handler marks
        /// every serialization error as handled, so one failing member does not abort the whole
        /// output.
        /// </summary>
        public static readonly JsonSerializerSettings Screen = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ContractResolver = new ScreenContractResolver(),
            Converters = { new StringEnumConverter(), new ToStringConverter() },
            Error = (sender, e) => e.ErrorContext.Handled = true,
        };

        public Commands(TextWriter output)
        {
            this.output = output;
        }

        public void Run(string line)
        {
            var words = Split(line);
            // Split returns an empty list for a blank line, so words[0] would throw there; Program
            // skips blank and # lines before calling Run. A missing later word throws
            // ArgumentOutOfRangeException, which Program reports as an error.
            switch (words[0])
            {
                case "call":
                    // Every word after the method name becomes an argument, e.g. call A B.C 1 "x"
                    // gives target A, path B.C and args 1 and "x" (quotes kept).
                    Call(words[1], words[2], words.Skip(3).ToArray());
                    break;
                case "set":
                    Set(words[1], words[2], words[3]);
                    break;
                case "show":
                    // Splits only at the first dot, e.g. GameManager.Instance.name gives target
                    // GameManager and path Instance.name; with no dot the path is empty and Walk
                    // returns the target itself.
                    string[] parts = words[1].Split('.', 2);
                    object shown = Walk(Target(parts[0], out Type type), type, parts.Length > 1 ? parts[1] : "");
                    output.WriteLine(JsonConvert.SerializeObject(shown, Screen));
                    break;
                case "event":
                    // The JSON word is optional; without it Push receives null and sends an empty
                    // parameter set.
                    ServerEvents.Push(words[1], words.Count > 2 ? words[2] : null);
                    break;
                case "wait":
                    PlayerLoop.Run(float.Parse(words[1]));
                    break;
                default:
                    throw new ArgumentException("unknown command " + words[0]);
            }
        }

        /// <summary>
        /// Walks to the object that holds the path's last segment, then either executes an ICommand
        /// stored under that name or invokes a method of that name.
        /// </summary>
        void Call(string targetName, string path, string[] args)
        {
            object target = Walk(Target(targetName, out Type type), type, Parent(path, out string name), out type);
            // A field or property holding an ICommand wins over methods of the same name, and any
            // given arguments are then ignored.
            if (Member(type, name) is MemberInfo member && Value(member, target) is ICommand command)
            {
                command.Execute();
                return;
            }
            // Takes the first method, own type before base types, that accepts all given arguments
            // with every remaining parameter optional, e.g. two args fit M(a, b) or M(a, b, c = 0)
            // but not M(a).
            var method = Methods(type, name).FirstOrDefault(m => m.GetParameters().Length >= args.Length && m.GetParameters().Skip(args.Length).All(p => p.IsOptional))
                ?? throw new MissingMemberException(type.Name, name);
            var parameters = method.GetParameters();
            // Missing trailing arguments take the parameter's declared default, e.g. args ["5"]
            // for M(int a, bool b = true) give [5, true].
            var values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
            // Static methods get no instance, so they work even when Target found no component and
            // target is null. An exception thrown inside the method arrives wrapped by reflection,
            // which is why Program prints InnerException's message.
            object result = method.Invoke(method.IsStatic ? null : target, values);
            (result as Task)?.Wait();
            // The returned Task has already been waited on. A Task<T> return type is not
            // typeof(Task), so such results print; void and plain Task print nothing.
            if (method.ReturnType != typeof(void) && method.ReturnType != typeof(Task)) output.WriteLine(JsonConvert.SerializeObject(result, Screen));
        }

        void Set(string targetName, string path, string json)
        {
            // As in Call, the last path segment names the member and the rest of the path is
            // walked.
            object target = Walk(Target(targetName, out Type type), type, Parent(path, out string name), out type);
            var member = Member(type, name) ?? throw new MissingMemberException(type.Name, name);
            // The value word is read as JSON for the member's type, e.g. true stores a bool;
            // static members are set with a null target.
            if (member is PropertyInfo property) property.SetValue(target, Convert(json, property.PropertyType));
            else if (member is FieldInfo field) field.SetValue(target, Convert(json, field.FieldType));
        }

        /// <summary>A name registered with BindingHelper, else a class (its component in the scene, or its statics), else a GameObject.</summary>
        static object Target(string name, out Type type)
        {
            type = null;
            // Lookup order matters: a registered source hides a class of the same name, and a
            // class name hides a GameObject of that name.
            if (BindingHelper.Sources.TryGetValue(name, out object source))
            {
                type = source.GetType();
                return source;
            }
            // Matches on the simple name only, across the assembly that declares BindingHelper;
            // when two types share a name, the first that GetTypes returns is used.
            type = typeof(BindingHelper).Assembly.GetTypes().FirstOrDefault(t => t.Name == name);
            if (type != null)
            {
                // An out parameter cannot be captured by a lambda, so its value is copied into a
                // local for the FindObjectsOfType predicate.
                Type componentType = type;
                // Returns null when no component of that type is in the scene; type stays set, so
                // only static members can then be read, set or called.
                return Object.FindObjectsOfType<Component>().FirstOrDefault(componentType.IsInstanceOfType);
            }
            // Last resort: the name is looked up as a GameObject, and later member lookups use the
            // GameObject type.
            var gameObject = GameObject.Find(name) ?? throw new ArgumentException("no target " + name);
            type = typeof(GameObject);
            return gameObject;
        }

        static string Parent(string path, out string last)
        {
            // E.g. a.b.c gives last c and parent a.b; for c alone dot is -1, so last is the whole
            // string and the parent is empty.
            int dot = path.LastIndexOf('.');
            last = path.Substring(dot + 1);
            return dot < 0 ? "" : path.Substring(0, dot);
        }

        static object Walk(object target, Type type, string path) => Walk(target, type, path, out _);

        static object Walk(object target, Type type, string path, out Type walkedType)
        {
            // Empty segments are dropped, so an empty path takes no step and a..b behaves as a.b.
            foreach (string step in path.Split('.', StringSplitOptions.RemoveEmptyEntries))
            {
                // A numeric step indexes a list, e.g. Items.0 takes the first element; on a value
                // that is not an IList the digits are looked up as a member name instead.
                if (int.TryParse(step, out int index) && target is IList list) target = list[index];
                else target = Value(Member(type, step) ?? throw new MissingMemberException(type.Name, step), target);
                // Each next lookup uses the runtime type, so members of a derived class are
                // reachable through a base-typed field; a null value in the middle of the path
                // stops the walk.
                type = target?.GetType() ?? throw new NullReferenceException(step + " is null");
            }
            // With no steps and a null target (a class with no scene component), the type passed
            // in is kept, so that class's static members can still be resolved.
            walkedType = target?.GetType() ?? type;
            return target;
        }

        static MemberInfo Member(Type type, string name)
        {
            // Climbs from the type through its base classes and returns the nearest field or
            // property, so a derived declaration hides a base one of the same name; null when no
            // level has it.
            for (var t = type; t != null; t = t.BaseType)
            {
                var member = t.GetMember(name, MemberTypes.Field | MemberTypes.Property, Members).FirstOrDefault();
                if (member != null) return member;
            }
            return null;
        }

        static IEnumerable<MethodInfo> Methods(Type type, string name)
        {
            // Yields the type's own methods before those of its bases, which sets the order in
            // which Call tries overloads.
            for (var t = type; t != null; t = t.BaseType)
                foreach (var method in t.GetMethods(Members).Where(m => m.Name == name)) yield return method;
        }

        /// <summary>
        /// Callers pass only fields or properties, as Member returns; a null target serves static
        /// members.
        /// </summary>
        static object Value(MemberInfo member, object target) =>
            member is PropertyInfo property ? property.GetValue(target) : ((FieldInfo)member).GetValue(target);

        /// <summary>JSON to the parameter's type; a bare word is a string, or a scene GameObject where a component is wanted.</summary>
        static object Convert(string text, Type type)
        {
            // The bare word null becomes null for any type, before any other reading of the text.
            if (text == "null") return null;
            // Component and GameObject parameters take a scene object's name instead of JSON, e.g.
            // Canvas.
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
            {
                var gameObject = GameObject.Find(text) ?? throw new ArgumentException("no GameObject " + text);
                // For a component type, returns the first component of that type on the named
                // object, or null if it has none.
                return type == typeof(GameObject) ? gameObject
                    : Object.FindObjectsOfType<Component>().FirstOrDefault(c => c.gameObject == gameObject && type.IsInstanceOfType(c));
            }
            JToken token;
            // Text that is not valid JSON becomes a JSON string, so a bare word needs no quotes;
            // with StringEnumConverter a word like Daily can then bind to ShopQuotaType.
            try { token = JToken.Parse(text); }
            catch (JsonReaderException) { token = new JValue(text); }
            // Deserializing through Screen's settings lets ObjectId text go through
            // ToStringConverter and enum names through StringEnumConverter.
            return token.ToObject(type, JsonSerializer.Create(Screen));
        }

        /// <summary>Splits a line into words; a JSON object or array, or a quoted string, is one word.</summary>
        public static List<string> Split(string line)
        {
            // E.g. call X M "a b" {"k": [1, 2]} yields five words; the quoted word and the braced
            // word stay whole, with their quotes and braces kept.
            var words = new List<string>();
            int i = 0;
            while (i < line.Length)
            {
                if (char.IsWhiteSpace(line[i])) { i++; continue; }
                int start = i, depth = 0;
                bool quoted = false;
                for (; i < line.Length; i++)
                {
                    char c = line[i];
                    // Inside quotes a backslash skips the next character, so an escaped quote does
                    // not end the string, and brackets inside quotes leave depth unchanged.
                    if (quoted) { if (c == '\\') i++; else if (c == '"') quoted = false; }
                    else if (c == '"') quoted = true;
                    else if (c == '{' || c == '[') depth++;
                    else if (c == '}' || c == ']') depth--;
                    else if (char.IsWhiteSpace(c) && depth == 0) break;
                }
                words.Add(line.Substring(start, i - start));
            }
            return words;
        }

        /// <summary>Shows a screen's own state: engine objects it refers to by name, no commands or engine members.</summary>
        class ScreenContractResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                // Types from UnityEngine namespaces keep all their members, so values such as
                // vectors still show their fields.
                bool engineType = type.Namespace?.StartsWith("UnityEngine") == true;
                // For any other type, members declared on UnityEngine base classes are dropped, so
                // a MonoBehaviour shows only what its own classes declare; members typed as
                // ICommand or as a delegate are dropped as well.
                return base.CreateProperties(type, memberSerialization)
                    .Where(p => engineType || p.DeclaringType.Namespace?.StartsWith("UnityEngine") != true)
                    .Where(p => !typeof(ICommand).IsAssignableFrom(p.PropertyType) && !typeof(Delegate).IsAssignableFrom(p.PropertyType))
                    .Select(p =>
                    {
                        // A member holding a UnityEngine.Object is written as that object's name
                        // instead of its members.
                        if (typeof(Object).IsAssignableFrom(p.PropertyType)) p.Converter = new NameConverter();
                        return p;
                    })
                    .ToList();
            }
        }

        class NameConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteValue(((Object)value).name);
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) => throw new NotSupportedException();
        }

        /// <summary>Values best read as text, such as ObjectId.</summary>
        class ToStringConverter : JsonConverter
        {
            /// <summary>
            /// Matches any type whose simple name is ObjectId, whatever its namespace.
            /// </summary>
            public override bool CanConvert(Type objectType) => objectType.Name == "ObjectId";
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteValue(value.ToString());
            /// <summary>
            /// Reading passes the JSON string to a constructor that takes one string; Convert
            /// relies on this for ObjectId arguments.
            /// </summary>
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
                Activator.CreateInstance(objectType, (string)reader.Value);
        }
    }
}
