// Part of the engine stand-in (UnityEngine): assets (text, textures, sprites, materials, shaders)
// and Resources, which reads plain files under a root folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>A text file asset (.txt, .json, .xml, .bytes, .csv).</summary>
    public partial class TextAsset : Object
    {
        internal byte[] _bytes = new byte[0];

        public string text
        {
            get
            {
                var b = _bytes;
                if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) return Encoding.UTF8.GetString(b, 3, b.Length - 3);
                return Encoding.UTF8.GetString(b);
            }
        }
    }

    /// <summary>Base of textures: a size only.</summary>
    public partial class Texture : Object
    {
        internal int _width = 2, _height = 2;

        public virtual int width { get { return _width; } }
        public virtual int height { get { return _height; } }
    }

    /// <summary>A picture. Loaded images keep their real size; blank ones are 2x2.</summary>
    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height) { _width = width; _height = height; }

        /// <summary>Takes the size of PNG or JPEG data (other data keeps the size); always true.</summary>
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (data != null && ImageSize.TryRead(data, out w, out h)) { _width = w; _height = h; }
            return true;
        }
    }

    /// <summary>A texture drawn into by a camera or a video: a size only.</summary>
    public partial class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { _width = width; _height = height; }
    }

    /// <summary>A part of a texture to draw.</summary>
    public sealed partial class Sprite : Object
    {
        private Texture2D _texture;

        public Texture2D texture { get { return _texture; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { _texture = texture, name = texture == null ? "" : texture.name };
        }

        internal static Sprite Blank(string name)
        {
            var t = new Texture2D(2, 2) { name = name };
            return new Sprite { _texture = t, name = name };
        }
    }

    public sealed partial class Shader : Object
    {
        /// <summary>Always finds the shader: a blank one with that name.</summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    /// <summary>A material: its properties are kept, nothing is drawn.</summary>
    public partial class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        public Material(Shader shader) { name = shader == null ? "" : shader.name; }

        internal Material(string name) { this.name = name; }

        public void SetFloat(string name, float value) { _floats[name] = value; }

        public float GetFloat(string name)
        {
            float v;
            return _floats.TryGetValue(name, out v) ? v : 0f;
        }

        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value) { _colors[name] = value; }

        public void SetTexture(string name, Texture value) { _textures[name] = value; }

        public Texture mainTexture
        {
            get
            {
                Texture t;
                return _textures.TryGetValue("_MainTex", out t) ? t : null;
            }
            set { _textures["_MainTex"] = value; }
        }
    }

    /// <summary>
    /// Loads the plain files under the resources root: a prefab (.prefab, one component type name
    /// a line), a text asset, an image. Missing art loads as a blank placeholder.
    /// </summary>
    public static partial class Resources
    {
        private static string _root;
        private static readonly Dictionary<string, Object> Cache = new Dictionary<string, Object>();
        private static readonly string[] TextExtensions = { ".txt", ".json", ".xml", ".bytes", ".csv", ".html", ".htm", ".yaml" };
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg" };

        /// <summary>
        /// The resources folder. Set by the host; else the environment variable UNITY_RESOURCES;
        /// else 001_Assets/src/Assets/Resources found by walking up from the current directory.
        /// </summary>
        public static string HostRoot
        {
            get
            {
                if (_root != null) return _root;
                var env = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
                if (!string.IsNullOrEmpty(env)) return env;
                for (var d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
                {
                    var p = Path.Combine(d.FullName, "001_Assets", "src", "Assets", "Resources");
                    if (Directory.Exists(p)) return p;
                }
                return Path.Combine(Directory.GetCurrentDirectory(), "001_Assets", "src", "Assets", "Resources");
            }
            set { _root = value; Cache.Clear(); }
        }

        internal static void Reset() { Cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = FindDirectory(path);
            var result = new List<T>();
            if (dir == null) return result.ToArray();
            foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                var rel = Path.GetRelativePath(HostRoot, file).Replace('\\', '/');
                var noExt = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                var o = Load(noExt, typeof(T)) as T;
                if (o != null && !result.Contains(o)) result.Add(o);
            }
            return result.ToArray();
        }

        /// <summary>Forgets the asset: the next Load reads it again.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var k in Cache.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToList()) Cache.Remove(k);
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        internal static Object Load(string path, Type type)
        {
            if (path == null) return null;
            path = path.Replace('\\', '/').Trim('/');
            bool anyType = type == typeof(Object);
            Object found = null;
            if (anyType || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = Cached("prefab:" + path, () => LoadPrefab(path)) as GameObject;
                if (go != null) found = type == typeof(GameObject) || anyType ? (Object)go : go.GetComponent(type);
            }
            if (found == null && (anyType || type == typeof(TextAsset)))
                found = Cached("text:" + path, () => LoadText(path));
            if (found == null && (anyType || type == typeof(Texture) || type == typeof(Texture2D)))
                found = Cached("texture:" + path, () => LoadTexture(path));
            if (found == null && type == typeof(Sprite))
                found = Cached("sprite:" + path, () =>
                {
                    var t = Cached("texture:" + path, () => LoadTexture(path)) as Texture2D;
                    return t == null ? null : Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
                });
            if (found == null && !anyType)
                found = Cached("blank:" + type.FullName + ":" + path, () => Assets.Blank(type, LastName(path)));
            return found;
        }

        private static Object Cached(string key, Func<Object> load)
        {
            Object o;
            if (Cache.TryGetValue(key, out o) && o.IsAlive) return o;
            o = load();
            if (o != null) Cache[key] = o;
            return o;
        }

        private static string LastName(string path)
        {
            int i = path.LastIndexOf('/');
            return i < 0 ? path : path.Substring(i + 1);
        }

        /// <summary>The file path + one of the extensions, matching names without regard to case when needed.</summary>
        private static string FindFile(string path, string[] extensions)
        {
            var root = HostRoot;
            foreach (var ext in extensions)
            {
                var p = Path.Combine(root, path + ext);
                if (File.Exists(p)) return p;
            }
            var dir = FindDirectory(Path.GetDirectoryName(path) ?? "");
            if (dir == null) return null;
            var name = Path.GetFileName(path);
            foreach (var f in Directory.GetFiles(dir))
                foreach (var ext in extensions)
                    if (string.Equals(Path.GetFileName(f), name + ext, StringComparison.OrdinalIgnoreCase)) return f;
            return null;
        }

        private static string FindDirectory(string path)
        {
            var current = HostRoot;
            if (!Directory.Exists(current)) return null;
            foreach (var part in path.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var exact = Path.Combine(current, part);
                if (Directory.Exists(exact)) { current = exact; continue; }
                var match = Directory.GetDirectories(current).FirstOrDefault(d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase));
                if (match == null) return null;
                current = match;
            }
            return current;
        }

        private static Object LoadText(string path)
        {
            var f = FindFile(path, TextExtensions);
            if (f == null) return null;
            return new TextAsset { _bytes = File.ReadAllBytes(f), name = LastName(path) };
        }

        private static Object LoadTexture(string path)
        {
            var f = FindFile(path, ImageExtensions);
            if (f == null) return null;
            int w, h;
            if (!ImageSize.TryRead(File.ReadAllBytes(f), out w, out h)) { w = 2; h = 2; }
            return new Texture2D(w, h) { name = LastName(path) };
        }

        /// <summary>A prefab asset: a GameObject (not in the scene) with the listed components on its root.</summary>
        private static Object LoadPrefab(string path)
        {
            var f = FindFile(path, new[] { ".prefab" });
            if (f == null) return null;
            var prev = Engine.CreatingAsset;
            Engine.CreatingAsset = true;
            try
            {
                var go = new GameObject(LastName(path));
                Component last = null;
                foreach (var raw in File.ReadAllLines(f))
                {
                    var line = raw.Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    // "_field = Other/Prefab" sets a field of the component above to another prefab
                    // (or its component); "_field = 5" fills an array field with 5 blank children;
                    // "_text = \"x\"" sets a text, "_flag = false" a bool or number, "_event = @Method" wires an event to a method,
                    // "_field = ./Path" sets it to the child at that path (its component of the field's type),
                    // "_field = None" empties it; both drop the field's blank placeholder child.
                    // "> Path/Child: Type, Type" puts a child (made, or the placeholder of that name, moved
                    // last: the file's order is the hierarchy's, and so the arrows') with these components;
                    // field lines below it set the child's components first, then the root's.
                    if (line.StartsWith(">"))
                    {
                        var colon = line.IndexOf(':');
                        var child = PrefabChild(go, (colon < 0 ? line.Substring(1) : line.Substring(1, colon - 1)).Trim());
                        last = null;
                        foreach (var typeName in colon < 0 ? new string[0] : line.Substring(colon + 1).Split(','))
                        {
                            var childType = typeName.Trim().Length == 0 ? null : FindType(typeName.Trim());
                            if (childType == null) Debug.LogWarning("Prefab " + path + ": unknown component type " + typeName);
                            else last = child.GetComponent(childType) ?? child.AddComponent(childType);
                        }
                        last = last ?? child.GetComponents<Component>().LastOrDefault(k => !(k is Transform)) ?? child.transform;
                        continue;
                    }
                    if (line.Contains("=") && last != null)
                    {
                        var name = line.Substring(0, line.IndexOf('=')).Trim();
                        var value = line.Substring(line.IndexOf('=') + 1).Trim();
                        // A quoted value goes to a string field (a Text's, not a same-named field of another type).
                        var owner = new[] { last }.Concat(last.gameObject._components).Concat(go._components)
                            .FirstOrDefault(k => PrefabFieldOf(k, name) != null && (!value.StartsWith("\"") || PrefabFieldOf(k, name).FieldType == typeof(string))) ?? last;
                        SetPrefabField(owner, name, value);
                        continue;
                    }
                    var type = FindType(line);
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                    {
                        Debug.LogWarning("Prefab " + path + ": unknown component type " + line);
                        continue;
                    }
                    last = go.AddComponent(type);
                }
                return go;
            }
            finally { Engine.CreatingAsset = prev; }
        }

        private static System.Reflection.FieldInfo PrefabFieldOf(Component c, string name)
        {
            System.Reflection.FieldInfo field = null;
            for (var t = c.GetType(); t != null && field == null; t = t.BaseType)
                field = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            return field;
        }

        /// <summary>The child at the path under the root, each missing step made blank; the last step is moved last among its siblings.</summary>
        private static GameObject PrefabChild(GameObject root, string path, bool moveLast = true)
        {
            var t = root.transform;
            foreach (var part in path.Split('/'))
            {
                var next = t._children.FirstOrDefault(k => k._gameObject.name == part);
                if (next == null) next = Engine.NewChild(t._gameObject, part).transform;
                t = next;
            }
            if (moveLast)
            {
                t._parent._children.Remove(t);
                t._parent._children.Add(t);
            }
            return t._gameObject;
        }

        private static void SetPrefabField(Component c, string name, string value)
        {
            var field = PrefabFieldOf(c, name);
            int count;
            if (field != null && value.StartsWith("@") && value.EndsWith(")"))
            {
                // "_event = @Method(./Path)": the event calls that one-argument method, on the object
                // or its parents, with the child at the path (its component of the parameter's type).
                var open = value.IndexOf('(');
                var call = c.gameObject.AddComponent<PersistentCall>();
                call.Method = value.Substring(1, open - 1);
                for (var t = c.transform; t != null && call.Target == null; t = t._parent)
                    call.Target = t._gameObject._components.FirstOrDefault(k => k.GetType().GetMethods().Any(m => m.Name == call.Method && m.GetParameters().Length == 1));
                var root = c.transform;
                while (root._parent != null) root = root._parent;
                var argument = PrefabChild(root._gameObject, value.Substring(open + 3, value.Length - open - 4), false);
                var parameter = call.Target == null ? null : call.Target.GetType().GetMethods().First(m => m.Name == call.Method && m.GetParameters().Length == 1).GetParameters()[0].ParameterType;
                call.Argument = parameter == typeof(GameObject) ? (Object)argument : parameter == null ? null : argument.GetComponent(parameter);
                if (call.Target == null || call.Argument == null) Debug.LogWarning("Prefab event " + name + ": no method or argument for " + value);
                var ev = field.GetValue(c) as Events.UnityEvent ?? (Events.UnityEvent)Activator.CreateInstance(field.FieldType);
                ev.Persistent.Add(new KeyValuePair<Object, string>(call, "Call"));
                field.SetValue(c, ev);
                return;
            }
            if (field == null)
                Debug.LogWarning("Prefab field " + name + " not found on " + c.GetType().Name);
            else if (field.FieldType.IsArray && int.TryParse(value, out count))
            {
                var array = Array.CreateInstance(field.FieldType.GetElementType(), count);
                for (var i = 0; i < count; i++)
                {
                    var child = new GameObject(name + i);
                    child.transform.SetParent(c.transform, false);
                    array.SetValue(child.AddComponent(field.FieldType.GetElementType()), i);
                }
                field.SetValue(c, array);
            }
            else if (value.StartsWith("+"))
            {
                // "_field = +Type, Type": the field's blank child also carries these components.
                var holder = field.GetValue(c) as GameObject ?? (field.GetValue(c) as Component)?.gameObject;
                foreach (var typeName in value.Substring(1).Split(','))
                {
                    var type = FindType(typeName.Trim());
                    if (holder == null || type == null) Debug.LogWarning("Prefab field " + name + ": cannot add " + typeName);
                    else if (holder.GetComponent(type) == null) holder.AddComponent(type);
                }
            }
            else if (field.FieldType == typeof(string))
                field.SetValue(c, value.Trim('"'));
            else if (value.StartsWith("@") && typeof(Events.UnityEventBase).IsAssignableFrom(field.FieldType))
            {
                // "_event = @Method": the event calls that method of the first component that has it,
                // on the object or its parents up to the root.
                var ev = field.GetValue(c) as Events.UnityEventBase ?? (Events.UnityEventBase)Activator.CreateInstance(field.FieldType);
                Component target = null;
                for (var t = c.transform; t != null && target == null; t = t._parent)
                    target = t._gameObject._components.FirstOrDefault(k => k.GetType().GetMethod(value.Substring(1), Type.EmptyTypes) != null);
                if (target == null) Debug.LogWarning("Prefab event " + name + ": no method " + value);
                else ev.Persistent.Add(new KeyValuePair<Object, string>(target, value.Substring(1)));
                field.SetValue(c, ev);
            }
            else if (field.FieldType == typeof(UI.Navigation))
                // "_navigation = Explicit": the mode (explicit with no neighbours: the arrows stay).
                field.SetValue(c, new UI.Navigation { mode = (UI.Navigation.Mode)Enum.Parse(typeof(UI.Navigation.Mode), value) });
            else if (value.StartsWith("./") || value == "None")
            {
                // "_field = None" empties the field (one the program sets); either way the blank
                // placeholder child made for the field leaves the view.
                var t = c.transform;
                while (t._parent != null) t = t._parent;
                var child = value == "None" ? null : PrefabChild(t._gameObject, value.Substring(2), false);
                var old = field.GetValue(c) as GameObject ?? (field.GetValue(c) as Component)?.gameObject;
                if (old != null && !ReferenceEquals(old, child) && old.name == name && old.transform._parent == c.transform)
                    old.transform.SetParent(null, false);
                field.SetValue(c, child == null ? null : field.FieldType == typeof(GameObject) ? (object)child
                    : typeof(Transform).IsAssignableFrom(field.FieldType) ? child.transform : child.GetComponent(field.FieldType));
            }
            else if (field.FieldType.IsPrimitive)
                // "_field = 5", "_field = 0.5", "_field = true": a number or a flag.
                field.SetValue(c, Convert.ChangeType(value, field.FieldType, System.Globalization.CultureInfo.InvariantCulture));
            else
                field.SetValue(c, Load(value, field.FieldType));
        }

        internal static Type FindType(string fullName)
        {
            var t = Type.GetType(fullName, false);
            if (t != null) return t;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = a.GetType(fullName, false);
                if (t != null) return t;
            }
            return null;
        }
    }

    /// <summary>A prefab's persistent call with an object argument ("@Method(./Path)"): the target's method given the argument.</summary>
    internal sealed class PersistentCall : MonoBehaviour
    {
        internal Component Target;
        internal string Method;
        internal Object Argument;

        public void Call() { Target.GetType().GetMethod(Method, new[] { Argument.GetType() }).Invoke(Target, new object[] { Argument }); }
    }

    /// <summary>Blank placeholders for missing art.</summary>
    internal static partial class Assets
    {
        internal static Object Blank(Type type, string name)
        {
            if (type == typeof(Sprite)) return Sprite.Blank(name);
            if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(2, 2) { name = name };
            if (type == typeof(RenderTexture)) return new RenderTexture(2, 2, 0) { name = name };
            if (type == typeof(Material)) return new Material(name);
            return null;
        }
    }

    /// <summary>Reads the pixel size from a PNG or JPEG header.</summary>
    internal static partial class ImageSize
    {
        internal static bool TryRead(byte[] b, out int width, out int height)
        {
            width = height = 0;
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == (byte)'P' && b[2] == (byte)'N' && b[3] == (byte)'G')
            {
                width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                return width > 0 && height > 0;
            }
            if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < b.Length)
                {
                    if (b[i] != 0xFF) { i++; continue; }
                    byte marker = b[i + 1];
                    if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
                    int len = (b[i + 2] << 8) | b[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        height = (b[i + 5] << 8) | b[i + 6];
                        width = (b[i + 7] << 8) | b[i + 8];
                        return width > 0 && height > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }
}
