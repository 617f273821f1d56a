/*
 * Keeps guild members both in an ordered list and in a Hashtable keyed by uid for fast lookup. The
 * list is the source of truth. Construction, Add and Remove change the list first and then rebuild
 * the whole table from it, so the table mirrors the list afterwards. The MemberTable getter also
 * rebuilds the table lazily whenever it finds it empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class GuildMemberListModel
{
    List<GuildMemberModel> memberList = new List<GuildMemberModel>();
    Hashtable              memberTable = new Hashtable();

    public GuildMemberListModel()
    {
    }

    public GuildMemberListModel(GuildMemberModel[] members)
    {
        foreach(GuildMemberModel member in members) {
            memberList.Add(member);
        }
        UpdateMemberTable();
    }

    public List<GuildMemberModel> MemberList {
        get {
            return memberList;
        }
    }

    public Hashtable MemberTable {
        get {
            if(memberTable.Count < 1) {
                UpdateMemberTable();
            }
            return memberTable;
        }
    }

    /// <summary>
    /// Rebuilds from scratch. If two list entries share a uid, the later one wins in the table.
    /// </summary>
    void UpdateMemberTable()
    {
        memberTable.Clear();
        foreach(GuildMemberModel member in MemberList) {
            memberTable[member.uid] = member;
        }
    }

    public int Count {
        get { return memberList.Count; }
    }

    public void Add(GuildMemberModel[] members)
    {
        bool changed = false;
        foreach(GuildMemberModel member in members) {
            // Checked against the table as it was before this call, because the table is rebuilt
            // only after the loop.
            if(!memberTable.ContainsKey(member.uid)) {
                memberList.Add(member);
                changed = true;
            }
        }
        if(changed) {
            UpdateMemberTable();
        }
    }

    public void Remove(int uid)
    {
        // An unknown uid returns without touching the list. Otherwise only the first list entry
        // with that uid is removed, and then the table is rebuilt.
        if(memberTable.ContainsKey(uid)) {
            foreach(GuildMemberModel member in memberList) {
                if(member.uid == uid) {
                    memberList.Remove(member);
                    break;
                }
            }
            UpdateMemberTable();
        }
    }

    public void Remove(GuildMemberModel member)
    {
        Remove(member.uid);
    }

    public GuildMemberModel Find(int uid)
    {
        // Returns null when no member has this uid.
        if(memberTable.ContainsKey(uid)) {
            return memberTable[uid] as GuildMemberModel;
        }
        return null;
    }

    public void Clear()
    {
        memberList.Clear();
        memberTable.Clear();
    }
}
