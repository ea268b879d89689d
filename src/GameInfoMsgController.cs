/*
 * Shows a message box that opens by scaling its height from 0 to 1 over 0.2 s and closes the same
 * way before deactivating itself. For messages longer than eight characters, Show widens the
 * background sprite and shifts the text by half the added width. Showing while the box is already
 * visible only replaces the text. Start records the default sprite size and text position, then
 * hides the object.
 */
using UnityEngine;

/// <summary>
/// ゲームの情報メッセージ.
/// </summary>
public class GameInfoMsgController : MonoBehaviour
{
    private float   animationTime    = 0.2f;                // アニメーション時間.
    private tk2dTextMesh msgText;                           // メッセージテキスト.
    private bool    isShowAnimation;                        // 表示中アニメーションか？
    private bool    isHideAnimation;                        // 非表示アニメーション中か？
    private float   animationTimer;                         // アニメーションタイマー.
    private bool    isShowed;                               // 表示されているか？
    private tk2dSlicedSprite sprite;                        // メッセージ背景スプライト.
    private Vector2  dimensions = Vector2.zero;             // スプライトのデフォルトのサイズ.
    private Vector3 defTextPos  = Vector3.zero;             // テキストのデフォルト座標.

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        // Fetched in Awake so that Start can read their default values.
        msgText = this.gameObject.GetComponentInChildren<tk2dTextMesh>();
        sprite  = this.gameObject.GetComponentInChildren<tk2dSlicedSprite>();
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        // These defaults are read once, and SetMessage always sizes the box from them rather than
        // from its current size.
        dimensions = this.sprite.dimensions;
        defTextPos = this.msgText.gameObject.transform.localPosition;

        this.gameObject.transform.localScale = new Vector3( 1f, 0f, 1f );
        this.gameObject.SetActive( false );
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        var deltaTime = Time.deltaTime;

        ShowAnimation( deltaTime );
        HideAnimation( deltaTime );
    }

    /// <summary>
    /// 表示アニメーション.
    /// </summary>
    /// <param name="deltaTime">Delta time.</param>
    private void ShowAnimation( float deltaTime )
    {
        if ( !isShowAnimation ) {
            return;
        }

        animationTimer += deltaTime;
        if ( animationTimer < animationTime ) {
            // Example at 0.1 s: t = sin(45°) ≈ 0.71, so the box is at 71% of its height.
            var t = Mathf.Sin( (90f*animationTimer)/animationTime*Mathf.Deg2Rad );
            this.gameObject.transform.localScale = new Vector3( 1f, t, 1f );
        } else {
            this.gameObject.transform.localScale = new Vector3( 1f, 1f, 1f );
            isShowAnimation = false;
        }
    }

    /// <summary>
    /// 非表示アニメーション.
    /// </summary>
    /// <param name="deltaTime">Delta time.</param>
    private void HideAnimation( float deltaTime )
    {
        if ( !isHideAnimation ) {
            return;
        }

        animationTimer += deltaTime;
        if ( animationTimer < animationTime ) {
            var t = Mathf.Sin( (90f*animationTimer)/animationTime*Mathf.Deg2Rad );
            this.gameObject.transform.localScale = new Vector3( 1f, Mathf.Lerp(1f,0f,t), 1f );
        } else {
            this.gameObject.transform.localScale = new Vector3( 1f, 0f, 1f );
            isHideAnimation = false;
            // The object is deactivated only after the close finishes; a later Show reactivates
            // it.
            this.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// 表示.
    /// </summary>
    /// <param name="msg">Message.</param>
    public void Show( string msg )
    {
        // Null or empty messages are ignored entirely, leaving both the state and the current text
        // unchanged.
        if ( string.IsNullOrEmpty( msg ) ) {
            return;
        }
        if ( !isShowed ) {
            this.gameObject.SetActive( true );
            this.animationTimer = 0f;
            this.isShowAnimation = true;
            this.isHideAnimation = false;
            this.isShowed        = true;
        }

        SetMessage( msg );
    }

    /// <summary>
    /// メッセージのセット.
    /// </summary>
    /// <param name="msg">Message.</param>
    private void SetMessage( string msg )
    {
        // ８文字向こうなら9文字以降の1文字で幅を20px足す.
        if ( msg.Length > 8 ) {
            // Example: an 11-character message gives c = 3, which widens the sprite by 60 and
            // moves the text by +30 in x.
            var c = msg.Length - 8;
            var p = 20f;
            sprite.dimensions      = new Vector2( dimensions.x + (p * c), dimensions.y );
            msgText.gameObject.transform.localPosition  = new Vector3( defTextPos.x + (p * c * 0.5f), defTextPos.y, defTextPos.z );
        } else {
            // Messages of eight characters or fewer restore the defaults, undoing any earlier
            // widening.
            msgText.gameObject.transform.localPosition = defTextPos;
            sprite.dimensions      = this.dimensions;
        }

        msgText.text = msg;
        msgText.Commit();
    }

    /// <summary>
    /// 非表示アニメーション.
    /// </summary>
    public void Hide()
    {
        if ( !isShowed ) {
            return;
        }

        // Restarts the timer so the close runs its full curve; the message text is kept.
        isShowed = false;
        animationTimer = 0f;
        isHideAnimation = true;
    }
}   // class GameInfoMsgController.
