/*
 * Shows a turn indicator that slides the current side's turn text in while sliding the other
 * side's text out. Each side has two TurnSprite layers: a full-alpha A layer and a half-alpha B
 * layer that follows 0.1 s later. Update advances all four layers every frame. Build must be
 * called before Start, because Start copies the turnShowed handler into the B layers, which invoke
 * it when their slide-in finishes. The stand field makes a repeated request for the current side
 * do nothing.
 */
using UnityEngine;

/// <summary>
/// ゲームの情報.
/// </summary>
public class GameInfoController : MonoBehaviour
{
    /// <summary>
    /// コールバック.
    /// </summary>
    public delegate void GameInfoHandler();

    /// <summary>
    /// Moves one text object along start, stop and end points. Show eases it from start to stop
    /// while fading in, and Hide eases it from stop to end while fading out. The showed flag makes
    /// each call do nothing when the sprite is already in that state.
    /// </summary>
    private class TurnSprite
    {
        private GameObject          textObject;     // テキストのオブジェクト.
        private float               showAnimationTime     = 0.6f;     // 表示アニメーション時間.
        private float               hideAnimationTime     = 0.3f;     // 非表示アニメーション時間.
        private float               alphaAnimationTime    = 0.5f;     // α値のアニメーション時間.
        private bool                showed;                           // 表示されているか？
        private bool                isShowAnimation;                  // 表示中アニメーションか？
        private bool                isHideAnimation;                  // 非表示アニメーション中か？
        private float               animationTimer;                   // アニメーションタイマー.
        private Vector3             startPoint;                       // スタート地点.
        private Vector3             stopPoint;                        // 停止地点.
        private Vector3             endPoint;                         // 終了地点.
        private Vector3             moveVector;                       // 移動ベクトル.
        private tk2dCustomSprite    sprite;                           // スプライト.
        private float               maxAlpha;                         // 表示する最大α値.
        private GameInfoHandler     showedHandler;                    // 表示時の終了処理.

        public TurnSprite( GameObject textObj, float maxAlpha, Vector3 startPoint, Vector3 stopPoint, Vector3 endPoint, GameInfoHandler m )
        {
            this.textObject         = textObj;
            this.sprite             = textObj.GetComponentInChildren<tk2dCustomSprite>();
            // Starts fully transparent, so nothing is visible until the first Show.
            this.sprite.color       = Color.clear;
            this.maxAlpha           = maxAlpha;
            this.startPoint         = startPoint;
            this.stopPoint          = stopPoint;
            this.endPoint           = endPoint;
            this.showed             = false;
            this.showedHandler      = m;
        }

        /// <summary>
        /// Ups the date.
        /// </summary>
        /// <param name="deltaTime">Delta time.</param>
        public void UpDate( float deltaTime )
        {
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
            // The fade (0.5 s) ends before the movement (0.6 s). Example at 0.3 s: alpha t =
            // sin(54°) ≈ 0.81, so a B layer with maxAlpha 0.5 sits at about 0.40. By then the text
            // has moved sin(45°) ≈ 0.71 of the way.
            if ( animationTimer < alphaAnimationTime ) {
                var t = Mathf.Sin( (90f*animationTimer)/alphaAnimationTime*Mathf.Deg2Rad );
                var scaleV = Mathf.Lerp( 0f, maxAlpha, t );
                sprite.color = new Color( 1f, 1f, 1f, scaleV );
            } else {
                sprite.color = new Color( 1f, 1f, 1f, maxAlpha );
            }
            if ( animationTimer < showAnimationTime ) {
                var move = Mathf.Sin( (90f*animationTimer)/showAnimationTime*Mathf.Deg2Rad ) * moveVector;
                textObject.transform.localPosition = startPoint + move;
            } else {
                textObject.transform.localPosition = stopPoint;
                isShowAnimation = false;
                // Fires once, on the frame the text reaches stopPoint.
                if ( showedHandler != null ) {
                    showedHandler();
                }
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

            animationTimer          += deltaTime;
            // Fade and movement share one 0.3 s curve; at the end the text rests on endPoint,
            // fully transparent.
            if ( animationTimer < hideAnimationTime ) {
                var t     = Mathf.Sin( (90f*animationTimer)/hideAnimationTime*Mathf.Deg2Rad );
                var scaleV= Mathf.Lerp( maxAlpha, 0, t );
                var move  = moveVector * t;
                sprite.color           = new Color( 1f, 1f, 1f, scaleV );
                textObject.transform.localPosition = stopPoint + move;
            } else {
                textObject.transform.localPosition = endPoint;
                sprite.color            = Color.clear;
                isHideAnimation         = false;
            }
        }

        /// <summary>
        /// 表示.
        /// </summary>
        public void Show()
        {
            if ( showed ) {
                return;
            }

            this.showed             = true;
            textObject.transform.localPosition  = this.startPoint;
            // moveVector is recomputed on each Show and Hide because the two directions differ.
            this.moveVector         = this.stopPoint - this.startPoint;
            this.animationTimer     = 0f;
            this.isShowAnimation    = true;
        }

        /// <summary>
        /// 非表示.
        /// </summary>
        public void Hide()
        {
            if ( !showed ) {
                return;
            }

            // Hide cancels any running show movement and moves from stopPoint, so the text starts
            // there even if it had not yet arrived.
            this.showed             = false;
            this.moveVector         = this.endPoint - this.stopPoint;
            this.animationTimer     = 0f;
            this.isShowAnimation    = false;
            this.isHideAnimation    = true;
        }

    }   // class TurnSprite.

