/*
 * Runs the purchase of a single retry product as a chain of callbacks, with each step shown
 * through DialogManager. StartRetryPurchase checks that purchases are possible and that the store
 * inventory is loaded. StartBuyPurchase then checks the product id and asks for the buyer's age
 * group. The chosen age drives fetching the server's purchase list, settling incomplete purchases,
 * and then the purchase itself. Failures end in a dialog whose button calls whenFailed, except
 * already-done or invalid-receipt errors, which lead to the title scene; whenSuccess runs after
 * the purchase-done dialog.
 */
using System;

public class PurchaseHelper {

	private static readonly string TAG = "PurchaseHelper";

	public static PurchaseHelper Build() {
		return new PurchaseHelper();
	}

	public void StartRetryPurchase(Action whenSuccess, Action whenFailed) {
		var purchaseMan = PurchaseManager.Instance;
		if(!purchaseMan.CanMakePurchases()) {
			DialogManager.Instance.ShowSimpleDialog(
				StringUtility.DIALOG_PURCHASE_CANT_MAKE_PURCHASE,
				StringUtility.YES, whenFailed, true);
			return;
		}
		// The inventory is loaded on demand, and in both outcomes the loading dialog is hidden
		// before the next dialog or step.
		if(!purchaseMan.HasInventoryInitialized()) {
			DialogManager.Instance.ShowLoadingDialog(StringUtility.DIALOG_PURCHASE_GET_LIST, true);
			purchaseMan.InitializeInventoryIfNeeded(() => {
				DialogManager.Instance.Hide(() => {
					StartBuyPurchase(whenSuccess, whenFailed);
				});
			}, (errorCode) => {
				DialogManager.Instance.Hide(() => {
					DialogManager.Instance.ShowSimpleDialog(
						StringUtility.DIALOG_PURCHASE_GET_LIST_FAILED,
						StringUtility.OK, whenFailed, true);
				});
			});
		}
		else {
			StartBuyPurchase(whenSuccess, whenFailed);
		}
	}

	private string GetRetryPurchaseId() {
		return GameUtility.RETRY_PRODUCT_ID;
	}

	private void StartBuyPurchase(Action whenSuccess, Action whenFailed) {
		var purchaseMan = PurchaseManager.Instance;
		var retry_purchase_id = GetRetryPurchaseId();
		// The id is checked against store data before any age prompt; RetryPurchase checks it
		// again against the server list.
		if(!purchaseMan.IsProductValid(retry_purchase_id)) {
			DialogManager.Instance.ShowSimpleDialog(
				StringUtility.DIALOG_RETRY_PURCHASE_INVALID_ID,
				StringUtility.OK, whenFailed, true);
			return;
		}
		// This is the shared continuation for all three age answers: fetch the list for that age,
		// check incomplete purchases, then buy. Each failure shows its own message and then calls
		// whenFailed.
		Action<GameUtility.AgeType> retry_purchase = (ageType) => {
			GetPurchaseList(ageType, (res) => {
				CheckIncompletePurchase(() => {
					RetryPurchase(res, whenSuccess, whenFailed);
				}, () => {
					DialogManager.Instance.ShowSimpleDialog(
						StringUtility.DIALOG_PURCHASE_CHECK_INCOMPLETE_FAILED,
						StringUtility.OK, whenFailed, true);
				});
			}, () => {
				DialogManager.Instance.ShowSimpleDialog(
					StringUtility.DIALOG_PURCHASE_GET_LIST_FAILED,
					StringUtility.OK, whenFailed, true);
			});
		};
		// Under16 and Under20 need an extra yes/no confirmation, where No calls whenFailed; Over20
		// continues straight away.
		DialogManager.Instance.ShowPurchaseDialog(() => {
			DialogManager.Instance.ShowYesNoDialog(
				StringUtility.PUCHASE_CONFIRM_TITLE, StringUtility.PUCHASE_CONFIRM_EXPLAIN,
				StringUtility.YES, StringUtility.NO, () => {
				retry_purchase(GameUtility.AgeType.Under16);
			}, whenFailed, true);
		}, () => {
			DialogManager.Instance.ShowYesNoDialog(
				StringUtility.PUCHASE_CONFIRM_TITLE, StringUtility.PUCHASE_CONFIRM_EXPLAIN,
				StringUtility.YES, StringUtility.NO, () => {
				retry_purchase(GameUtility.AgeType.Under20);
			}, whenFailed, true);
		}, () => {
			retry_purchase(GameUtility.AgeType.Over20);
		}, whenFailed, true);
	}

