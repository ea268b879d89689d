// Stand-in for the SmoothMoves bone animation: draws nothing; a clip that is played ends at once, firing the user triggers set for it.
using System.Collections.Generic;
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

		/// <summary>
		/// The user trigger tags of each clip, by clip name ("" for the default clip). There is no
		/// animation data here, so a clip has none unless they are set.
		/// </summary>
		public Dictionary<string, string[]> userTriggerTags = new Dictionary<string, string[]>();

		UserTriggerDelegate userTriggers;

		public bool isPlaying { get { return false; } }

		public void RegisterUserTriggerDelegate(UserTriggerDelegate triggerDelegate) { userTriggers += triggerDelegate; }

		public void Play() { Play(""); }

		public void Play(string clipName)
		{
			string[] tags;
			if (!userTriggerTags.TryGetValue(clipName ?? "", out tags)) return;
			foreach (string tag in tags)
				if (userTriggers != null) userTriggers(new UserTriggerEvent { tag = tag });
		}

		public void Stop() { }

		public void SetMeshColor(Color color) { mMeshColor = color; }
	}
}
