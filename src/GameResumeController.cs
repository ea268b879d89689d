/*
 * Saves resume data through GamePlayManager when the app pauses or quits, and on resume asks
 * target to run ShowMenu with 1. isSaving blocks a save from starting inside another save.
 */
using UnityEngine;

public class GameResumeController : MonoBehaviour 
{
	public GameObject target;

	bool isSaving = false;
	void OnApplicationPause(bool pause)
	{
		if (pause) {
			this.SaveData();
		} else {
			if (target != null) {
				target.SendMessage("ShowMenu", (int)1);
			}
		}
	}

	void OnApplicationQuit()
	{
		this.SaveData();
	}

	void SaveData()
	{
		if (isSaving) return;
		
		try {
			isSaving = true;
			GamePlayManager.Instance.ResumeSaveDisk(); 
		}
		finally {
			isSaving = false;
		}
	}
}
