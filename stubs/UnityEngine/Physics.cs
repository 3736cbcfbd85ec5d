// Stand-in for Unity's physics (PhysX): Rigidbody integrates its velocity under Physics.gravity each fixed
// step as a ball of half its localScale.y. It meets the floor plane y = 0 (reported as the scene's
// "FloorPhysic" object) and the static colliders (a Collider without a Rigidbody on it or above it), each
// an axis-aligned box of its transform's scale, through OnCollisionEnter/OnCollisionExit. Bodies never
// meet each other, so Physics.IgnoreCollision has nothing to do. Physics.Raycast hits the floor plane.
// The project's physics setting (gravity) is the default below; the fixed step is Time.fixedDeltaTime (1/60).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Impulse
	}

	public class PhysicMaterial : Object
	{
		public PhysicMaterial()
		{
		}

		public PhysicMaterial(string name)
		{
			this.name = name;
		}
	}

	public class Collider : Component
	{
		static readonly List<Collider> all = new List<Collider>();
		PhysicMaterial materialValue;
		// 1 when the collider belongs to a Rigidbody (on it or above it), -1 when static, 0 not known yet.
		int attached;

		internal Collider()
		{
			all.Add(this);
		}

		// The active colliders that belong to no Rigidbody (the floor aside).
		internal static List<Collider> Static()
		{
			all.RemoveAll(c => c == null);
			return all.FindAll(c => c.IsStatic() && c.gameObject.activeInHierarchy && c.name != "FloorPhysic");
		}

		bool IsStatic()
		{
			if (attached == 0) {
				attached = GetComponentInParent<Rigidbody>() != null ? 1 : -1;
			}
			return attached < 0;
		}

		public PhysicMaterial material
		{
			get { return materialValue ?? (materialValue = new PhysicMaterial("Default")); }
			set { materialValue = value; }
		}
	}

	public class Collision
	{
		internal Collision(GameObject gameObject, Collider collider)
		{
			this.gameObject = gameObject;
			this.collider = collider;
		}

		public GameObject gameObject { get; private set; }
		public Collider collider { get; private set; }
	}

	public struct Ray
	{
		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			direction.Normalize();
			this.direction = direction;
		}

		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
	}

	// A plane through a point; the side its normal points to is the inside (GeometryUtility's frustum).
	public struct Plane
	{
		internal Vector3 normal;
		internal float distance;

		internal Plane(Vector3 inNormal, Vector3 inPoint)
		{
			normal = inNormal.normalized;
			distance = -Vector3.Dot(normal, inPoint);
		}
	}

	public class Rigidbody : Component
	{
		static readonly List<Rigidbody> all = new List<Rigidbody>();

		Vector3 velocityValue;
		Vector3 angularVelocityValue;
		bool kinematic;
		float maxAngular = 7;
		bool onFloor;
		readonly HashSet<Collider> touching = new HashSet<Collider>();

		internal Rigidbody()
		{
			all.Add(this);
		}

		public Vector3 velocity
		{
			get { return velocityValue; }
			set { velocityValue = value; }
		}

		public Vector3 angularVelocity
		{
			get { return angularVelocityValue; }
			set { angularVelocityValue = Clamp(value, maxAngular); }
		}

		public bool isKinematic
		{
			get { return kinematic; }
			set { kinematic = value; }
		}

		public float maxAngularVelocity
		{
			get { return maxAngular; }
			set { maxAngular = value; }
		}

		public Vector3 position
		{
			get { return transform.position; }
		}

		// ForceMode.Force on a body of mass 1.
		public void AddForce(float x, float y, float z)
		{
			if (!kinematic) {
				velocityValue = velocityValue + new Vector3(x, y, z) * Time.fixedDeltaTime;
			}
		}

		// An impulse on unit inertia.
		public void AddTorque(float x, float y, float z, ForceMode mode)
		{
			if (!kinematic) {
				angularVelocity = angularVelocityValue + new Vector3(x, y, z);
			}
		}

		static Vector3 Clamp(Vector3 v, float max)
		{
			float m = v.magnitude;
			return m > max && m > 0 ? v * (max / m) : v;
		}

		internal static IEnumerable<Rigidbody> Bodies()
		{
			foreach (Rigidbody body in all.ToArray()) {
				if (body == null) {
					all.Remove(body);
					continue;
				}
				yield return body;
			}
		}

		// One fixed step: gravity, motion, spin, and the floor (bounce, rolling friction, enter/exit).
		internal void Step(float dt, GameObject floor, List<Collider> colliders)
		{
			if (kinematic || !gameObject.activeInHierarchy) {
				return;
			}
			velocityValue = velocityValue + Physics.gravity * dt;
			Vector3 p = transform.position + velocityValue * dt;
			if (angularVelocityValue != Vector3.zero) {
				Vector3 turn = angularVelocityValue * (dt * 57.29578f);
				transform.Rotate(turn.x, turn.y, turn.z, Space.World);
			}
			float radius = Mathf.Abs(transform.localScale.y) * 0.5f;
			foreach (Collider collider in colliders) {
				p = Meet(collider, p, radius);
			}
			if (p.y <= radius + 0.001f) {
				p = new Vector3(p.x, radius, p.z);
				bool hit = velocityValue.y < 0;
				float vy = -velocityValue.y * Physics.Bounciness;
				if (vy < Physics.RestSpeed) {
					vy = 0;
				}
				if (hit) {
					velocityValue = new Vector3(velocityValue.x, vy, velocityValue.z);
				}
				if (vy == 0) {
					float keep = System.Math.Max(0f, 1 - Physics.RollingFriction * dt);
					velocityValue = new Vector3(velocityValue.x * keep, 0, velocityValue.z * keep);
				}
				transform.position = p;
				if (!onFloor && hit) {
					onFloor = true;
					Contact(floor, "OnCollisionEnter");
				}
			}
			else {
				transform.position = p;
				if (onFloor) {
					onFloor = false;
					Contact(floor, "OnCollisionExit");
				}
			}
		}

		// Pushes the ball out of the box and reflects its velocity off the box's face.
		Vector3 Meet(Collider collider, Vector3 p, float radius)
		{
			Vector3 c = collider.transform.position;
			Vector3 half = collider.transform.lossyScale * 0.5f;
			Vector3 closest = new Vector3(Mathf.Clamp(p.x, c.x - Mathf.Abs(half.x), c.x + Mathf.Abs(half.x)),
				Mathf.Clamp(p.y, c.y - Mathf.Abs(half.y), c.y + Mathf.Abs(half.y)),
				Mathf.Clamp(p.z, c.z - Mathf.Abs(half.z), c.z + Mathf.Abs(half.z)));
			Vector3 away = p - closest;
			float distance = away.magnitude;
			if (distance >= radius) {
				if (touching.Remove(collider)) {
					Contact(collider.gameObject, "OnCollisionExit");
				}
				return p;
			}
			Vector3 normal = distance > 0.0001f ? away * (1 / distance) : (velocityValue.magnitude > 0 ? velocityValue * (-1 / velocityValue.magnitude) : Vector3.up);
			float into = Vector3.Dot(velocityValue, normal);
			if (into < 0) {
				velocityValue = velocityValue - normal * ((1 + Physics.Bounciness) * into);
			}
			if (touching.Add(collider)) {
				Contact(collider.gameObject, "OnCollisionEnter");
			}
			return closest + normal * radius;
		}

		void Contact(GameObject other, string message)
		{
			if (other == null) {
				return;
			}
			StandIn.Engine.SendMessageTo(gameObject, message, new Collision(other, other.GetComponent<Collider>()));
		}
	}

	public static class Physics
	{
		// The project's physics setting. A shot (Ball.shotTo) leaves Game.BALLBESTSHOT_Y = 2.9 upward at 13, 15
		// or 16 per second with a flight time of 49, 56 or 61 steps of 1/60 s and must then come down through
		// the ring band (2.5 .. 3.1, entered from above 3.1): y(n) = 2.9 + vy*n/60 - g*n*(n+1)/7200 gives
		// 2.97, 3.16 and 2.88 at the ring for g = 31.
		public static Vector3 gravity = new Vector3(0, -31f, 0);

		internal const float Bounciness = 0.75f;
		internal const float RestSpeed = 1.5f;
		internal const float RollingFriction = 1.0f;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			Vector3 o = ray.origin;
			Vector3 d = ray.direction;
			if (d.y == 0 || o.y * d.y > 0) {
				return false;
			}
			float t = -o.y / d.y;
			hitInfo.point = o + d * t;
			return true;
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2)
		{
		}

		// Called by the player loop after each FixedUpdate step.
		internal static void Simulate(float dt)
		{
			GameObject floor = null;
			List<Collider> colliders = null;
			foreach (Rigidbody body in Rigidbody.Bodies()) {
				if (body.isKinematic || !body.gameObject.activeInHierarchy) {
					continue;
				}
				if (colliders == null) {
					floor = GameObject.Find("FloorPhysic");
					colliders = Collider.Static();
				}
				body.Step(dt, floor, colliders);
			}
		}
	}
}
