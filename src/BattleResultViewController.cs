/*
 * Shows the battle result overlay. Show reads the result data and then slides the view down from
 * one screen height above. About 0.3 s after it lands, it runs the battle point sequence. The
 * gained points count down into a progress bar toward the next class, one bar per class-up, with a
 * rank-up animation between bars. The points still shown are then drained into the total, and the
 * home button is enabled. Update drives every animation each frame. The shared isStop flag freezes
 * the arrow and the point sequence while a rank-up animation plays.
 */
using UnityEngine;

public class BattleResultViewController : MonoBehaviour, IGameOverlayView
{
    public float showAnimationTime = 0.3f;
    public GameObject rankObj;
    tk2dSprite rankSprite;
    int rank;

    /// <summary>
    /// The setter ignores an unchanged value, raises anything below 1 to 1, and then swaps the
    /// class sprite to match.
    /// </summary>
    int Rank
    {
        get { return rank; }
        set
        {
            if (rank == value) { return; }
            rank = value;

            if (rank < 1) { rank = 1; }

            rankSprite.spriteId = rankSprite.GetSpriteIdByName(GameUtility.GetClassSpriteName(rank));
        }
    }

    public GameObject bpNumObj;
    tk2dTextMesh bpNumText;
    int bpNum;

    /// <summary>
    /// The gained points still to be counted. Values below 0 are shown as 0.
    /// </summary>
    int BpNum
    {
        get { return bpNum; }
        set
        {
            if (bpNum == value) { return; }

            bpNum = value;
            if (bpNum < 0) { bpNum = 0; }

            bpNumText.text = bpNum.ToString();
            bpNumText.Commit();
        }
    }

    public GameObject bpZanObj;
    tk2dTextMesh bpZanText;
    int bpZan;

    /// <summary>
    /// The points still needed to reach the next class. Values below 0 are shown as 0.
    /// </summary>
    int BpZan
    {
        get { return bpZan; }
        set
        {
            if (bpZan == value) { return; }

            bpZan = value;
            if (bpZan < 0) { bpZan = 0; }

            bpZanText.text = bpZan.ToString();
            bpZanText.Commit();
        }
    }


    public GameObject allBpObj;
    UIShadowTextController allBpText;
    int allBP;

    /// <summary>
    /// The player's running point total. Unlike the two counters above, it is not clamped.
    /// </summary>
    int AllBP
    {
        get { return allBP; }
        set
        {
            if (allBP == value) { return; }

            allBP = value;
            allBpText.Text = value.ToString();
        }
    }

    /// <summary>
    /// Seconds needed to fill one whole bar. SetBpAnimation scales timers by it, so the filling
    /// speed stays the same at every class.
    /// </summary>
    readonly float normBpTime = 1.0f;

    /// <summary>
    /// Overwritten by StartAllBPAnimation with 0.03 s per point left to drain.
    /// </summary>
    float allBpAnimationTime = 0.3f;
    readonly float rankTextAnimationTime = 0.3f;

    public GameObject bpArrow;
    tk2dCustomSprite bpArrowSprite;

    public GameObject progressBar;
    tk2dSlicedSprite bpProgressBar;
    Vector2 bpProgressDim;
    float bpProgRate;
    /// <summary>
    /// Scales the width captured in Awake. For example, 0.4 on a 200-wide bar gives 80 while the
    /// height stays the same.
    /// </summary>
    float BpProgRate
    {
        get { return bpProgRate; }
        set
        {
            bpProgRate = value;
            bpProgressBar.dimensions = new Vector3(bpProgRate * bpProgressDim.x, bpProgressDim.y);
        }
    }

    public GameObject rankUpRoot;
    public GameObject rankUpPrefab;
    AnimationController rankUpAnim;

    bool isShowAnimation = false;
    float showAnimationTimer = 0f;
    float showAnimationLength = 0f;

    public GameObject HomeBtn;
    tk2dUIButton homeBtn;

    /// <summary>
    /// The values are used as indexes into the tables in Update, ArrowAnimation and
    /// ReceiveMessageFromUFrame, so a new state needs an entry in each table.
    /// </summary>
    enum AnimState
    {
        None = 0,
        Bp,
    }

    private AnimState animState = AnimState.None;

    delegate void AnimationHandler(float deltaTime);
    delegate void CancelAction();

    private GameOverlayViewController.OverlayViewHandler callBack;

    public void Build(IGameMain helper)
    {
        this.helper = helper;
    }

    void OnDestroy()
    {
        helper = null;
    }

