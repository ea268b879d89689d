/*
 * Reveals one result unit in two steps. Show brings a pawn in. Open sends it out, then plays the
 * card reveal and reports when the card has finished. Build fills the card and the pawn from the
 * model and must come first. Uid and IsNew then read what it stored.
 */
using UnityEngine;
using System;

public class ResultUnitController : MonoBehaviour
{
    private Action openFinish;
    private UnitModel model;
    public int Uid
    {
        get { return model.Uid; }
    }

    private bool isNew;
    public bool IsNew
    {
        get { return isNew; }
    }

    protected string pawnPath = "Prefabs/Game/Result/"; 

    ResultUnitCardController card;
    ResultPawnController pawn;

    GameObject pawnObject;
    AnimationController pawnAnim;

    void Awake()
    {
        card = gameObject.GetComponentInChildren<ResultUnitCardController>();
        pawn = gameObject.GetComponentInChildren<ResultPawnController>();
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Build(UnitModel model,bool _new)
    {
        this.model = model;
        isNew = _new;
        card.Build(model);
        // The pawn is set up from the unit's rarity rank only.
        pawn.Build(model.RarityRank);
    }

    /// <summary>
    /// The pawn's In completion calls m at most once. Clearing the captured m makes a repeated
    /// completion do nothing.
    /// </summary>
    public void Show(System.Action m)
    {
        pawn.In(
            delegate()
            {
                if(m != null)
                {
                    m();
                    m = null;
                }
            }
        );
        
    }

    /// <summary>
    /// Once the pawn is out, the cut-in action fires first, only for new units and at most once.
    /// Then the card reveal starts, and opend runs when it finishes.
    /// </summary>
    public void Open(Action opend,Action whenCutInStart)
    {
        openFinish = opend;
        pawn.Out(
            delegate()
            {
                if(isNew)
                {
                    if (whenCutInStart != null)
                    {
                        whenCutInStart();
                        whenCutInStart = null;
                    }
                }
                card.Show(OpenCallBack);
            }
        );
        
    }

    /// <summary>
    /// Runs the open action once and clears it, so a repeated card callback does nothing.
    /// </summary>
    private void OpenCallBack()
    {
        if (openFinish != null)
        {
            openFinish();
            openFinish = null;
        }
    }
}
