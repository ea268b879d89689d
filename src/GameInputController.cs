/*
 * Locks and unlocks input for the GameMainController on this object and the GameGuiController
 * among its children. A GameInputType flag value picks which of the two are affected. The
 * short-lock and delayed variants schedule the matching unlock in a coroutine after a wait.
 * Overloads without a type act on GameInputType.All.
 */
using System.Collections;

using UnityEngine;

public class GameInputController : MonoBehaviour {

	private GameMainController main;
    private GameGuiController gui;

	public float shortLockTime = 0.3f;
    
    void Awake() {
        main = gameObject.GetComponent<GameMainController>();
        gui = gameObject.GetComponentInChildren<GameGuiController>();
    }
    
    public void OnShortLock() {
        OnShortLock(GameInputType.All);
    }

    public void OnShortLock(float time) {
        OnShortLock(GameInputType.All, time);
    }
    
    public void OnShortLock(GameInputType type) {
    
        // A bit test: if the Main flag is set in type, alone or combined with others, the main
        // controller locks.
        if((type & GameInputType.Main) > 0) {
            main.OnLock();
        }
        
        if((type & GameInputType.Gui) > 0) {
            gui.OnLock();
        }
        
        // The unlock runs in a coroutine on this MonoBehaviour after shortLockTime seconds, 0.3 by
        // default; a later OnLock does not cancel it.
        StartCoroutine(OffLockAfterDelay(type, shortLockTime));
    }

    public void OnShortLock(GameInputType type, float time) {
    
        if((type & GameInputType.Main) > 0) {
            main.OnLock();
        }
        
        if((type & GameInputType.Gui) > 0) {
            gui.OnLock();
        }
        
        StartCoroutine(OffLockAfterDelay(type, time));
    }
        
    public void OnLock() {
        OnLock(GameInputType.All);
    }
    
    public void OnLock(GameInputType type) {
        if((type & GameInputType.Main) > 0) {
            main.OnLock();
        }

        if((type & GameInputType.Gui) > 0) {
            gui.OnLock();
        }
    }

    public void OffLock() {
        OffLock(GameInputType.All);
    }

    public void OffLock(GameInputType type) {
        if((type & GameInputType.Main) > 0) {
            main.OffLock();
        }
        
        if((type & GameInputType.Gui) > 0) {
            gui.OffLock();
        }
    }

    public void OffLock(float delayTime) {
        StartCoroutine(OffLockAfterDelay(GameInputType.All, delayTime));
    }

    public void OffLock(GameInputType type, float delayTime) {
        StartCoroutine(OffLockAfterDelay(type, delayTime));
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so with a time scale of zero the lock is held.
    /// </summary>
    private IEnumerator OffLockAfterDelay(GameInputType type, float delayTime) {
        yield return new WaitForSeconds(delayTime);
        
        OffLock(type);
    }
}