    void Awake()
    {
        rankSprite = rankObj.GetComponent<tk2dSprite>();
        bpNumText = bpNumObj.GetComponent<tk2dTextMesh>();
        bpZanText = bpZanObj.GetComponent<tk2dTextMesh>();
        bpArrowSprite = bpArrow.GetComponent<tk2dCustomSprite>();
        bpProgressBar = progressBar.GetComponent<tk2dSlicedSprite>();
        allBpText = allBpObj.GetComponent<UIShadowTextController>();

        bpArrow.SetActive(false);

        // The rank-up animation is created once, centred under rankUpRoot and put on this view's
        // layer.
        var obj = Instantiate(rankUpPrefab) as GameObject;
        obj.transform.parent = rankUpRoot.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.layer = gameObject.layer;
        rankUpAnim = obj.GetComponent<AnimationController>();

        homeBtn = HomeBtn.GetComponent<tk2dUIButton>();

        // The full bar size is kept here because BpProgRate scales from it each time it is set.
        bpProgressDim = bpProgressBar.dimensions;
    }

    // Use this for initialization
    void Start()
    {
        // The view starts one screen height up, where ShowAnimation begins its slide. The home
        // button stays disabled until BpAnimation finishes.
        gameObject.transform.localPosition = new Vector3(0f, GameManager.Instance.GetScreen().y);

        homeBtn.Disable = true;

        SoundManager.Instance.PlayMusic("jingle_battle_result");
    }

    // Update is called once per frame
    void Update()
    {
        float deltaTime = Time.deltaTime;
        // The slide-in and the rank sprite pop run even while isStop pauses the point sequence.
        ShowAnimation(deltaTime);
        RankTextAnimation(deltaTime);

        if(isStop) { return; }
        
        ArrowAnimation(deltaTime);

        AnimationHandler[] animationTable = new AnimationHandler[]
        {
            null,
            BpAnimation
        };

        AnimationHandler handler = animationTable[(int)animState];
        if (handler != null)
        {
            handler(deltaTime);
        }
    }

    BattleResultModel result;
    int lvUpCnt;

    float bpAnimationTime;
    float bpAnimationTimer;

    float startBpRate;
    float endBpRate;

    int startBp;
    int endBp;

    int startZanBp;
    int endZanBp;

    int firstAllBP = 0;

    int startAllBP;
    int endAllBP;

    float allBpAnimationTimer;

    float arrowAnimationTimer;

    IGameMain helper;

    bool isEndBpAnimation;
    bool isEndAllBpAnimation;

    /// <summary>
    /// While a state has a sprite in the table, this shows it and pulses its alpha at 2 Hz between
    /// 0.6 and 1.0. At a timer of 0.25 s, cos(pi) is -1, so alpha is 0.6.
    /// </summary>
    void ArrowAnimation(float deltaTime)
    {
        tk2dCustomSprite[] objTable = new tk2dCustomSprite[]
        {
            null,
            bpArrowSprite,
        };

        tk2dCustomSprite animObj = objTable[(int)animState];

        if (animObj == null) { return; }

        if (!animObj.gameObject.activeSelf)
        {
            animObj.gameObject.SetActive(true);
        }

        float freq = 2.0f;
        float alpha = Mathf.Cos(arrowAnimationTimer * Mathf.PI * 2 * freq) * 0.2f + 0.8f;
        animObj.color = new Color(1f, 1f, 1f, alpha);

        arrowAnimationTimer += deltaTime;
    }

    void ShowAnimation(float deltaTime)
    {
        if (!isShowAnimation) { return; }

        showAnimationTimer += deltaTime;

        if (showAnimationTimer < showAnimationTime)
        {
            // This eases out: sin(90° * t/T). Halfway through, the ratio is about 0.707, so the
            // view sits about 29% of the screen height above its rest position.
            float ratio = Mathf.Sin(90 * showAnimationTimer / showAnimationTime * Mathf.Deg2Rad);
            float pos = Mathf.Lerp(showAnimationLength, 0, ratio);

            gameObject.transform.localPosition = new Vector3(0, pos, 0);
        }
        else
        {
            gameObject.transform.localPosition = Vector3.zero;
            showAnimationTimer = 0f;
            isShowAnimation = false;

            // The method is invoked by its name as a string, so renaming StartBpAnimation needs
            // this string changed too.
            Invoke("StartBpAnimation", 0.3f);
        }

    }

