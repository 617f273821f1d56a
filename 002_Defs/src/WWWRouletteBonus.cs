/*
 * Carries a roulette login bonus. RouletteBonusModel counts the reward slots whose probability is
 * positive in its current and next lists, and turns the 1-based prizeNo into a 0-based index. It
 * also picks a random other active slot once and caches it. RouletteBonusContentModel reads
 * rewards by index and gives defaults for indexes outside the first three entries.
 */
using System.Collections.Generic;

public class WWWRouletteBonusModel : WWWModel
{
	public RouletteBonusModel loginBonus;
}



public class RouletteBonusModel
{
	public int  prizeNo;
	public int  intruderBonus;
	public RouletteBonusContentModel currentList;
	public RouletteBonusContentModel nextList;

	int beforeIntruderBonusPrizeIndex = -1;
	
	/// <summary>
	/// Only the first three slots are checked, and Prob returns 0 for a missing entry, so a shorter
	/// rewards array counts as fewer active slots.
	/// </summary>
	public int GetActiveNum()
	{
		int activeCount = 0;

		for ( int prizeIndex = 0; prizeIndex < 3; prizeIndex++ )
		{
			if (  currentList.Prob( prizeIndex ) > 0 ) { activeCount++; }
		}

		return activeCount;
	}
	
	public int GetNextNum()
	{
		int activeCount = 0;
		
		for ( int prizeIndex = 0; prizeIndex < 3; prizeIndex++ )
		{
			if (  nextList.Prob( prizeIndex ) > 0 ) { activeCount++; }
		}
		
		return activeCount;
	}

	public bool HasIntruderBonus { get { return intruderBonus > 0; } }

	/// <summary>
	/// prizeNo 2 gives index 1; prizeNo 0 or below gives 0.
	/// </summary>
	public int PrizeIndex { get { int val = prizeNo - 1; return val < 0 ? 0 : val; } }

	public int BeforeIntruderBonusPrizeIndex
	{
		get
		{
			// The -1 sentinel means the value is not chosen yet. The pick is an active slot other
			// than PrizeIndex, drawn with Random.Range, whose upper bound is exclusive. It is
			// cached so repeated reads agree, and it falls back to 0 when no other slot is active.
			if( beforeIntruderBonusPrizeIndex < 0 )
			{
				var index = new List<int>();
				for ( int prizeIndex = 0; prizeIndex < 3; prizeIndex++ )
				{
					if( currentList.Prob( prizeIndex ) > 0 && PrizeIndex !=  prizeIndex ) { index.Add( prizeIndex ); }
				}
				beforeIntruderBonusPrizeIndex = index.Count > 0 ? index[ UnityEngine.Random.Range(0, index.Count) ] : 0;
			}

			return beforeIntruderBonusPrizeIndex;
		}
	}
}

public class RouletteBonusContentModel
{
	public RewardModel[] rewards;
	public string startAt;
	public string endAt;
	public string comment;

	static readonly int MAX_PARAM_CNT = 3;

	RewardModel[] Rewards { get { return rewards; } }
	
	public bool HasLimitBonus
	{
		get
		{
			// Returns true only when startAt, endAt and comment are all non-empty.
			if ( string.IsNullOrEmpty(startAt) || string.IsNullOrEmpty(endAt) || string.IsNullOrEmpty(comment) ) {
				return false;
			}
			return true;
		}
	}

	public RewardModel Reward( int index ) { return Valid(index) ? Rewards[ index ] : null; }
	public AddUnitModel Unit(int index) { RewardModel reward = Reward(index); return ( reward != null ) ? reward.unit : null; }
	/// <summary>
	/// The accessor chain returns 0 when the reward or its unit is missing.
	/// </summary>
	public int Id( int index ) { AddUnitModel unit = Unit( index ); return ( unit != null ) ? unit.mid : 0; }
	public int Prob( int index ) { return Valid(index) ? Rewards[ index ].prob : 0; }
	public GameUtility.RewardType Type( int index ) { return Valid(index) ? Rewards[ index ].type : GameUtility.RewardType.None; }
	public int Cnt( int index ) { return Valid(index) ? Rewards[ index ].cnt : 0; }

	bool Valid( int index )
	{
		if( Rewards == null ) { return false; }
		
		// Caps the usable range at three, so index 3 is invalid even if rewards holds more
		// entries.
		int maxCount = UnityEngine.Mathf.Min( Rewards.Length, MAX_PARAM_CNT );
		
		if ( index >= maxCount ) { return false; }
		
		return true;
	}

}
