/*
 * Moves an object in a straight line onto a target point, starting from a random point on a circle
 * around it. Setup picks that start point, places the object there and stores the timings.
 * StartProduction then runs a coroutine that waits, calls the first callback, eases the object in,
 * snaps it to the target and calls the second callback. The coroutine starts only if the object is
 * active in the hierarchy, so for an inactive object neither callback fires.
 */
using UnityEngine;
using System;
using System.Collections;

/*
 * 対象地点に、ランダムで一点から直線に動くだけのクラス。
 * 
 * 使い方は
 * Setup(destPos, distance, waitTime, moveTime); //終着点、初期位置距離、待ち時間、移動時間
 * StartProduction(whenWaitEnd, whenMovedEnd); //待つアクション、移動後のアクション
 * これだけだが、OnDestroyに気をつけること。
 */
public class LightMover : MonoBehaviour
{
    private Vector3 startPos = Vector3.zero;
    private Vector3 targetPos = Vector3.zero;

    private float waitTime;
    private float moveTime;

    public void Setup(Vector3 _targetPos, float distance, float _waitTime, float _moveTime)
    {

        // The start lies on a circle of radius distance in the XY plane, with z kept equal to the
        // target's.
        float angle = UnityEngine.Random.Range(0, Mathf.PI * 2);

        targetPos = _targetPos;
        startPos.x = targetPos.x + Mathf.Cos(angle) * distance;
        startPos.y = targetPos.y + Mathf.Sin(angle) * distance;
        startPos.z = targetPos.z;

        transform.position = startPos;

        waitTime = _waitTime;
        moveTime = _moveTime;
    }

    public void StartProduction(System.Action whenWaitEnd, System.Action whenMoveEnd)
    {
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(Production(whenWaitEnd, whenMoveEnd));
        }
    }

    private IEnumerator Production(System.Action whenWaitEnd, System.Action whenMoveEnd)
    {
        float time = 0;

        // time keeps the overshoot from the last wait frame, so the move begins slightly advanced.
        while (time < waitTime)
        {
            yield return null;
            time += Time.deltaTime;
        }

        if (whenWaitEnd != null)
        {
            whenWaitEnd();
        }

        // With a moveTime of zero, time is already at least waitTime here. This loop then never
        // runs, and the division below is never reached.
        while (time < waitTime + moveTime)
        {
            Vector3 pos = transform.position;
            float val = (time - waitTime) / moveTime;
            // Ease-in curve of (1-cos(val·π/2))². For example, val=0.5 gives 1-0.7071=0.2929, and
            // squaring it gives about 0.086. It starts slowly and reaches 1 at val=1.
            float per = 1 - Mathf.Cos(val * Mathf.PI / 2);
            per = per * per;

            pos.x = Mathf.Lerp(startPos.x, targetPos.x, per);
            pos.y = Mathf.Lerp(startPos.y, targetPos.y, per);
            pos.z = Mathf.Lerp(startPos.z, targetPos.z, per);
            transform.position = pos;

            yield return null;

            time += Time.deltaTime;
        }

        // The last loop frame uses a fraction below 1, so the position is snapped exactly onto the
        // target.
        transform.position = targetPos;

        if (whenMoveEnd != null)
        {
            whenMoveEnd();
        }
    }
}
