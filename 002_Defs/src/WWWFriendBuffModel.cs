/*
 * Response wrapper for friend buffs. Each FriendBuffModel can copy its four fields into an
 * unmanaged memory block and be rebuilt from one. Save and Load share the same sequential struct
 * layout, so a pointer produced by Save can be read back by Load.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[Serializable]
public class WWWFriendBuffModel : WWWModel
{
    public FriendBuffAdapter vals;
}

[Serializable]
public class FriendBuffAdapter
{
    public FriendBuffModel[] buffs;
}

[Serializable]
public class FriendBuffModel : ICacheModel
{
    public int type;
    public int term;
    public int val;
    public FriendBuff aim;

    /// <summary>
    /// The integer value of aim indexes the name table directly.
    /// </summary>
    public string ToMainString() {
        return StringUtility.FRIEND_BUFF_NAMES [(int)aim];
    }
    
    public string ToShadowString() {
        return StringUtility.FRIEND_BUFF_SHADOW_NAMES [(int)aim];
    }

    [StructLayout(LayoutKind.Sequential)]
    struct StStab {
        public int type;
        public int term;
        public int val;
        public int aim;
    }

    /// <summary>
    /// Four sequential ints, so 16 bytes.
    /// </summary>
    public static int StabSize {
        get { return Marshal.SizeOf(typeof(StStab)); }
    }

    /// <summary>
    /// The block is not freed here; its pointer is handed over through bytePtrs.
    /// </summary>
    public void Save(List<IntPtr> bytePtrs) {
        StStab st = new StStab {
            type = this.type,
            term = this.term,
            val = this.val,
            aim = (int)this.aim
        };
        
        // 領域確保し埋め込んでいます
        var ptr = Marshal.AllocHGlobal(StabSize);
        Marshal.StructureToPtr(st, ptr, false);
        
        bytePtrs.Add(ptr);
    }

    /// <summary>
    /// Copies the fields out of p without freeing it. aim is restored through a plain int cast.
    /// </summary>
    public static FriendBuffModel Load(IntPtr p) {
        FriendBuffModel result = new FriendBuffModel();
        var st = (StStab)Marshal.PtrToStructure(p, typeof(StStab));
        result.type = st.type;
        result.term = st.term;
        result.val = st.val;
        result.aim = (FriendBuff)st.aim;

        return result;
    }
}
