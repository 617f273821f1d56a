/*
 * Fills one guild-join entry. Awake caches the text meshes and the child unit card, and Build
 * hands the model to the card and sets the name, level, stance and policy labels. Show asks the
 * card to open and passes OpenCallBack for completion.
 */
using System;
using UnityEngine;

public class GuildJoinUnitController : MonoBehaviour
{
	private System.Action openFinish;

	private UnitModel model;
	/// <summary>
	/// Reads the model stored by Build, so Build must have run first.
	/// </summary>
	public int Uid
	{
		get 
		{
			return model.Uid;
		}
	}

	public GameObject nameLabelObj;
	private tk2dTextMesh nameLabel;

	public GameObject levelLabelObj;
	private tk2dTextMesh levelLabel;

	private GuildUnitCardController card;

	public GameObject stanceLabelObj;
	private tk2dTextMesh stanceLabel;

	public GameObject policyLabelObj;
	private tk2dTextMesh policyLabel;

	void Awake()
	{
		nameLabel = nameLabelObj.GetComponent<tk2dTextMesh>();
		levelLabel = levelLabelObj.GetComponent<tk2dTextMesh>();
		card = gameObject.GetComponentInChildren<GuildUnitCardController>();
		stanceLabel = stanceLabelObj.GetComponent<tk2dTextMesh>();
		policyLabel = policyLabelObj.GetComponent<tk2dTextMesh>();
	}

	void Start()
	{

	}

	void Update()
	{

	}

	public void Build(UnitModel model, string name, string level, int stance, int[] policy)
	{
		this.model = model;
		card.Build(model);

		SetName(name);
		SetLevel(level);
		SetStance(stance);
		SetPolicy(policy);
	}

	public void SetName(string name)
	{
		nameLabel.text = name;
		nameLabel.Commit();
	}

	public void SetLevel(string rank)
	{
		levelLabel.text = rank;
		levelLabel.Commit();
	}

	public void SetStance(int stance)
	{
		// Stance 0 hides the label; other values are 1-based, so stance 1 reads the first string
		// of GUILD_STANCE_DIALOG_BUTTONS.
		if (stance == 0)
		{
			stanceLabelObj.SetActive(false);
			return;
		}
		stanceLabelObj.SetActive(true);

		stanceLabel.text = StringUtility.GUILD_STANCE_DIALOG_BUTTONS[stance - 1];
		stanceLabel.Commit();
	}

	public void SetPolicy(int[] policy)
	{
		policyLabel.text = GameUtility.MakeGuildMessage(policy);
		policyLabel.Commit();
	}

	public void Show()
	{
		card.Show(OpenCallBack);
	}

	private void OpenCallBack()
	{
		// Runs the pending action at most once, clearing it so a repeated callback does nothing.
		if (openFinish != null)
		{
			openFinish();
			openFinish = null;
		}
	}
}
