/*
 * Shows the results of a multi-unit gacha as a grid of pawns and opens them one at a time. Setup
 * builds one ResultUnitController per model, four per row, and disables the button. Show starts
 * every pawn and opens the first once it has appeared. Each Open's completion either moves to the
 * next index and sets nextOpen, or, after the last pawn, enables the button. Update performs the
 * deferred Open only while no new-unit cut-in is open, so a cut-in pauses the sequence until its
 * callback clears isCutInOpend.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GachaPawnWindowController : MonoBehaviour
{
    private readonly string TAG = "GachaPawnWindowController";

    public GameObject pawnPrefab;
    public GameObject pawnRoot;

    public GameObject buttonObj;
    tk2dUIButton button;

    public GameObject getUnitEffectPrefab;
    private EffectController getUnitEffect;
    public GameObject getUnitEffectAnchor;

    ResultUnitController[] pawns;

    private Action whenEnd;
    private Action<int, Action> showCutIn;
    private Action showedCutIn;

    /// <summary>
    /// Set by a finished Open and consumed by Update to open the next pawn.
    /// </summary>
    private bool nextOpen = false;
    /// <summary>
    /// True from the moment a cut-in is requested until it reports back; it holds Update from
    /// opening further pawns.
    /// </summary>
    private bool isCutInOpend = false;
    /// <summary>
    /// Index of the pawn being opened; it stops at pawns.Length - 1.
    /// </summary>
    private int openCnt = 0;

    void Awake()
    {
        button = buttonObj.GetComponent<tk2dUIButton>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!isCutInOpend && nextOpen) {
            nextOpen = false;
            Open();
        }
    }

    public void Setup(AddUnitModel[] models)
    {
        UserModel user = UserManager.Instance.User;
        pawns = new ResultUnitController[models.Length];
        for (int i = 0; i < pawns.Length; ++i)
        {
            GameObject unitObj = GameObject.Instantiate(pawnPrefab) as GameObject;
            GameUtility.ChangeLayersRecursively(unitObj, "Overlay");
            unitObj.transform.parent = pawnRoot.transform;
            // Four columns, 110 apart, with rows 120 lower and one unit further forward in z. For
            // example, i = 5 gives column 1, row 1 and position (110, -120, -1).
            unitObj.transform.localPosition = new Vector3(110 * (i % 4), -120 * (i / 4), -1 * (i/4));
            ResultUnitController resultPawn = unitObj.GetComponent<ResultUnitController>();
            resultPawn.Build(user.GetUnit(models[i].muid), models[i].IsNew);
            pawns[i] = resultPawn;
        }
        // Kept disabled until the last pawn has opened.
        button.Disable = true;
    }

    public void Show(Action<int, Action> _showCutIn, Action _showedCutIn, Action _whenEnd)
    {
        whenEnd = _whenEnd;
        showCutIn = _showCutIn;
        showedCutIn = _showedCutIn;
        for (int i = 0; i < pawns.Length; ++i)
        {
            if (i == 0)
            {
                pawns[i].Show(delegate() {
                    Open();
                });
            }
            else
            {
                pawns[i].Show(null);
            }
        }
    }

    private void Open()
    {
        ResultUnitController ctrl = pawns[openCnt];
        if (ctrl.IsNew)
        {
            // Created once on the first new unit and reused, moved over each later new pawn and
            // played again.
            if (getUnitEffect == null)
            {
                GameObject effObj = GameObject.Instantiate(getUnitEffectPrefab) as GameObject;
                effObj.transform.parent = getUnitEffectAnchor.transform;
                GameUtility.ChangeLayersRecursively(effObj, "Overlay");
                getUnitEffect = effObj.GetComponent<EffectController>();
            }
            Vector3 pos = ctrl.gameObject.transform.localPosition;
            // The effect takes the pawn's x and y with z set to 0 within its own anchor.
            getUnitEffect.gameObject.transform.localPosition = new Vector3(pos.x, pos.y, 0);
            getUnitEffect.Play();
        }
        ctrl.Open(delegate() {
            if (openCnt == pawns.Length - 1)
            {
                button.Disable = false;
            }
            else
            {
                openCnt++;
                nextOpen = true;
            }
        }, delegate() {
            // The flag is set before the coroutine starts, so Update cannot open the next pawn
            // during the 0.3 second delay or the cut-in itself.
            isCutInOpend = true;
            StartCoroutine(StartShowNewUnitCutIn(ctrl, 0.3f));
        });
    }

    private IEnumerator StartShowNewUnitCutIn(ResultUnitController ctrl, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        // The cut-in receives the pawn's Uid. Its completion calls showedCutIn and then clears the
        // flag, letting the queued Open proceed.
        showCutIn(ctrl.Uid, delegate() {
            showedCutIn();
            isCutInOpend = false;
        });
    }

    /// <summary>
    /// whenEnd is cleared after use, so a repeated OK message calls it only once.
    /// </summary>
    private void OkMessage()
    {
        if (whenEnd != null)
        {
            whenEnd();
            whenEnd = null;
        }
    }
}