	/// <summary>
	/// Linear search by key; it returns null when no entry matches, and RetryPurchase reports that
	/// as an invalid id.
	/// </summary>
	private PurchaseModel FindProduct(PurchaseGetListResultModel lst, string id) {
		foreach(var p in lst.purchases) {
			if(p.key == id) {
				return p;
			}
		}
		return null;
	}

	private void RetryPurchase(PurchaseGetListResultModel result,
		Action whenSuccess, Action whenFailed
	) {
		var purchaseMan = PurchaseManager.Instance;
		var retry_purchase_id = GetRetryPurchaseId();
		var product = FindProduct(result, retry_purchase_id);
		if(product == null) {
			DialogManager.Instance.ShowSimpleDialog(
				StringUtility.DIALOG_RETRY_PURCHASE_INVALID_ID,
				StringUtility.YES, whenFailed, true);
			return;
		}
		if(!product.CanMakePurchase) {
			DialogManager.Instance.ShowSimpleDialog(
				StringUtility.DIALOG_PURCHASE_LIMIT_OVER,
				StringUtility.YES, whenFailed, true);
			return;
		}
		// The balance is taken before buying so that the done dialog shows the gain, res.mstone
		// minus this value.
		var current_mstone = UserManager.Instance.User.Mstone;
		Action<bool> attempt = null;
		// Declared first so that the lambda can call itself from the retry dialog; the first call
		// passes false and retries pass true.
		attempt = (isRetry) => {
			DialogManager.Instance.ShowLoadingDialog(StringUtility.DIALOG_PURCHASE_PROCESSING, true);
			purchaseMan.PurchaseMstone(retry_purchase_id, (res) => {
				DialogManager.Instance.Hide(() => {
					MenuManager.Instance.ShowPuchaseDoneDialog(
						res.mstone - current_mstone, res.HasBonus, whenSuccess);
				});
			}, (errorCode) => {
				DialogManager.Instance.Hide(() => {
					// These two codes can't be recovered from: request state is cleared, the only
					// way out is the title scene, and neither callback is called.
					if((errorCode == WWW_ERROR_CODE.PurchaseAlreadyDone) ||
						(errorCode == WWW_ERROR_CODE.PurchaseInvalidReceipt)) {
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(
							StringUtility.ERROR_FATAL_ERROR, StringUtility.YES,
							() => {
								SceneManager.Instance.GoToTitle();
							}, true);
					}
					else {
						DialogManager.Instance.ShowRetryDialog(
							StringUtility.ERROR_COMMUNICATION_TITLE,
							StringUtility.COMMUNICATION_RETRY, errorCode,
							() => attempt(true), true);
					}
				});
			}, (errorStr) => {
				// This string callback and the next one handle a purchase error and a
				// cancellation. Both clear WWWManager and end in whenFailed.
				DialogManager.Instance.Hide(() => {
					WWWManager.Instance.Clear();
					var message = string.Format(StringUtility.DIALOG_PURCHASE_ERROR_EXPLAIN, errorStr);
					DialogManager.Instance.ShowSimpleDialog(message, StringUtility.YES, whenFailed, true);
				});
			}, (errorStr) => {
				DialogManager.Instance.Hide(() => {
					WWWManager.Instance.Clear();
					var message = string.Format(StringUtility.DIALOG_PURCHASE_CANCELED, errorStr);
					DialogManager.Instance.ShowSimpleDialog(message, StringUtility.YES, whenFailed, true);
				});
			}, isRetry);
		};
		attempt(false);
	}

