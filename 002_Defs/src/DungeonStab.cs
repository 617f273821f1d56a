/*
 * Flattens a tree of unmanaged memory blocks, one block per node, into a single byte array and
 * frees them. Each node's Size is its own fixed block length, read from the matching model's
 * StabSize, plus the sizes of its children. Copy writes the node's block and then its children
 * depth-first, advancing one shared offset passed by ref, so the bytes land in the same order Size
 * counts them. A caller sizes the array from the root's Size, calls Copy once on the root, and
 * later calls Free to release every node's block with FreeHGlobal.
 */
using UnityEngine;
using System.Collections.Generic; // List
using System.Runtime.InteropServices; // Marshal

/// <summary>
/// Root of the tree: ptr holds DungeonMasterModel.StabSize bytes, and the floors follow it in list
/// order.
/// </summary>
public class DungeonStab {
	public System.IntPtr ptr;
	public List<FloorStab> floors = new List<FloorStab>();

	public DungeonStab() {
	}

	/// <summary>
	/// For example, two floors with no challenge and no rewards give DungeonMasterModel.StabSize +
	/// 2 * FloorMasterModel.StabSize.
	/// </summary>
	public int Size {
		get {
			int stabSize = DungeonMasterModel.StabSize;
			for( int i = 0; i < floors.Count; i++ ) {
				FloorStab floorStab = floors[i];
				stabSize += floorStab.Size;
			}

			return stabSize;
		}
	}

	/// <summary>
	/// bytes needs room for Size bytes starting at offset, or Marshal.Copy throws. On return,
	/// offset points just past this whole subtree, so calls on siblings can chain.
	/// </summary>
	public void Copy( byte[] bytes, ref int offset ) {
		int stabSize = DungeonMasterModel.StabSize;
		Marshal.Copy( ptr, bytes, offset, stabSize );
		offset += stabSize;

		for( int i = 0; i < floors.Count; i++ ) {
			FloorStab floorStab = floors[i];
			floorStab.Copy( bytes, ref offset );
		}
	}

	/// <summary>
	/// FreeHGlobal expects ptr to come from Marshal.AllocHGlobal. Each child holds its own pointer,
	/// so freeing the parent first does not affect the children.
	/// </summary>
	public void Free() {
		Marshal.FreeHGlobal( ptr );

		for( int i = 0; i < floors.Count; i++ ) {
			FloorStab floorStab = floors[i];
			floorStab.Free();
		}
	}
}

public class FloorStab {
	public System.IntPtr ptr;
	public ChallengeStab challenge;
	public List<RewardStab> rewards = new List<RewardStab>();

	public FloorStab() {
	}

	public int Size {
		get {
			int stabSize = FloorMasterModel.StabSize;
			// challenge is optional. When it is null it adds no bytes, and Copy and Free skip it
			// the same way, so Size still matches the bytes written.
			if( challenge != null ) {
				stabSize += challenge.Size;
			}

			for( int i = 0; i < rewards.Count; i++ ) {
				RewardStab rewardStab = rewards[i];
				stabSize += rewardStab.Size;
			}

			return stabSize;
		}
	}

	public void Copy( byte[] bytes, ref int offset ) {
		int stabSize = FloorMasterModel.StabSize;
		Marshal.Copy( ptr, bytes, offset, stabSize );
		offset += stabSize;

		// The challenge block is written before the rewards, so code that reads this layout must
		// expect the same order.
		if( challenge != null ) {
			challenge.Copy( bytes, ref offset );
		}

		for( int i = 0; i < rewards.Count; i++ ) {
			RewardStab rewardStab = rewards[i];
			rewardStab.Copy( bytes, ref offset );
		}
	}

	public void Free() {
		Marshal.FreeHGlobal( ptr );

		if( challenge != null ) {
			challenge.Free();
		}

		for( int i = 0; i < rewards.Count; i++ ) {
			RewardStab rewardStab = rewards[i];
			rewardStab.Free();
		}
	}
}

public class ChallengeStab {
	public System.IntPtr ptr;
	public List<GameUnitStab> units = new List<GameUnitStab>();
	public List<RewardStab> rewards = new List<RewardStab>();

	public ChallengeStab() {
	}

	/// <summary>
	/// Counts all units, each with its badges, and then all rewards, which is the same order Copy
	/// uses.
	/// </summary>
	public int Size {
		get {
			int stabSize = ChallengeModel.StabSize;
			for( int i = 0; i < units.Count; i++ ) {
				GameUnitStab unitStab = units[i];
				stabSize += unitStab.Size;
			}

			for( int i = 0; i < rewards.Count; i++ ) {
				RewardStab rewardStab = rewards[i];
				stabSize += rewardStab.Size;
			}

			return stabSize;
		}
	}

