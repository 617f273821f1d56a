/*
 * Holds a floor's master data, derives simple flags from it and moves it through a binary cache.
 * Save marshals the scalar fields, a fixed-size name and up to five monster ids into an unmanaged
 * block kept in a FloorStab. The challenge and each reward then save themselves into that same
 * FloorStab. Load reads from a byte array at a running offset: first the fixed-size block, then a
 * challenge record if its flag is set, then rewardLen reward records.
 */
using System;
using System.Runtime.InteropServices;

[Serializable]
public class FloorMasterModel : MasterModel
{
	public int id;
	public string name;
	public int[] monsters;
	public int sta;
	public int nFid;

	public int diffic;

	public int areaCnt;

	public int maxTurn;

	public int noCon;
	public int mType;
	public int techType;
	public int techPrm1;
	public int techPrm2;
	public int techPrm3;
	public int techPrm4;
	public int techPrm5;

	public string notoriousMessage;

	public AreaMasterModel[] areas;
	
	public int slateMax;
	public int slateCnt;
	public int slateProb;
	
	public ChallengeModel c_data;
	
	public RewardModel[] rewards;

	public int MonsterCount
	{
		get
		{
			// A null array counts as zero. Otherwise every nonzero entry counts wherever it sits,
			// so {5, 0, 7} gives 2.
			if( monsters == null ) return 0;
			int result = 0;
			for(int i=0; i<monsters.Length; ++i)
			{
				if(monsters[i] != 0) ++result;
			}

			return result;
		}
	}
	
	public bool HasMonster
	{
		get { return 0 < MonsterCount; }
	}

	public bool HasAreaTurn
	{
		// The sign of maxTurn picks the mode: negative means area turns, positive means floor
		// turns, and zero sets neither flag.
		get { return maxTurn < 0; }
	}
	
	public bool HasFloorTurn
	{
		get { return maxTurn > 0; }
	}
	
	public bool IsNoContinue
	{
		get { return noCon > 0; }
	}
	
	public int FloorDifficultyId
	{
		get
		{
			// Maps difficulty steps of ten to a zero-based index, so 30 gives 2. Any other value,
			// including 0, gives -1.
			switch( diffic )
			{
			case 10:	return 0;
			case 20:	return 1;
			case 30:	return 2;
			case 40:	return 3;
			case 50:	return 4;
			case 60:	return 5;
			default:	return -1;
			}
		}
	}
	
	public AreaMasterModel GetArea( int index )
	{
		if( index < areas.Length )
			return areas[index];
		return null;
	}
	
	public bool IsSequential
	{
		// True only when nFid is nonzero and names a floor other than this one.
		get { return nFid != 0 && nFid != id; }
	}

	//
	//  Cache Out/In機構
	//
	//================================================================================
	//	StructのMarshalを作成
	//================================================================================
	private struct StStab
	{
		/// <summary>
		/// The name sits inline in a fixed 64-character buffer, so the marshaler shortens longer
		/// names and the struct keeps a constant size.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)]
		public string name;
		public int id;
		public int seq;
		public int sta;
		public int nFid;
		public int areaCnt;
		public int maxTurn;
		public int noCon;
		public int mType;
		public int techType;
		public int techPrm1;
		public int techPrm2;
		public int techPrm3;
		public int techPrm4;
		public int techPrm5;
		public int mons1;
		public int mons2;
		public int mons3;
		public int mons4;
		public int mons5;
		/// <summary>
		/// c_data and rewardLen record only whether a challenge follows the block and how many
		/// rewards follow it. Their contents are written separately.
		/// </summary>
		public int c_data;
		public int rewardLen;
		public int diffic;
	}
	
	public static int StabSize
	{
		get{ return Marshal.SizeOf(typeof(StStab)); }
	}
	
