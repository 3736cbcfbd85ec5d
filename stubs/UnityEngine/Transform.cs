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
		Vector3 lp;
		Quaternion lr = Quaternion.identity;
		Vector3 ls = Vector3.one;
		internal Transform parentTr;
		internal readonly List<Transform> children = new List<Transform>();

		// World values cached until this transform or an ancestor changes (a clean transform has clean ancestors).
		bool dirty = true;
		float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23; // local-to-world
		Quaternion wr;
		Vector3 wscale;

		internal Transform() { }

		internal Vector3 localPos { get => lp; set { lp = value; MarkDirty(); } }
		internal Quaternion localRot { get => lr; set { lr = value; MarkDirty(); } }
		internal Vector3 localScl { get => ls; set { ls = value; MarkDirty(); } }

		internal void MarkDirty()
		{
			if (dirty) return;
			dirty = true;
			for (int i = 0; i < children.Count; i++) children[i].MarkDirty();
		}

		void Clean()
		{
			if (!dirty) return;
			// local matrix: rotation * scale, then translation
			float x = lr.x, y = lr.y, z = lr.z, w = lr.w;
			float r00 = 1f - 2f * (y * y + z * z), r01 = 2f * (x * y - w * z), r02 = 2f * (x * z + w * y);
			float r10 = 2f * (x * y + w * z), r11 = 1f - 2f * (x * x + z * z), r12 = 2f * (y * z - w * x);
			float r20 = 2f * (x * z - w * y), r21 = 2f * (y * z + w * x), r22 = 1f - 2f * (x * x + y * y);
			r00 *= ls.x; r10 *= ls.x; r20 *= ls.x;
			r01 *= ls.y; r11 *= ls.y; r21 *= ls.y;
			r02 *= ls.z; r12 *= ls.z; r22 *= ls.z;
			var p = parentTr;
			if (p == null)
			{
				m00 = r00; m01 = r01; m02 = r02; m03 = lp.x;
				m10 = r10; m11 = r11; m12 = r12; m13 = lp.y;
				m20 = r20; m21 = r21; m22 = r22; m23 = lp.z;
				wr = lr;
				wscale = ls;
			}
			else
			{
				p.Clean();
				m00 = p.m00 * r00 + p.m01 * r10 + p.m02 * r20;
				m01 = p.m00 * r01 + p.m01 * r11 + p.m02 * r21;
				m02 = p.m00 * r02 + p.m01 * r12 + p.m02 * r22;
				m10 = p.m10 * r00 + p.m11 * r10 + p.m12 * r20;
				m11 = p.m10 * r01 + p.m11 * r11 + p.m12 * r21;
				m12 = p.m10 * r02 + p.m11 * r12 + p.m12 * r22;
				m20 = p.m20 * r00 + p.m21 * r10 + p.m22 * r20;
				m21 = p.m20 * r01 + p.m21 * r11 + p.m22 * r21;
				m22 = p.m20 * r02 + p.m21 * r12 + p.m22 * r22;
				m03 = p.m00 * lp.x + p.m01 * lp.y + p.m02 * lp.z + p.m03;
				m13 = p.m10 * lp.x + p.m11 * lp.y + p.m12 * lp.z + p.m13;
				m23 = p.m20 * lp.x + p.m21 * lp.y + p.m22 * lp.z + p.m23;
				wr = p.wr * lr;
				wscale = Vector3.Scale(p.wscale, ls);
			}
			dirty = false;
		}

		public Vector3 localPosition { get => lp; set => localPos = value; }
		public Quaternion localRotation { get => lr; set => localRot = value; }
		public Vector3 localScale { get => ls; set => localScl = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => localRot = Quaternion.Euler(value); }

		// point in this transform's local space -> world space
		public Vector3 TransformPoint(Vector3 v)
		{
			Clean();
			return new Vector3(m00 * v.x + m01 * v.y + m02 * v.z + m03, m10 * v.x + m11 * v.y + m12 * v.z + m13, m20 * v.x + m21 * v.y + m22 * v.z + m23);
		}

		public Vector3 InverseTransformPoint(Vector3 world)
		{
			if (parentTr != null) world = parentTr.InverseTransformPoint(world);
			Vector3 v = Quaternion.Inverse(lr) * (world - lp);
			return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
		}

		static float Div(float a, float b) => b == 0f ? 0f : a / b;

		public Vector3 position
		{
			get { Clean(); return new Vector3(m03, m13, m23); }
			set => localPos = parentTr == null ? value : parentTr.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get { Clean(); return wr; }
			set => localRot = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

		public Vector3 lossyScale
		{
			get { Clean(); return wscale; }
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
			if (relativeTo == Space.Self) localRot = lr * q;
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
			MarkDirty();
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

		/// <summary>
		/// On a root transform this does nothing, unlike Unity, which reorders root objects in the
		/// scene.
		/// </summary>
		public void SetSiblingIndex(int index)
		{
			if (parentTr == null) return;
			var list = parentTr.children;
			list.Remove(this);
			if (index < 0) index = 0;
			if (index > list.Count) index = list.Count;
			list.Insert(index, this);
		}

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

		public Vector2 anchoredPosition { get => new Vector2(localPosition.x, localPosition.y); set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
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

		/// <summary>
		/// Size here is sizeDelta alone, placed around the pivot; Unity adds the parent's size
		/// times (anchorMax - anchorMin), so the two agree only when the anchors meet at one point.
		/// Example: pivot (0.5, 0.5) and size (100, 100) give x = y = -50.
		/// </summary>
		public Rect rect => new Rect(-pivotValue.x * sizeDelta_.x, -pivotValue.y * sizeDelta_.y, sizeDelta_.x, sizeDelta_.y);

		/// <summary>
		/// Writes the size straight into sizeDelta; Unity subtracts the anchored share of the
		/// parent's size, so the two differ for stretched anchors.
		/// </summary>
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			if (axis == Axis.Horizontal) sizeDelta_.x = size; else sizeDelta_.y = size;
		}
	}
}
