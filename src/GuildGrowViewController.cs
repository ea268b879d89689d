/*
 * For the nurture type stored in MenuManager, shows the guild's level, experience gauge, remaining
 * experience, available BP and a character animation whose stage follows the level. Start builds
 * the header, the slides, the animation object and two effects for that type. Initialize reads the
 * guild model, plays the idle animation, fills the labels and disables BP buttons that cannot be
 * used. A button press asks for confirmation and sends a nurture request with retry. On success it
 * plays effectB, advances the gauge one level at a time, switches the animation stage at levels 15
 * and 30, and refreshes BP. While this runs, the animating flag blocks further presses.
 */
using System;
using System.Text;
using UnityEngine;
using System.Linq;

/**
 * 拠点制圧演習View.
 */
public class GuildGrowViewController : UIViewController, IAnimationReceiver
{
	private const string TAG = "GuildGrowViewController";

    /// <summary>
    /// Level boundaries between animation stages: below 15 uses "a", 15 to 29 uses "b", and 30 or
    /// more uses "c", in both GetAnimString and IsGrowUp.
    /// </summary>
    private const int GROW_UP_THRESHELD1 = 15;
    private const int GROW_UP_THRESHELD2 = 30;
	
	/** ヘッダー. */
	[SerializeField]
	public GameObject headerPrefab = null;
	private ContentsHeaderViewController headerView = null;

	[SerializeField]
	public GameObject[] buttonObjs = null;

	[SerializeField]
	public GameObject[] slideObjs = null;

	[SerializeField]
	public GameObject availableBpLabelObj = null;
	private UIShadowTextController availableBpLabel = null;

	[SerializeField]
	public GameObject growLevelObj = null;
	private tk2dTextMesh growLevel = null;

	[SerializeField]
	public GameObject cornerTriangleObj = null;
    private tk2dSprite cornerTriangle = null;

	[SerializeField]
	public GameObject expLabelObj = null;
	private UIShadowTextController expLabel = null;

	[SerializeField]
	public GameObject expGaugeObj = null;
	private MenuGaugeController expGauge = null;

	[SerializeField]
	public GameObject animRoot = null;
	[SerializeField]
	public GameObject effRoot = null;

	[SerializeField]
	public GameObject bringupAnimationPrefab = null;
	/// <summary>
	/// Created in Start under animRoot; Initialize plays its idle animation and the nurture success
	/// path plays its "_next" animation.
	/// </summary>
	private GameObject bringupAnimationObj = null;

    /// <summary>
    /// effectA is played once the slides have shown; effectB is played on each successful nurture.
    /// Both start inactive.
    /// </summary>
    private GameObject effectA = null;
    private GameObject effectB = null;

    /// <summary>
    /// Set from the nurture success callback until the gauge reports completion; ButtonMessage
    /// rejects presses in between.
    /// </summary>
    private bool animating = false;

    /// <summary>
    /// Level shown before the latest nurture. The success path subtracts it from the new level to
    /// get the number of gauge steps.
    /// </summary>
    private int guildLevel = 0;
	
	/** Animation controller. */
	private UISlideAnimController mSlideAnimController = null;

    /// <summary>
    /// BP cache taken from User in Initialize and from the nurture response afterwards; both the
    /// button states and the press check compare against it.
    /// </summary>
    private int avblBPoint = 0;
	
	// [UIViewController] awake.
	protected override void Awake()
	{
		base.Awake();

		mSlideAnimController = GetComponent<UISlideAnimController>();

		availableBpLabel = availableBpLabelObj.GetComponent<UIShadowTextController>();
		growLevel = growLevelObj.GetComponent<tk2dTextMesh>();
        cornerTriangle = cornerTriangleObj.GetComponent<tk2dSprite>();
		expLabel = expLabelObj.GetComponent<UIShadowTextController>();
		expGauge = expGaugeObj.GetComponent<MenuGaugeController>();
	}

