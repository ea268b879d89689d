/*
 * Zooms a map sprite in toward a chosen point and back out, easing position and scale over half a
 * second in Update. OnZoom and OffZoom record a start position, a clamped end position and their
 * difference, then either set the end state at once or start a timed animation. The zoom-in and
 * zoom-out animations share one timer, and each entry point cancels the other's animation. When a
 * zoom-in ends, a flag marker is placed on the chosen point with its own show animation.
 */
using UnityEngine;
public class DungeonMapViewController : MonoBehaviour
{
    //====================================================================================
    // 変数
    //====================================================================================
    public GameObject Map;// ダンジョンマップ
    tk2dCustomSprite map;

    public GameObject MapFlag;// マップに表示するフラグ
    FlagController flag;// フラグのアニメーション調整

    /// <summary>
    /// Scale at full zoom; GetMovePos also uses it to set how far the map may shift.
    /// </summary>
    public float MaxRate = 3;// 拡大の最大値
    public float DefaultRate = 1;// 拡大表示を行うデフォルト値

    // 拡大アニメーションの時間
    float zoomAnimationTime = 0.5f;

    bool isZoomInAnimation = false;
    bool isZoomOutAnimation = false;
    float zoomAnimationTimer = 0;

    // アニメーション調整用の変数
    Vector2 moveFromPos;
    Vector2 moveToPos;
    Vector2 addVector;
    Vector3 flagPos;

    //====================================================================================
    // 処理
    //====================================================================================
    void Awake()
    {
        map = Map.GetComponent<tk2dCustomSprite>();
        flag = MapFlag.GetComponent<FlagController>();
        MapFlag.SetActive(false);
    }

    void Start()
    {
        // スケール値はデフォルト値に直しておく
        map.scale = Vector3.one * DefaultRate;
    }

    void Update()
    {
        float deltaTime = Time.deltaTime;
        ZoomInAnimation(deltaTime);
        ZoomOutAnimation(deltaTime);
    }

    //====================================================================================
    // アニメーション
    //====================================================================================
    /// <summary>
    /// ズームイン・ズームアウトのアニメーションの処理
    /// </summary>
    void ZoomInAnimation(float deltaTime)
    {
        if(!isZoomInAnimation){return;}
        zoomAnimationTimer += deltaTime;
        if(zoomAnimationTimer < zoomAnimationTime)
        {
            // A quarter sine eases out: at 0.25 s of 0.5 s, sin 45° ≈ 0.707, so the map has
            // covered about 71% of addVector and, with rates 1 and 3, the scale is about 2.41.
            float sin = Mathf.Sin((90 * zoomAnimationTimer/zoomAnimationTime)* Mathf.Deg2Rad);
            Vector2 addVec = addVector * sin;
            
            Map.transform.localPosition = new Vector3(moveFromPos.x + addVec.x,moveFromPos.y + addVec.y,0);
            // 拡大
            map.scale = (Vector3.one * DefaultRate) + (Vector3.one * ((MaxRate - DefaultRate) * sin));
        }
        else// アニメーション終了
        {
            // 移動後の座標に移動
            Map.transform.localPosition = new Vector3(moveToPos.x,moveToPos.y,0);
            // 拡大も停止
            map.scale = Vector3.one * MaxRate;
            // 強調アニメーションを行う
            flag.Show(true);
            // 表示位置も調整する
            MapFlag.transform.localPosition = flagPos;
            zoomAnimationTimer = 0;
            isZoomInAnimation = false;
        }
    }

    void ZoomOutAnimation(float deltaTime)
    {
        if(!isZoomOutAnimation){return;}
        zoomAnimationTimer += deltaTime;
        if(zoomAnimationTimer < zoomAnimationTime)
        {
            float sin = Mathf.Sin((90 * zoomAnimationTimer/zoomAnimationTime)* Mathf.Deg2Rad);
            Vector2 addVec = addVector * sin;
            
            Map.transform.localPosition = new Vector3(moveFromPos.x + addVec.x,moveFromPos.y + addVec.y,0);
            // 拡大
            map.scale = (Vector3.one * MaxRate) - (Vector3.one * ((MaxRate - DefaultRate) * sin));
        }
        else// アニメーション終了
        {
            // 移動先の座標に移動(デフォルトは(0,0))
            Map.transform.localPosition = Vector3.zero;
            // 拡大も停止
            map.scale = Vector3.one * DefaultRate;
            zoomAnimationTimer = 0;
            isZoomOutAnimation = false;
        }
    }
    //====================================================================================
    // 処理
    //====================================================================================
    public void OnZoom(Vector2 targetPos,bool animated = true)
    {
        if(isZoomOutAnimation)
        {
            zoomAnimationTimer = 0;
            isZoomOutAnimation = false;
        }
        // 指定地点が拡大中心になるように逆に移動させる
        targetPos = new Vector2(targetPos.x * -1,targetPos.y * -1);
        Vector2 pos = targetPos * MaxRate;
        // Starting from the current position lets an interrupted zoom-out turn into a zoom-in from
        // where the map is.
        moveFromPos = Map.transform.localPosition;
        moveToPos = GetMovePos(pos);
        addVector = moveToPos - moveFromPos;
        flagPos = new Vector3(-pos.x,-pos.y,-1);
        if(animated)
        {
            zoomAnimationTimer = 0;
            isZoomInAnimation = true;
        }
        else
        {
            Map.transform.localPosition = new Vector3(moveToPos.x,moveToPos.y,0);
            map.scale = Vector3.one * MaxRate;
            // A direct zoom shows the flag without its animation.
            flag.Show(false);
            MapFlag.transform.localPosition = flagPos;
        }
    }

    public void OffZoom(bool animated = true)
    {
        if(isZoomInAnimation)
        {
            zoomAnimationTimer = 0;
            isZoomInAnimation = false;
        }
        moveFromPos = Map.transform.localPosition;
        moveToPos = Vector3.zero;
        addVector = moveToPos - moveFromPos;
        if(animated)
        {
            // The flag is hidden at once even when the zoom-out is animated.
            flag.Hide(null,false);
            zoomAnimationTimer = 0;
            isZoomOutAnimation = true;
        }
        else
        {
            flag.Hide(null,false);
            Map.transform.localPosition = Vector3.zero;
            map.scale = Vector3.one * DefaultRate;
        }
    }

    /// <summary>
    /// 対象地点が中心になった際に移動するべき画像位置を返却する
    /// </summary>
    Vector2 GetMovePos(Vector2 pos)
    {
        // 現在のサイズ
        Vector2 nowSize = map.Size * DefaultRate;
        // 拡大した後のサイズ(拡大時の値は固定)
        Vector2 zoomSize = map.Size * MaxRate;

        // 位置調整 : 拡大時のパーセント * 拡大サイズ
        Vector2 zoomDistance = new Vector2((zoomSize.x - nowSize.x),(zoomSize.y - nowSize.y)) * 0.5f;
        // 画面全部表示しないようにpos値と比較１
        float moveX = Mathf.Clamp(pos.x,-zoomDistance.x,zoomDistance.x);
        // With Size (200,100) and rates 1 and 3, zoomDistance is (200,100): a pos of (-30,-60)
        // passes unchanged, while (-300,-60) becomes (-200,-60), the largest shift that keeps the
        // enlarged map's edge at the unzoomed edge.
        float moveY = Mathf.Clamp(pos.y,-zoomDistance.y,zoomDistance.y);
        return new Vector2(moveX,moveY);
    }
}
