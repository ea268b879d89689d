/*
 * Plays full-screen cut-in effects for game and battle events and reports when each ends through
 * one stored callback. Show stores the callback and dispatches on the Type value. The game and
 * battle events build animation prefabs on first use and finish either through AnimationController
 * or through a timed Invoke. The player/enemy turn banner and the area caption are animated by
 * hand in Update as small state machines. Every path ends in FinishCallBack, which runs the stored
 * handler and clears it. Start must have run before Show, because it caches the components that
 * the turn and area paths use.
 */
using UnityEngine;

/// <summary>
/// GameCutInコントローラ.
/// </summary>
public class GameCutInController : MonoBehaviour, IAnimationReceiver
{
    //-------------------------------------------
    // 共通
    //-------------------------------------------

    /// <summary>
    /// コールバック.
    /// </summary>
    public delegate void GameCutInHandler();

    /// <summary>
    /// 種別.
    /// </summary>
    public enum Type
    {
        /// <summary>
        /// The member order is used directly as an index into the handler table in Show, so a new
        /// member must be added in the same position in both places.
        /// </summary>
        GameStart,      // ゲームスタート.
        GameOver,       // ゲームオーバー.
        GameClear,      // ゲームクリア.
        BattleStart,    // バトルスタート.
        BattleClear,    // バトルクリア.
        BattleFailed,   // バトル敗北.
        PlayerTurn,     // プレイヤーのターン.
        EnemyTurn,      // 敵のターン.
        AreaMove,       // Areaが進んだ時.
    } // enum Type.

    //-------------------------------------------
    // ターン用
    //-------------------------------------------

    public GameObject   turnRoot;           // ターンアニメーションのルートオブジェクト.

    /// <summary>
    /// プレイヤー用ターンオブジェクト.
    /// </summary>
    public GameObject   turnPlayerObj;

    /// <summary>
    /// 敵用ターンオブジェクト.
    /// </summary>
    public GameObject   turnEnemyObj;

    private tk2dCustomSprite turnSprite;                // 表示するスプライト.
    public GameObject[] turnBackMs0bj;                  // 背景オブジェクト.
    private tk2dSprite[] turnBackMs;                    // 背景.
    /// <summary>
    /// One duration per turn state: 0 slides in, 1 holds, 2 slides out; states 0 and 2 add
    /// turnAnimationDelay to get their total length.
    /// </summary>
    private readonly float[] turnAnimTime       = new float[]{ 0.1f, 0.2f, 0.1f };  // 「ターン・・・」アニメーション時間.
    private readonly float turnAnimationDelay   = 0.1f; // アニメーション待ち時間.
    private readonly float turnAnimMoveLen      = 100f; // アニメーション移動量.
    /// <summary>
    /// Takes 0, 1 or 2 and indexes turnAnimTime; it never goes past 2 because state 2 ends the
    /// animation instead of advancing.
    /// </summary>
    private int     turnAnimState;                      // アニメーション用変数.
    private bool    isTurnAnimation;                    // ターンアニメーション中か？
    private float   turnAnimationTimer1;                // ターンアニメーションタイマー1.
    /// <summary>
    /// Starts at minus turnAnimationDelay, so the second vertex pair of the turn sprite fades a
    /// moment after the first and gives a sweep across the text.
    /// </summary>
    private float   turnAnimationTimer2;                // ターンアニメーションタイマー2.
    private float   turnAnimationTimer;                 // ターンアニメーションタイマー.

    //-------------------------------------------
    // エリア移動用
    //-------------------------------------------

