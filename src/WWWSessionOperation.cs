/*
 * Gives session requests a platform code and a device id. The id is cached in a static field after
 * it is first built. On iPhone and Android it comes from SaveManager, or it is created and saved.
 * Elsewhere it is rebuilt on each run. Created ids are an MD5 hash prefixed with a, i or d for the
 * platform.
 */
using System;
using UnityEngine;

public abstract class WWWSessionOperation : WWWOperation
{
	private static readonly string TAG = "WWWSessionOperation";
	
	/************************* impliment *************************/
	protected int GetOtype()
	{
		// 1 for iPhone, 2 for Android, 3 for anything else.
		int otype = 3;//エディタ用
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			otype = 1;
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			otype = 2;
		}
		return otype;
	}

	/// <summary>
	/// Static, so every subclass shares one id; an empty result makes the next call build it again.
	/// </summary>
	private static string uuid;
	protected string GetUUID()
	{
		if(string.IsNullOrEmpty(uuid))
		{
			uuid = GetUUIDExec();
		}
		return uuid;
	}

	private string GetUUIDExec()
	{
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			string savedUUID = SaveManager.Instance.LoadUUID();
			if(string.IsNullOrEmpty(savedUUID))
			{
				string newUUID = CreateUUID();
				SaveManager.Instance.SaveUUID(newUUID);
				return newUUID;
			}
			else
			{
				return savedUUID;
			}
		}
		// Not saved here, so the id is stable across runs only when DebugUUID is set.
		return CreateUUID();
	}

	private string CreateUUID()
	{
		string createUUID = BriterenUUID.CreateNewUUID();
		GameUtility.Assert(!string.IsNullOrEmpty(createUUID), TAG, "CreateUUID Error!!");

		if(Application.platform == RuntimePlatform.Android)
		{
			return "a" + GameUtility.MD5(createUUID);
		}
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return "i" + GameUtility.MD5(createUUID);
		}
		return EditorUUID();
	}

	private string EditorUUID()
	{
		string editorUUID = WWWManager.Instance.DebugUUID;
		if(string.IsNullOrEmpty(editorUUID))
		{
			// With no DebugUUID, the current time plus a random number makes a new id each run.
			editorUUID = DateTime.Now.ToString() + UnityEngine.Random.Range(0, int.MaxValue).ToString();
		}
		return "d" + GameUtility.MD5(editorUUID);
	}
}
