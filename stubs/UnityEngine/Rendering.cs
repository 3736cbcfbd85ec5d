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

		// Perspective ray from the camera through a screen point (pixels, origin bottom left).
		public Ray ScreenPointToRay(Vector3 pos)
		{
			float nx = 2f * pos.x / Screen.width - 1f;
			float ny = 2f * pos.y / Screen.height - 1f;
			float tanHalf = (float)Math.Tan(fovValue * 0.5f * Mathf.Deg2Rad);
			float aspect = (float)Screen.width / Screen.height;
			var dir = new Vector3(nx * tanHalf * aspect, ny * tanHalf, 1f);
			return new Ray(transform.position, transform.rotation * dir);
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

	// Camera framing only: every marker counts as visible.
	public static class GeometryUtility
	{
		public static Plane[] CalculateFrustumPlanes(Camera camera) => new Plane[6];
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds) => true;
	}
}
