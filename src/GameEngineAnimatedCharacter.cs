using UnityEngine;

/// <summary>
/// A character model under a Stick: the avatar its Animator plays, the hand and foot transforms the
/// game reads, and the ragdoll body parts. While animated, the parts are kinematic and keep the pose
/// of the model; EnableRagdoll hands them to physics, EnableAnimation returns them to the pose.
/// </summary>
public class GameEngineAnimatedCharacter : MonoBehaviour
{
	public Animator parentAnimator;
	public Avatar avatar;

	public Rigidbody[] ragdollBodyParts;
	public Rigidbody bodyHead;
	public Rigidbody bodyPelvis;
	public Rigidbody bodyMiddleSpine;
	public Rigidbody bodyLeftArm;
	public Rigidbody bodyRightArm;
	public Rigidbody bodyLeftKnee;
	public Rigidbody bodyRightKnee;

	public Transform transformLeftHand;
	public Transform transformRightHand;
	public Transform transformLeftFoot;
	public Transform transformRightFoot;

	public bool isRagdoll { get; private set; }

	Vector3[] posePosition;
	Quaternion[] poseRotation;

	void Awake()
	{
		posePosition = new Vector3[ragdollBodyParts.Length];
		poseRotation = new Quaternion[ragdollBodyParts.Length];
		for (int i = 0; i < ragdollBodyParts.Length; i++)
		{
			posePosition[i] = ragdollBodyParts[i].transform.localPosition;
			poseRotation[i] = ragdollBodyParts[i].transform.localRotation;
			ragdollBodyParts[i].isKinematic = true;
		}
	}

	public void EnableRagdoll()
	{
		if (parentAnimator != null)
		{
			parentAnimator.enabled = false;
		}
		foreach (Rigidbody part in ragdollBodyParts)
		{
			part.velocity = Vector3.zero;
			part.isKinematic = false;
		}
		isRagdoll = true;
	}

	public void EnableAnimation()
	{
		for (int i = 0; i < ragdollBodyParts.Length; i++)
		{
			ragdollBodyParts[i].isKinematic = true;
			ragdollBodyParts[i].velocity = Vector3.zero;
			ragdollBodyParts[i].transform.localPosition = posePosition[i];
			ragdollBodyParts[i].transform.localRotation = poseRotation[i];
		}
		if (parentAnimator != null)
		{
			parentAnimator.enabled = true;
		}
		isRagdoll = false;
	}

	/// <summary>
	/// The joints hold the body together: before each physics step the parts share one velocity,
	/// so a push on one part moves the whole body by its share.
	/// </summary>
	void FixedUpdate()
	{
		if (!isRagdoll || ragdollBodyParts.Length == 0)
		{
			return;
		}
		Vector3 sum = Vector3.zero;
		foreach (Rigidbody part in ragdollBodyParts)
		{
			sum += part.velocity;
		}
		Vector3 shared = sum * (1.0f / ragdollBodyParts.Length);
		foreach (Rigidbody part in ragdollBodyParts)
		{
			part.velocity = shared;
		}
	}
}
