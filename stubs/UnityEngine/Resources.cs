// Stand-in for UnityEngine.Resources, written for this project; only the members the game's scripts use.
// Assets come from the Resources folder next to the program: "<path>.prefab.json" is a prefab (format in
// the team contract), any other "<path>.<ext>" a TextAsset, a ".png" asked as Texture2D/Sprite a texture.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

		internal static void ClearCache()
		{
			foreach (var o in cache.Values) Engine.DestroyNow(o);
			cache.Clear();
		}

		public static Object Load(string path) => Load(path, typeof(Object));

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		public static Object Load(string path, Type type)
		{
			string full = Path.Combine(Root, path);
			string prefab = full + ".prefab.json";
			if (File.Exists(prefab))
			{
				if (!cache.TryGetValue(path, out var hit) || Object.IsNull(hit)) cache[path] = hit = PrefabLoader.Load(prefab);
				var go = (GameObject)hit;
				if (type.IsInstanceOfType(go)) return go;
				if (typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
				return null;
			}
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string file = null;
			foreach (var f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
			{
				if (f.EndsWith(".prefab.json", StringComparison.Ordinal)) continue;
				if (Path.GetFileNameWithoutExtension(f) != Path.GetFileName(full)) continue;
				file = f;
				break;
			}
			if (file == null) return null;
			string key = path + "|" + type.FullName;
			if (cache.TryGetValue(key, out var cached) && !Object.IsNull(cached)) return cached;
			var result = LoadFile(file, full, type);
			if (result != null) cache[key] = result;
			return result;
		}

		static Object LoadFile(string file, string full, Type type)
		{
			byte[] data = File.ReadAllBytes(file);
			string name = Path.GetFileName(full);
			// A .png gives a TextAsset only when TextAsset is asked for, and a file of any other
			// extension is always read as a TextAsset, unlike Unity, where a texture is never a
			// TextAsset and text assets come only from text or .bytes files.
			if (file.EndsWith(".png", StringComparison.OrdinalIgnoreCase) && type != typeof(TextAsset))
			{
				var tex = Png.Texture(data);
				tex.name = name;
				// This stub builds a sprite from any .png, covering the whole texture with a
				// centred pivot, unlike Unity, which gives a Sprite only for a texture imported as
				// one and uses that import's rect and pivot.
				if (type == typeof(Sprite))
				{
					var sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
					sp.name = name;
					return sp;
				}
				return type.IsInstanceOfType(tex) ? tex : null;
			}
			var ta = new TextAsset { data = data, name = name };
			return type.IsInstanceOfType(ta) ? ta : null;
		}

		/// <summary>
		/// This stub frees nothing and returns an operation that has already finished with progress
		/// 1, unlike Unity, which unloads unreferenced assets over the following frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { done = true, progressValue = 1f };
	}
}

namespace UnityEngine.StandIn
{
	// Reads the prefab JSON format of the team contract into asset objects (not in the scene, no messages).
	internal static class PrefabLoader
	{
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		internal static Type FindType(string name)
		{
			if (types.TryGetValue(name, out var t)) return t;
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] all;
				try { all = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
				foreach (var x in all)
				{
					if (x == null || x.IsNested || x.Name != name) continue;
					if (x.Namespace == null || x.Namespace == "UnityEngine" || x.Namespace.StartsWith("UnityEngine.", StringComparison.Ordinal))
					{
						types[name] = x;
						return x;
					}
				}
			}
			return null;
		}

		sealed class Ctx
		{
			public string file;
			public JsonElement objects;
			public readonly Dictionary<string, Object> made = new Dictionary<string, Object>();
		}

		internal static GameObject Load(string file)
		{
			using var doc = JsonDocument.Parse(File.ReadAllText(file));
			var ctx = new Ctx { file = file, objects = doc.RootElement.GetProperty("objects") };
			string rootId = doc.RootElement.GetProperty("root").GetString();
			Engine.creatingAssets++;
			try
			{
				// 1: objects
				foreach (var p in ctx.objects.EnumerateObject()) Create(ctx, p.Name, p.Value);
				// 2: hierarchy
				foreach (var p in ctx.objects.EnumerateObject())
				{
					if (!(ctx.made[p.Name] is GameObject go) || !p.Value.TryGetProperty("children", out var ch)) continue;
					foreach (var c in ch.EnumerateArray())
					{
						var child = Resolve(ctx, c.GetString(), typeof(GameObject), "children") as GameObject;
						child?.tr.SetParent(go.tr, false);
					}
				}
				// 3: fields
				foreach (var p in ctx.objects.EnumerateObject())
				{
					if (!p.Value.TryGetProperty("fields", out var fields)) continue;
					object target = ctx.made[p.Name];
					foreach (var f in fields.EnumerateObject()) SetMember(ctx, target, f.Name, f.Value);
				}
			}
			finally { Engine.creatingAssets--; }
			var root = ctx.made[rootId] as GameObject;
			if (root == null) throw new InvalidDataException(file + ": root '" + rootId + "' is not a GameObject");
			return root;
		}

