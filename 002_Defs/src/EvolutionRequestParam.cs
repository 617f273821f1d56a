/*
 * Builds the request for one or more evolutions. EvolutionRequestParams wraps a list of
 * EvolutionRequestParam entries. Each entry names a base unit, a result unit id, sub-attribute
 * exp, material unit uids and material jewel ids. The first entry is treated as the current one by
 * GetCurrent and CurrentMaterialCount, and a list with more than one entry counts as a pack. The
 * wrapper's ToString joins each entry's own JSON-like text.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

[System.Serializable]
public class EvolutionRequestParams
{
	private List<EvolutionRequestParam> models = new List<EvolutionRequestParam>();
	public EvolutionRequestParams(List<EvolutionRequestParam> prms)
	{
		// Keeps the caller's list itself, not a copy, and replaces the field initializer's empty
		// list.
		this.models = prms;
	}
	public List<EvolutionRequestParam> Models {
		get { return this.models; }
	}
	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current <see cref="EvolutionRequestParams"/>.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current <see cref="EvolutionRequestParams"/>.</returns>
	public override string ToString ()
	{
		// A null or empty list gives an empty string rather than an empty bracket pair.
		if (this.models == null || this.models.Count < 1) {
			return string.Empty;
		}
		string[] modelTexts = new string[this.models.Count];
		for (int i = 0; i < this.models.Count; ++i) {
			modelTexts[i] = this.models[i].ToString();
		}
		return UnityUtility.MkString(modelTexts, "[", ",", "]");
	}

	public bool HasUid(int _uid) {
		if (this.models == null || this.models.Count < 1) {
			return false;
		}
		for (int i = 0; i < this.models.Count; ++i) {
			EvolutionRequestParam _prm = this.models[i];
			// A uid matches if it is the base or any material of any entry.
			if (_prm.baseUid == _uid) {
				return true;
			}
			for (int j = 0; j < _prm.materialUids.Count; ++j) {
				if (_prm.materialUids[j] == _uid) {
					return true;
				}
			}
		}
		return false;
	}

	public int CurrentMaterialCount {
		get {
			if (this.models == null || this.models.Count < 1) {
				return 0;
			}
			int _count = 0;
			// Only the first entry counts; its materials and jewels are summed, and a null list
			// adds nothing.
			if (this.models[0].materialUids != null) {
				_count += this.models[0].materialUids.Count;
			}
			if (this.models[0].materialJewels != null) {
				_count += this.models[0].materialJewels.Count;
			}
			return _count;
		}
	}

	public EvolutionRequestParam GetCurrent()
	{
		if (this.models == null || this.models.Count < 1) {
			return null;
		}
		return this.models[0];
	}
	public bool IsPack {
		get {
			if (this.models == null) {
				return false;
			}
			// One entry is not a pack; two or more is.
			return this.models.Count > 1;
		}
	}
	/// <summary>
	/// Sets the parameters.
	/// </summary>
	/// <param name="prms">Parameters.</param>
	public void SetParams(List<EvolutionRequestParam> prms)
	{
		this.models = prms;
	}
	/// <summary>
	/// 配合リストに パラメータを追加
	/// </summary>
	/// <param name="prm">Parameter.</param>
	public void AddParam(EvolutionRequestParam prm)
	{
		this.models.Add(prm);
	}
	/// <summary>
	/// このクラスが持つリストの数
	/// </summary>
	/// <value>The count.</value>
	public int Count {
		get {
			if (this.models == null) {
				return 0;
			}
			return this.models.Count;
		}
	}
}


[System.Serializable]
public class EvolutionRequestParam
{
	public int baseUid;
	public int resultUnitId;
	public int[] subAttrExp;
	public List<int> materialUids = new List<int>();
	public List<int> materialJewels = new List<int>();
	
	/// <summary>
	/// Reused buffer; ToString clears it before each build, so only the returned string should be
	/// kept.
	/// </summary>
	private StringBuilder sb_ToString = new StringBuilder(512);
	
	public EvolutionRequestParam(int _baseUid, int _resultUnitId, int[] _subAttrExp)
	{
		this.baseUid = _baseUid;
		this.resultUnitId = _resultUnitId;
		this.subAttrExp = _subAttrExp;
	}
	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current <see cref="EvolutionRequestParam"/>.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current <see cref="EvolutionRequestParam"/>.</returns>
	public override string ToString ()
	{
		sb_ToString.Length = 0;
		// Doubled braces in these format strings emit literal braces around the object.
		sb_ToString.AppendFormat("{{\"base\":{0},", this.baseUid.ToString());
		// The muids and jewels keys are left out when their lists are empty; subAttrExp is never
		// written.
		if (0 < this.materialUids.Count) {
			sb_ToString.AppendFormat("\"muids\":{0},", 
			                         UnityUtility.MkString(this.materialUids, "[", ",", "]"));
		}
		if (0 < this.materialJewels.Count) {
			sb_ToString.AppendFormat("\"jewels\":{0},", 
			                         UnityUtility.MkString(this.materialJewels, "[", ",", "]"));
		}
		sb_ToString.AppendFormat("\"evo\":{0}}}", this.resultUnitId.ToString());
		return sb_ToString.ToString();
	}

	public void AddMaterial(int matUid)
	{
		materialUids.Add(matUid);
	}
	public void AddMaterialJewel(int jid)
	{
		materialJewels.Add(jid);
	}
}
