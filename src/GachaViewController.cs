/*
 * Runs the gacha draw presentation. Start reads the draw result, creates one pawn per unit into
 * pawnQue, decides whether the notice variant is used, and builds the background, magic square,
 * optional circle effect, the panel for gachaId and the unit cut-in view. The panel's SetUp
 * receives StartAnimation, which plays the magic square and schedules PlayShots. PlayShots
 * launches one queued pawn every 0.2 seconds, and the last launch's callback, ShotFinish, hides
 * the pawns. A single draw then shows the unit cut-in, and a multi draw shows
 * GachaPawnWindowController. Back fires the finish callback stored by Play, once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GachaViewController : MonoBehaviour, IOverlayView
{
    public GameObject bgAnchor;
    public GameObject layer1;
    public GameObject layer1Anchor;

    public GameObject CircleAnchor;

    private AnimationController msAnim;
    private EffectController circleEffect;
    public GameObject bgPfb;
    private UnitGetCutinBackgroundController bgCtl;

    public GameObject normalPanelObj;
    GachaPanelController normalPanel;
    public GameObject rarePanelObj;
    GachaPanelController rarePanel;
    public GameObject rare11PanelObj;
    GachaPanelController rare11Panel;

    public GameObject gachaPawnWindowObj;
    GachaPawnWindowController gachaPawnWindow;

    /// <summary>
    /// Name part of the magic square clip: RareAndroid with the notice variant gives "ms_rea_n_in".
    /// StartAnimation and ShotFinish index this map, so only the four ids filled in Start can be
    /// looked up.
    /// </summary>
    private Dictionary<GameUtility.GachaId, string> msName = new Dictionary<GameUtility.GachaId, string>();
    private Queue<GameObject> pawnQue = new Queue<GameObject>();
    private List<GachaPawnController> shotedList = new List<GachaPawnController>();
    /// <summary>
    /// Start slot indices already used, so each pawn gets its own start and end anchor.
    /// </summary>
    private Dictionary<int, GameObject> createdPawnPos = new Dictionary<int, GameObject>();

    public GameObject unitGetCutInViewPrefab;
    public GameObject unitGetCutInViewAnchor;
    private UnitGetCutinViewController unitGetCutInView;

    private GameUtility.GachaId gachaId;
    private bool isSingle;
    private bool isNotice;
    public GameObject[] pawnStartPositions;
    public GameObject[] pawnEndPositions;
    private Action whenEnd;

    public AudioClip elevenMagicSquareSE;

    private static readonly string TAG = "GachaViewController";

    void Awake()
    {
        normalPanel = normalPanelObj.GetComponent<GachaPanelController>();
        normalPanelObj.SetActive(false);
        rarePanel = rarePanelObj.GetComponent<GachaPanelController>();
        rarePanelObj.SetActive(false);
        rare11Panel = rare11PanelObj.GetComponent<GachaPanelController>();
        rare11PanelObj.SetActive(false);
    }

    public void Play(Action finish)
    {
        // Music is lowered to 0.3 for the presentation, and Hided sets it back to 1.0.
        SoundManager.Instance.SetMusicVolume(0.3f, 1.0f);
        // Wrapped so a null finish is skipped when Back runs.
        whenEnd = delegate() {
            if (finish != null)
            {
                finish();
            }
        };
    }

    /// <summary>
    /// Cleanup after the view is hidden: destroys every launched pawn and the magic square, then
    /// empties the list.
    /// </summary>
    public void Hided()
    {
        // ちらつきを押さえるために後から消す
        foreach (GachaPawnController ctl in shotedList)
        {
            MenuFactory.Instance.DestroyGachaPawn(ctl.gameObject);
        }

        MenuFactory.Instance.DestroyMagicSquare(msAnim.gameObject);
        shotedList.Clear();

        SoundManager.Instance.SetMusicVolume(1.0f, 1.0f);
    }

    // Use this for initialization
    void Start()
    {
        UserModel user = UserManager.Instance.User;
        GachaRunResultModel result = MenuManager.Instance.GachaResult;
        // Exactly one unit is a single draw. Any other count uses the multi path, which also needs
        // the pawn window controller.
        isSingle = (result.units.Length == 1);
        if (isSingle)
        {
            AddUnitModel unit = result.units[0];
            UnitModel unitModel = user.GetUnit(unit.muid);
            pawnQue.Enqueue(CreatePawn(0, unitModel.Uid, unitModel.RarityRank));
        }
        else
        {
            // 11連ガチャ用ののポーン結果
            gachaPawnWindow = gachaPawnWindowObj.GetComponent<GachaPawnWindowController>();

            // ポーンを作って、ポーン演出用にしまっておく
            for (int i = 0; i < result.units.Length; ++i)
            {
                AddUnitModel unit = result.units[i];

                UnitModel unitModel = user.GetUnit(unit.muid);
                pawnQue.Enqueue(CreatePawn(i, unitModel.Uid, unitModel.RarityRank));
            }
        }

        // 告知ガチャか
        gachaId = MenuManager.Instance.gachaSelectedId;
        // Must run after pawnQue is filled, because it reads the created pawns' ranks.
        isNotice = IsNotice();

        // バトルイラストを出す
        GameObject background = GameObject.Instantiate(bgPfb) as GameObject;
        background.transform.parent = bgAnchor.transform;
        background.transform.localPosition = Vector3.zero;
        GameUtility.ChangeLayersRecursively(background, bgAnchor.layer);
        bgCtl = background.GetComponent<UnitGetCutinBackgroundController>();

        // Passes true for every gacha except NormalAndroid.
        bgCtl.SetUp(gachaId != GameUtility.GachaId.NormalAndroid);
        bgCtl.SetGacha();

        // 魔法陣のフラッシュ表現を作る
        GameObject ms = MenuFactory.Instance.CreateMagicSquare();
        ms.transform.parent = CircleAnchor.transform;
        ms.transform.localPosition = Vector3.zero;
        ms.transform.localRotation = Quaternion.Euler(new Vector3(78, 0, 0));
        ms.transform.localScale = new Vector3(1.4f, 1.3f, 1.1f);
        msAnim = ms.GetComponent<AnimationController>();

        // ノーマルガチャ以外 魔法陣が光るエフェクト
        if (gachaId != GameUtility.GachaId.NormalAndroid)
        {
            // 告知ガチャ用のエフェクトを表示するかどうか
            GameObject circle = MenuFactory.Instance.CreateEffect(isNotice ? OldHomeConst.MenuEffect.GachaMS02 : OldHomeConst.MenuEffect.GachaMS01);
            circle.transform.parent = CircleAnchor.transform;
            circle.transform.localPosition = Vector3.zero;
            circleEffect = circle.GetComponent<EffectController>();
        }

        // 遮るレイヤーは最初は隠しておく
        layer1.SetActive(false);

        // 魔法陣名
        msName[GameUtility.GachaId.NormalAndroid] = "normal";
        msName[GameUtility.GachaId.RareAndroid] = "rea";
        msName[GameUtility.GachaId.Rare11Android] = "event";
        msName[GameUtility.GachaId.SpecialAndroid] = "event";

        // NormalAndroid and RareAndroid have their own panels. Every other id, including
        // Rare11Android and SpecialAndroid, uses the rare11 panel.
        if (gachaId == GameUtility.GachaId.NormalAndroid)
        {
            normalPanelObj.SetActive(true);
            normalPanel.SetUp(StartAnimation);
        }
        else if (gachaId == GameUtility.GachaId.RareAndroid)
        {
            rarePanelObj.SetActive(true);
            rarePanel.SetUp(StartAnimation);
        }
        else
        {
            rare11PanelObj.SetActive(true);
            rare11Panel.SetUp(StartAnimation);
        }

        gachaPawnWindowObj.SetActive(false);

        CreateNewUnitInfo();
    }

    /// <summary>
    /// Finds the smallest rank value among the queued pawns, starting from Normal, so a smaller
    /// enum value counts as the higher rank. A best rank of Silver gives the notice variant when
    /// the roll in 0–99 is below 50 (50 in 100). Gold gives it below 80 (80 in 100). Any other best
    /// rank gives false.
    /// </summary>
    private bool IsNotice()
    {
        GameUtility.RarityRank highRank = GameUtility.RarityRank.Normal;
        foreach (GameObject pawn in pawnQue)
        {
            GachaPawnController pc = pawn.GetComponent<GachaPawnController>();
            if (highRank > pc.rank)
            {
                highRank = pc.rank;
            }
        }

        if (highRank == GameUtility.RarityRank.Silver)
        {
            int rnd = UnityEngine.Random.Range(0, 100);
            return (rnd < 50);
        }
        else if (highRank == GameUtility.RarityRank.Gold)
        {
            int rnd = UnityEngine.Random.Range(0, 100);
            return (rnd < 80);
        }
        return false;
    }

    private void CreateNewUnitInfo()
    {
        GameObject infoObj = GameObject.Instantiate(unitGetCutInViewPrefab) as GameObject;
        infoObj.transform.parent = unitGetCutInViewAnchor.transform;
        infoObj.transform.localPosition = Vector3.zero;
        unitGetCutInView = infoObj.GetComponent<UnitGetCutinViewController>();
    }

    /// <summary>
    /// Pawn 0 always takes slot 0. Each later pawn retries random slots from 1 to Length - 1 until
    /// it finds an unused one. The arrays therefore need at least as many slots as units: eleven
    /// units need eleven, or the loop finds no free slot and never ends. pawnEndPositions is
    /// indexed by the same slot.
    /// </summary>
    private GameObject CreatePawn(int i, int uid, GameUtility.RarityRank rank)
    {
        // 1体目はいつも真ん中、それ以外はランダム
        GameObject startPos;
        int posNo = 0;
        if (i == 0)
        {
            posNo = 0;
            startPos = pawnStartPositions[posNo];
            createdPawnPos.Add(posNo, startPos);
        }
        else
        {
            while (true)
            {
                posNo = UnityEngine.Random.Range(1, pawnStartPositions.Length);
                if (createdPawnPos.ContainsKey(posNo))
                {
                    continue;
                }
                else
                {
                    startPos = pawnStartPositions[posNo];
                    createdPawnPos.Add(posNo, startPos);
                    break;
                }
            }
        }

        // 魔法陣から出てくるポーン
        GameObject pawnObj = MenuFactory.Instance.CreateGachaPawn(rank);
        pawnObj.transform.parent = startPos.transform;
        pawnObj.transform.localPosition = Vector3.zero;
        GameUtility.ChangeLayersRecursively(pawnObj, startPos.layer);
        GachaPawnController pawnCtl = pawnObj.GetComponent<GachaPawnController>();
        // The pawn is given its unit id and the local position of the end anchor that pairs with
        // its start slot.
        pawnCtl.SetUp(uid, pawnEndPositions[posNo].transform.localPosition);
        return pawnObj;
    }

    private void StartAnimation()
    {
        layer1.SetActive(true);

        // 魔方陣の色タイプを決める
        string notice = isNotice ? "_n" : string.Empty;
        // Plays the intro clip and queues the idle clip after it.
        msAnim.Play("ms_" + msName[gachaId] + notice + "_in");
        msAnim.PushAnim("ms_" + msName[gachaId] + notice + "_idle");

        if (circleEffect != null)
        {
            circleEffect.Play();
        }

        if (isSingle)
        {
            // The light effect is used only for a single draw, at 0.5 seconds. Invoke finds
            // methods by name, so these strings must match the method names.
            Invoke("PlayLightEffect", 0.5f);
        }

        if (gachaId == GameUtility.GachaId.Rare11Android)
        {
            SoundManager.Instance.PlayOneShot(elevenMagicSquareSE);
        }

        // Shots begin after 2.0 seconds for a single draw and after 1.0 second otherwise.
        Invoke("PlayShots", isSingle ? 2.0f : 1.0f);
    }

    private void PlayLightEffect()
    {
        GameObject lightObj = MenuFactory.Instance.CreateEffect(OldHomeConst.MenuEffect.GachaLight);
        lightObj.transform.parent = pawnStartPositions[0].transform;
        lightObj.transform.localPosition = Vector3.zero;
        EffectController effCtl = lightObj.GetComponent<EffectController>();
        effCtl.Play();
    }

    private void PlayShots()
    {
        if (pawnQue.Count > 0)
        {
            GameObject pawn = pawnQue.Dequeue();
            GachaPawnController ctl = pawn.GetComponent<GachaPawnController>();
            // Only the pawn that empties the queue gets ShotFinish. With 11 pawns, launches come
            // 0.2 seconds apart, and one extra PlayShots call finds the queue empty and stops.
            ctl.Play(pawnQue.Count == 0 ? ShotFinish : (Action)null);
            shotedList.Add(ctl);
            Invoke("PlayShots", 0.2f);
        }
    }

    /// <summary>
    /// Hides every launched pawn, but only the last one's callback moves on, to the unit cut-in and
    /// Back for a single draw or to the results window otherwise. The magic square plays its out
    /// clip through PlayToDisable, and the circle effect stops if it exists.
    /// </summary>
    private void ShotFinish()
    {
        // 打ち上げ終了後、演出の終了を検知して色味を元に戻す
        int i = 0;
        int last = shotedList.Count -1;
        foreach (GachaPawnController pawn in shotedList)
        {
            if (i == last)
            {
                pawn.Hide(isSingle, delegate() {
                    if (isSingle)
                    {
                        ShowUnitGetCutInView(pawn.Uid, delegate() {
                            Back();
                        });
                    }
                    else
                    {
                        ShowUnitsResult();
                    }
                });
            }
            else
            {
                pawn.Hide(isSingle, null);
            }
            i++;
        }
        string notice = isNotice ? "_n" : string.Empty;
        msAnim.PlayToDisable("ms_" + msName[gachaId] + notice + "_out");
        if (circleEffect != null)
        {
            circleEffect.Stop();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Activates the results window, fills it with the draw's units and slides it in from (300, 0,
    /// 0) over 0.2 seconds. Only after that does it start opening pawns with the cut-in callbacks
    /// and Back.
    /// </summary>
    private void ShowUnitsResult()
    {
        gachaPawnWindowObj.SetActive(true);
        GachaRunResultModel result = MenuManager.Instance.GachaResult;
        gachaPawnWindow.Setup(result.units);
        gachaPawnWindowObj.GetComponent<CutinController>().StartCutin(new Vector3(300, 0, 0), 0.2f, delegate() {
            gachaPawnWindow.Show(ShowUnitGetCutInView, ShowedUnitGetCutInView, Back);
        });
    }

    private void ShowUnitGetCutInView(int uid, Action callback)
    {
        // The second argument is true for every gacha except NormalAndroid.
        unitGetCutInView.Play(uid, gachaId != GameUtility.GachaId.NormalAndroid, callback);
    }

    private void ShowedUnitGetCutInView()
    {
        // Called by the pawn window when a cut-in finishes, before it resumes opening pawns.
        unitGetCutInView.gameObject.SetActive(false);
    }

    /// <summary>
    /// whenEnd is cleared after the first call, so later calls do nothing.
    /// </summary>
    private void Back()
    {
        if (whenEnd != null)
        {
            whenEnd();
            whenEnd = null;
        }
    }
}
