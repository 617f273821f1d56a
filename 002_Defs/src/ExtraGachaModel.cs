/*
 * Adds pay and limit settings and play counters to an event gacha. A limit of 3 makes IsDailyLimit
 * true, 2 makes IsTotalLimit true, and any other value leaves HasLimit false.
 */
using System;

/// <summary>
/// ユーザー情報に含まれるスペシャルガチャモデル
/// </summary>
[Serializable]
public sealed class ExtraGachaModel : EventGachaModel
{
	public int pay;
	public int limit;
	public int cnt;
	public int playCnt;
	public int doneCnt;

	public GachaPayType PayType { get { return (GachaPayType)this.pay; } }
	public GachaLimitType LimitType { get { return (GachaLimitType)this.limit; } }
	public bool IsDailyLimit { get { return (3 == this.limit); } }
	public bool IsTotalLimit { get { return (2 == this.limit); } }
	public bool HasLimit { get { return (this.IsDailyLimit || this.IsTotalLimit); } }
}