	protected override void Start()
	{
		// コンテンツヘッダー作成.
		CreateHeader();

		mSlideAnimController.SetCell(slideObjs);
		mSlideAnimController.Hide(0, false, null);

        CreateAnim();
        // Kept inactive until Initialize activates it; Finish deactivates it again, which stops
        // the animation.
        animRoot.SetActive(false);


        var type = MenuManager.Instance.selectedNurtureType;

        // The corner sprite name is built from the nurture type's integer value.
        cornerTriangle.spriteId = cornerTriangle.GetSpriteIdByName("mbg_fdeco0" + (int)type);

        expLabel.color = GameUtility.GetNutureColor(type);
        expGauge.color = GameUtility.GetNutureColor(type);


        // Both effects are created once for the chosen type, parented to effRoot at its origin and
        // left inactive until they are played.
        effectA = MenuFactory.Instance.CreateGuildGrowEffect((int)type, true);
        effectA.transform.parent = effRoot.transform;
        effectA.transform.localPosition = Vector3.zero;
        effectA.SetActive(false);

        effectB = MenuFactory.Instance.CreateGuildGrowEffect((int)type, false);
        effectB.transform.parent = effRoot.transform;
        effectB.transform.localPosition = Vector3.zero;
        effectB.SetActive(false);

		base.Start();
	}

	/** コンテントヘッダー作成. */
	private void CreateHeader()
	{
		GameObject obj = Instantiate(headerPrefab) as GameObject;
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		headerView = obj.GetComponent<ContentsHeaderViewController>();
		// 範囲にヘッダハマるのでX軸を-50；ボタンにめり込むのでY軸を+290
		headerView.Build(null, ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte("mbg_f_gld");
        headerView.SetOffset(-50.0f, 290.0f);
    }

    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize(arg, animated);

        headerView.Show(animated);

        animRoot.SetActive(true);

        AnimationController ctrl = bringupAnimationObj.GetComponent<AnimationController>();
        // Registers this view so that ReceiveMessage receives the animation's messages.
        ctrl.AttachReceiver(this);

        var type = MenuManager.Instance.selectedNurtureType;
        int n = (int)type;

        GuildManager guild = GuildManager.Instance;
        GuildModel model = guild.Guild;

        guildLevel = model.GetLv(type);

        // The idle clip is chosen from the current level, for example type 1 at level 20 gives
        // "bringup01b_idle".
        ctrl.Play(GetAnimString(n, guildLevel, "_idle"));

        mSlideAnimController.Show(0, animated, () =>
        {
			FinishShowAnimation();
            effectA.SetActive(true);

            var efctrl = effectA.GetComponent<EffectController>();
            efctrl.Play();
        });

        avblBPoint = GuildManager.Instance.User.avblBPoint;
        availableBpLabel.Text = avblBPoint.ToString() + StringUtility.BP_NAME;
        UpdateButton();

        growLevel.text = string.Format(StringUtility.GUILD_NURTURE_LEVEL_TITLE, GuildManager.Instance.Guild.GetLv(type));
        growLevel.Commit();

        // Fills the gauge with the fraction of the current level already earned and shows the
        // experience still needed in BP.
        expGauge.SetValue(model.GetExpRemainderRatio(type));
        expLabel.Text = model.GetExpLeft(type).ToString() + StringUtility.BP_NAME;

        animating = false;

		// ヘッダータイトル設定.
		if (type == GameUtility.NurtureType.HP)
		{
			headerView.SetTilte("mbg_f_hp");
		}
		else if (type == GameUtility.NurtureType.Atk)
		{
			headerView.SetTilte("mbg_f_kgk");
		}
		else
		{
			headerView.SetTilte("mbg_f_crk");
		}
	}