	//================================================================================
	//	キャッシュ書き出し
	//================================================================================
	public void Save( FloorStab f )
	{
		int rewardLen = (rewards != null? rewards.Length:0);
		//ベースモデル作成
		StStab st = new StStab();
		{
			st.id		= id;
			st.name		= name;
			st.seq		= seq;
			st.sta		= sta;
			st.nFid		= nFid;
			st.areaCnt	= areaCnt;
			st.maxTurn	= maxTurn;
			st.noCon	= noCon;
			st.mType	= mType;
			st.techType	= techType;
			st.techPrm1	= techPrm1;
			st.techPrm2	= techPrm2;
			st.techPrm3	= techPrm3;
			st.techPrm4	= techPrm4;
			st.techPrm5	= techPrm5;
			st.c_data	= (c_data != null?1:0);
			st.rewardLen= rewardLen;
			st.diffic	= diffic;
			int monLen	= (monsters != null? monsters.Length:0);
			// The struct has five slots, so entries past the fifth are not stored and unused slots
			// stay 0.
			for( int i=0; i<monLen; ++i )
			{
				//	Int配列はこれしかないだろジレンマ
				if( i == 0 ) st.mons1	= monsters[i];
				if( i == 1 ) st.mons2	= monsters[i];
				if( i == 2 ) st.mons3	= monsters[i];
				if( i == 3 ) st.mons4	= monsters[i];
				if( i == 4 ) st.mons5	= monsters[i];
			}
		}
		
		//マーシャリング
		IntPtr ptr = Marshal.AllocHGlobal(StabSize);
		Marshal.StructureToPtr(st, ptr, false);

		// The unmanaged block passes to the FloorStab without being freed here, so whoever holds
		// the FloorStab owns its release.
		f.ptr = ptr;
		if( c_data != null )
		{
			ChallengeStab stCd = new ChallengeStab();
			c_data.Save( stCd );
			f.challenge = stCd;
		}
		for( int i=0; i<rewardLen; ++i )
		{
			RewardStab stR = new RewardStab();
			RewardModel r = rewards[i];
			r.Save( stR );
			f.rewards.Add( stR );
		}
	}
	
	//================================================================================
	//	キャッシュ読み込み
	//================================================================================
	public static FloorMasterModel Load( byte[] bytes, ref int offset )
	{
		FloorMasterModel model = new FloorMasterModel();
		//Stの読み込み
		int tStabSize = StabSize;
		IntPtr ptr = Marshal.AllocHGlobal(tStabSize);
		// Copies exactly one block's worth of bytes starting at offset, then moves offset to the
		// first byte of the next record.
		Marshal.Copy(bytes, offset, ptr, tStabSize);
		offset += tStabSize;
		//基本データ復帰
		StStab st = (StStab)Marshal.PtrToStructure(ptr, typeof(StStab));
		{
			model.id		= st.id;
			model.name		= st.name;
			model.seq		= st.seq;
			model.sta		= st.sta;
			model.nFid		= st.nFid;
			model.areaCnt	= st.areaCnt;
			model.noCon		= st.noCon;
			model.maxTurn	= st.maxTurn;
			model.mType		= st.mType;
			model.techType	= st.techType;
			model.techPrm1	= st.techPrm1;
			model.techPrm2	= st.techPrm2;
			model.techPrm3	= st.techPrm3;
			model.techPrm4	= st.techPrm4;
			model.techPrm5	= st.techPrm5;
			model.diffic	= st.diffic;
			//配列長さ計算
			int monsLen = 0;
			// Only positive ids are kept. For monsters {3, 0, 8}, Save writes mons1=3, mons2=0 and
			// mons3=8, and this produces {3, 8}.
			if( st.mons1 > 0 ) ++monsLen;
			if( st.mons2 > 0 ) ++monsLen;
			if( st.mons3 > 0 ) ++monsLen;
			if( st.mons4 > 0 ) ++monsLen;
			if( st.mons5 > 0 ) ++monsLen;
			model.monsters = new int[monsLen];
			// Filled slots are packed in order, so empty slots are skipped rather than left as gaps.
			int monsIdx = 0;
			if( st.mons1 > 0 ) model.monsters[monsIdx++] = st.mons1;
			if( st.mons2 > 0 ) model.monsters[monsIdx++] = st.mons2;
			if( st.mons3 > 0 ) model.monsters[monsIdx++] = st.mons3;
			if( st.mons4 > 0 ) model.monsters[monsIdx++] = st.mons4;
			if( st.mons5 > 0 ) model.monsters[monsIdx++] = st.mons5;
		}
		// Each nested Load advances the shared offset past the bytes it consumed, so the challenge
		// has to be read before the rewards.
		if( st.c_data > 0 )
		{
			model.c_data = ChallengeModel.Load( bytes, ref offset );
		}
		if( st.rewardLen > 0 )
		{
			model.rewards = new RewardModel[st.rewardLen];
			for( int i=0; i<st.rewardLen; ++i )
			{
				RewardModel r = RewardModel.Load( bytes, ref offset );
				model.rewards[i] = r;
			}
		}
		
		// The temporary block is needed only until PtrToStructure has copied it into st.
		Marshal.FreeHGlobal(ptr);
		return model;
	}
}
