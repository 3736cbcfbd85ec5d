// Stand-in for UnityEngine.UI (graphics, selectables, layout, scroll rect), written for this project; only the
// members the game's scripts use. Nothing is drawn: values are stored; Button.onClick and OnSubmit really fire.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	// Collects the vertices and triangles a graphic would draw.
	public class VertexHelper
	{
		readonly System.Collections.Generic.List<Vector3> positions = new System.Collections.Generic.List<Vector3>();
		readonly System.Collections.Generic.List<int> indices = new System.Collections.Generic.List<int>();

		public VertexHelper() { }

		public int currentVertCount => positions.Count;
		public int currentIndexCount => indices.Count;

		public void Clear() { positions.Clear(); indices.Clear(); }
		/// <summary>
		/// Color and uv0 are dropped and only positions are kept, where Unity's VertexHelper stores
		/// both.
		/// </summary>
		public void AddVert(Vector3 position, Color32 color, Vector2 uv0) => positions.Add(position);
		public void AddTriangle(int idx0, int idx1, int idx2) { indices.Add(idx0); indices.Add(idx1); indices.Add(idx2); }
	}

	public abstract class Graphic : UIBehaviour
	{
		Color colorValue = Color.white;

		public virtual Color color { get => colorValue; set => colorValue = value; }

		public RectTransform rectTransform => transform as RectTransform;

		/// <summary>
		/// Does nothing here; in Unity it queues a mesh rebuild that ends in OnPopulateMesh.
		/// </summary>
		public virtual void SetVerticesDirty() { }

		protected override void OnEnable() { base.OnEnable(); }
		protected override void OnDisable() { base.OnDisable(); }

		protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1f;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}

	public class Text : MaskableGraphic
	{
		string textValue = "";

		public virtual string text { get => textValue; set => textValue = value ?? ""; }
	}

	public struct Navigation
	{
		public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

		public Mode mode { get; set; }
		public Selectable selectOnUp { get; set; }
		public Selectable selectOnDown { get; set; }
		public Selectable selectOnLeft { get; set; }
		public Selectable selectOnRight { get; set; }
	}

	public class Selectable : UIBehaviour
	{
		bool interactableValue = true;
		Navigation navigationValue = new Navigation { mode = Navigation.Mode.Automatic };
		Graphic targetGraphicValue;

		public bool interactable { get => interactableValue; set => interactableValue = value; }
		public Navigation navigation { get => navigationValue; set => navigationValue = value; }

		// As the editor sets it when the component is added: the Graphic on the same object.
		public Graphic targetGraphic
		{
			get => targetGraphicValue != null ? targetGraphicValue : (targetGraphicValue = GetComponent<Graphic>());
			set => targetGraphicValue = value;
		}

		public Image image { get => targetGraphic as Image; set => targetGraphic = value; }

		// interactable, and no enclosing CanvasGroup blocks interaction
		public virtual bool IsInteractable()
		{
			if (!interactableValue) return false;
			// Every enabled CanvasGroup up to the root is checked; Unity stops at a group set to
			// ignore parent groups.
			for (var t = transform; t != null; t = t.parent)
			{
				var g = t.gameObject.GetComponent<CanvasGroup>();
				if (g != null && g.enabled && !g.interactable) return false;
			}
			return true;
		}
	}

	public class Button : Selectable, ISubmitHandler
	{
		public class ButtonClickedEvent : UnityEvent { }

		ButtonClickedEvent clicked = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get => clicked; set => clicked = value; }

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (IsActive() && IsInteractable()) clicked.Invoke();
		}
	}

	public class Slider : Selectable
	{
		float minValueValue, maxValueValue = 1f, valueValue;

		public float minValue { get => minValueValue; set { minValueValue = value; valueValue = Mathf.Clamp(valueValue, minValueValue, maxValueValue); } }
		public float maxValue { get => maxValueValue; set { maxValueValue = value; valueValue = Mathf.Clamp(valueValue, minValueValue, maxValueValue); } }
		public float value { get => valueValue; set => valueValue = Mathf.Clamp(value, minValueValue, maxValueValue); }
	}

	public class InputField : Selectable
	{
		string textValue = "";

		public string text { get => textValue; set => textValue = value ?? ""; }
	}

	public class ScrollRect : UIBehaviour
	{
		float verticalPos = 1f;

		public RectTransform content { get; set; }
		/// <summary>
		/// Stored and clamped to 0..1; Unity derives it from the content's bounds against the
		/// viewport.
		/// </summary>
		public float verticalNormalizedPosition { get => verticalPos; set => verticalPos = Mathf.Clamp01(value); }
	}

	public class LayoutElement : UIBehaviour
	{
		public float minHeight { get; set; } = -1f;
		public float preferredHeight { get; set; } = -1f;
	}

	public abstract class LayoutGroup : UIBehaviour { }

	public class GridLayoutGroup : LayoutGroup
	{
		public int constraintCount { get; set; } = 2;
	}
}
