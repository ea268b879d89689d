/*
 * Fills one shop list row from a PurchaseModel. Awake caches the text and cell components, and
 * Setup must run afterwards. Setup shows either the normal layout or the bonus layout. The bonus
 * layout shows either a monster cell or an item cell. Setup also marks the row disabled or enabled
 * from the model's status. A long press on the monster cell reports the unit's id through the
 * callback passed to Setup.
 */
using UnityEngine;

public class ShopListItemController : MonoBehaviour
{
	/// モンスター用情報
	public GameObject unitObj;
	UnitCellController unit;

	/// アイテム用情報
	public GameObject bonusItemObj;
	LoginBonusItemController bonusItem;

	/// ルート
	public GameObject normalItemRoot;
	public GameObject plusItemRoot;

	/// 通常:表示部品
	public GameObject normalNumObj;
	UIShadowTextController normalNum;
	public GameObject normalPriceObj;
	UIShadowTextController normalPrice;

	/// ボーナス:表示部品
	public GameObject plusNumObj;
	UIShadowTextController plusNum;
	public GameObject plusPriceObj;
	UIShadowTextController plusPrice;

	/// 在庫切れ:表示部品
	public GameObject disabledObj;

	/// 参照
	PurchaseModel model;
	System.Action<int> whenUnitDetail;

	public PurchaseModel purchaseModel
	{
		get { return model; }
	}

	public UnitMasterModel unitMasterModel
	{
		get { return unit.unitMasterModel; }
	}

	readonly string TAG = "ShopListItemController";

	public string numStringFormat = string.Empty; /// stoneに対するテキストフォーマット
	public string priceStringFormat = string.Empty; /// priceに対するテキストフォーマット

	/// 初期化しておく
	void Awake()
	{
		unit = unitObj.GetComponent<UnitCellController>();
		bonusItem = bonusItemObj.GetComponent<LoginBonusItemController>();

		normalNum = normalNumObj.GetComponent<UIShadowTextController>();
		normalPrice = normalPriceObj.GetComponent<UIShadowTextController>();

		plusNum = plusNumObj.GetComponent<UIShadowTextController>();
		plusPrice = plusPriceObj.GetComponent<UIShadowTextController>();
	}

	/// <summary>
	/// The row's model is _purchase, but the price text comes from _model. The callback is stored
	/// last and read only by RecievedCellLongMessage.
	/// </summary>
	public void Setup(
		PurchaseModel _model,
		PurchaseModel _purchase,
		Camera _camera,
		System.Action<int> _whenUnitDetail)
	{
		// model
		model = _purchase;

		// view
		var isBonus = model.HasBonus;

		// Exactly one of the two roots stays active, chosen by HasBonus.
		normalItemRoot.SetActive(!isBonus);
		plusItemRoot.SetActive(isBonus);

		if (isBonus)
		{
			plusNum.Text = string.Format(numStringFormat, model.mstone);
			plusPrice.Text = _model.PriceText;

			// モンスター
			var bonus = model.bonus;
			// A monster bonus hides the item object, and an item bonus hides the unit object. Any
			// other bonus kind only raises an assert.
			if (bonus.IsMonster)
			{
				bonusItemObj.SetActive(false);

				var masterModel = MasterManager.Instance.GetUnit(bonus.bId);
				unit.SetupMaster(masterModel);
				
				// カメラを上書きするしかない
				var ctrl_ = unitObj.GetComponent<UITouchCellController>();
				// The unit cell's touch handling is given the camera passed to Setup.
				ctrl_.viewCamera = _camera;

			}
			// アイテム
			else if (bonus.IsItem)
			{
				unitObj.SetActive(false);
				bonusItem.Setup(bonus.bId, bonus.prm);
			}
			else
			{
				GameUtility.Assert(false, TAG, "not implemented");
			}
		}
		else
		{
			normalNum.Text = string.Format(numStringFormat, model.mstone);
			normalPrice.Text = _model.PriceText;
		}

		// Status 0 disables the row and leaves disabledObj visible. Any other status hides that
		// overlay.
		if (model.status == 0)
		{
			var ctrl_ = gameObject.GetComponent<UIScrollCellController>();
			ctrl_.Disabled = true;
		}
		else
		{
			disabledObj.SetActive(false);
		}

		// callback
		whenUnitDetail = _whenUnitDetail;
	}

	// 詳細を見る
	void RecievedCellLongMessage(GameObject obj)
	{
		// ユニットを取得
		var ctrl = obj.GetComponent<UnitCellController>();
		// The long press is ignored unless the object has a unit cell with a master model and a
		// callback is set.
		if (ctrl == null)
		{
			return;
		}
		if (ctrl.unitMasterModel == null)
		{
			return;
		}

		// callback
		if (whenUnitDetail == null)
		{
			return;
		}
		whenUnitDetail(ctrl.unitMasterModel.id);
	}
}
