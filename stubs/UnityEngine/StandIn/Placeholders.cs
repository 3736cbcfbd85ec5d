// Stand-in for the art and objects a Unity scene would have assigned in the editor, written for this project:
// fills unset object fields with blank placeholders (Engine.FillPlaceholders).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Placeholders
	{
		const int MaxDepth = 4;

		/// <summary>
		/// Unlike Unity, where a serialized object field left unassigned reads as null, this gives
		/// such fields a blank object: a new child GameObject for GameObject and component fields,
		/// a new instance for other concrete types. Unset object arrays and lists become empty, as
		/// Unity also deserializes them.
		/// </summary>
		internal static void Fill(GameObject root)
		{
			if (Object.IsNull(root)) return;
			Engine.suspended++;
			try
			{
				var seen = new HashSet<Component>();
				var queue = new Queue<(Component, int)>();
				foreach (var c in root.GetComponentsInChildren<Component>(true)) { seen.Add(c); queue.Enqueue((c, 0)); }
				while (queue.Count > 0)
				{
					var (c, depth) = queue.Dequeue();
					if (c is Transform || c.isDestroyed) continue;
					foreach (var f in Fields(c.GetType()))
					{
						var created = FillField(c, f, depth);
						if (created == null || depth + 1 > MaxDepth) continue;
						foreach (var nc in created.GetComponentsInChildren<Component>(true))
							if (seen.Add(nc)) queue.Enqueue((nc, depth + 1));
					}
				}
			}
			finally { Engine.Resume(); }
		}

		static IEnumerable<FieldInfo> Fields(Type t)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var type = t; type != null && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
				foreach (var f in type.GetFields(flags))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					yield return f;
				}
		}

		// Returns a GameObject created for the field (so its components get filled too), else null.
		static GameObject FillField(Component owner, FieldInfo f, int depth)
		{
			Type ft = f.FieldType;
			object value = f.GetValue(owner);
			if (ft.IsArray && ft.GetArrayRank() == 1 && typeof(Object).IsAssignableFrom(ft.GetElementType()))
			{
				if (value == null) f.SetValue(owner, Array.CreateInstance(ft.GetElementType(), 0));
				return null;
			}
			if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(ft.GetGenericArguments()[0]))
			{
				if (value == null) f.SetValue(owner, Activator.CreateInstance(ft));
				return null;
			}
			if (!typeof(Object).IsAssignableFrom(ft) || value != null) return null;
			if (ft == typeof(Object) || ft.IsAbstract) return null;
			if (ft == typeof(GameObject))
			{
				var go = NewChild(owner, f.Name);
				f.SetValue(owner, go);
				return go;
			}
			if (typeof(Component).IsAssignableFrom(ft))
			{
				if (depth >= MaxDepth) return null;
				var go = NewChild(owner, f.Name);
				f.SetValue(owner, ft == typeof(Transform) ? go.tr : go.AddComponent(ft));
				return go;
			}
			var asset = (Object)Activator.CreateInstance(ft, true);
			asset.name = f.Name;
			f.SetValue(owner, asset);
			return null;
		}

		static GameObject NewChild(Component owner, string name)
		{
			var go = new GameObject(name);
			go.isAsset = owner.go.isAsset;
			if (go.isAsset) Engine.sceneObjects.Remove(go);
			go.tr.SetParent(owner.go.tr, false);
			return go;
		}
	}
}
