/*
 * Decides whether any living, non-grave unit on the player side, or among the enemies of the
 * current area, meets this entry's buff, alternative buff or detach condition. When no unit does,
 * the entry's text and icon background are dimmed. Build gathers the unit lists, sets up the
 * condition checkers and returns the result. SetText scales text to fit a fixed width, and SetIcon
 * sets the sprite and toggles the seal mark. Awake must run first, because it caches the child
 * text, background and icon components these methods use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameMenuExplainObjectController : MonoBehaviour
{
	private const float MAX_TEXT_WIDTH = 220f;

	private const float DEFAULT_TEXT_SCALE = 0.9f;

	public BuffType buffType;

	public BuffType orBuffType;

	public DetachType etcType;

	[SerializeField]
	private tk2dSprite sealSprite;

	private tk2dTextMesh text;

	private tk2dSlicedSprite iconBg;

	private tk2dSprite icon;

	private Func<GameUnitModel, bool>[] etcChecker;

	public void Awake()
	{
		this.text = base.GetComponentInChildren<tk2dTextMesh>();
		this.iconBg = base.GetComponent<tk2dSlicedSprite>();
		this.icon = base.GetComponentInChildren<tk2dSprite>();
		this.sealSprite.gameObject.SetActive(false);
	}

	private bool CheckBind(GameUnitModel unitmodel)
	{
		return false;
	}

	private bool CheckCharge(GameUnitModel unitmodel)
	{
		// Matches only when this entry's etcType is Charge and the unit is currently charging a
		// skill.
		return this.etcType == DetachType.Charge && unitmodel.SkillCharging;
	}

	public void Update()
	{
	}

	public bool Build()
	{
		bool found = false;
		// If anything inside throws, the exception is discarded and found is returned as it stood
		// at that point.
		try
		{
			List<GameUnitModel> modelListPlayer = GamePlayManager.Instance.Player.Units(0, true);
			List<GameUnitModel> models = GamePlayManager.Instance.Enemy.Units(GamePlayManager.Instance.AreaIndex, true);
			// Check calls these checkers for the detach condition, so Build must set them before
			// it runs Check.
			this.etcChecker = new Func<GameUnitModel, bool>[]
			{
				new Func<GameUnitModel, bool>(this.CheckBind),
				new Func<GameUnitModel, bool>(this.CheckCharge)
			};
			if (modelListPlayer != null)
			{
				found = this.Check(modelListPlayer);
			}
			// Enemy units are searched only when no player unit matched.
			if (!found && models != null)
			{
				found = this.Check(models);
			}
			if (found)
			{
				this.FullAlphaObjects();
			}
			else
			{
				this.NonFullAlphaObjects();
			}
		}
		catch (Exception)
		{
		}
		return found;
	}

	private void FullAlphaObjects()
	{
		if (this.text != null)
		{
			this.text.color = new Color(1f, 1f, 1f, 1f);
			this.text.Commit();
		}
		if (this.iconBg != null)
		{
			this.iconBg.color = new Color(this.iconBg.color.r, this.iconBg.color.g, this.iconBg.color.b, 1f);
		}
	}

	private void NonFullAlphaObjects()
	{
		if (this.text != null)
		{
			// An alpha of 0.45 marks an entry whose condition no unit currently meets.
			this.text.color = new Color(1f, 1f, 1f, 0.45f);
			this.text.Commit();
		}
		if (this.iconBg != null)
		{
			this.iconBg.color = new Color(this.iconBg.color.r, this.iconBg.color.g, this.iconBg.color.b, 0.45f);
		}
	}

	public void SetText(string text)
	{
		Vector2 customMeshDimensionsForString = this.text.GetCustomMeshDimensionsForString(text);
		// The scale is 220 divided by the unscaled text width, capped at 0.9: a 440-wide string
		// gets 0.5, while a 200-wide one gives 1.1 and is capped to 0.9.
		float scale = MAX_TEXT_WIDTH / customMeshDimensionsForString.x;
		if (scale > DEFAULT_TEXT_SCALE)
		{
			scale = DEFAULT_TEXT_SCALE;
		}
		this.text.scale = new Vector3(scale, scale, scale);
		UnityUtility.SetText(this.text, text);
	}

	public void SetIcon(string spriteName, bool isSeal = false)
	{
		if (!this.icon.SetSprite(spriteName))
		{
		}
		this.sealSprite.gameObject.SetActive(isSeal);
	}

	private bool Check(List<GameUnitModel> models)
	{
		bool found = false;
		int i = 0;
		int count = models.Count;
		while (i < count)
		{
			// Dead or grave units never count toward a match.
			if (!models[i].Dead && !models[i].Grave)
			{
				// The tests run in order: buffType first, then orBuffType, then the detach
				// checkers; a None type skips its test.
				if (!found && this.buffType != BuffType.None && models[i].HasBuff(this.buffType))
				{
					found = true;
				}
				else if (!found && this.orBuffType != BuffType.None && models[i].HasBuff(this.orBuffType))
				{
					found = true;
				}
				else if (!found && this.etcType != DetachType.None)
				{
					int j = 0;
					int checkerCount = this.etcChecker.Length;
					while (j < checkerCount)
					{
						if (this.etcChecker[j](models[i]))
						{
							found = true;
							break;
						}
						j++;
					}
				}
			}
			if (found)
			{
				break;
			}
			i++;
		}
		return found;
	}
}
