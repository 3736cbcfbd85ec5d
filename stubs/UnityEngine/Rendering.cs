// Stand-in for UnityEngine's renderers, camera, canvas, audio and GeometryUtility, written for this project; only
// the members the game's scripts use. Nothing is drawn or heard: these only store their values.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material mat;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }

		// Unity's renderer always has a material; a blank one is made on first use.
		public Material material { get => mat ?? (mat = new Material()); set => mat = value; }
		public Material sharedMaterial { get => mat ?? (mat = new Material()); set => mat = value; }

		public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public sealed class MeshFilter : Component
	{
		Mesh meshValue;

		public Mesh mesh { get => meshValue ?? (meshValue = new Mesh()); set => meshValue = value; }
		public Mesh sharedMesh { get => meshValue; set => meshValue = value; }
	}

	public sealed class Camera : Behaviour
	{
		float fovValue = 60f;

		public float fieldOfView { get => fovValue; set => fovValue = value; }
		public float fov { get => fovValue; set => fovValue = value; }

		public RenderTexture targetTexture { get; set; }

		// The first enabled camera in an active object that draws to the screen.
		public static Camera main
		{
			get
			{
				foreach (var go in StandIn.Engine.sceneObjects)
				{
					if (go.isDestroyed || !go.activeInHierarchy) continue;
					var cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled && cam.targetTexture == null) return cam;
				}
				return null;
			}
		}

		internal float TanHalfFov => (float)Math.Tan(fovValue * 0.5f * Mathf.Deg2Rad);

		// Perspective ray from the camera through a screen point (pixels, origin bottom left).
		public Ray ScreenPointToRay(Vector3 pos)
		{
			float nx = 2f * pos.x / Screen.width - 1f;
			float ny = 2f * pos.y / Screen.height - 1f;
			float tanHalf = TanHalfFov;
			float aspect = (float)Screen.width / Screen.height;
			var dir = new Vector3(nx * tanHalf * aspect, ny * tanHalf, 1f);
			return new Ray(transform.position, transform.rotation * dir);
		}

		// Where a world point is seen: a screen point (pixels, origin bottom left) with z the depth in front of the
		// camera (ScreenPointToRay's inverse). The host's taps on objects use it.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float tanHalf = TanHalfFov;
			float aspect = (float)Screen.width / Screen.height;
			return new Vector3((local.x / (local.z * tanHalf * aspect) + 1f) * 0.5f * Screen.width, (local.y / (local.z * tanHalf) + 1f) * 0.5f * Screen.height, local.z);
		}
	}

	public sealed class Canvas : Behaviour
	{
		public float scaleFactor { get; set; } = 1f;
		public int sortingOrder { get; set; }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying => false;

		public void Play() { }
		public void Stop() { }
		public void PlayOneShot(AudioClip clip) { }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	// The camera's view as Unity's frustum planes (left, right, bottom, top, near 0.3 and far 1000, facing inwards),
	// and whether a box is seen: it is, unless it lies wholly outside one plane.
	public static class GeometryUtility
	{
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Transform t = camera.transform;
			Vector3 f = t.forward, r = t.right, u = t.up, p = t.position;
			float tanHalf = camera.TanHalfFov;
			float tanSide = tanHalf * Screen.width / Screen.height;
			return new[] {
				new Plane(Vector3.Cross(u, f - r * tanSide), p), new Plane(Vector3.Cross(f + r * tanSide, u), p),
				new Plane(Vector3.Cross(f - u * tanHalf, r), p), new Plane(Vector3.Cross(r, f + u * tanHalf), p),
				new Plane(f, p + f * 0.3f), new Plane(-f, p + f * 1000f),
			};
		}

		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (Plane plane in planes)
			{
				Vector3 n = plane.normal, c = bounds.center, e = bounds.extents;
				Vector3 farthest = new Vector3(c.x + (n.x < 0 ? -e.x : e.x), c.y + (n.y < 0 ? -e.y : e.y), c.z + (n.z < 0 ? -e.z : e.z));
				if (Vector3.Dot(n, farthest) + plane.distance < 0) return false;
			}
			return true;
		}
	}
}
