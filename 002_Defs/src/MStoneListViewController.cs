/*
 * Shows a scrollable list of purchasable items, lets the player buy one, and finishes purchases
 * left incomplete before either happens. SetUp must run first: it locks scrolling and runs the
 * incomplete-purchase check, which may hand over to ResumeIncompletePurchase. RefreshList then
 * fetches the list, CreateList builds cells for valid products, and the slide animation reveals
 * them. A tapped cell reaches RecievedCellMessage, which checks again, buys the item, shows the
 * result and reloads the list through SuccessAction. Enable, the scroll lock and the animation
 * callback gate taps, while successCallback and errorCallback, cleared by Dispose, report outcomes
 * to the owner.
 */
using UnityEngine;
using System;

public class MStoneListViewController : MonoBehaviour {
	private static readonly string TAG = "MStoneListViewController";

	private UIScrollViewController mScrollController;
	private UISlideAnimController mSlideAnimController;
	/// <summary>
	/// Checked by RecievedCellMessage, so taps are ignored while this view is open.
	/// </summary>
	private UnitDetailViewDelegate unitDetailView;
	
	private GameUtility.AgeType ageType;
	/// <summary>
	/// False until a list has been built and its show animation has finished; RecievedCellMessage
	/// ignores taps while it is false.
	/// </summary>
	private bool enable;
	private Action successCallback;
	private Action errorCallback;
	/// <summary>
	/// Supplied by the owner; IsAnimation treats null as not animating.
	/// </summary>
	private Func<bool> animPlaying;
	/// <summary>
	/// Filled by CreateShopListItem on its first call, so later cells reuse the loaded prefab.
	/// </summary>
	private GameObject itemPfb;
	
	public bool Enable{
		get{
			return enable;
		}
		set {
			enable = value;
		}
	}
	
	///////////////////////////////////////////////
	// native methods
	///////////////////////////////////////////////
	private void Awake() {
		// The scroll controller may sit on a child, but the slide controller must be on this
		// object; Top, Bottom, SetUp and Dispose use them without null checks.
		mScrollController = GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponent<UISlideAnimController>();
	}
	
	// Use this for initialization
	private void Start () {
	}
	
	// Update is called once per frame
	private void Update () {
	}

	public void Top(bool page) {
		mScrollController.Top (page, true);
	}
	public void Bottom(bool page) {
		mScrollController.Bottom (page, true);
	}
	
