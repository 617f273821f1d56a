using System;

/// <summary>
/// Helpers shared by the magic stone shop and the market.
/// </summary>
public static class PurchaseUtility
{
	public static class ErrorCode
	{
		/// <summary>
		/// The server refused the purchase because its buying limit is reached. The store purchase
		/// is consumed all the same.
		/// </summary>
		public static bool IsPurchaseLimitOver(WWW_ERROR_CODE errorCode)
		{
			return errorCode == WWW_ERROR_CODE.PackagePurchaseLimitOver;
		}
	}

	/// <summary>
	/// Tells the player that a purchase left unfinished has now been completed. mstone is the
	/// number of magic stones it credited; packages go to the mail box instead.
	/// </summary>
	public static void ShowCompletionDialog(int mstone, PurchaseMstoneResultModel resultModel, Action whenEnd)
	{
		string message = StringUtility.DIALOG_PURCHASE_COMPLETION_EXPLAIN;
		if (0 < mstone)
		{
			message = string.Format(StringUtility.DIALOG_PURCHASE_DONE_EXPLAIN, mstone) + "\n" + message;
		}
		Action next = () =>
		{
			if (resultModel != null && resultModel.IsPromoPointsMailReceived)
			{
				DialogManager.Instance.ShowSimpleDialog(StringUtility.Mail.PromoPointReward, StringUtility.OK, whenEnd, true);
			}
			else if (whenEnd != null)
			{
				whenEnd();
			}
		};
		DialogManager.Instance.ShowOkDialog(StringUtility.DIALOG_PURCHASE_COMPLETION_TITLE, message, StringUtility.YES, next, true);
	}
}
