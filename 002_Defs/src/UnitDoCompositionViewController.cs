/*
 * Base screen for unit composition. Each Show method opens a confirmation dialog for a base unit,
 * its materials (units or jewels) and badges. On confirm it builds CompositeRequestParams, stores
 * them and the base unit's current model on MenuManager, stops the asset helper, and sends the
 * request behind a loading dialog. On success it loads the base unit's asset bundle and then calls
 * whenSuccess. A CompositeFailed error clears WWWManager and sends the player to the title after a
 * fatal dialog. Other errors offer a retry that resends the same params, and declining the retry
 * is also fatal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

public abstract class UnitDoCompositionViewController : UIViewController {

	private AssetBundleHelper assetHelper;

	/// <summary>
	/// Created on this gameObject the first time it is read, then reused by both composition paths
	/// and the bundle load.
	/// </summary>
	protected AssetBundleHelper AssetHelper {
		get {
			if(assetHelper == null) {
				assetHelper = AssetBundleHelper.Create(gameObject);
			}
			return assetHelper;
		}
	}


    /// <summary>
    /// Materials go out as their Uids and badges as their ids, in list order. Three material units
    /// give a materialUids array of length 3.
    /// </summary>
    public void ShowDoDialog(UnitModel baseUnitModel, IList<UnitModel> mats, int soulSlotOpenUnitCount, IList<BadgeModel> badges, Action whenSuccess){
	    DialogManager.Instance.ShowUnitCompositionDialog(StringUtility.UNIT_COMPOSITION_DIALOG_TITLE, StringUtility.UNIT_COMPOSITION_DIALOG_EXPLAIN1, StringUtility.UNIT_COMPOSITION_DIALOG_YES, baseUnitModel, mats, soulSlotOpenUnitCount, badges, delegate(){
		    var requestParams = new CompositeRequestParams();
		    requestParams.baseUid = baseUnitModel.Uid;
		    requestParams.materialUids = new int[mats.Count];
		    for(var i = 0; i < mats.Count; i++) {
			    requestParams.materialUids[i] = mats[i].Uid;
		    }
		    requestParams.badgeIds = new int[badges.Count];
		    for(var i = 0; i < badges.Count; i++) {
			    requestParams.badgeIds [i] = badges [i].id;
		    }
		    MenuManager.Instance.CompositeRequest = requestParams;
		    // Read from UserManager before the request is sent, so MenuManager keeps the base
		    // unit's model from before the composition.
		    MenuManager.Instance.CompositePrevUnitModel = UserManager.Instance.User.GetUnit(baseUnitModel.Uid);
		    AssetHelper.Stop();
		    // Declared as null first so the delegate can call itself from the retry button.
		    Action<bool> attempt = null;
		    attempt = delegate(bool retry){
			    DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
			    // The loading dialog stays open on success. LoadUnitAssetBundle hides it once the
			    // bundle load has finished.
			    MenuManager.Instance.RequestComposite(requestParams, delegate(CompositeResultModel res){
				    LoadUnitAssetBundle(baseUnitModel.Uid, whenSuccess);
			    }, delegate(WWW_ERROR_CODE errorCode){
				    DialogManager.Instance.Hide(delegate(){
					    // This error gets no retry, only the fatal dialog and a return to the
					    // title.
					    if (errorCode == WWW_ERROR_CODE.CompositeFailed) {
						    WWWManager.Instance.Clear();
						    DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, delegate(){
							    SceneManager.Instance.GoToTitle();
						    }, true, true);
					    }
					    else {
						    DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate(){
							    attempt(true);
						    }, delegate(){
							    WWWManager.Instance.Clear();
							    DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, delegate(){
								    SceneManager.Instance.GoToTitle();
							    }, true, true);
						    }, true);
					    }
				    });
			    }, retry);
		    };
		    // The first send passes retry as false; only sends made from the retry dialog pass
		    // true.
		    attempt(false);
	    }, true);
    }
    public void ShowDoByJewelsDialog(UnitModel baseUnitModel, IList<JewelModel> mats, int soulSlotOpenUnitCount, IList<BadgeModel> badges, Action whenSuccess){
	    DialogManager.Instance.ShowUnitCompositionByJewelDialog(StringUtility.UNIT_COMPOSITION_DIALOG_TITLE, StringUtility.Dialogs.UnitConfirmDialog.JewelCompositionConfirmBody, StringUtility.UNIT_COMPOSITION_DIALOG_YES, baseUnitModel, mats, soulSlotOpenUnitCount, badges, delegate(){
		    var requestParams = new CompositeRequestParams();
		    requestParams.baseUid = baseUnitModel.Uid;
		    requestParams.materialJewels = new CompositeJewelModel[mats.Count];
		    for(var i = 0; i < mats.Count; i++) {
			    // Each jewel is paired with the count of that jewel id that the user holds right
			    // now.
			    requestParams.materialJewels[i] = CompositeJewelModel.Create(mats[i], UserManager.Instance.User.GetJewelCount(mats[i].id));
		    }
		    requestParams.badgeIds = new int[badges.Count];
		    for(var i = 0; i < badges.Count; i++) {
			    requestParams.badgeIds [i] = badges [i].id;
		    }
		    MenuManager.Instance.CompositeRequest = requestParams;
		    MenuManager.Instance.CompositePrevUnitModel = UserManager.Instance.User.GetUnit(baseUnitModel.Uid);
		    AssetHelper.Stop();
		    Action<bool> attempt = null;
		    attempt = delegate(bool retry){
			    DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
			    MenuManager.Instance.RequestComposite(requestParams, delegate(CompositeResultModel res){
				    LoadUnitAssetBundle(baseUnitModel.Uid, whenSuccess);
			    }, delegate(WWW_ERROR_CODE errorCode){
				    DialogManager.Instance.Hide(delegate(){
					    if (errorCode == WWW_ERROR_CODE.CompositeFailed) {
						    WWWManager.Instance.Clear();
						    DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, delegate(){
							    SceneManager.Instance.GoToTitle();
						    }, true, true);
					    }
					    else {
						    DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate(){
							    attempt(true);
						    }, delegate(){
							    WWWManager.Instance.Clear();
							    DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, delegate(){
								    SceneManager.Instance.GoToTitle();
							    }, true, true);
						    }, true);
					    }
				    });
			    }, retry);
		    };
		    attempt(false);
	    }, true);
    }
	/// <summary>
	/// Looks up the unit by uid only to get its Id, then loads the bundle for that single unit. The
	/// dialog is hidden before the result is handled: on success whenEnd runs if it is not null,
	/// and on failure the retry dialog calls this method again with the same uid and callback.
	/// </summary>
	private void LoadUnitAssetBundle(int baseUid, Action whenEnd) {
		var unit = UserManager.Instance.User.GetUnit(baseUid);
		var unitIdList = new List<int>();
		unitIdList.Add(unit.Id);

		AssetHelper.LoadUnitAssetBundleComplite(unitIdList, delegate(WWW_RESULT rCode, WWW_ERROR_CODE errorCode) {
            DialogManager.Instance.Hide(delegate () {
                if (rCode == WWW_RESULT.SUCCESS) {
                    if (whenEnd != null) {
                        whenEnd();
                    }
                }
                else {
                    DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate () {
                        LoadUnitAssetBundle(baseUid, whenEnd);
                    }, false);
                }
            });
        });
	}
}