    /// <summary>
    /// エリアオブジェクト.
    /// </summary>
    public GameObject   areaObj;
    private tk2dTextMesh areaText;                          // エリア用テキスト.
    /// <summary>
    /// One duration per area state: 0 shrinks and fades in, 1 holds, 2 grows and fades out, about
    /// 1.7 s in total.
    /// </summary>
    private readonly float[] areaAnimTime = new float[]{ 0.2f, 1.2f, 0.3f };    // 「エリア移動」アニメーション時間.
    private float   areaStartScale  = 1.4f;                 // エリアテキスト表示中のスケール.
    private float   areaEndScale    = 2.0f;                 // エリアテキスト消去決定のスケール.
    private int     areaAnimState;                          // アニメーション用変数.
    private bool    isAreaAnimation;                        // エリアアニメーション中か？
    private float   areaAnimationTimer;                     // エリアアニメーションタイマー.
    /// <summary>
    /// Captured in Start before any animation scales the text, so every scale step multiplies this
    /// base and not an already scaled value.
    /// </summary>
    private Vector3 areaDefScale = Vector3.one;             // デフォルトのエリアスケール.

    //-------------------------------------------
    // アニメーション用
    //-------------------------------------------

    protected string path = "Prefabs/Game/Anim/";

    private AnimationController gameStartAnim;              // ゲームスタートアニメーション.
    private AnimationController gameOverAnim;               // ゲームオーバーアニメーション.
    private AnimationController gameClearAnim;              // ゲームクリアアニメーション.
    private AnimationController gameClearLightAnim;         // ゲームクリアライトアニメーション.
    private AnimationController battleStartAnim;            // バトルスタートアニメーション.
    private AnimationController battleClearAnim;            // バトルクリアアニメーション.
    private AnimationController battleFailedAnim;           // バトル敗北アニメーション.
    private GameCutInHandler    finish;                     // 終了コールバック.

    private bool    isPlayerTurn;                           // プレイヤーのターンか？

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        // These components are fetched only here, so Show must not be called before Start or the
        // turn and area paths dereference null.
        areaText    = areaObj.GetComponent<tk2dTextMesh>();
        areaDefScale = areaText.scale;
        areaObj.SetActive( false );

        // The backgrounds are tinted on every turn frame through SetAlphaTurnMs, so their sprites
        // are cached once here.
        turnBackMs = new tk2dSprite[turnBackMs0bj.Length];
        var cnt = 0;
        foreach( GameObject backMsObj in turnBackMs0bj ) {
            turnBackMs[cnt] = backMsObj.GetComponent<tk2dSprite>();
            ++cnt;
        }
        // All turn and area objects start hidden; each Play method activates only the ones it
        // needs.
        turnPlayerObj.SetActive( false );
        turnEnemyObj.SetActive( false );
        turnRoot.SetActive( false );
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        float deltaTime = Time.deltaTime;

