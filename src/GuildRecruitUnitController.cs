/*
 * Shows one unit in a guild recruit list: its card, a name label and a rank label. Awake finds the
 * labels and the child card, so Build must run after it. Uid reads the model that Build stores.
 */
using UnityEngine;
using System;

public class GuildRecruitUnitController : MonoBehaviour
{
    private Action openFinish;
    private UnitModel model;
    public int Uid
    {
        get { return model.Uid; }
    }

    public GameObject nameLabelObj;
    tk2dTextMesh nameLabel;
    public GameObject rankLabelObj;
    tk2dTextMesh rankLabel;
    GuildUnitCardController card;

    void Awake()
    {
        nameLabel = nameLabelObj.GetComponent<tk2dTextMesh>();
        rankLabel = rankLabelObj.GetComponent<tk2dTextMesh>();
        card = gameObject.GetComponentInChildren<GuildUnitCardController>();
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void Build(UnitModel model,string name,string rank)
    {
        // The model is stored first so that Uid works once the card has been filled from the same
        // model.
        this.model = model;
        card.Build(model);
        SetName(name);
        SetRank(rank);
    }

    public void SetName(string name)
    {
        nameLabel.text = name;
        nameLabel.Commit();
    }
    public void SetRank(string rank)
    {
        rankLabel.text = rank;
        rankLabel.Commit();
    }

    public void Show()
    {
        card.Show(OpenCallBack);
    }

    /// <summary>
    /// Runs any pending finish action once, then clears it so a repeated callback does nothing.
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
