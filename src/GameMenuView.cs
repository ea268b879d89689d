/*
 * Base for game-menu sub-panels: keeps the shared showing flag and maps the Escape key (the
 * Android back key) to Hide(0) while no dialog is open.
 */
using UnityEngine;

public abstract class GameMenuView : MonoBehaviour
{
	protected bool showing = false;
	
	public abstract void Show(GameMenuViewController.GameMenuViewHandler m);
	public abstract void Hide(int index);

	//
	// 再入によるAndroidの戻るキーチェック対策用
	//
	private bool isTouchAndroidReturnKey;
	private bool isAndroidReturnKeyLock;

	private void LockAndroidReturnKey(float unlockTime = 0.3f)
	{
		isAndroidReturnKeyLock = true;
		Invoke("UnLockAndroidReturnKey", unlockTime);
	}
	
	private void UnLockAndroidReturnKey()
	{
		isAndroidReturnKeyLock = false;
	}

	protected void Update()
	{
		if(DialogManager.Instance.IsShowDialog == true)
		{
			return;
		}

		// Only the press edge counts: isTouchAndroidReturnKey stays true while the key is held,
		// and the 0.3 s lock ignores any new press that comes right after one was handled.
		if(Input.GetKey(KeyCode.Escape))
		{
			if(isTouchAndroidReturnKey == false)
			{
				isTouchAndroidReturnKey = true;
				
				if(isAndroidReturnKeyLock == false)
				{
					Hide(0);
					LockAndroidReturnKey();
				}
			}
		}
		else
		{
			isTouchAndroidReturnKey = false;
		}
	}

	void OnDisable()
	{
		// Clearing showing lets a disabled panel pass Show's guard when it is used again.
		showing = false;
	}
}