	///////////////////////////////////////////////
	//public methods
	///////////////////////////////////////////////
	public void SetUp(
		GameUtility.AgeType _ageType, 
		Action setUpSuccess, 
		Action setUpError,
		Action success,
		Action error,
		Func<bool> _animPlaying) {
		// The unit detail view exists only in the menu scene; elsewhere it stays null
		// and BackMessage lets the back key through.
		if(SceneManager.Instance.Scene == SceneName.Menu) {
			unitDetailView = new UnitDetailViewDelegate (gameObject.transform);
		}
		
		ageType = _ageType;
		
		successCallback = success;
		errorCallback = error;
		animPlaying = _animPlaying;

		// Scrolling stays locked until both the incomplete-purchase check and the list load
		// succeed. OffLock is reached only on success, so after setUpError the view remains
		// locked.
		Enable = false;
		mScrollController.OnLock ();
		CheckIncompletePurchase (
			() => {
				RefreshList(
					() => {
						mScrollController.OffLock();
						if(setUpSuccess != null) {
							setUpSuccess();
						}
						// An empty list still counts as set-up success; the owner learns of it
						// through errorCallback once the no-items dialog is closed.
						if(mScrollController.CellArray.Count == 0) {
							DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_PURCHASE_NO_ITEMS, StringUtility.YES, () => {
								if (errorCallback != null) {
									errorCallback();
								}
							}, true);
						}
					},
					() => {
						if(setUpError != null) {
							setUpError();
						}
					},
					false
					);
			},
			() => {
				if (setUpError != null) {
					setUpError();
				}
			}
		);
	}
	
	/// <summary>
	/// The callbacks are cleared first, so a purchase or refresh that finishes later reports to
	/// nobody. The lock stays on until the hide animation calls back.
	/// </summary>
	public void Dispose(Action whenEnd, bool animated) {
		successCallback = null;
		errorCallback = null;
		animPlaying = null;
		mScrollController.Stop();
		mScrollController.OnLock();
		
		if(unitDetailView != null) {
			unitDetailView.Close();
			unitDetailView = null;
		}
		
		// Passes the current top visible index, whereas every other Hide call in this class passes
		// 0.
		mSlideAnimController.Hide (
			mScrollController.GetShowTopIndex(),
			animated,
			() => {
				mScrollController.OffLock();
				if (whenEnd != null) {
					whenEnd ();
				}
			}
		);
	}
	
	/// <summary>
	/// Without a detail view the result is true. With one, an open dialog gives false; otherwise
	/// the detail view's own answer is returned.
	/// </summary>
	public bool BackMessage() {
		if(unitDetailView == null) {
			return true;
		} else if(DialogManager.Instance.IsShowDialog) {
			return false;
		} else {
			return unitDetailView.BackMessage();
		}
	}
	
	private bool IsAnimation() {
		if(animPlaying == null) {
			return false;
		} else {
			return animPlaying();
		}
	}
	
	/// <summary>
	/// Rebuilds the cells from scratch: Initialize(true) runs first, and only purchases whose key
	/// the manager accepts get a cell. The new cells are then handed to the slide controller and
	/// hidden without animation, so RefreshList can slide them in. Example: 5 purchases with 2
	/// invalid keys give 3 cells.
	/// </summary>
	private void CreateList(PurchaseGetListResultModel result) {
		mScrollController.Initialize(true);

		// 有効な商品のみリストに登録する.
		var purchaseMan = PurchaseManager.Instance;
		foreach(var purchase in result.purchases) {
			if( !purchaseMan.IsValidProduct(purchase.key) ) {
				continue;
			}
			var obj = CreateShopListItem();
			var itemCtrl = obj.GetComponent<ShopListItemController>();
			itemCtrl.Setup(purchase, mScrollController.ListCamera);
			var cellCtrl = obj.GetComponent<UIScrollCellController>();
			AddList(cellCtrl);
		}
		mSlideAnimController.SetCell (mScrollController.CellArray);
		mSlideAnimController.Hide (0, false, null);
	}
	
	private void AddList(UIScrollCellController cell) {
		cell.transform.parent = gameObject.transform;
		cell.targetObject = gameObject;
		
		mScrollController.AddCell(cell);
	}
	
	/// <summary>
	/// Shows a loading dialog, then asks the manager. With nothing pending, it hides the dialog and
	/// calls whenEnd. With something pending, it hands over to ResumeIncompletePurchase, which
	/// hides the dialog itself. Both error callbacks hide the dialog and call whenFailed.
	/// </summary>
	private void CheckIncompletePurchase(Action whenEnd, Action whenFailed) {
		var purchaseMan = PurchaseManager.Instance;
		DialogManager.Instance.ShowLoadingDialog(StringUtility.DIALOG_PURCHASE_CHECK_INCOMPLETE, false, false, false);
		purchaseMan.CheckIncompletePurchase(() => {
			if(purchaseMan.HasIncompletePurchase) {
				ResumeIncompletePurchase(whenEnd, whenFailed);
			} else {
				DialogManager.Instance.Hide(() => {
					if(whenEnd != null) {
						whenEnd();
					}
				});
			}
		}, (WWW_ERROR_CODE errorCode) => {
			DialogManager.Instance.Hide(whenFailed);
		}, (string errorMsg) => {
			DialogManager.Instance.Hide(whenFailed);
		});
	}
	
	private void ResumeIncompletePurchase(Action whenEnd, Action whenFailed) {
		var purchaseMan = PurchaseManager.Instance;
		// The balance before resuming, used as the base for the first completion dialog.
		var current_mstone = UserManager.Instance.User.Mstone;
		
		// Declared before assignment so the lambda can call itself for retries.
		Action attempt = null;
		attempt = () => {
			DialogManager.Instance.ShowLoadingDialog(StringUtility.DIALOG_PURCHASE_CHECK_INCOMPLETE, false, false, false);
			purchaseMan.ResumeIncompletePurchase((list) => {
				DialogManager.Instance.Hide(() => {
					if(list == null || list.Count == 0) {
						if(whenEnd != null) {
							whenEnd();
						}
					} else {
						// Walks the resumed list front to back, one dialog at a time, removing
						// each entry as it goes. Each dialog shows the rise since the previous
						// model, whose total then becomes the base. Example: a balance of 100 and
						// models with 150 and 180 show 50, then 30, then call whenEnd.
						Action show_dialog = null;
						show_dialog = () => {
							var model = list[0];
							PurchaseUtility.ShowCompletionDialog(model.mstone - current_mstone, model, () => {
								if(0 < list.Count - 1) {
									current_mstone = model.mstone;
									list.RemoveAt(0);
									show_dialog();
								} else {
									if(whenEnd != null) {
										whenEnd();
									}
								}
							});
						};
						show_dialog();
					}
				});
			}, (errorCode) => {
				DialogManager.Instance.Hide(() => {
					// These two codes retry while the manager still reports an incomplete
					// purchase; otherwise the flow continues as if it were done.
					if(errorCode == WWW_ERROR_CODE.PurchaseAlreadyDone || errorCode == WWW_ERROR_CODE.PurchasePointInvalidState) {
						if(purchaseMan.HasIncompletePurchase) {
							attempt();
						} else if(whenEnd != null) {
							whenEnd();
						}
					} else if(errorCode == WWW_ERROR_CODE.PurchaseInvalidReceipt) {
						// An invalid receipt here, like a purchase limit over below, returns the
						// player to the title instead of continuing.
						DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, ()=>{
							SceneManager.Instance.GoToTitle();
						}, true, true);
					} else if (NetworkUtility.IsPointRewardError(errorCode)) {
						// The dialog shows the numeric error code, and the flow then continues
						// through whenEnd.
						DialogManager.Instance.ShowDialog(StringUtility.ERROR_PURCHASE_INVALID_CHECK_CAPTION,
						                                  string.Format(StringUtility.ERROR_PURCHASE_INVALID_CHECK, (int)errorCode),
						                                  StringUtility.OK, () => {
							if(whenEnd != null) {
								whenEnd();
							}
						});
					} else if(PurchaseUtility.ErrorCode.IsPurchaseLimitOver(errorCode)) {
						DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_PURCHASE_LIMIT_OVER, StringUtility.YES, ()=>{
							SceneManager.Instance.GoToTitle();
						}, true, true);
					} else {
						// Any other error offers a retry, which reruns attempt, or a cancel, which
						// calls whenFailed.
						DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY,
						                                       errorCode, () => {
							attempt();
						}, () => {
							if(whenFailed != null) {
								whenFailed();
							}
						});
					}
				});
			});
		};
		attempt();
	}
	
	/// <summary>
	/// Hides any open dialog before requesting. The retry flag is false on the first call and true
	/// on each retry, and the third callback shows the loading dialog. On success the dialog is
	/// hidden, the cells are rebuilt and slid in from index 0, and only then does Enable become
	/// true and whenEnd run. On error a retry dialog either reruns attempt or calls whenFailed.
	/// </summary>
	private void RefreshList(Action whenEnd, Action whenFailed, bool ignoreCache) {
		Action<bool> attempt = null;
		attempt = (retry) => {
			PurchaseManager.Instance.RequestPurchaseGetList(
				ageType,
				(PurchaseGetListResultModel res) => {
					DialogManager.Instance.Hide(() => {
						CreateList(res);
						mSlideAnimController.Show(0, true, () => {
							Enable = true;
							if(whenEnd != null) {
								whenEnd();
							}
						});
					});
				},
				(WWW_ERROR_CODE errorCode) => {
					DialogManager.Instance.Hide(() => {
						DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY,
						                                       errorCode, () => {
							attempt(true);
						}, whenFailed);
					});
				}, 
				() => {
					DialogManager.Instance.ShowLoadingDialog(StringUtility.DIALOG_PURCHASE_GET_LIST, false, false, false);
				},
				ignoreCache,
				retry
				);
		};
		DialogManager.Instance.Hide(() => {
			attempt(false);
		});
	}

	/// <summary>
	/// Ignores taps before the list is enabled, while the owner reports an animation, and while the
	/// detail view is open. The device must also allow purchases.
	/// </summary>
	private void RecievedCellMessage(GameObject obj) {
		if(!Enable) {
			return;
		}
		if(IsAnimation()){
			return;
		}
		if(unitDetailView != null && unitDetailView.isOpen) {
			return;
		}
		var ctrl = obj.GetComponent<ShopListItemController>();
		var purchaseMan = PurchaseManager.Instance;
		if(!purchaseMan.CanMakePurchases()) {
			DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_PURCHASE_CANT_MAKE_PURCHASE, StringUtility.YES, null, true);
			return;
		}
		// Read only after the incomplete-purchase check completes. Example: 300 here and
		// res.mstone of 420 make the done dialog show 120.
		var current_mstone = 0;
		Action<bool> attempt = null;
		attempt = (isRetry) => {
			// A bonus item whose end time is not after the server's current time is not bought.
			// Instead the list slides out and reloads with the cache ignored.
			if(ctrl.purchaseModel.HasBonus && ctrl.purchaseModel.EndAt.Ticks <= WWWManager.Instance.Now.Ticks) {
				//もしそれまでボーナス商品だったものがサーバから手動でも変更されていたら間違って有償石を買うことがないように13-258を出す
				DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_PURCHASE_LIST_EXPIRED, StringUtility.YES, () => {
					mScrollController.OnLock();
					mSlideAnimController.Hide(0, true, () => {
						RefreshList(
							() => {
								// If the reloaded list is empty, the view stays locked and
								// errorCallback runs after the dialog.
								if(mScrollController.CellArray.Count == 0) {
									DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_PURCHASE_NO_ITEMS, StringUtility.YES, () => {
										if (errorCallback != null) {
											errorCallback();
										}
									}, true);
								} else {
									mScrollController.OffLock();
								}
							},
							() => {
								if (errorCallback != null) {
									errorCallback();
								}
							},
							true);
					});
				}, true);
				return;
			}
			DialogManager.Instance.ShowLoadingDialog(StringUtility.DIALOG_PURCHASE_PROCESSING, false, false, false);
			// On success the payment is sent, the done dialog is shown, and the list slides out
			// under lock before SuccessAction reloads it.
			purchaseMan.PurchaseMstone (ctrl.purchaseModel.key, (res) => {
				Partytrack.sendPayment(ctrl.purchaseModel.name + "_a", 1, "JPY", (double)ctrl.purchaseModel.price);
				DialogManager.Instance.Hide(() => {
					ShowPuchaseDoneDialog(res.mstone - current_mstone, res, () => {
						mScrollController.OnLock();
						mSlideAnimController.Hide(0, true, () => {
							SuccessAction(res.HasBonus, res.IsPromoPointsMailReceived);
						});
					});
				});
			}, (errorCode) => {
				DialogManager.Instance.Hide(() => {
					// These three codes, and a purchase limit over, return to the title. Other
					// codes offer a retry that reruns attempt.
					if(errorCode == WWW_ERROR_CODE.PurchaseAlreadyDone || errorCode == WWW_ERROR_CODE.PurchaseInvalidReceipt
					   || errorCode == WWW_ERROR_CODE.PurchaseAlreadyExpiredItem) {
						DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, ()=>{
							SceneManager.Instance.GoToTitle();
						}, true, true);
					} else if (PurchaseUtility.ErrorCode.IsPurchaseLimitOver(errorCode)) {
						DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_PURCHASE_LIMIT_OVER, StringUtility.YES, ()=>{
							SceneManager.Instance.GoToTitle();
						}, true, true);
					} else {
						DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY,
						                                       errorCode, () => {
							attempt(true);
						});
					}
				});
			}, (errorStr) => {
				// This callback and the next both format the error text into a message and end
				// there, with no retry and no lock.
				DialogManager.Instance.Hide(() => {
					var message = string.Format(StringUtility.DIALOG_PURCHASE_ERROR_EXPLAIN, errorStr);
					DialogManager.Instance.ShowSimpleDialog(message, StringUtility.YES, null, true);
				});
			}, (errorStr) => {
				DialogManager.Instance.Hide(() => {
					var message = string.Format(StringUtility.DIALOG_PURCHASE_CANCELED, errorStr);
					DialogManager.Instance.ShowSimpleDialog(message, StringUtility.YES, null, true);
				});
			}, isRetry);
		};
		CheckIncompletePurchase (
			() => {
				current_mstone = UserManager.Instance.User.Mstone;
				attempt(false);
			},
			() => {
				// If the check fails, no purchase is attempted.
				DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_PURCHASE_FAILED, StringUtility.YES, null, true);
			}
		);
	}
	
	/// <summary>
	/// An increase of 0 or less skips the done dialog. The promo-points dialog is shown only on
	/// that path, and only if the result says mail was received; otherwise whenEnd runs. A positive
	/// increase shows only the done dialog, which then calls whenEnd.
	/// </summary>
	private void ShowPuchaseDoneDialog(int mstone, PurchaseMstoneResultModel resultModel, Action whenEnd) {
		Action show_dialog = () => {
			if (resultModel.IsPromoPointsMailReceived) {
				DialogManager.Instance.ShowSimpleDialog(StringUtility.Mail.PromoPointReward, StringUtility.OK, whenEnd, true);
			} else if (whenEnd != null) {
				whenEnd ();
			}
		};
		if(mstone < 1) {
			show_dialog();
		} else {
			var message = string.Format(StringUtility.DIALOG_PURCHASE_DONE_EXPLAIN, mstone);
			//ボーナス石は特別なケースで例外メッセージ
			if(resultModel.HasBonus && !resultModel.HasBonusStone) {
				message += "\n" + StringUtility.DIALOG_PURCHASE_BONUS_RECEIVED;
			}
			DialogManager.Instance.ShowOkDialog(StringUtility.DIALOG_PURCHASE_DONE_TITLE, message, StringUtility.YES, whenEnd, true);
		}
	}
	
	private void SuccessAction(bool hadBonus, bool hadPointExchange) {
		// A bonus or point exchange changes user data elsewhere, so cached data is cleared, or
		// reloaded in the menu scene, before the list is refreshed.
		if(SceneManager.Instance.Scene != SceneName.Menu) {
			if(hadBonus || hadPointExchange) {
				MenuManager.Instance.ClearWWWRequestRTDataCache();
			}
			RefreshOnSuccessAction();
		} else {
			MenuManager.Instance.CheckRTDataNoMp(() => {
				RefreshOnSuccessAction();
			}, true, hadBonus || hadPointExchange);
		}
	}
	
	/// <summary>
	/// Reloads with the cache ignored. An empty list keeps the view locked and ends in
	/// errorCallback; otherwise the view unlocks and successCallback runs. A failed reload also
	/// goes to errorCallback.
	/// </summary>
	private void RefreshOnSuccessAction() {
		RefreshList(
			() => {
				if(mScrollController.CellArray.Count == 0) {
					DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_PURCHASE_NO_ITEMS, StringUtility.YES, () => {
						if (errorCallback != null) {
							errorCallback();
						}
					}, true);
				} else {
					mScrollController.OffLock();
					if(successCallback != null) {
						successCallback();
					}
				}
			},
			() => {
				if(errorCallback != null) {
					errorCallback();
				}
			},
			true);
	}
	
	/// <summary>
	/// Does nothing outside the menu scene or before SetUp has created the detail view.
	/// </summary>
	public void OpenUnitDetail(UnitModel bonusUnit) {
		if(SceneManager.Instance.Scene != SceneName.Menu || unitDetailView == null) {
			return;
		}

		unitDetailView.OpenWithoutOwendCount(bonusUnit, null, true);
	}
	
	/// <summary>
	/// Loads the prefab once and creates a fresh instance on every call.
	/// </summary>
	private GameObject CreateShopListItem() {
		if (itemPfb == null) {
			itemPfb = Resources.Load("Prefabs/Common/ShopListItem") as GameObject;
		}
		var item = Instantiate(itemPfb) as GameObject;
		return item;
	}
}