    /// <summary>
    /// A button's Index is its BP cost. It is disabled when the level has reached
    /// GUILD_NURTURE_LEVEL_MAX or the cost exceeds the cached BP, for example cost 10 with 5 BP.
    /// </summary>
    private void UpdateButton()
    {
        var type = MenuManager.Instance.selectedNurtureType;

        int glv = GuildManager.Instance.Guild.GetLv(type);
        
        foreach (GameObject button in buttonObjs)
        {
			tk2dUIButton t = button.GetComponent<tk2dUIButton>();

            if (GameUtility.GUILD_NURTURE_LEVEL_MAX <= glv)
            {
           		t.Disable = true;
            }
            else if (avblBPoint < t.Index)
            {
				t.Disable = true;
            }
        }
    }

	protected override void Finish(bool animated)
	{
		base.Finish(animated);

		// ヘッダー情報開放処理.
 		if (headerView != null)
 		{
 			headerView.Hide(animated);
 		}

        // アニメ停止
        animRoot.SetActive(false);

		// FinishHideAnimation runs only after the slides have finished hiding.
		mSlideAnimController.Hide(0, animated, FinishHideAnimation);
	}

	/** ボタンメッセージ通知. */
	private void ButtonMessage(int bp)
	{
        if (IsAnimation())
        {
            return;
        }

        if (animating)
        {
            return;
        }

        if (avblBPoint < bp)
        {
            return;
        }

        var ntype = MenuManager.Instance.selectedNurtureType;
        GuildNurtureRequestParams param = new GuildNurtureRequestParams();
        GuildManager guild = GuildManager.Instance;
        param.gid = guild.GuildId;
        param.type = (int)ntype;
        param.point = bp;

        // The type names table is indexed from zero, so type value 1 reads element 0.
        string message = string.Format(StringUtility.GUILD_GROW_DIALOG_EXPLAIN, StringUtility.GUILD_NURTURE_TYPE[(int)ntype-1], bp);
        // ダイアログ.
        DialogManager.Instance.ShowMenuDialog(
            StringUtility.GUILD_GROW_DIALOG_TITLE, message,
            StringUtility.GUILD_GROW_DIALOG_YES, StringUtility.BACK,
            () =>
            {
                // Keeps the type as an int for the GetAnimString calls made inside the gauge
                // callback.
                int type = (int)ntype;

                Action<bool> attempt = null;
                attempt = (bool retry) =>
                {
                    // 通信中ダイアログ表示.
                    DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
                    // 拠点育成.
                    guild.RequestGuildNurture(
                        param,
                        (GuildNurtureResultModel res) =>
                        {
                            DialogManager.Instance.Hide(() =>
                                {
                                    DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_NURTURE_SUCCESS, StringUtility.YES,
                                        () =>
                                        {
                                            animating = true;


                                            var model = guild.Guild;


                                            var efctrl = effectB.GetComponent<EffectController>();
                                            efctrl.Play();


                                            // Example: an old level of 14 and a new level of 16
                                            // give diffLv 2. Each run of the gauge's per-level
                                            // callback adds one to level. The 14 to 15 step
                                            // crosses threshold 15 and plays "_next" of stage "a";
                                            // the 15 to 16 step changes only the level text.
                                            int level = guildLevel;
            

                                            guildLevel = model.GetLv(ntype);
                                            int diffLv = guildLevel - level;

                                            expGauge.StartProgress(model.GetExpRemainderRatio(ntype), diffLv, 1.0f,
                                            null, 
                                            () =>
                                            {
                                                level++;

                                                // 成長する.
                                                if (IsGrowUp(level - 1, level))
                                                {

                                                    AnimationController ctrl = bringupAnimationObj.GetComponent<AnimationController>();
                                                    ctrl.Play(GetAnimString(type, level - 1, "_next"));
                                                }


                                                growLevel.text = string.Format(StringUtility.GUILD_NURTURE_LEVEL_TITLE, level);
                                                growLevel.Commit();
                                            },
                                            () =>
                                            {
                                                animating = false;
                                            });
                                            // The experience and BP labels update at once, without
                                            // waiting for the gauge to finish.
                                            expLabel.Text = model.GetExpLeft(ntype).ToString() + StringUtility.BP_NAME;

                                            // 所持BP更新
                                            avblBPoint = res.avblBPoint;
                                            availableBpLabel.Text = avblBPoint.ToString() + StringUtility.BP_NAME;
                                            // Re-evaluates the buttons against the BP returned by
                                            // the server.
                                            UpdateButton();
                                        }, true);
                            });
                        },
                        (WWW_ERROR_CODE errorCode) =>
                        {
                            DialogManager.Instance.Hide(() =>
                            {
                                // A guild-gone error clears WWWManager and returns to the
                                // navigation root once its message is closed; any other error
                                // offers a retry.
                                if (errorCode == WWW_ERROR_CODE.GuildHasGone)
                                {
                                    WWWManager.Instance.Clear();
                                    DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_HAS_GONE, StringUtility.YES, () =>
                                    {
                                        navigation.PopToRootViewController(true);
                                    });
                                }
                                else
                                {
                                    DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () =>
                                    {
                                        attempt(true);
                                    });
                                }
                            });
                        }, retry
                        );
                };

