/*
 * Draws a line from this object's position to an end-point object using two sliced sprites. Line A
 * follows touch progress along that segment. Line B is later grown over A at a fixed speed.
 * SetPoint and FinishPoint set A's width, and StartAction starts B's per-frame growth and stores a
 * callback that runs when B reaches A's size. Awake flattens both points to z = 0, so every
 * distance is measured in the XY plane.
 */
using UnityEngine;
using System;
public class GachaLineController : MonoBehaviour, IGachaPanelParts {

    static private readonly string TAG = "GachaLineController";

    public GameObject lineAObj;
    private tk2dSlicedSprite lineA;
    public GameObject lineBObj;
    private tk2dSlicedSprite lineB;
    public GameObject endPointObj;


    private Vector3 startPoint;
    private Vector3 endPoint;

    private bool isMoveAnimaiton;
    /// <summary>
    /// Line B's growth rate in world units per second; at 60 fps each frame adds about 11.7 units.
    /// </summary>
    private float moveSpeed = 700.0f;
    private Action whenEnd;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        this.lineA = this.lineAObj.GetComponent<tk2dSlicedSprite>();
        this.lineAObj.SetActive(false);

        this.lineB = this.lineBObj.GetComponent<tk2dSlicedSprite>();
        this.lineBObj.SetActive(false);

        this.startPoint = this.gameObject.transform.position;
        this.startPoint = new Vector3(startPoint.x, startPoint.y, 0.0f);

        this.endPoint = this.endPointObj.transform.position;
        this.endPoint = new Vector3(endPoint.x, endPoint.y, 0.0f);

    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        this.MoveAnimation(Time.deltaTime);
    }

    /// <summary>
    /// 移動.
    /// </summary>
    /// <param name="deltaTime">Delta time.</param>
    private void MoveAnimation(float deltaTime)
    {
        if (!this.isMoveAnimaiton)
            return;
        // Line B always takes line A's height, so only its width animates.
        lineB.dimensions = new Vector2(lineB.dimensions.x + moveSpeed * deltaTime, this.lineA.dimensions.y);

        // Clamping to A's dimensions keeps B from overshooting. The flag is cleared before the
        // callback, so the callback runs once per StartAction.
        if (this.lineB.dimensions.x >= this.lineA.dimensions.x)
        {
            this.lineB.dimensions = this.lineA.dimensions;
            this.isMoveAnimaiton = false;
            if (this.whenEnd != null)
                this.whenEnd();
        }
    }

    /// <summary>
    /// ポイントを設定。 タッチの指示によって有効な値を取るとは限らない.
    /// </summary>
    /// <param name="pos">Position.</param>
    public void SetPoint(Vector3 pos)
    {
        float s;
        Vector3 closest;
        // When the call reports no hit, line A keeps its previous length and visibility.
        bool isHit = GameUtility.ClosestPtPointSegment(pos, this.startPoint, this.endPoint,
            out s, out closest);

        if (isHit)
        {
            if (!this.lineAObj.activeSelf)
            {
                this.lineAObj.SetActive(true);
            }
            // Line A's width becomes the distance from the start point to the closest point on the
            // segment, so it grows as the touch moves along it; its height is kept.
            float line_x = Vector3.Distance(this.startPoint, closest);
            float line_y = this.lineA.dimensions.y;
            this.lineA.dimensions = new Vector2(line_x, line_y);
        }
    }

    /// <summary>
    /// ポイントを終了。 終点を決める。 上までいければ終点でラインを釣っておく.
    /// </summary>
    public void FinishPoint()
    {
        // Snaps line A to the full segment length, wherever the last touch landed.
        float line_x = Vector3.Distance(this.startPoint, this.endPoint);
        float line_y = this.lineA.dimensions.y;
        this.lineA.dimensions = new Vector2(line_x, line_y);
    }

    /// <summary>
    /// 始点→終点のラインを引く
    /// </summary>
    /// <param name="_whenEnd">終了時の処理。 次のpartsのスタートなど</param>
	public void StartAction(Action _whenEnd)
    {
        this.lineBObj.SetActive(true);

        // B starts at zero size so MoveAnimation grows it from nothing up to A's width.
        this.lineB.dimensions = Vector2.zero;
        this.whenEnd = _whenEnd;
        this.isMoveAnimaiton = true;
    }

    /// <summary>
    /// Hides only line A; line B is left as it is.
    /// </summary>
    public void Reset()
    {
        this.lineAObj.SetActive(false);
    }

    public void Off()
    {
        this.lineAObj.SetActive(false);
        this.lineBObj.SetActive(false);
    }
}
