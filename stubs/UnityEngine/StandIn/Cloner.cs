// Stand-in for Unity's object cloning (Object.Instantiate), written for this project: copies a GameObject
// hierarchy with the serialized fields of its components and remaps references that point inside the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly stubAssembly = typeof(Object).Assembly;

		internal static Object Instantiate(Object original, Transform parent, bool setWorld, Vector3 pos, Quaternion rot)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (!(original is GameObject) && !(original is Component))
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<Object, Object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject srcRoot = original as GameObject ?? ((Component)original).go;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			Engine.suspended++;
			try
			{
				GameObject root = CloneTree(srcRoot, map);
				foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
					if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
				root.name = srcRoot.name + "(Clone)";
				if (parent != null)
				{
					root.tr.SetParent(parent, false);
				}
				else
				{
					root.tr.localPos = srcRoot.tr.position;
					root.tr.localRot = srcRoot.tr.rotation;
					root.tr.localScl = srcRoot.tr.lossyScale;
				}
				if (setWorld)
				{
					root.tr.position = pos;
					root.tr.rotation = rot;
				}
			}
			finally { Engine.Resume(); }
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.objectName);
			go.activeSelfFlag = src.activeSelfFlag;
			map[src] = go;
			if (src.tr is RectTransform srt)
			{
				Engine.EnsureRectTransform(go);
				var rt = (RectTransform)go.tr;
				rt.anchorMinValue = srt.anchorMinValue; rt.anchorMaxValue = srt.anchorMaxValue;
				rt.sizeDelta_ = srt.sizeDelta_; rt.pivotValue = srt.pivotValue;
			}
			go.tr.localPos = src.tr.localPos;
			go.tr.localRot = src.tr.localRot;
			go.tr.localScl = src.tr.localScl;
			map[src.tr] = go.tr;
			foreach (var comp in src.components)
			{
				if (comp is Transform || comp.isDestroyed) continue;
				var c = (Component)Activator.CreateInstance(comp.GetType(), true);
				if (c is Behaviour b) b.enabledFlag = ((Behaviour)comp).enabledFlag;
				map[comp] = c;
				Engine.Attach(go, c);
			}
			foreach (var child in src.tr.children)
			{
				if (child.isDestroyed) continue;
				var cc = CloneTree(child.go, map);
				cc.tr.parentTr = go.tr;
				go.tr.children.Add(cc.tr);
				cc.tr.MarkDirty();
			}
			return go;
		}

		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (var f in SerializedFields(src.GetType()))
			{
				if (TryClone(f.GetValue(src), f.FieldType, map, 0, out var v)) f.SetValue(dst, v);
			}
		}

		// Fields Unity would serialize: public or [SerializeField], not [NonSerialized], not readonly/const.
		// Stand-in types (this assembly) keep their state in private fields, so all of theirs are taken.
		internal static FieldInfo[] SerializedFields(Type t)
		{
			if (fieldCache.TryGetValue(t, out var arr)) return arr;
			var list = new List<FieldInfo>();
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var type = t; type != null && type != typeof(MonoBehaviour) && type != typeof(Behaviour)
				&& type != typeof(Component) && type != typeof(Object) && type != typeof(object); type = type.BaseType)
			{
				bool stub = type.Assembly == stubAssembly;
				foreach (var f in type.GetFields(flags))
				{
					if (f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!stub && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					list.Add(f);
				}
			}
			arr = list.ToArray();
			fieldCache[t] = arr;
			return arr;
		}

		static bool IsSerializableClass(Type t) =>
			t.IsClass && !t.IsAbstract && t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
			&& !t.IsGenericType && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

		// Copies a field value as Unity's serializer would; false when Unity would not serialize the type.
		static bool TryClone(object v, Type type, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = v;
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (v is Object o && map.TryGetValue(o, out var m)) result = m;
				return true;
			}
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)) return true;
			// Any struct is copied as it stands here, while Unity serializes only its built-in
			// value types and [Serializable] structs, leaving other structs at their default in
			// the clone.
			if (type.IsValueType) return true;
			if (type.IsArray)
			{
				if (type.GetArrayRank() != 1) return false;
				var et = type.GetElementType();
				if (v == null) { result = Array.CreateInstance(et, 0); return IsElementSerializable(et); }
				var src = (Array)v;
				var dst = Array.CreateInstance(et, src.Length);
				for (int i = 0; i < src.Length; i++)
				{
					if (!TryClone(src.GetValue(i), et, map, depth + 1, out var e)) return false;
					dst.SetValue(e, i);
				}
				result = dst;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var et = type.GetGenericArguments()[0];
				if (!IsElementSerializable(et)) return false;
				var list = (IList)Activator.CreateInstance(type);
				if (v != null)
					foreach (var item in (IList)v)
					{
						TryClone(item, et, map, depth + 1, out var e);
						list.Add(e);
					}
				result = list;
				return true;
			}
			if (v is Events.UnityEvent unityEvent)
			{
				result = unityEvent.CopyFor(map);
				return true;
			}
			if (IsSerializableClass(type))
			{
				// Past seven nested levels the value becomes null here, while Unity's serializer
				// goes down ten levels before it stops.
				if (depth > 7) { result = null; return true; }
				var inst = Activator.CreateInstance(v?.GetType() ?? type, true);
				if (v != null)
					foreach (var f in SerializedFields(v.GetType()))
						if (TryClone(f.GetValue(v), f.FieldType, map, depth + 1, out var fv)) f.SetValue(inst, fv);
				result = inst;
				return true;
			}
			return false;
		}

		static bool IsElementSerializable(Type et) =>
			typeof(Object).IsAssignableFrom(et) || et.IsPrimitive || et.IsEnum || et == typeof(string) || et.IsValueType || IsSerializableClass(et);
	}
}
