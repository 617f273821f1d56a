/*
 * Describes a field skill placed on one grid cell in battle and saves it for battle resume.
 * FieldSkillModel is the in-memory form with typed enum properties. FieldSkillResumeModel copies
 * it through Save, keeping enums as ints. SaveDisk then writes each value into shared int and long
 * dictionaries under keys suffixed with the cell's column and row. LoadDisk rebuilds a resume
 * model from those keys, or from an older per-cell dictionary loaded through SaveManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class FieldSkillModel
{
	/// <summary>
	/// After None the values are implicitly 1 to 3 and are saved as ints by the resume model, so
	/// reordering members changes how saved data is read back.
	/// </summary>
	public enum TrapType
	{
		None = 0, 
		SelfHitTrap,		// 自分が踏んだら反応するタイプ
		OpponentHitTrap,	// 敵が踏んだら反応するタイプ
		AllHitTrap,			// 全員が踏んだら反応するタイプ
	}

	private static readonly string TAG = "FieldSkillModel";

	private int sid;		// FS対照番号（単体アーティストFSの時にFSを判断するのに利用する予定）
	private int lturn;		// 残りターン
	private int uid;        // 配置した人のユニットID
	private int col;        // FSが置いてあるマス(列)
	private int row;        // FSが置いてあるマス(行)
	private int attr;       // 変化した属性ID
	private int subattr;    // サブの属性ID（ステータスバフ属性に利用）
	private int subattr2;    // サブの属性ID（ステータスバフ属性に利用）
	private int subattrlv;  // サブの属性ID（ステータスバフ属性に利用）
	private int subattrlv2;  // サブの属性ID（ステータスバフ属性に利用）
	private FieldSkillModel.TrapType trapTarget; // フィールドスキルが罠タイプの場合の反応するターゲット
	/// <summary>
	/// UserStand and TrapTarget are enums here, while the resume model keeps them as plain ints so
	/// they fit the int dictionary.
	/// </summary>
	private GameUtility.UnitStand userStand;
	private SkillKind kind;		// スキル種別
	/// <summary>
	/// All six parameters are long. When saved, they go to the long dictionary, while older resume
	/// data held them as ints.
	/// </summary>
	private long fprm1;     // パラメータ 各バフのオーバーライド適化のためlongに変更。
	private long fprm2;     // パラメータ 各デバフのマップ効果のスキルダメージのためlongに変更。
	private long fprm3;     // パラメータ 攻撃力は32bit以上になることあるので念のためlost化
	private long fprm4;
	private long fprm5;
	private long fprm6;


    /// <summary>覚醒スキル超スロ対応用フラグ</summary>
    private bool isAwakenPowerUp;

    /// <summary>削除する際に利用するskillobjのassetid</summary>
    private int skillObjAssetId;

    /// <summary>対照のスキルのID</summary>
    public int Sid { get { return this.sid; } set { this.sid = value; } }
	/// <summary>置いた人のUID</summary>
	public int Uid { get { return this.uid; } set { this.uid = value; } }
	/// <summary>列</summary>
	public int Col { get { return this.col; } set { this.col = value; } }
	/// <summary>行</summary>
	public int Row { get { return this.row; } set { this.row = value; } }
	/// <summary>残りのターン</summary>
	public int LivingTurn { get { return this.lturn; } set { this.lturn = value; } }
	/// <summary>スキルの種類</summary>
	public SkillKind Kind { get { return this.kind; } set { this.kind = value; } }
	/// <summary> FSが罠だった場合のターゲットとなるタイプ </summary>
	public FieldSkillModel.TrapType TrapTarget { get { return this.trapTarget; } set { this.trapTarget = value; } }
	/// <summary> 置いた人のスタンス </summary>
	public GameUtility.UnitStand UserStand { get { return this.userStand; } set { this.userStand = value; } }
	/// <summary> 属性 </summary>
	public GameUtility.Attr Attr { get { return (GameUtility.Attr)this.attr; } set { this.attr = (int)value; } }
	/// <summary>
	/// The enum casts do no range check, so any stored int round-trips unchanged through SubAttr
	/// and SubAttr2.
	/// </summary>
	public GameUtility.Attr SubAttr { get { return (GameUtility.Attr)this.subattr; } set { this.subattr = (int)value; } }
	public GameUtility.Attr SubAttr2 { get { return (GameUtility.Attr)this.subattr2; } set { this.subattr2 = (int)value; } }
	public int SubAttrLv { get { return this.subattrlv; } set { this.subattrlv = value; } }
	public int SubAttrLv2 { get { return this.subattrlv2; } set { this.subattrlv2 = value; } }
	/// <summary> パラメータ </summary>
	public long Prm1 { get { return this.fprm1; } set { this.fprm1 = value; } }
	/// <summary> パラメータ </summary>
	public long Prm2 { get { return this.fprm2; } set { this.fprm2 = value; } }
	/// <summary> パラメータ </summary>
	public long Prm3 { get { return this.fprm3; } set { this.fprm3 = value; } }
	/// <summary> パラメータ </summary>
	public long Prm4 { get { return this.fprm4; } set { this.fprm4 = value; } }
	/// <summary> パラメータ </summary>
	public long Prm5 { get { return this.fprm5; } set { this.fprm5 = value; } }
	/// <summary> パラメータ </summary>
	public long Prm6 { get { return this.fprm6; } set { this.fprm6 = value; } }
    /// <summary> 覚醒スキル超スロ対応用フラグ </summary>
    public bool IsAwakenPowerUp
    {
        get { return this.isAwakenPowerUp; }
        set { this.isAwakenPowerUp = value; }
    }
    /// <summary> 削除する際に利用するskillobjのassetid </summary>
    public int SkillObjAssetId
    {
        get { return this.skillObjAssetId; }
        set { this.skillObjAssetId = value; }
    }
} // class FieldSkillModel

// 戦闘復帰用のフィールド情報を保存・復元させるモデル
[Serializable]
public sealed class FieldSkillResumeModel
{
	private static readonly string TAG = "FieldSkillResumeModel";

	private int sid;
	private int lturn;       // 残りターン
	private int userid;      // 置いた人のユニットID
	private int col;         // FSが置いてあるマス(列)
	private int row;         // FSが置いてあるマス(行)
	/// <summary>
	/// userStand, kind and trapTarget are ints here so SaveDisk can put them straight into the int
	/// dictionary. The properties below cast them back to their enums.
	/// </summary>
	private int userStand;
	private int kind;        // スキル種別
	private int trapTarget;  // 罠タイプのターゲット
	private int attr;        // 変化した属性ID
	private int subattr;    // サブの属性ID（ステータスバフ属性に利用）
	private int subattr2;    // サブの属性ID（ステータスバフ属性に利用）
	private int subattrlv;  // サブの属性ID（ステータスバフ属性に利用）
	private int subattrlv2;  // サブの属性ID（ステータスバフ属性に利用）
	private long fprm1;      // パラメータ 各バフのオーバーライド適化のためlongに変更。
	private long fprm2;      // パラメータ 各デバフのマップ効果のスキルダメージのためlongに変更。
	private long fprm3;      // パラメータ 攻撃力は32bit以上になることあるので念のためlost化
	private long fprm4;
	private long fprm5;
	private long fprm6;


    /// <summary>覚醒スキル超スロ対応用フラグ</summary>
    private bool isAwakenPowerUp;

    /// <summary>削除する際に利用するskillobjのassetid</summary>
    private int skillObjAssetId;

    public int Sid { get { return this.sid; } set { this.sid = value; } }
	public int LivingTurn { get { return this.lturn; } set { this.lturn = value; } }
	/// <summary>
	/// Names differ from FieldSkillModel: Uid becomes UserId, Kind becomes SKind, and UserStand is
	/// exposed as an int instead of the enum.
	/// </summary>
	public int UserId { get { return this.userid; } set { this.userid = value; } }
	public int UserStand { get { return this.userStand; } set { this.userStand = value; } }
	public SkillKind SKind { get { return (SkillKind)this.kind; } set { this.kind = (int)value; } }
	public FieldSkillModel.TrapType TrapTarget { get { return (FieldSkillModel.TrapType)this.trapTarget; } set { this.trapTarget = (int)value; } }
	public int Col { get { return this.col; } set { this.col = value; } }
	public int Row { get { return this.row; } set { this.row = value; } }
	public GameUtility.Attr Attr { get { return (GameUtility.Attr)this.attr; } set { this.attr = (int)value; } }
	public GameUtility.Attr SubAttr { get { return (GameUtility.Attr)this.subattr; } set { this.subattr = (int)value; } }
	public GameUtility.Attr SubAttr2 { get { return (GameUtility.Attr)this.subattr2; } set { this.subattr2 = (int)value; } }
	public int SubAttrLv { get { return this.subattrlv; } set { this.subattrlv = value; } }
	public int SubAttrLv2 { get { return this.subattrlv2; } set { this.subattrlv2 = value; } }
	public long Prm1 { get { return this.fprm1; } set { this.fprm1 = value; } }
	public long Prm2 { get { return this.fprm2; } set { this.fprm2 = value; } }
	public long Prm3 { get { return this.fprm3; } set { this.fprm3 = value; } }
	public long Prm4 { get { return this.fprm4; } set { this.fprm4 = value; } }
	public long Prm5 { get { return this.fprm5; } set { this.fprm5 = value; } }
	public long Prm6 { get { return this.fprm6; } set { this.fprm6 = value; } }

    /// <summary>覚醒スキル超スロ対応用フラグ</summary>
    public bool IsAwakenPowerUp
    {
        get { return this.isAwakenPowerUp; }
        set { this.isAwakenPowerUp = value; }
    }
    /// <summary>削除する際に利用するskillobjのassetid</summary>
    public int SkillObjAssetId
    {
        get { return this.skillObjAssetId; }
        set { this.skillObjAssetId = value; }
    }
    /// <summary> ゲーム中のメモリ内クラスから情報を移す </summary>
    public void Save(FieldSkillModel model)
	{
		// Copies every field, converting the enum-typed properties to int. Col and Row are copied,
		// but SaveDisk does not write them because each key already carries the cell.
		this.sid = model.Sid;
		this.col = model.Col;
		this.row = model.Row;
		this.lturn = model.LivingTurn;
		this.userid = model.Uid;
		this.userStand = (int)model.UserStand;
		this.trapTarget = (int)model.TrapTarget;
		this.kind = (int)model.Kind;
		this.attr = (int)model.Attr;
		this.subattr = (int)model.SubAttr;
		this.subattr2 = (int)model.SubAttr2;
		this.subattrlv = model.SubAttrLv;
		this.subattrlv2 = model.SubAttrLv2;
		this.fprm1 = model.Prm1;
		this.fprm2 = model.Prm2;
		this.fprm3 = model.Prm3;
		this.fprm4 = model.Prm4;
		this.fprm5 = model.Prm5;
		this.fprm6 = model.Prm6;
		this.isAwakenPowerUp = model.IsAwakenPowerUp;
		this.skillObjAssetId = model.SkillObjAssetId;
    }

    /// <summary> ゲーム中の情報をディクショナリ化 </summary>
    public void SaveDisk(Dictionary<string, int> d_int, Dictionary<string, long> d_long, int c, int r)
	{
		// Each key is a field name plus _{c}_{r}; for example, c = 2, r = 5 gives sid_2_5. This
		// lets one pair of dictionaries hold every cell's field skill. The user id is keyed as
		// userUnit, and LoadDisk must read the same names.
		UnityUtility.AddValue(d_int, string.Format("sid_{0}_{1}", c, r), this.sid, 0);
		UnityUtility.AddValue(d_int, string.Format("lturn_{0}_{1}", c, r), this.lturn, 0);
		UnityUtility.AddValue(d_int, string.Format("userUnit_{0}_{1}", c, r), this.userid, 0);
		UnityUtility.AddValue(d_int, string.Format("userStand_{0}_{1}", c, r), this.userStand, 0);
		UnityUtility.AddValue(d_int, string.Format("trapTarget_{0}_{1}", c, r), this.trapTarget, 0);
		UnityUtility.AddValue(d_int, string.Format("kind_{0}_{1}", c, r), this.kind, 0);
		UnityUtility.AddValue(d_int, string.Format("attr_{0}_{1}", c, r), this.attr, 0);
		UnityUtility.AddValue(d_int, string.Format("subattr_{0}_{1}", c, r), this.subattr, 0);
		UnityUtility.AddValue(d_int, string.Format("subattr2_{0}_{1}", c, r), this.subattr2, 0);
		UnityUtility.AddValue(d_int, string.Format("subattrlv_{0}_{1}", c, r), this.subattrlv, 0);
		UnityUtility.AddValue(d_int, string.Format("subattrlv2_{0}_{1}", c, r), this.subattrlv2, 0);
		// Parameters go to the long dictionary under prm{n}_l keys, which LoadDisk reads only when
		// the cell's fver is 1.
		UnityUtility.AddValue(d_long, string.Format("prm1_l_{0}_{1}", c, r), this.fprm1, 0L);
		UnityUtility.AddValue(d_long, string.Format("prm2_l_{0}_{1}", c, r), this.fprm2, 0L);
		UnityUtility.AddValue(d_long, string.Format("prm3_l_{0}_{1}", c, r), this.fprm3, 0L);
		UnityUtility.AddValue(d_long, string.Format("prm4_l_{0}_{1}", c, r), this.fprm4, 0L);
		UnityUtility.AddValue(d_long, string.Format("prm5_l_{0}_{1}", c, r), this.fprm5, 0L);
		UnityUtility.AddValue(d_long, string.Format("prm6_l_{0}_{1}", c, r), this.fprm6, 0L);
		// fver 1 marks that this cell's parameters were written as longs. These three entries use
		// Dictionary.Add, which throws ArgumentException if the key already exists, so each cell
		// can be written only once into the same dictionaries.
		d_int.Add(string.Format("fver_{0}_{1}", c, r), 1);
		// The flag is saved as 1 or 0; LoadDisk treats any value above 0 as true.
		d_int.Add(string.Format("isAwakenPowerUp_{0}_{1}", c, r), this.isAwakenPowerUp ? 1: 0);
		d_int.Add(string.Format("skillObjAssetId_{0}_{1}", c, r), this.skillObjAssetId);
	}

	// ディクショナリから情報を復元する
	public static FieldSkillResumeModel LoadDisk(
		Dictionary<string, int> d_int,
		Dictionary<string, long> d_long,
		int c, int r, bool isNew)
	{
		// isNew selects the stored layout. True reads the cell-suffixed keys that SaveDisk writes.
		// False reads the older layout, where each cell had its own dictionary loaded through
		// SaveManager.
		FieldSkillResumeModel m = new FieldSkillResumeModel();

		// 新しい復帰タイプ
		if (isNew == true)
		{
			m.sid = UnityUtility.GetValue(d_int, string.Format("sid_{0}_{1}", c, r), 0);
			m.lturn = UnityUtility.GetValue(d_int, string.Format("lturn_{0}_{1}", c, r), 0);
			m.userid = UnityUtility.GetValue(d_int, string.Format("userUnit_{0}_{1}", c, r), 0);
			m.userStand = UnityUtility.GetValue(d_int, string.Format("userStand_{0}_{1}", c, r), 0);
			m.trapTarget = UnityUtility.GetValue(d_int, string.Format("trapTarget_{0}_{1}", c, r), 0);
			m.kind = UnityUtility.GetValue(d_int, string.Format("kind_{0}_{1}", c, r), 0);
			// Column and row come from the arguments, not from stored values, since they are only
			// encoded in the keys.
			m.col = c;
			m.row = r;
			m.attr = UnityUtility.GetValue(d_int, string.Format("attr_{0}_{1}", c, r), 0);
			m.subattr = UnityUtility.GetValue(d_int, string.Format("subattr_{0}_{1}", c, r), 0);
			m.subattr2 = UnityUtility.GetValue(d_int, string.Format("subattr2_{0}_{1}", c, r), 0);
			m.subattrlv = UnityUtility.GetValue(d_int, string.Format("subattrlv_{0}_{1}", c, r), 0);
			m.subattrlv2 = UnityUtility.GetValue(d_int, string.Format("subattrlv2_{0}_{1}", c, r), 0);
			// fver is read with 0 as the fallback, so any value other than 1 sends the load to the
			// int parameters under prm{n} keys without the _l suffix. For example, fver_1_3 = 1
			// reads prm1_l_1_3 from d_long, and otherwise prm1_1_3 from d_int.
			int fver = UnityUtility.GetValue(d_int, string.Format("fver_{0}_{1}", c, r), 0);
			if (fver == 1)
			{
				m.fprm1 = UnityUtility.GetValue(d_long, string.Format("prm1_l_{0}_{1}", c, r), 0L);
				m.fprm2 = UnityUtility.GetValue(d_long, string.Format("prm2_l_{0}_{1}", c, r), 0L);
				m.fprm3 = UnityUtility.GetValue(d_long, string.Format("prm3_l_{0}_{1}", c, r), 0L);
				m.fprm4 = UnityUtility.GetValue(d_long, string.Format("prm4_l_{0}_{1}", c, r), 0L);
				m.fprm5 = UnityUtility.GetValue(d_long, string.Format("prm5_l_{0}_{1}", c, r), 0L);
				m.fprm6 = UnityUtility.GetValue(d_long, string.Format("prm6_l_{0}_{1}", c, r), 0L);
			}
			else
			{
				// Int values widen to long on assignment, so parameters saved as ints keep their
				// value.
				m.fprm1 = UnityUtility.GetValue(d_int, string.Format("prm1_{0}_{1}", c, r), 0);
				m.fprm2 = UnityUtility.GetValue(d_int, string.Format("prm2_{0}_{1}", c, r), 0);
				m.fprm3 = UnityUtility.GetValue(d_int, string.Format("prm3_{0}_{1}", c, r), 0);
				m.fprm4 = UnityUtility.GetValue(d_int, string.Format("prm4_{0}_{1}", c, r), 0);
				m.fprm5 = UnityUtility.GetValue(d_int, string.Format("prm5_{0}_{1}", c, r), 0);
				m.fprm6 = UnityUtility.GetValue(d_int, string.Format("prm6_{0}_{1}", c, r), 0);
			}
			// Any stored value above 0 restores the flag as true; 0 or a negative value gives
			// false.
			m.isAwakenPowerUp = UnityUtility.GetValue(d_int, string.Format("isAwakenPowerUp_{0}_{1}", c, r), 0) > 0;
			m.skillObjAssetId = UnityUtility.GetValue(d_int, string.Format("skillObjAssetId_{0}_{1}", c, r), 0);
		}
		else
		{ // 古いRestore処理（記録の無い人もいるので、勝手に復元しないと２重発動させてしまう）
			// In the older layout each cell has one dictionary saved under intDec_fs_{c}_{r},
			// keyed by plain field names without the cell suffix.
			SaveManager inst = SaveManager.Instance;
			var dict_int = inst.LoadDictionaryResume<string, int>(string.Format("intDec_fs_{0}_{1}", c, r));
			// When nothing is loaded, an empty dictionary with UnityUtility.StringComparer is
			// used, so each field is read with its 0 fallback instead of failing on null.
			if (dict_int == null)
				dict_int = new Dictionary<string, int>(UnityUtility.StringComparer);
			m.sid = UnityUtility.GetValue(dict_int, "sid", 0);
			m.lturn = UnityUtility.GetValue(dict_int, "lturn", 0);
			m.userid = UnityUtility.GetValue(dict_int, "userUnit", 0);
			m.userStand = UnityUtility.GetValue(dict_int, "userStand", 0);
			m.trapTarget = UnityUtility.GetValue(dict_int, "trapTarget", 0);
			m.kind = UnityUtility.GetValue(dict_int, "kind", 0);
			m.col = c;
			m.row = r;
			m.attr = UnityUtility.GetValue(dict_int, "attr", 0);
			m.subattr = UnityUtility.GetValue(dict_int, "subattr", 0);
			m.subattr2 = UnityUtility.GetValue(dict_int, "subattr2", 0);
			m.subattrlv = UnityUtility.GetValue(dict_int, "subattrlv", 0);
			m.subattrlv2 = UnityUtility.GetValue(dict_int, "subattrlv2", 0);
			// This branch reads only int parameters and no fver, flag or asset id keys, so the two
			// extra fields are set to false and 0 below.
			m.fprm1 = UnityUtility.GetValue(dict_int, "prm1", 0);
			m.fprm2 = UnityUtility.GetValue(dict_int, "prm2", 0);
			m.fprm3 = UnityUtility.GetValue(dict_int, "prm3", 0);
			m.fprm4 = UnityUtility.GetValue(dict_int, "prm4", 0);
			m.fprm5 = UnityUtility.GetValue(dict_int, "prm5", 0);
			m.fprm6 = UnityUtility.GetValue(dict_int, "prm6", 0);
			m.isAwakenPowerUp = false;
			m.skillObjAssetId = 0;
		}
		// No stored kind, stand or trap value is validated here; the casting properties accept
		// whatever int was restored.
		return m;
	}
} // class FieldSkillResumeModel