	private void CheckIncompletePurchase(Action whenEnd, Action whenFailed) {
		var purchaseMan = PurchaseManager.Instance;
		// When no incomplete purchase is recorded, this step is skipped and whenEnd runs at once.
		if(purchaseMan.HasIncompletePurchase) {
			var current_mstone = UserManager.Instance.User.Mstone;
			Action attempt = null;
			attempt = () => {
				DialogManager.Instance.ShowLoadingDialog(StringUtility.DIALOG_PURCHASE_CHECK_INCOMPLETE, true);
				purchaseMan.CheckIncompletePurchase((list) => {
					DialogManager.Instance.Hide(() => {
						if((list == null) || (list.Count == 0)) {
							if(whenEnd != null) {
								whenEnd();
							}
						}
						else {
							// Shows one done dialog per recovered purchase, taking entries from
							// the front of the list. Each gain is counted from the previous
							// entry's balance: starting at 10 with balances 15 and 25, the dialogs
							// show 5 and then 10.
							Action show_dialog = null;
							show_dialog = () => {
								var model = list[0];
								list.RemoveAt(0);
								MenuManager.Instance.ShowPuchaseDoneDialog(
									model.mstone - current_mstone, model.HasBonus, () => {
									if(0 < list.Count) {
										current_mstone = model.mstone;
										show_dialog();
									}
									else if(whenEnd != null) {
										whenEnd();
									}
								});
							};
							show_dialog();
						}
					});
				}, (errorCode) => {
					DialogManager.Instance.Hide(() => {
						if((errorCode == WWW_ERROR_CODE.PurchaseAlreadyDone) ||
							(errorCode == WWW_ERROR_CODE.PurchaseInvalidReceipt)) {
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(
								StringUtility.ERROR_FATAL_ERROR, StringUtility.YES,
								() => {
									SceneManager.Instance.GoToTitle();
								}, true);
						}
						else {
							// Retry repeats the whole check, and cancel calls whenFailed.
							DialogManager.Instance.ShowRetryDialog(
								StringUtility.ERROR_COMMUNICATION_TITLE,
								StringUtility.COMMUNICATION_RETRY, errorCode,
								attempt, whenFailed, true);
						}
					});
				}, (errorStr) => {
					DialogManager.Instance.Hide(() => {
						WWWManager.Instance.Clear();
						var message = string.Format(StringUtility.DIALOG_PURCHASE_ERROR_EXPLAIN, errorStr);
						DialogManager.Instance.ShowSimpleDialog(message, StringUtility.YES, () => {
							if(whenFailed != null) {
								whenFailed();
							}
						}, true);
					});
				});
			};
			attempt();
		}
		else {
			if(whenEnd != null) {
				whenEnd();
			}
		}
	}

	private void GetPurchaseList(GameUtility.AgeType ageType,
	                         Action<PurchaseGetListResultModel> whenEnd, Action whenFailed) {
		// Uses the same retry pattern as RetryPurchase, where the first request passes false and
		// retries pass true.
		Action<bool> attempt = null;
		attempt = (retry) => {
			DialogManager.Instance.ShowLoadingDialog(StringUtility.DIALOG_PURCHASE_GET_LIST, true);
			PurchaseManager.Instance.RequestPurchaseGetList(ageType, (res) => {
				DialogManager.Instance.Hide(() => {
					if(whenEnd != null) {
						whenEnd(res);
					}
				});
			}, (errorCode) => {
				DialogManager.Instance.Hide(() => {
					DialogManager.Instance.ShowRetryDialog(
						StringUtility.ERROR_COMMUNICATION_TITLE,
						StringUtility.COMMUNICATION_RETRY, errorCode,
						() => attempt(true), () => {
						if(whenFailed != null) {
							whenFailed();
						}
					}, true);
				});
			}, null, true, retry);
		};
		attempt(false);
	}
}
