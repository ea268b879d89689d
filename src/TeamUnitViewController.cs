/*
 * Opens the unit detail view for the unit in this slot when a long-press message arrives, provided
 * a model and delegate were set and no tutorial is running.
 */
using UnityEngine;

public class TeamUnitViewController : MonoBehaviour
{
    private UnitModel model;
    private UnitDetailViewDelegate unitDetailViewDelegate;

    public void SetUnitDetailViewDelegate(UnitModel _model, UnitDetailViewDelegate dele)
    {
        model = _model;
        unitDetailViewDelegate = dele;
    }



    public void RecievedCellLongMessage(GameObject obj)
    {
        if (unitDetailViewDelegate == null)
        {
            return;
        }

        if (model == null)
        {
            return;
        }
        
        if (GameManager.Instance.IsPlayTutorial)
        {
            return ;
        }

        unitDetailViewDelegate.Open(model, null);
    }
}