        // The two animations run independently and can overlap; both end by calling
        // FinishCallBack, which shares the single stored handler.
        TurnAnimation( deltaTime );
        AreaAnimation( deltaTime );
    }

    /// <summary>
    /// ターンアニメーション.
    /// </summary>
    /// <param name="deltaTime">Delta time.</param>
    private void TurnAnimation( float deltaTime )
    {
        if ( !isTurnAnimation ) {
            return;
        }

        // Read before the state checks, so a state change made during this frame only takes effect
        // with the next frame's duration.
        var animTime = turnAnimTime[turnAnimState];
        turnAnimationTimer1 += deltaTime;
        turnAnimationTimer2 += deltaTime;
        turnAnimationTimer  += deltaTime;

        if ( turnAnimState == 0 ) {
            var alpha1 = 0f;
            var alpha2 = 0f;
            // Slide-in: stopTime = 0.1 + 0.1 = 0.2 s. At turnAnimationTimer 0.1, t = sin(45°) ≈
            // 0.707 and moveX = Lerp(100, 0, 0.707) ≈ 29.3. For the enemy it is negated to -29.3,
            // so the text enters from the other side.
            var stopTime = animTime + turnAnimationDelay;   // ストップさせる時間.
            var t = 0f;
            if ( turnAnimationTimer < stopTime ) {
                t                      = Mathf.Sin( (90f*turnAnimationTimer)/stopTime*Mathf.Deg2Rad );
                var moveX              = Mathf.Lerp( turnAnimMoveLen, 0f, t );
                if ( !isPlayerTurn ) {
                    moveX              *= -1;
                }
                turnSprite.gameObject.transform.localPosition = new Vector3( moveX, 0f, 0f );

                // While a timer is still negative its vertices stay transparent. Example at 0.1 s:
                // timer1 = 0.1 reaches animTime, so alpha1 = 1, while timer2 = 0 gives alpha2 =
                // sin(0) = 0.
                if ( turnAnimationTimer1 < 0f ) {
                    alpha1             = 0f;
                } else {
                    alpha1             = ( turnAnimationTimer1 < animTime ) ? Mathf.Sin( (90f*turnAnimationTimer1)/animTime*Mathf.Deg2Rad ) : 1f;
                }

                if ( turnAnimationTimer2 < 0f ) {
                    alpha2             = 0f;
                } else {
                    alpha2             = ( turnAnimationTimer2 < animTime ) ? Mathf.Sin( (90f*turnAnimationTimer2)/animTime*Mathf.Deg2Rad ) : 1f;
                }
            } else {
                // Snaps to the exact resting pose and resets all three timers; the hold state then
                // times out on turnAnimationTimer alone.
                turnSprite.gameObject.transform.localPosition = Vector3.zero;
                turnAnimationTimer      = 0f;
                turnAnimationTimer1     = 0f;
                turnAnimationTimer2     = 0f;
                turnAnimState++;
                alpha1                  = 1f;
                alpha2                  = 1f;
                t                       = 1f;
            }

            // For the enemy the two alpha arguments swap, so the lagging vertex pair sits on the
            // opposite side to match the reversed slide direction.
            if ( isPlayerTurn ) {
                SetTurnSpriteAlpha( alpha1, alpha2 );
            } else {
                SetTurnSpriteAlpha( alpha2, alpha1 );
            }

            // The background tint follows the same eased t and reaches 0.8 alpha when the text
            // stops.
            SetAlphaTurnMs( Mathf.Lerp(0,0.8f,t) );
        } else if ( turnAnimState == 1 ) {
            if ( turnAnimationTimer > animTime ) {
                turnAnimationTimer      = 0f;
                turnAnimationTimer1     = 0f;
                // Re-arms the lag so that the second vertex pair also fades out turnAnimationDelay
                // later than the first.
                turnAnimationTimer2     = -turnAnimationDelay;
                turnAnimState++;
            }
        } else {
            var alpha1 = 0f;
            var alpha2 = 0f;
            var isEndAnimation = false;
            // Slide-out: t falls from 1 to 0 by cosine, so moveX goes from 0 to -100 (+100 for the
            // enemy) and keeps the entry direction. Here negative timers hold alpha at 1 instead
            // of 0.
            var goalEndTime = animTime + turnAnimationDelay;   // 終了させる時間.

            var t = 0f;
            if ( turnAnimationTimer < goalEndTime ) {
                t                      = Mathf.Cos( (90f*turnAnimationTimer)/goalEndTime*Mathf.Deg2Rad );
                var moveX              = Mathf.Lerp( -turnAnimMoveLen, 0f, t );
                if ( !isPlayerTurn ) {
                    moveX              *= -1;
                }
                turnSprite.gameObject.transform.localPosition = new Vector3( moveX, 0f, 0f );

                if ( turnAnimationTimer1 < 0f ) {
                    alpha1             = 1f;
                } else {
                    alpha1             = ( turnAnimationTimer1 < animTime ) ? Mathf.Cos( (90f*turnAnimationTimer1)/animTime*Mathf.Deg2Rad ) : 0f;
                }

                if ( turnAnimationTimer2 < 0f ) {
                    alpha2             = 1f;
                } else {
                    alpha2             = ( turnAnimationTimer2 < animTime ) ? Mathf.Cos( (90f*turnAnimationTimer2)/animTime*Mathf.Deg2Rad ) : 0f;
                }
            } else {
                turnSprite.gameObject.transform.localPosition = Vector3.zero;
                alpha1                  = 0f;
                alpha2                  = 0f;
                isEndAnimation          = true;
                isTurnAnimation         = false;
            }

            if ( isPlayerTurn ) {
                SetTurnSpriteAlpha( alpha1, alpha2 );
            } else {
                SetTurnSpriteAlpha( alpha2, alpha1 );
            }

            SetAlphaTurnMs( Mathf.Lerp(0,0.8f,t) );

            // Hides the root and reports completion once, on the frame the slide-out ends.
            if ( isEndAnimation ) {
                turnRoot.SetActive( false );
                FinishCallBack();
            }
        }
    }

    /// <summary>
    /// ターンスプライトのアルファを設定.
    /// </summary>
    /// <param name="alpha1">Alpha1.</param>
    /// <param name="alpha2">Alpha2.</param>
    private void SetTurnSpriteAlpha( float alpha1, float alpha2 )
    {
        // Returns without change until a Play turn method has chosen which sprite to drive.
        if ( turnSprite == null ) {
            return;
        }

        // Colors 0 and 2 take alpha1 and colors 1 and 3 take alpha2, so each alpha drives one pair
        // of the quad's four vertices. Multiplying white by alpha scales the RGB channels as well
        // as the alpha. Commit is what makes the mesh pick up the new colors.
        var colors          = new Color[4];
        colors[0]           = Color.white * alpha1;
        colors[1]           = Color.white * alpha2;
        colors[2]           = Color.white * alpha1;
        colors[3]           = Color.white * alpha2;
        turnSprite.quadVertexColors = colors;
        turnSprite.Commit();
    }

    /// <summary>
    /// エリアアニメーション.
    /// </summary>
    /// <param name="deltaTime">Delta time.</param>
    private void AreaAnimation( float deltaTime )
    {
        if ( !isAreaAnimation ) {
            return;
        }

        var animTime          = areaAnimTime[areaAnimState];
        areaAnimationTimer         += deltaTime;

        // Example for state 0 at 0.1 s: t = sin(90·0.1/0.2 °) = sin(45°) ≈ 0.707. Scale becomes
        // Lerp(1.4, 1, 0.707) ≈ 1.12 times the default and alpha is about 0.71.
        if ( areaAnimState == 0 ) {
            if ( areaAnimationTimer < animTime ) {
                var t         = Mathf.Sin( (90f*areaAnimationTimer)/animTime*Mathf.Deg2Rad );
                var scaleV    = Mathf.Lerp( areaStartScale, 1f, t );
                areaText.color   = new Color( 1f, 1f, 1f, t );
                areaText.scale   = areaDefScale * scaleV;
                areaText.Commit();
            } else {
                // Snaps to plain white at default scale so the hold state starts from an exact
                // pose.
                areaText.color   = Color.white;
                areaText.scale   = areaDefScale;
                areaText.Commit();
                areaAnimationTimer    = 0f;
                areaAnimState++;
            }
        } else if ( areaAnimState == 1 ) {
            if ( areaAnimationTimer > animTime ) {
                areaAnimationTimer    = 0f;
                areaAnimState++;
            }
        } else {
            if ( areaAnimationTimer < animTime ) {
                var t          = Mathf.Sin( (90f*areaAnimationTimer)/animTime*Mathf.Deg2Rad );
                // Grows from 1 to 2 times the default scale while alpha falls to 0 over 0.3 s.
                var scaleV     = Mathf.Lerp( 1f, areaEndScale, t );
                areaText.color   = new Color( 1f, 1f, 1f, 1f-t );
                areaText.scale   = areaDefScale * scaleV;
                areaText.Commit();
            } else {
                // Leaves the text transparent with its scale restored, but areaObj stays active;
                // PlayAreaMove reactivates it only if it is inactive.
                areaText.color   = new Color( 1f, 1f, 1f, 0f );
                areaText.scale   = areaDefScale;
                areaText.Commit();
                isAreaAnimation = false;
                FinishCallBack();
            }
        }
    }

    /// <summary>
    /// 表示.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="finish">Finish.</param>
    public void Show( Type type, GameCutInHandler finish )
    {
        // Only one handler is kept, so a Show before the previous cut-in finishes replaces the
        // earlier handler, which then never runs.
        this.finish = finish;

        // The entries must keep the order of the Type members because the enum value is the index;
        // a value outside the array throws IndexOutOfRangeException.
        var funcs = new GameCutInHandler[] {
            PlayGameStart,
            PlayGameOver,
            PlayGameClear,
            PlayBattleStart,
            PlayBattleClear,
            PlayBattleFailed,
            PlayPlayerTurn,
            PlayEnemyTurn,
            PlayAreaMove
        };

        var func = funcs[(int)type];
        if ( func != null ) {
            func();
        }
    }

    /// <summary>
    /// Hide this instance.
    /// </summary>
    public void Hide()
    {
        // Stops only the prefab animations that have been built; the turn banner, the area caption
        // and the stored handler are left as they are.
        if ( gameStartAnim != null ) {
            gameStartAnim.StopToDisable();
        }
        if ( gameOverAnim != null ) {
            gameOverAnim.StopToDisable();
        }
        if ( gameClearAnim != null ) {
            gameClearAnim.StopToDisable();
        }
        if ( gameClearLightAnim != null ) {
            gameClearLightAnim.StopToDisable();
        }
        if ( battleStartAnim != null ) {
            battleStartAnim.StopToDisable();
        }
        if ( battleClearAnim != null ) {
            battleClearAnim.StopToDisable();
        }
        if ( battleFailedAnim != null ) {
            battleFailedAnim.StopToDisable();
        }
    }

    /// <summary>
    /// Plays one of two exit clips on the game-over animation and then reports through
    /// FinishCallBack. isContinue selects gameover_out02, otherwise gameover_out01. It relies on an
    /// earlier Show with Type.GameOver having built gameOverAnim, because the field is null until
    /// then.
    /// </summary>
    public void GameOverHide( bool isContinue, GameCutInHandler finish )
    {
        this.finish = finish;

        if ( isContinue ) {
            gameOverAnim.PlayToDisable( "gameover_out02", FinishCallBack );
        } else {
            gameOverAnim.PlayToDisable( "gameover_out01", FinishCallBack );
        }
    }

    /// <summary>
    /// プレイヤーターンを再生.
    /// </summary>
    private void PlayPlayerTurn()
    {
        if ( !turnRoot.activeSelf ) {
            turnRoot.SetActive( true );
        }
        if ( !turnPlayerObj.activeSelf ) {
            turnPlayerObj.SetActive( true );
        }
        if ( turnEnemyObj.activeSelf ) {
            turnEnemyObj.SetActive( false );
        }
        // isPlayerTurn must be set before SetAlphaTurnMs, which picks the background color from
        // it. turnSprite must be set before StartTurn, whose first alpha call needs it.
        isPlayerTurn = true;
        turnSprite = turnPlayerObj.GetComponent<tk2dCustomSprite>();
        SetAlphaTurnMs( 0f );
        StartTurn();
    }

    /// <summary>
    /// 敵ターンを再生.
    /// </summary>
    private void PlayEnemyTurn()
    {
        if ( !turnRoot.activeSelf ) {
            turnRoot.SetActive( true );
        }
        if ( turnPlayerObj.activeSelf ) {
            turnPlayerObj.SetActive( false );
        }
        if ( !turnEnemyObj.activeSelf ) {
            turnEnemyObj.SetActive( true );
        }
        isPlayerTurn = false;
        turnSprite = turnEnemyObj.GetComponent<tk2dCustomSprite>();
        SetAlphaTurnMs( 0f );
        StartTurn();
    }

    /// <summary>
    /// ターン背景のアルファを設定.
    /// </summary>
    /// <param name="alpha">Alpha.</param>
    private void SetAlphaTurnMs( float alpha )
    {
        // Index 0 is the player's background color and index 1 the enemy's; the animation changes
        // only the alpha.
        var colors = new Color[2];
        colors[0] = new Color( 0f, 54f/255f, 1f );
        colors[1] = new Color( 244f/255f, 46f/255f, 0f );
        var color = colors[isPlayerTurn ? 0 : 1];

        foreach( tk2dSprite backSpr in turnBackMs ) {
            backSpr.color = new Color( color.r, color.g, color.b, alpha );
        }
    }

    /// <summary>
    /// エリア移動表示.
    /// </summary>
    private void PlayAreaMove()
    {
        if ( !areaObj.activeSelf ) {
            areaObj.SetActive( true );
        }
        // Shows the area one-based; for example, AreaIndex 2 with AreaNum 5 reads "AREA 3/5".
        areaText.text   = "AREA " + ( GamePlayManager.Instance.AreaIndex + 1 ).ToString() + "/" + GamePlayManager.Instance.AreaNum.ToString();
        // Starts transparent at the enlarged start scale, which is the exact pose that state 0
        // eases from.
        areaText.color  = new Color( 1f, 1f, 1f, 0f );
        areaText.scale  = areaDefScale * areaStartScale;
        areaText.Commit();
        areaAnimationTimer   = 0f;
        areaAnimState   = 0;
        isAreaAnimation = true;
    }

    /// <summary>
    /// Resets the turn state machine to the slide-in with both vertex pairs transparent; the second
    /// pair's timer starts turnAnimationDelay behind the first.
    /// </summary>
    private void StartTurn()
    {
        SetTurnSpriteAlpha( 0f, 0f );

        turnAnimationTimer       = 0f;
        turnAnimationTimer1      = 0f;
        turnAnimationTimer2      = -turnAnimationDelay;
        turnAnimState       = 0;
        isTurnAnimation     = true;
    }

    /// <summary>
    /// ゲームスタートアニメーションを再生.
    /// </summary>
    private void PlayGameStart()
    {
        // The prefab is built on first use only; PlayToDisable then reports the end through
        // FinishCallBack.
        BuildAnim( Type.GameStart );
        gameStartAnim.PlayToDisable( "gamestart", FinishCallBack );
    }

    /// <summary>
    /// ゲームオーバーアニメーションを再生.
    /// </summary>
    private void PlayGameOver()
    {
        BuildAnim( Type.GameOver );
        gameOverAnim.Play( "gameover_in", null );
        gameOverAnim.PushAnim( "gameover_idle" );
        // Completion is timed, not tied to the clip: the in clip plays with the idle clip queued
        // after it, and FinishCallBack fires 1.2 s later. Invoke finds the method by its name
        // string, so renaming FinishCallBack breaks this call without a compile error.
        Invoke( "FinishCallBack", 1.2f );
    }

    /// <summary>
    /// ゲームクリアアニメーションを再生.
    /// </summary>
    private void PlayGameClear()
    {
        BuildAnim( Type.GameClear );
        gameClearAnim.Play( "clear_in", null );
        gameClearAnim.PushAnim( "clear_idle" );
        // Follows the same timed pattern as game over, with a 2 s delay.
        Invoke( "FinishCallBack", 2f );
    }

    /// <summary>
    /// バトルスタートアニメーションを再生.
    /// </summary>
    private void PlayBattleStart()
    {
        BuildAnim( Type.BattleStart );
        battleStartAnim.PlayToDisable( "battlestart", FinishCallBack );
    }

    /// <summary>
    /// バトルクリアアニメーションを再生.
    /// </summary>
    private void PlayBattleClear()
    {
        BuildAnim( Type.BattleClear );
        // Completion is reported by a timed Invoke 2 s later, not by the clip.
        battleClearAnim.Play( "win", null );
        Invoke( "FinishCallBack", 2f );
    }

    /// <summary>
    /// バトル敗北アニメーションを再生.
    /// </summary>
    private void PlayBattleFailed()
    {
        BuildAnim( Type.BattleFailed );
        battleFailedAnim.Play( "lose", null );
        Invoke( "FinishCallBack", 2f );
    }

    /// <summary>
    /// アニメーション終了の通知を受け取る.
    /// </summary>
    public void FinishCallBack()
    {
        // Because the handler is cleared after the call, a second call before the next Show does
        // nothing.
        if ( finish != null ) {
            finish();
        }
        finish = null;
    }

    /// <summary>
    /// アニメーション作成.
    /// </summary>
    /// <param name="type">Type.</param>
    private void BuildAnim( Type type )
    {
        // Each animation is instantiated at most once and cached in its field; later calls reuse
        // it.
        switch( type )
        {
        case Type.GameStart:
            if ( gameStartAnim == null ) {
                gameStartAnim = BuildAnimExec( "GameStart", Vector3.zero );
            }
            break;
        case Type.GameOver:
            if ( gameOverAnim == null ) {
                gameOverAnim = BuildAnimExec( "GameOver", Vector3.zero );
            }
            break;
        case Type.GameClear:
            if ( gameClearAnim == null ) {
                // The clear animation is placed at z = -1 instead of 0 and registers this object
                // as its receiver, so ReceiveMessage gets its tagged events.
                gameClearAnim = BuildAnimExec( "GameClear", new Vector3( 0f, 0f, -1f ) );
                gameClearAnim.AttachReceiver( this );
            }
            if ( gameClearLightAnim == null ) {
                gameClearLightAnim = BuildAnimExec( "GameClearLight", Vector3.zero );
            }
            // The light effect is set hidden on every game-clear build; only the clearlight_in
            // message starts it.
            gameClearLightAnim.gameObject.SetActive( false );
            break;

        case Type.BattleStart:
            if ( battleStartAnim == null ) {
                battleStartAnim = BuildAnimExec( "BattleStart", Vector3.zero );
            }
            break;
        case Type.BattleClear:
            if ( battleClearAnim == null ) {
                battleClearAnim = BuildAnimExec( "BattleClear", Vector3.zero );
            }
            break;
        case Type.BattleFailed:
            if ( battleFailedAnim == null ) {
                battleFailedAnim = BuildAnimExec( "BattleFailed", Vector3.zero );
            }
            break;
        }   // switch.
    }

    /// <summary>
    /// アニメーション作成.
    /// </summary>
    /// <returns>The anim.</returns>
    /// <param name="pName">P name.</param>
    /// <param name="pos">Position.</param>
    private AnimationController BuildAnimExec( string pName, Vector3 pos )
    {
		// Loads the prefab from Resources at path plus the given name, parents it to this object
		// and places it at pos in local space; the prefab must carry an AnimationController.
		var obj = Instantiate( Resources.Load( path + pName ) ) as GameObject;
        obj.transform.parent        = gameObject.transform;
        obj.transform.localPosition = pos;

        return obj.GetComponent<AnimationController>();
    }

    /// <summary>
    /// Receives the message.
    /// </summary>
    /// <param name="subject">Subject.</param>
    /// <param name="tag">Tag.</param>
    public void ReceiveMessage( AnimationController subject, string tag )
    {
        // Only the clearlight_in tag is handled. It starts the clear light, which BuildAnim
        // creates together with the clear animation.
        if ( tag == "clearlight_in" ) {
            gameClearLightAnim.PlayToDisable( "clear_in", null );
        }
    }
}   // class GameCutInController.