	public void Copy( byte[] bytes, ref int offset ) {
		int stabSize = ChallengeModel.StabSize;
		Marshal.Copy( ptr, bytes, offset, stabSize );
		offset += stabSize;

		// Each unit writes its own badges right after its block, before the next unit begins.
		for( int i = 0; i < units.Count; i++ ) {
			GameUnitStab unitStab = units[i];
			unitStab.Copy( bytes, ref offset );
		}

		for( int i = 0; i < rewards.Count; i++ ) {
			RewardStab rewardStab = rewards[i];
			rewardStab.Copy( bytes, ref offset );
		}
	}

	public void Free() {
		Marshal.FreeHGlobal( ptr );

		for( int i = 0; i < units.Count; i++ ) {
			GameUnitStab unitStab = units[i];
			unitStab.Free();
		}

		for( int i = 0; i < rewards.Count; i++ ) {
			RewardStab rewardStab = rewards[i];
			rewardStab.Free();
		}
	}
}

public class GameUnitStab {
	public System.IntPtr ptr;
	public List<BadgeStab> badges = new List<BadgeStab>();

	public GameUnitStab() {
	}

	public int Size {
		get {
			int stabSize = GameUnitMasterModel.StabSize;
			for( int i = 0; i < badges.Count; i++ ) {
				BadgeStab badgeStab = badges[i];
				stabSize += badgeStab.Size;
			}
			return stabSize;
		}
	}

	public void Copy( byte[] bytes, ref int offset ) {
		int stabSize = GameUnitMasterModel.StabSize;
		Marshal.Copy( ptr, bytes, offset, stabSize );
		offset += stabSize;

		for( int i = 0; i < badges.Count; i++ ) {
			BadgeStab badgeStab = badges[i];
			badgeStab.Copy( bytes, ref offset );
		}
	}

	public void Free() {
		Marshal.FreeHGlobal( ptr );
		for( int i = 0; i < badges.Count; i++ ) {
			BadgeStab badgeStab = badges[i];
			badgeStab.Free();
		}
	}
}

public class RewardStab {
	public System.IntPtr ptr;
	public AddUnitStab addUnit;

	public RewardStab() {
	}

	public int Size {
		get {
			int stabSize = RewardModel.StabSize;
			// addUnit is optional. When it is null, this reward is exactly RewardModel.StabSize
			// bytes.
			if( addUnit != null ) {
				stabSize += addUnit.Size;
			}
			return stabSize;
		}
	}

	public void Copy( byte[] bytes, ref int offset ) {
		int stabSize = RewardModel.StabSize;
		Marshal.Copy( ptr, bytes, offset, stabSize );
		offset += stabSize;

		if( addUnit != null ) {
			addUnit.Copy( bytes, ref offset );
		}
	}

	public void Free() {
		Marshal.FreeHGlobal( ptr );
		if( addUnit != null ) {
			addUnit.Free();
		}
	}
}

public class AddUnitStab {
	public System.IntPtr ptr;
	public List<BadgeStab> badges = new List<BadgeStab>();

	public AddUnitStab() {
	}

	public int Size {
		get {
			int stabSize = AddUnitModel.StabSize;
			for( int i = 0; i < badges.Count; i++ ) {
				BadgeStab badgeStab = badges[i];
				stabSize += badgeStab.Size;
			}
			return stabSize;
		}
	}

	public void Copy( byte[] bytes, ref int offset ) {
		int stabSize = AddUnitModel.StabSize;
		Marshal.Copy( ptr, bytes, offset, stabSize );
		offset += stabSize;

		for( int i = 0; i < badges.Count; i++ ) {
			BadgeStab badgeStab = badges[i];
			badgeStab.Copy( bytes, ref offset );
		}
	}

	public void Free() {
		Marshal.FreeHGlobal( ptr );

		for( int i = 0; i < badges.Count; i++ ) {
			BadgeStab badgeStab = badges[i];
			badgeStab.Free();
		}
	}
}

public class BadgeStab {
	public System.IntPtr ptr;

	public BadgeStab() {

	}

	/// <summary>
	/// BadgeStab is a leaf, so its size is only its own block.
	/// </summary>
	public int Size {
		get {
			return BadgeModel.StabSize;
		}
	}

	public void Copy( byte[] bytes, ref int offset ) {
		int stabSize = BadgeModel.StabSize;
		Marshal.Copy( ptr, bytes, offset, stabSize );
		offset += stabSize;
	}

	public void Free() {
		Marshal.FreeHGlobal( ptr );
	}
}
