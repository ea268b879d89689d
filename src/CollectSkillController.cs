/*
 * Plays a one-shot pop-up for a text sprite. Show makes the sprite opaque at unit scale, starts
 * the effect and arms the timer. Update then drives a one-second scale-up, with a fade that begins
 * once the scale passes 0.9. When the timer runs out, the sprite is left transparent, Update goes
 * idle, and the object goes to the game factory for removal one second later.
 */
using UnityEngine;

public class CollectSkillController : GameTextController {
    public GameObject skillEffectObj; // エフェクトオブジェ
    private EffectController skillEffect; // エフェクトコンポーネント

    public GameObject skillTextObj; // SKILLCHANGE!のオブジェ
    private tk2dSprite skilltextSprite; // SKILLCHANGE!の画像コンポーネント
    private bool isAnimation; // アニメーション中かどうか
    private float animationTimer = 0.0f; // アニメーション開始してからの時間
    private float alphaAnimTimer = 0.0f; // フェードアニメーション開始してからの時間
    /// <summary>
    /// Set on every frame before the scale passes 0.9 to the time still left, so the fade ends
    /// about when the scale animation does.
    /// </summary>
    private float alpfaAnimTime; // フェードに切り替える時間
    private float animationTime = 1.0f; // アニメーション時間

    // Awake
    private void Awake() {
        // エフェクトオブジェ，文字オブジェのコンポーネント取得
        this.skillEffect = this.skillEffectObj.GetComponent<EffectController>();
        this.skilltextSprite = this.skillTextObj.GetComponent<tk2dSprite>();
    }

    // Start
    private void Start () {
    }

    // Update
    private void Update () {
        if (!this.isAnimation) return; // アニメーション中次行かない

        float dt = Time.deltaTime;
        this.animationTimer += dt; // アニメーション開始からの時間加算

        if (this.animationTimer < this.animationTime){
            // Eases the elapsed fraction through a quarter sine wave, so parent runs from 0 to 1,
            // moving fast at first. The scale passes 0.9 when SmoothStep reaches its midpoint
            // (parent 0.5), which is at about 1/3 s of the 1 s run, leaving roughly 2/3 s for the
            // fade.
            float parent = Mathf.Sin(this.animationTimer / this.animationTime*90.0f*Mathf.PI/180.0f); //90度まで振る
            float scale = Mathf.SmoothStep(0.6f, 1.2f, parent); //0.6から1.2の補間

            float alpha = 1.0f;
            if (scale > 0.9f){
                this.alphaAnimTimer += dt;
                float parentAlpha = Mathf.Sin(this.alphaAnimTimer / this.alpfaAnimTime*90.0f*Mathf.PI/180.0f); //90度まで振る
                alpha = Mathf.SmoothStep (1.0f, 0.0f, parentAlpha);
            } else {
                this.alphaAnimTimer = 0.0f;
                this.alpfaAnimTime = this.animationTime - this.animationTimer;
            }

            this.skilltextSprite.color = new Color(1.0f,1.0f,1.0f,alpha); // 透過度変更
            this.skilltextSprite.scale = Vector3.one * scale; // 拡縮変更
        } else {
            // 完成品
            this.skilltextSprite.color = new Color(1.0f,1.0f,1.0f,0.0f);
            // Resetting the timer and clearing the flag keeps Update idle until the next Show.
            this.animationTimer = 0.0f;
            this.isAnimation = false;
            // シーンから破棄
            Invoke ("Remove", 1.0f);
        }
    }

    private void Remove () {
        GameFactory.Instance.DestroyGameText (gameObject);
    }

    /**
    * SKILLCHANGE!テキスト表示
    */
    public void Show () {
        // alphaAnimTimer is not reset here; the first Update frames below 0.9 scale clear it.
        this.skilltextSprite.color = Color.white;
        this.skilltextSprite.scale = Vector3.one;

        // エフェクト再生
        this.skillEffect.Play();

        // アニメーションを始める
        this.animationTimer = 0.0f;
        this.isAnimation = true;
    }
}
