/*
 * Maps each event name to one action and runs it on Dispatch. It also runs an action after a delay
 * measured in frame time, unless the component is disabled first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnimationEventHandler : MonoBehaviour
{
    private Dictionary<string, System.Action> eventDispatcher = new Dictionary<string, System.Action>();

    private bool abort = false;

    /// <summary>
    /// One action per name: a repeated name replaces the earlier action. A null action may be
    /// stored, and Dispatch then does nothing.
    /// </summary>
    public void AddHandle(string eventName, System.Action act)
    {
        if (eventDispatcher.ContainsKey(eventName))
        {
            eventDispatcher[eventName] = act;
        }
        else
        {
            eventDispatcher.Add(eventName, act);
        }
    }

    public void Dispatch(string eventName)
    {
        if (eventDispatcher.ContainsKey(eventName) && eventDispatcher[eventName] != null)
        {
            eventDispatcher[eventName]();
        }
    }

    void OnDisable()
    {
        abort = true;
    }

    public void EventTimer(float timer, System.Action evt)
    {
        // abort is shared by all timers, so starting a new timer also clears the abort for timers
        // still waiting.
        abort = false;
        StartCoroutine(EventTimerProcess(timer, evt));
    }

    private IEnumerator EventTimerProcess(float timer, System.Action evt)
    {
        if (evt == null)
        {
            yield break;
        }

        float time = 0.0f;
        // With timer at zero or less, the action runs at once inside this call. Otherwise it waits
        // at least one frame, and a disable during the wait ends the timer without running the
        // action.
        while (time < timer)
        {
            yield return null;

            if (abort)
            {
                yield break;
            }

            time += Time.deltaTime;
        }

        if (evt != null)
        {
            evt();
        }
    }
}