    /// <summary>
    /// Each frame runs at most the fill phase for the current class and the drain phase. When both
    /// are done, it waits for the rank-up animation to stop before it stops the arrow and enables
    /// the home button.
    /// </summary>
    void BpAnimation(float deltaTime)
    {
        if (isEndBpAnimation && isEndAllBpAnimation)
        {
            if (rankUpAnim == null || !rankUpAnim.Playing)
            {
                StopBpAnimation();
                isEndBpAnimation = false;
                isEndAllBpAnimation = false;
                homeBtn.Disable = false;
            }

            return;
        }

        if (cancelBp)
        {
            // Large timers make the branches below jump to their end values in this frame. Only
            // the segment that is running is skipped, because a class-up resets the timers for the
            // next bar.
            bpAnimationTimer = 9999f;
            allBpAnimationTimer = 9999f;
            cancelBp = false;
        }

        // The fill phase is skipped at the top class. In that case SetBpAnimation has already
        // marked it done.
        if (!isEndBpAnimation && Rank < GameUtility.MaxBattleClass)
        {
            bpAnimationTimer += deltaTime;

            if (bpAnimationTimer < bpAnimationTime)
            {
                float ratio = bpAnimationTimer / bpAnimationTime;
                BpNum = (int)Mathf.SmoothStep(startBp, endBp, ratio);
                BpZan = (int)Mathf.SmoothStep(startZanBp, endZanBp, ratio);
                // The total grows by whatever has left the counter. For example, a first total of
                // 90 with 30 gained and 20 still shown gives 100.
                AllBP = firstAllBP + result.upBPoint - BpNum;
                BpProgRate = Mathf.SmoothStep(startBpRate, endBpRate, ratio);
                SoundManager.Instance.PlayCountUp();
            }
            else
            {
                BpNum = endBp;
                BpZan = endZanBp;
                BpProgRate = endBpRate;
                AllBP = firstAllBP + result.upBPoint - BpNum;

                // More class-ups remain, so the rank-up plays and the next bar starts from that
                // class's threshold. If that next class is the top one, the fill is skipped and
                // the points are drained straight away.
                if (result.upClv > lvUpCnt)
                {
                    lvUpCnt++;
                    StartRankUp();
                    if(SetBpAnimation(result.upBP[lvUpCnt]))
                    {
                        StartAllBPAnimation();
                    }
                }
                else
                {
                    StartAllBPAnimation();
                }
            }
        }

        if (isEndBpAnimation && !isEndAllBpAnimation)
        {
            allBpAnimationTimer += deltaTime;
            // With nothing left to drain the duration is 0, so the else branch finishes at once.
            if (allBpAnimationTimer < allBpAnimationTime)
            {
                BpNum = (int)Mathf.SmoothStep(startBp, endBp, allBpAnimationTimer / allBpAnimationTime);
                AllBP = (int)Mathf.SmoothStep(startAllBP, endAllBP, allBpAnimationTimer / allBpAnimationTime);
            }
            else
            {
                AllBP = endAllBP;
                BpNum = 0;
                isEndAllBpAnimation = true;
            }
        }

    }

    void StartAllBPAnimation()
    {
        // The drain takes 0.03 s per remaining point. For example, 50 points take 1.5 s.
        allBpAnimationTime = BpNum * 0.03f;
        startBp = BpNum;
        endBp = 0;
        startAllBP = AllBP;
        endAllBP = result.rgeBPoint;

        allBpAnimationTimer = 0;

        isEndBpAnimation = true;
    }

    /// <summary>
    /// Starts the in clip and queues the out clip. It raises the class and sets isStop until
    /// RankUpAnimCallBack clears it.
    /// </summary>
    void StartRankUp()
    {
        rankUpAnim.PlayToDisable("classup_in", RankUpAnimCallBack);
        rankUpAnim.PushAnim("classup_out");

        SoundManager.Instance.PlayLvUp();

        RankUp();
        isStop = true;
    }

    void RankUpAnimCallBack()
    {
        isStop = false;
    }

    void StartBpAnimation()
    {
        animState = AnimState.Bp;

        arrowAnimationTimer = 0f;
    }

    void StopBpAnimation()
    {
        bpArrow.SetActive(false);
        animState = AnimState.None;
    }

    void RankUp()
    {
        // The increment goes through the Rank setter, which updates the sprite. The pop then
        // scales it from 2 to 1 in RankTextAnimation.
        Rank++;
        rankTextAnimationTimer = 0f;
        isRankTextAnimation = true;
    }

    float rankTextAnimationTimer;
    bool isRankTextAnimation;
    bool isStop;