    private TurnSprite[] playerTurnSprites  = new TurnSprite[2];
    private TurnSprite[] enemyTurnSprites   = new TurnSprite[2];

    public GameObject   playerTurnA;              // プレイヤー自分ターンのテキスト.
    public GameObject   playerTurnB;              // プレイヤー自分ターンのテキスト.
    public GameObject   enemyTurnA;               // 敵ターンのテキスト.
    public GameObject   enemyTurnB;               // 敵ターンのテキスト.
    public GameObject   turnTextStartPoint;       // ターンテキストのスタート地点.
    public GameObject   turnTextStopPoint;        // ターンテキストのストップ地点.
    public GameObject   turnTextEndPoint;         // ターンテキストのエンド地点.

    private GameInfoHandler turnShowed;           // ターンが表示された時の処理.
    /// <summary>
    /// Starts as None, so the first call of either Show method always runs.
    /// </summary>
    private GameUtility.UnitStand stand = GameUtility.UnitStand.None;

    /// <summary>
    /// Build this instance.
    /// </summary>
    /// <param name="turnShowed">Turn showed.</param>
    public void Build( GameInfoHandler turnShowed )
    {
        // The handler is only stored here; Start reads it when it builds the B layers, so calling
        // Build after Start does not reach them.
        this.turnShowed = turnShowed;
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        // The three marker objects supply positions only, and every layer shares the same path.
        var startP = turnTextStartPoint.transform.localPosition;
        var stopP  = turnTextStopPoint.transform.localPosition;
        var endP   = turnTextEndPoint.transform.localPosition;

        playerTurnSprites[0]   = new TurnSprite( playerTurnA, 1f, startP, stopP, endP, null);
        // Only the B layers get turnShowed, so the handler runs once per turn change, after the
        // later layer arrives.
        playerTurnSprites[1]   = new TurnSprite( playerTurnB, 0.5f, startP, stopP, endP, turnShowed );;
        enemyTurnSprites[0]    = new TurnSprite( enemyTurnA, 1f, startP, stopP, endP, null);
        enemyTurnSprites[1]    = new TurnSprite( enemyTurnB, 0.5f, startP, stopP, endP, turnShowed );
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        var deltaTime = Time.deltaTime;

        for ( var i=0; i<2; ++i ) {
            var pTurn = this.playerTurnSprites[i];
            var eTurn = this.enemyTurnSprites[i];

            pTurn.UpDate( deltaTime );
            eTurn.UpDate( deltaTime );
        }
    }

    /// <summary>
    /// プレイヤーターンを表示.
    /// </summary>
    public void ShowPlayerTurn()
    {
        if( stand == GameUtility.UnitStand.Player ){
            return;
        }

        stand = GameUtility.UnitStand.Player;

        playerTurnSprites[0].Show();
        enemyTurnSprites[0].Hide();

        // The B layers follow 0.1 s later through an Invoke that finds the method by its name
        // string.
        Invoke("ShowPlayerTurnAfterDelay",0.1f);
    }

    void ShowPlayerTurnAfterDelay()
    {
        playerTurnSprites[1].Show();
        enemyTurnSprites[1].Hide();
    }

    /// <summary>
    /// 敵ターンを表示.
    /// </summary>
    public void ShowEnemyTurn()
    {
        if( this.stand == GameUtility.UnitStand.Enemy ){
            return;
        }

        this.stand = GameUtility.UnitStand.Enemy;

        playerTurnSprites[0].Hide();
        enemyTurnSprites[0].Show();

        Invoke("ShowEnemyTurnAfterDelay",0.1f);
    }

    void ShowEnemyTurnAfterDelay()
    {
        playerTurnSprites[1].Hide();
        enemyTurnSprites[1].Show();
    }
}   // class GameInfoController.
