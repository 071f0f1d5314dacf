// Stand-in for the engine's Resources (UnityEngine): assets are read from Resources/<path>.json
// beside the program, once each. Format: {"m_Script": "Weapon", "WeaponName": "Sword", ...}, where
// m_Script names the class and the other keys are serialized fields (enums by name, structs as
// objects, engine objects as the Resources path of another asset). A Sprite asset,
// {"m_Script": "Sprite", "width": 64, "height": 16}, is a blank opaque placeholder of that size.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static Dictionary<string, Type> scripts;

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>The same instance every time; null when there is no such asset.</summary>
        public static T Load<T>(string path) where T : Object => Load(path) as T;

        /// <summary>The folder's assets of type T, subfolders included.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var folder = Path.Combine(Root, path.Trim('/'));
            if (!Directory.Exists(folder)) return new T[0];
            return Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories)
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Path.GetRelativePath(Root, f)[..^5].Replace('\\', '/'))
                .Select(Load).OfType<T>().ToArray();
        }

        /// <summary>The live objects of that type.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.live.OfType<T>().Where(o => !o.destroyed).ToArray();

        static Object Load(string path)
        {
            path = path.Trim('/');
            if (cache.TryGetValue(path, out var cached)) return cached;
            var file = Path.Combine(Root, path + ".json");
            if (!File.Exists(file)) return null;

            using var document = JsonDocument.Parse(File.ReadAllText(file));
            var json = document.RootElement;
            var script = json.GetProperty("m_Script").GetString();
            if (script == "Sprite")
            {
                int width = json.GetProperty("width").GetInt32(), height = json.GetProperty("height").GetInt32();
                var texture = new Texture2D(width, height);
                texture.SetPixels(Enumerable.Repeat(Color.white, width * height).ToArray());
                var sprite = Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 100f);
                sprite.name = Path.GetFileName(path);
                return cache[path] = sprite;
            }

            scripts ??= AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetName().Name == "Assembly-CSharp" || a.GetName().Name == "Stubs")
                .SelectMany(a => a.GetTypes()).Where(t => typeof(Object).IsAssignableFrom(t))
                .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());
            var asset = (Object)Activator.CreateInstance(scripts[script], true);
            asset.name = Path.GetFileName(path);
            cache[path] = asset;
            Serialization.InitFields(asset);
            Fill(asset, json);
            Engine.Call(asset, "OnEnable");
            return asset;
        }

        static void Fill(object target, JsonElement json)
        {
            var fields = Serialization.SerializedFields(target.GetType()).ToList();
            foreach (var property in json.EnumerateObject())
            {
                var field = fields.FirstOrDefault(f => f.Name == property.Name);
                if (field != null) field.SetValue(target, Read(property.Value, field.FieldType));
            }
        }

        static object Read(JsonElement json, Type type)
        {
            if (json.ValueKind == JsonValueKind.Null) return null;
            if (typeof(Object).IsAssignableFrom(type)) return Load(json.GetString());
            if (type.IsEnum) return Enum.Parse(type, json.GetString());
            if (type == typeof(string)) return json.GetString();
            if (type == typeof(bool)) return json.GetBoolean();
            if (type.IsPrimitive) return Convert.ChangeType(json.GetDouble(), type);
            if (type.IsArray)
            {
                var array = Array.CreateInstance(type.GetElementType(), json.GetArrayLength());
                var i = 0;
                foreach (var item in json.EnumerateArray()) array.SetValue(Read(item, type.GetElementType()), i++);
                return array;
            }
            var value = Activator.CreateInstance(type, true);
            Fill(value, json);
            return value;
        }
    }
}
