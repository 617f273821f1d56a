/*
 * Fills one guild-recruit entry with a unit card plus name and rank labels. Awake caches the text
 * meshes and child card that Build later sets, and Show forwards to the card with OpenCallBack.
 */
using System;
using UnityEngine;

public class GuildRecruitUnitController : MonoBehaviour
{
	private System.Action openFinish;

	private UnitModel model;
	public int Uid
	{
		get 
		{
			return model.Uid;
		}
	}

	public GameObject nameLabelObj;
	private tk2dTextMesh nameLabel;

	public GameObject rankLabelObj;
	private tk2dTextMesh rankLabel;

	private GuildUnitCardController card;

	void Awake()
	{
		nameLabel = nameLabelObj.GetComponent<tk2dTextMesh>();
		rankLabel = rankLabelObj.GetComponent<tk2dTextMesh>();
		card = gameObject.GetComponentInChildren<GuildUnitCardController>();
	}

	void Start()
	{

	}

	void Update()
	{

	}

	public void Build(UnitModel model, string name, string rank)
	{
		this.model = model;
		card.Build(model);

		SetName(name);
		SetRank(rank);
	}

	public void SetName(string name)
	{
		nameLabel.text = name;
		nameLabel.Commit();
	}

	public void SetRank(string rank)
	{
		rankLabel.text = rank;
		rankLabel.Commit();
	}

	public void Show()
	{
		card.Show(OpenCallBack);
	}

	/// <summary>
	/// Runs the pending action at most once and then clears it.
	/// </summary>
	private void OpenCallBack()
	{
		if (openFinish != null)
		{
			openFinish();
			openFinish = null;
		}
	}
}
