/*
 * Its explanation text is a fixed string, set in Start after the base start-up.
 */
using UnityEngine;

public class PurchaseDialogController : UIDialogViewController {
	public GameObject explainLabelObj;
	private tk2dTextMesh explainLabel;

	void OnDisable()
	{
	}

	void OnEnable()
	{
	}

	void OnDestroy()
	{
	}

	void Awake()
	{
		explainLabel = explainLabelObj.GetComponent<tk2dTextMesh>();
	}

	protected override void Start()
	{
		base.Start();
		explainLabel.text = StringUtility.PUCHASE_EXPLAIN;
		explainLabel.Commit();
	}
}
