/*
 * Shows a full-screen instruction overlay that fades in, stays three seconds, fades out, then
 * deactivates itself and runs a one-time callback. Show and Hide only set a flag and reset the
 * shared animationTimer; Update advances whichever fade is flagged by the frame time. Only the
 * mask and the text change alpha; the background is just sized to the screen.
 */
using System;
using UnityEngine;

public class InstructionViewController : MonoBehaviour {

    //背景
    public GameObject backgroundObj;
    tk2dSlicedSprite background;

    //マスク
    public GameObject mackObj;
    tk2dSlicedSprite mask;

    //テキスト
    public GameObject textObj;
    tk2dTextMesh text;

    float animationTime = 0.3f;
    bool isShowAnimation;
    bool isHideAnimation;
    float animationTimer;

    /// <summary>
    /// Callback from Show; Finish runs it at most once and clears it.
    /// </summary>
    Action whenEnd;

    void Awake()
    {
        background = backgroundObj.GetComponent<tk2dSlicedSprite>();
        mask = mackObj.GetComponent<tk2dSlicedSprite>();
        text = textObj.GetComponent<tk2dTextMesh>();

    }


    // Use this for initialization
    void Start () {

        background.dimensions = GameManager.Instance.GetScreen();
        mask.dimensions = GameManager.Instance.GetScreen();

        mask.color = new Color(1, 1, 1, 0);

        text.text = StringUtility.INSTRUCTION_TEXT;
        text.color = new Color(1, 1, 1, 0);
        // Commit follows each text change so the text mesh picks up the new values.
        text.Commit();
    }
	
	// Update is called once per frame
	void Update () {

        float deltaTime = Time.deltaTime;
        ShowAnimation(deltaTime);
        HideAnimation(deltaTime);
    }

    //出現アニメーション
    void ShowAnimation(float deltaTime)
    {
        if (isShowAnimation == false)
        {
            return;
        }

        animationTimer += deltaTime;
        if (animationTimer < animationTime)
        {
            // Alpha follows a quarter sine: at 0.15 s of 0.3 s it is sin 45° ≈ 0.71, rising fast
            // then easing into 1.
            float alpha = Mathf.Sin(90 * animationTimer / animationTime * Mathf.Deg2Rad);
            mask.color = new Color(1, 1, 1, alpha);

            text.color = new Color(1, 1, 1, alpha);
            text.Commit();
        }
        else
        {
            mask.color = new Color(1, 1, 1, 1);

            text.color = new Color(1, 1, 1, 1);
            text.Commit();

            // Hide is scheduled below by its method name, so renaming Hide would break the
            // automatic dismissal.
            animationTimer = 0;
            isShowAnimation = false;

            //初期の実装では3秒後に消える
            Invoke("Hide", 3.0f);
        }
    }

    //退場アニメーション
    void HideAnimation(float deltaTime)
    {
        if (isHideAnimation == false)
        {
            return;
        }

        animationTimer += deltaTime;
        if (animationTimer < animationTime)
        {
            // Mirror of the show fade: cosine drops from 1 to about 0.71 halfway and 0 at the end.
            float alpha = Mathf.Cos(90 * animationTimer / animationTime * Mathf.Deg2Rad);
            mask.color = new Color(1, 1, 1, alpha);

            text.color = new Color(1, 1, 1, alpha);
            text.Commit();
        }
        else
        {
            animationTimer = 0;
            isHideAnimation = false;

            mask.color = new Color(1, 1, 1, 0);

            text.color = new Color(1, 1, 1, 0);
            text.Commit();

            //念のため処理を遅らせる
            Invoke("Finish", 0.1f);
        }
    }

    //アニメーション完了
    void Finish()
    {
        //非表示にする
        this.gameObject.SetActive (false);

        //コールバックを実行する
        if (whenEnd != null)
        {
            whenEnd();
            whenEnd = null;
        }
    }

    //出現アニメーション開始
    public void Show(Action _whenEnd)
    {
        // Repeated Show calls while fading in are ignored, keeping the first callback.
        if (isShowAnimation == true)
        {
            return;
        }

        if (this.gameObject.activeSelf == false)
        {
            gameObject.SetActive(true);
        }

        whenEnd = _whenEnd;

        mask.color = new Color(1, 1, 1, 0);

        text.color = new Color(1, 1, 1, 0);
        text.Commit();

        animationTimer = 0;
        isShowAnimation = true;
    }

    //消失アニメーション開始
    public void Hide()
    {
        if (isHideAnimation == true)
        {
            return;
        }

        animationTimer = 0;
        isHideAnimation = true;
    }

    void OnMessage(int index)
    {
        // A message while idle dismisses the overlay before its 3 s timer; during a fade it is
        // ignored.
        if (isShowAnimation == true ||
            isHideAnimation == true)
        {
            //アニメーション中ならそのままにする
            return;
        }

        Hide();
    }
}
