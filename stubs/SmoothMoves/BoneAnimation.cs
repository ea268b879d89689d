// Stand-in for the SmoothMoves bone animation: draws nothing; there is no animation data, so a clip that is played ends at once and fires no user trigger.
using UnityEngine;

namespace SmoothMoves
{
	public class UserTriggerEvent
	{
		public string tag;
	}

	public delegate void UserTriggerDelegate(UserTriggerEvent triggerEvent);

	public class BoneAnimation : MonoBehaviour
	{
		public Color mMeshColor = Color.white;
		public bool updateColors;

		public bool isPlaying { get { return false; } }

		public void RegisterUserTriggerDelegate(UserTriggerDelegate triggerDelegate) { }

		public void Play() { }

		public void Play(string clipName) { }

		public void Stop() { }

		public void SetMeshColor(Color color) { mMeshColor = color; }
	}
}