                attempt(false);
            });
    }

    /// <summary>
    /// The added AnimationEventHandler is what ReceiveMessage looks up before it handles any tag.
    /// </summary>
    private void CreateAnim()
    {
        // ブリンアップアニメ.
        bringupAnimationObj = Instantiate(bringupAnimationPrefab) as GameObject;
        bringupAnimationObj.transform.parent = animRoot.transform;
        bringupAnimationObj.transform.localPosition = Vector3.zero;
        bringupAnimationObj.AddComponent<AnimationEventHandler>();
    }

    /** アニメーション終了レシーバ. */
    public void ReceiveMessage(AnimationController ctrl, string tag)
    {
        // When stage "b" or "c" finishes its "_idle_in" clip, that stage's idle clip starts, for
        // example "bringup02b_idle_in" followed by "bringup02b_idle". Every other tag is forwarded
        // to the handler, and nothing happens without one.
        AnimationEventHandler handler = ctrl.gameObject.GetComponent<AnimationEventHandler>();
        int n = (int)MenuManager.Instance.selectedNurtureType;

		if (handler != null)
		{
            if (tag == GetAnimString(n, GROW_UP_THRESHELD1, "_idle_in"))
            {
                // 次のアニメーションは立ち。
                ctrl.Play(GetAnimString(n, GROW_UP_THRESHELD1, "_idle"));
            }
            else if (tag == GetAnimString(n, GROW_UP_THRESHELD2, "_idle_in"))
            {
                // 次のアニメーションは立ち。
                ctrl.Play(GetAnimString(n, GROW_UP_THRESHELD2, "_idle"));
            }
            else
            {
                handler.Dispatch(tag);
            }
		}
    }

    /// <summary>
    /// Builds "bringup0", then the type, then the stage letter for the level, then the suffix; type
    /// 3 at level 30 with "_next" gives "bringup03c_next".
    /// </summary>
    private string GetAnimString(int type, int level, string surfix)
    {
        StringBuilder builder = new StringBuilder();

        builder.Append("bringup0");
        builder.Append(type);

        if (GROW_UP_THRESHELD2 <= level)
        {
            builder.Append("c");
        }
        else if (GROW_UP_THRESHELD1 <= level)
        {
            builder.Append("b");
        }
        else
        {
            builder.Append("a");
        }
        builder.Append(surfix);

        return builder.ToString();
    }

    /// <summary>
    /// True only when the step crosses the next threshold above prevLevel. For example, (14, 15)
    /// and (29, 30) give true, while (15, 16) gives false, as does any pair starting at 30 or
    /// higher.
    /// </summary>
    private bool IsGrowUp(int prevLevel, int nextLevel)
    {
        if (prevLevel < GROW_UP_THRESHELD1)
        {
            return nextLevel >= GROW_UP_THRESHELD1;
        }
        else if (prevLevel < GROW_UP_THRESHELD2)
        {
            return nextLevel >= GROW_UP_THRESHELD2;
        }
        return false;
    }
}