		static void Create(Ctx ctx, string id, JsonElement e)
		{
			if (ctx.made.ContainsKey(id)) return;
			string typeName = e.GetProperty("type").GetString();
			if (typeName == "GameObject")
			{
				var go = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : id);
				if (e.TryGetProperty("active", out var a)) go.activeSelfFlag = a.GetBoolean();
				ctx.made[id] = go;
				if (e.TryGetProperty("components", out var comps))
					foreach (var c in comps.EnumerateArray())
					{
						string cid = c.GetString();
						if (!ctx.objects.TryGetProperty(cid, out var ce)) throw new InvalidDataException(ctx.file + ": unknown component id " + cid);
						var ct = FindType(ce.GetProperty("type").GetString())
							?? throw new InvalidDataException(ctx.file + ": unknown type " + ce.GetProperty("type").GetString());
						ctx.made[cid] = go.AddComponent(ct);
						if (ce.TryGetProperty("enabled", out var en) && ctx.made[cid] is Behaviour b) b.enabledFlag = en.GetBoolean();
					}
				return;
			}
			var type = FindType(typeName) ?? throw new InvalidDataException(ctx.file + ": unknown type " + typeName);
			if (typeof(Component).IsAssignableFrom(type)) return; // created with its GameObject
			var asset = (Object)Activator.CreateInstance(type, true);
			asset.name = e.TryGetProperty("name", out var an) ? an.GetString() : id;
			ctx.made[id] = asset;
		}

		static void SetMember(Ctx ctx, object target, string name, JsonElement value)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (var t = target.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(name, flags | BindingFlags.DeclaredOnly);
				if (f != null && !f.IsInitOnly)
				{
					f.SetValue(target, Convert(ctx, value, f.FieldType, name));
					return;
				}
			}
			var prop = target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
			if (prop != null && prop.CanWrite)
			{
				prop.SetValue(target, Convert(ctx, value, prop.PropertyType, name));
				return;
			}
			throw new InvalidDataException(ctx.file + ": unknown field '" + name + "' on " + target.GetType().Name);
		}

		static Object Resolve(Ctx ctx, string id, Type want, string field)
		{
			if (!ctx.made.TryGetValue(id, out var o)) throw new InvalidDataException(ctx.file + ": field '" + field + "' refers to unknown id " + id);
			if (want.IsInstanceOfType(o)) return o;
			if (o is GameObject go)
			{
				if (typeof(Component).IsAssignableFrom(want)) return go.GetComponent(want);
			}
			else if (o is Component c)
			{
				if (want == typeof(GameObject)) return c.go;
				if (typeof(Component).IsAssignableFrom(want)) return c.go.GetComponent(want);
			}
			throw new InvalidDataException(ctx.file + ": field '" + field + "': " + id + " is not a " + want.Name);
		}

		static object Convert(Ctx ctx, JsonElement v, Type type, string field)
		{
			switch (v.ValueKind)
			{
				case JsonValueKind.Null:
					return null;
				case JsonValueKind.True:
				case JsonValueKind.False:
					return v.GetBoolean();
				case JsonValueKind.Number:
					if (type.IsEnum) return Enum.ToObject(type, v.GetInt64());
					return System.Convert.ChangeType(v.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
				case JsonValueKind.String:
				{
					string s = v.GetString();
					if (typeof(Object).IsAssignableFrom(type) && s.StartsWith("@", StringComparison.Ordinal)) return Resolve(ctx, s.Substring(1), type, field);
					if (type.IsEnum) return Enum.Parse(type, s);
					if (type == typeof(string)) return s;
					throw new InvalidDataException(ctx.file + ": field '" + field + "': string for " + type.Name);
				}
				case JsonValueKind.Array:
				{
					Type et = type.IsArray ? type.GetElementType()
						: type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0]
						: throw new InvalidDataException(ctx.file + ": field '" + field + "': array for " + type.Name);
					var items = new List<object>();
					foreach (var item in v.EnumerateArray()) items.Add(Convert(ctx, item, et, field));
					if (type.IsArray)
					{
						var arr = Array.CreateInstance(et, items.Count);
						for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
						return arr;
					}
					var list = (IList)Activator.CreateInstance(type);
					foreach (var item in items) list.Add(item);
					return list;
				}
				case JsonValueKind.Object:
				{
					object inst = Activator.CreateInstance(type, true);
					foreach (var p in v.EnumerateObject())
					{
						var f = type.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
						if (f == null) throw new InvalidDataException(ctx.file + ": unknown field '" + p.Name + "' in '" + field + "' (" + type.Name + ")");
						f.SetValue(inst, Convert(ctx, p.Value, f.FieldType, p.Name));
					}
					return inst;
				}
			}
			throw new InvalidDataException(ctx.file + ": field '" + field + "': unsupported value");
		}
	}
}
