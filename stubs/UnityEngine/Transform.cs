// Stand-in for UnityEngine.Transform and RectTransform, written for this project; only the members the game's
// scripts use. World values are computed from the local values up the parent chain, as in Unity.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Vector3 localPos;
		internal Quaternion localRot = Quaternion.identity;
		internal Vector3 localScl = Vector3.one;
		internal Transform parentTr;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get => localPos; set => localPos = value; }
		public Quaternion localRotation { get => localRot; set => localRot = value; }
		public Vector3 localScale { get => localScl; set => localScl = value; }
		public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

		// point in this transform's local space -> world space
		public Vector3 TransformPoint(Vector3 p)
		{
			for (var t = this; t != null; t = t.parentTr)
				p = t.localRot * Vector3.Scale(t.localScl, p) + t.localPos;
			return p;
		}

		public Vector3 InverseTransformPoint(Vector3 world)
		{
			if (parentTr != null) world = parentTr.InverseTransformPoint(world);
			Vector3 v = Quaternion.Inverse(localRot) * (world - localPos);
			return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
		}

		public Vector3 TransformDirection(Vector3 d) => rotation * d;

		static float Div(float a, float b) => b == 0f ? 0f : a / b;

		public Vector3 position
		{
			get => parentTr == null ? localPos : parentTr.TransformPoint(localPos);
			set => localPos = parentTr == null ? value : parentTr.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => parentTr == null ? localRot : parentTr.rotation * localRot;
			set => localRot = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = localScl;
				for (var t = parentTr; t != null; t = t.parentTr) s = Vector3.Scale(t.localScl, s);
				return s;
			}
		}

		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;

		public void Rotate(Vector3 eulers) => Rotate(eulers.x, eulers.y, eulers.z, Space.Self);
		public void Rotate(Vector3 eulers, Space relativeTo) => Rotate(eulers.x, eulers.y, eulers.z, relativeTo);
		public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(xAngle, yAngle, zAngle, Space.Self);

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
		{
			var q = Quaternion.Euler(xAngle, yAngle, zAngle);
			if (relativeTo == Space.Self) localRot = localRot * q;
			else rotation = q * rotation;
		}

		public Transform parent { get => parentTr; set => SetParent(value, true); }

		public Transform root
		{
			get { var t = this; while (t.parentTr != null) t = t.parentTr; return t; }
		}

		public void SetParent(Transform p) => SetParent(p, true);

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentTr) return;
			for (var t = p; t != null; t = t.parentTr)
				if (t == this) return; // cannot parent to own descendant
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			parentTr?.children.Remove(this);
			parentTr = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				if (p != null)
				{
					Vector3 ps = p.lossyScale;
					localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
				}
				else localScl = ws;
			}
			if (go != null) Engine.RefreshHierarchy(go);
		}

		public int childCount => children.Count;

		public Transform GetChild(int index) => children[index];

		public int GetSiblingIndex() => parentTr == null ? Engine.RootIndex(this) : parentTr.children.IndexOf(this);

		public void SetSiblingIndex(int index)
		{
			if (parentTr == null) return;
			var list = parentTr.children;
			list.Remove(this);
			if (index < 0) index = 0;
			if (index > list.Count) index = list.Count;
			list.Insert(index, this);
		}

		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
		public void SetAsFirstSibling() => SetSiblingIndex(0);

		// Direct children by name (inactive too); a '/' path descends level by level.
		public Transform Find(string n)
		{
			Transform cur = this;
			foreach (var part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (var c in cur.children)
					if (!c.isDestroyed && c.go.name == part) { next = c; break; }
				if (next == null) return null;
				cur = next;
			}
			return cur;
		}

		public bool IsChildOf(Transform p)
		{
			for (var t = this; t != null; t = t.parentTr) if (t == p) return true;
			return false;
		}

		public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();
	}

	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }

		internal Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
		internal Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
		internal Vector2 sizeDelta_ = new Vector2(100f, 100f);
		internal Vector2 pivotValue = new Vector2(0.5f, 0.5f);

		internal RectTransform() { }

		public Vector2 anchoredPosition { get => new Vector2(localPos.x, localPos.y); set => localPos = new Vector3(value.x, value.y, localPos.z); }
		public Vector2 anchorMin { get => anchorMinValue; set => anchorMinValue = value; }
		public Vector2 anchorMax { get => anchorMaxValue; set => anchorMaxValue = value; }
		public Vector2 sizeDelta { get => sizeDelta_; set => sizeDelta_ = value; }
		public Vector2 pivot { get => pivotValue; set => pivotValue = value; }

		// offsets of the rect's corners from the anchors (parent size taken as the rect's own when unknown)
		public Vector2 offsetMin
		{
			get => anchoredPosition - Vector2.Scale(sizeDelta_, pivotValue);
			set
			{
				Vector2 max = offsetMax;
				sizeDelta_ = max - value;
				anchoredPosition = value + Vector2.Scale(sizeDelta_, pivotValue);
			}
		}

		public Vector2 offsetMax
		{
			get => anchoredPosition + Vector2.Scale(sizeDelta_, Vector2.one - pivotValue);
			set
			{
				Vector2 min = offsetMin;
				sizeDelta_ = value - min;
				anchoredPosition = min + Vector2.Scale(sizeDelta_, pivotValue);
			}
		}

		public Rect rect => new Rect(-pivotValue.x * sizeDelta_.x, -pivotValue.y * sizeDelta_.y, sizeDelta_.x, sizeDelta_.y);

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			if (axis == Axis.Horizontal) sizeDelta_.x = size; else sizeDelta_.y = size;
		}
	}
}