    void RankTextAnimation(float deltaTime)
    {
        if (!isRankTextAnimation) { return; }

        rankTextAnimationTimer += deltaTime;
        if (rankTextAnimationTimer < rankTextAnimationTime)
        {
            // This uses the same sine ease-out as the slide-in.
            float ratio = Mathf.Sin(90 * rankTextAnimationTimer / rankTextAnimationTime * Mathf.Deg2Rad);
            float scale = Mathf.Lerp(2f, 1f, ratio);

            rankSprite.scale = Vector3.one * scale;
        }
        else
        {
            rankSprite.scale = Vector3.one;
            rankTextAnimationTimer = 0f;
            isRankTextAnimation = false;
        }
    }

    public void Show(GameOverlayViewController.OverlayViewHandler _callback, bool animated)
    {
        callBack = _callback;
        // A repeated call while the view is sliding replaces the callback but does not restart the
        // slide.
        if (isShowAnimation) { return; }

        Initialize();

        showAnimationLength = GameManager.Instance.GetScreen().y;
        isShowAnimation = true;
    }

    void Initialize()
    {
        result = GamePlayManager.Instance.BattleResultData;
        // The starting class is the class before this battle's class-ups. For example, class 5
        // with 2 class-ups starts at 3.
        Rank = result.bClass - result.upClv;
        lvUpCnt = 0;

        // The points held before this battle. For example, a total of 120 with 30 gained gives 90.
        int deltaBp = result.rgeBPoint - result.upBPoint;
        startZanBp = deltaBp;
        BpNum = result.upBPoint;
        AllBP = deltaBp;
        firstAllBP = deltaBp;

        isEndBpAnimation = false;

        if(SetBpAnimation(deltaBp))
        {
            StartAllBPAnimation();
        }

    }

    /// <summary>
    /// Sets up one bar for the class at index lvUpCnt, between thresholds upBP[lvUpCnt] and
    /// upBP[lvUpCnt+1], starting from beforeBp. It returns true only at the top class, where the
    /// bar is shown full and filling is skipped. Example for a final bar with thresholds 50 and
    /// 150, before 90, total 120 and 30 gained: the rate goes from 0.4 to 0.7, the amount to the
    /// next class from 60 to 30, and the counter from 30 to 0. The timer starts at 0.4 s of 0.7 s.
    /// </summary>
    bool SetBpAnimation(int beforeBp)
    {
        if(Rank == GameUtility.MaxBattleClass)
        {
            BpZan = 0;
            BpProgRate = 1f;

            return true;
        }
        
        startBp = BpNum;
        // If a class-up follows, the counter drops by exactly the points needed to reach the next
        // threshold. Otherwise it empties.
        endBp = result.upClv > lvUpCnt ? startBp - (result.upBP[lvUpCnt + 1] - beforeBp) : 0;
        startZanBp = result.upBP[lvUpCnt + 1] - beforeBp;
        endZanBp = result.upClv > lvUpCnt ? 0 : result.upBP[lvUpCnt + 1] - result.rgeBPoint;

        startBpRate = (float)(beforeBp - result.upBP[lvUpCnt]) / (float)(result.upBP[lvUpCnt + 1] - result.upBP[lvUpCnt]);
        endBpRate = result.upClv > lvUpCnt ? 1f : (float)(result.rgeBPoint - result.upBP[lvUpCnt]) / (float)(result.upBP[lvUpCnt + 1] - result.upBP[lvUpCnt]);

        BpZan = startZanBp;
        BpProgRate = startBpRate;

        // The timer is preloaded with the share of the bar already filled, so a whole bar always
        // takes normBpTime.
        bpAnimationTimer = normBpTime * BpProgRate;
        bpAnimationTime = result.upClv > lvUpCnt ? normBpTime : endBpRate * normBpTime;

        return false;
    }

    bool cancelBp = false;


    public void Hide(GameOverlayViewController.OverlayViewHandler callback)
    {
        
    }

    /// <summary>
    /// Cancels only while the point sequence runs. In the None state the table entry is null, so
    /// nothing happens.
    /// </summary>
    private void ReceiveMessageFromUFrame()
    {
        CancelAction[] cancelTable = new CancelAction[]
        {
            null,
            CancelBp,
        };

        CancelAction action = cancelTable[(int)animState];

        if(action != null)
        {
            action();
        }
    }

    void CancelBp()
    {
        // The flag is taken once by the next BpAnimation frame.
        if(!cancelBp)
        {
            cancelBp = true;
        }
    }

    void GoToHome()
    {
        // Show must have stored a callback before this runs.
        callBack();
    }
}
