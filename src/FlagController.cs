/*
 * Animates a map marker sprite in and out. Show drops it from 40 units above while it fades in,
 * stretched, then squashes it and restores its height in three timed stages. Hide lifts, stretches
 * and fades it, then deactivates the object and runs an optional callback. Both animations are
 * driven from Update through flags, and each entry point stops the other.
 */
using UnityEngine;
using System;
public class FlagController : MonoBehaviour
{
    public GameObject flagObj;
    tk2dSprite flag;

    bool isShowAnimation;
    bool isHideAnimation;

    float animationTimer;
    int state;
    System.Action whenEnd;

    readonly float posY = 40;// 初期表示位置（上から見下ろしているような感じにする）
    readonly float maxHeight = 1.4f;// 拡大の最大値
    readonly float minHeight = 0.8f;// 縮小の最小値
    /// <summary>
    /// Durations of show stages 0, 1 and 2, so a full show takes 0.4 s.
    /// </summary>
    float[] showAnimTime = {0.2f,0.1f,0.1f};
    float hideAnimTime = 0.1f;

    void Awake()
    {
        flag = flagObj.GetComponent<tk2dSprite>();
    }

    void Start()
    {
        
    }

    void Update()
    {
        float deltaTime = Time.deltaTime;
        ShowAnimation(deltaTime);
        HideAnimation(deltaTime);
    }

    /// <summary>
    /// Show時のアニメーション
    /// </summary>
    void ShowAnimation(float deltaTime)
    {
        if(!isShowAnimation){return;}
        animationTimer += deltaTime;
        // state indexes showAnimTime, so it must stay between 0 and 2 while the show runs.
        float time = showAnimTime[state];
        if(animationTimer < time)
        {
            // 経過した時間当たりの進行度合いをSinで表示
            float sin = Mathf.Sin((90 * animationTimer/time)* Mathf.Deg2Rad);
            // 進行度合いによって表示位置を調整
            if(state == 0)
            {
                float posY = Mathf.Lerp(this.posY, 0, sin);
                float height = Mathf.Lerp(maxHeight, 1, sin);
                // All four channels follow sin, so the flag fades from transparent black to white
                // while it falls and its height drops from 1.4 to 1.
                flag.color = new Color(sin,sin,sin,sin);
                flag.scale = new Vector3(1,height,1);
                flagObj.transform.localPosition = new Vector3(0,posY,0);
            }
            else if(state == 1)
            {
                float height = Mathf.Lerp(1,minHeight,sin);
                flag.color = Color.white;
                flag.scale = new Vector3(1,height,1);
            }
            else
            {
                float height = Mathf.Lerp(minHeight,1,sin);
                flag.scale = new Vector3(1,height,1);
            }
        }
        else
        {
            // When a stage's time runs out, the next stage starts on the next frame; after stage 2
            // the state returns to 0 and the show ends.
            state++;
            animationTimer = 0;
            if(state == 3)
            {
                state = 0;
                isShowAnimation = false;
            }
        }
    }

    void HideAnimation(float deltaTime)
    {
        if(!isHideAnimation){return;}
        animationTimer += deltaTime;
        float time = hideAnimTime;
        if(animationTimer < time)
        {
            // 経過した時間当たりの進行度合いをSinで表示
            float sin = Mathf.Sin((90 * animationTimer/time)* Mathf.Deg2Rad);
            // 進行度合いによって表示位置を調整
            float alpha = Mathf.Lerp(1,0,sin);
            float posY = Mathf.Lerp(0,this.posY,sin);
            float height = Mathf.Lerp(1,maxHeight, sin);
            flag.scale = new Vector3(1,height,1);
            flag.color = new Color(alpha,alpha,alpha,alpha);
            flagObj.transform.localPosition = new Vector3(0,posY,0);
        }
        else
        {
            animationTimer = 0;
            isHideAnimation = false;
            // Deactivating stops Update, so the callback runs in this same call and is then
            // cleared so it fires only once.
            gameObject.SetActive(false);
            if(whenEnd != null)
            {
                whenEnd();
                whenEnd = null;
            }
        }
    }

    //====================================================================================
    // 処理
    //====================================================================================
    /// <summary>
    /// 表示
    /// </summary>
    public void Show(bool animated)
    {
        // A second Show while one is running is ignored. A running hide is cancelled.
        isHideAnimation = false;
        if(isShowAnimation){return;}
        if(!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        if(animated)
        {
            // 初期状態を設定しておく
            flagObj.transform.localPosition = new Vector3(0,posY,0);
            flag.color = new Color(0,0,0,0);
            flag.scale = new Vector3(1,maxHeight,1);
            state = 0;
            animationTimer = 0;
            isShowAnimation = true;
        }
        else
        {
            flagObj.transform.localPosition = Vector3.zero;
            flag.color = Color.white;
            flag.scale = Vector3.one;
        }
    }

    public void Hide(Action _whenEnd,bool animated)
    {
        // A Hide during a running hide is ignored and keeps the first callback; a non-animated
        // hide deactivates at once and never calls _whenEnd.
        if(isHideAnimation){return;}
        if(animated)
        {
            whenEnd = _whenEnd;;
            isShowAnimation = false;
            // 初期状態を設定しておく
            state = 0;
            animationTimer = 0;
            isHideAnimation = true;
        }
        else
        {
            isShowAnimation = false;
            gameObject.SetActive(false);
        }
    }
}
