/*
 * Runs the end of a play session: the hint dialog, the attack-target combo markers, the result
 * screen chosen by mode, guild recruit or join offers after a battle, and the game-over and
 * continue flow. On a clear, GoToResult holds auto play and sends the clear request.
 * ShowResultView then opens a mode-specific screen whose close runs ResultCallBack, which may
 * offer a guild dialog before GoToMenu saves the result, marks seen units in the book and fades to
 * the menu scene. On a loss, IsDidContinue either resumes at once (stored continue hash matches
 * CDHash) or loops the game-over dialogs until the player continues with stones or confirms giving
 * up. A continue runs through DoContinue, the Continue overlay and DidContinue, which resets board
 * state before HideContinue and DidHideContinue return to the area.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class GameMainController : MonoBehaviour, IGameMain, IGameMainModuleHandler
{
	/// <summary>
	/// True when the current dungeon and floor match a row of the table, where each row is {dungeon
	/// id, floor id}. Both values must match in the same row: DungeonId 1000004 with FloorId
	/// 2000011 gives true, but DungeonId 1000004 with FloorId 2000002 gives false.
	/// </summary>
	private bool IS_HINT_23
	{
		get
		{
			int[,] hintFloors = new int[,]
			{
				{
					1000001,
					2000002
				},
				{
					1000004,
					2000011
				},
				{
					1000008,
					2000022
				},
				{
					1000009,
					2000027
				},
				{
					1000010,
					2000032
				},
				{
					1000011,
					2000037
				},
				{
					1000012,
					2000042
				},
				{
					1000013,
					2000047
				}
			};
			// GetUpperBound(0) is the last row index (7 for these eight rows), so the loop uses <=
			// rather than <.
			for (int i = 0; i <= hintFloors.GetUpperBound(0); i++)
			{
				int dungeonId = hintFloors[i, 0];
				int floorId = hintFloors[i, 1];
				if (dungeonId == GamePlayManager.Instance.DungeonId && floorId == GamePlayManager.Instance.FloorId)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Waits until no dialog is open, then picks one message source in priority order: challenge
	/// win or lose text, a fixed tip for the cleared dungeon floor, a random multiplayer tip, or a
	/// random general hint. The caller's continuation runs only after the player presses OK.
	/// </summary>
	private IEnumerator ShowHintsWithWait(bool failed, Action whenEnd)
	{
		while (DialogManager.Instance.IsShowDialog)
		{
			yield return null;
		}
		// Wraps whenEnd so the challenge music change on success happens before the caller's
		// continuation. whenEnd may be null.
		Action endAction = delegate()
		{
			if (this.IsChallenge && !failed)
			{
				SoundManager.Instance.PlayMusic(95);
			}
			if (whenEnd != null)
			{
				whenEnd();
			}
		};
		string message = string.Empty;
		if (this.IsChallenge)
		{
			// The failed flag selects txtLos over txtWin. If the selected text is empty, the code
			// falls through to the random tip branches below.
			message = ((!failed) ? GamePlayManager.Instance.FloorModel.c_data.txtWin : GamePlayManager.Instance.FloorModel.c_data.txtLos);
		}
		else if (this.IsDungeon || this.IsPromoDungeon)
		{
			// Fixed tips apply only to a successful run. A failed dungeon run leaves message empty
			// and gets a random tip instead.
			if (!failed)
			{
				int dungeonId = GamePlayManager.Instance.DungeonId;
				int floorId = GamePlayManager.Instance.FloorId;
				// Zero ids or a missing table skip the lookup. The first entry matching both ids
				// wins, and one of its messages is drawn at random.
				if (dungeonId != 0 && floorId != 0 && this.fixedTbl != null)
				{
					for (int i = 0; i < this.fixedTbl.Length; i++)
					{
						GameMainController.FixedTips fixedTips = this.fixedTbl[i];
						if (fixedTips.did == dungeonId && fixedTips.fid == floorId)
						{
							// The int overload of Random.Range excludes its upper bound, so for
							// three messages the index is 0, 1 or 2.
							int msgIndex = UnityEngine.Random.Range(0, fixedTips.msg_tbl.Length);
							message = fixedTips.msg_tbl[msgIndex];
							break;
						}
					}
				}
			}
		}
		// Any non-empty message takes priority over both random tip pools.
		if (!string.IsNullOrEmpty(message))
		{
			DialogManager.Instance.ShowSimpleDialog(message, StringUtility.OK, endAction, false, true);
		}
		else if (GamePlayManager.Instance.IsMpMode)
		{
			// Only the tips listed here can be drawn in multiplayer. Each listed tip has an equal
			// chance.
			StringUtility.Mp.TipsData[] mpTips = new StringUtility.Mp.TipsData[]
			{
				StringUtility.Mp.Tips.HINT_01,
				StringUtility.Mp.Tips.HINT_02,
				StringUtility.Mp.Tips.HINT_03,
				StringUtility.Mp.Tips.HINT_04,
				StringUtility.Mp.Tips.HINT_05,
				StringUtility.Mp.Tips.HINT_06,
				StringUtility.Mp.Tips.HINT_07,
				StringUtility.Mp.Tips.HINT_08,
				StringUtility.Mp.Tips.HINT_09,
				StringUtility.Mp.Tips.HINT_11,
				StringUtility.Mp.Tips.HINT_12,
				StringUtility.Mp.Tips.HINT_13,
				StringUtility.Mp.Tips.HINT_14,
				StringUtility.Mp.Tips.HINT_15,
				StringUtility.Mp.Tips.HINT_16,
				StringUtility.Mp.Tips.HINT_17,
				StringUtility.Mp.Tips.HINT_18,
				StringUtility.Mp.Tips.HINT_19,
				StringUtility.Mp.Tips.HINT_20,
				StringUtility.Mp.Tips.HINT_21,
				StringUtility.Mp.Tips.HINT_22,
				StringUtility.Mp.Tips.HINT_23,
				StringUtility.Mp.Tips.HINT_24,
				StringUtility.Mp.Tips.HINT_25,
				StringUtility.Mp.Tips.HINT_26,
				StringUtility.Mp.Tips.HINT_27,
				StringUtility.Mp.Tips.HINT_28,
				StringUtility.Mp.Tips.HINT_29,
				StringUtility.Mp.Tips.HINT_33,
				StringUtility.Mp.Tips.HINT_34,
				StringUtility.Mp.Tips.HINT_35,
				StringUtility.Mp.Tips.HINT_36,
				StringUtility.Mp.Tips.HINT_37,
				StringUtility.Mp.Tips.HINT_38,
				StringUtility.Mp.Tips.HINT_39,
				StringUtility.Mp.Tips.HINT_40,
				StringUtility.Mp.Tips.HINT_41,
				StringUtility.Mp.Tips.HINT_42,
				StringUtility.Mp.Tips.HINT_43,
				StringUtility.Mp.Tips.HINT_45,
				StringUtility.Mp.Tips.HINT_46
			};
			StringUtility.Mp.TipsData tipsData = mpTips[UnityEngine.Random.Range(0, mpTips.Length)];
			DialogManager.Instance.ShowDialog(tipsData.title, tipsData.body, StringUtility.OK, endAction, false, 0);
		}
		else
		{
			// Each entry is a string array read as [title, body] when the dialog is shown below.
			string[][] hintPairs = new string[][]
			{
				StringUtility.Game.hints.HINT_01,
				StringUtility.Game.hints.HINT_02,
				StringUtility.Game.hints.HINT_03,
				StringUtility.Game.hints.HINT_04,
				StringUtility.Game.hints.HINT_06,
				StringUtility.Game.hints.HINT_07,
				StringUtility.Game.hints.HINT_08,
				StringUtility.Game.hints.HINT_09,
				StringUtility.Game.hints.HINT_10,
				StringUtility.Game.hints.HINT_11,
				StringUtility.Game.hints.HINT_12,
				StringUtility.Game.hints.HINT_13,
				StringUtility.Game.hints.HINT_14,
				StringUtility.Game.hints.HINT_15,
				StringUtility.Game.hints.HINT_16,
				StringUtility.Game.hints.HINT_17,
				StringUtility.Game.hints.HINT_18,
				StringUtility.Game.hints.HINT_19,
				StringUtility.Game.hints.HINT_20,
				StringUtility.Game.hints.HINT_21,
				StringUtility.Game.hints.HINT_22,
				StringUtility.Game.hints.HINT_23,
				StringUtility.Game.hints.HINT_24,
				StringUtility.Game.hints.HINT_25,
				StringUtility.Game.hints.HINT_26,
				StringUtility.Game.hints.HINT_27,
				StringUtility.Game.hints.HINT_28,
				StringUtility.Game.hints.HINT_29
			};
			int hintIndex = UnityEngine.Random.Range(0, hintPairs.Length);
			string[] hint = hintPairs[hintIndex];
			// On floors matched by IS_HINT_23, the random pick is overridden so HINT_23 is always
			// shown. The random draw above still happens but its result is discarded.
			if (this.IS_HINT_23)
			{
				hint = StringUtility.Game.hints.HINT_23;
			}
			DialogManager.Instance.ShowDialog(hint[0], hint[1], StringUtility.OK, endAction, false, 0);
		}
	}

	/// <summary>
	/// Rebuilds the combo markers for one side. First it clears the old markers and arrows. Then
	/// every attack-ready unit of that side is scanned in the eight directions of its 3x3 attack
	/// range. Each enemy that is not in the grave at the reached cell gets a combined entry in
	/// attackTargetStab. Arrows are set up for normal-size attackers only.
	/// </summary>
	public void ShowAttackTargetMark(GameUtility.UnitStand stand)
	{
		this.HideAttackTargetMark(false);
		this.attackTargetStab.Clear();
		for (int i = 0; i < GamePlayManager.F_COL; i++)
		{
			for (int j = 0; j < GamePlayManager.F_ROW; j++)
			{
				UnitController unitController = this.unitRoot.GetUnitController(i, j);
				if (!(unitController == null))
				{
					if (unitController.Stand == stand)
					{
						if (unitController.AttackOK)
						{
							// The current unit (cuid) is skipped only while
							// isCurrentUnitOutOfRange is set. Every other qualifying unit always
							// contributes.
							if (unitController.Uid != this.gameMainModel.cuid || !this.isCurrentUnitOutOfRange)
							{
								// The grid is indexed by direction, k and l in 0..2 meaning
								// offsets -1..+1, so the centre [1,1] is the unit itself and is
								// skipped. Each cell holds a distance, and values below 1 mean no
								// attack that way.
								int[,] atkRange = unitController.GetAtkRange(this.unitRoot.GetUnitIndex(i, j));
								for (int k = 0; k < 3; k++)
								{
									for (int l = 0; l < 3; l++)
									{
										if (k != 1 || l != 1)
										{
											int range = atkRange[k, l];
											if (range >= 1)
											{
												// Only the single cell at exactly that distance is
												// tested, not the cells in between. Example: a unit
												// at (2,3) with k=0, l=2 and range 2 targets col
												// 2+(-1)*2=0, row 3+(1)*2=5.
												int targetCol = i + (k - 1) * range;
												int targetRow = j + (l - 1) * range;
												// Targets that fall off the board in any direction
												// are ignored.
												if (targetCol >= 0)
												{
													if (targetCol < GamePlayManager.F_COL)
													{
														if (targetRow >= 0)
														{
															if (targetRow < GamePlayManager.F_ROW)
															{
																UnitController targetUnit = this.unitRoot.GetUnitController(targetCol, targetRow);
																if (!(targetUnit == null))
																{
																	// Only living units of a different stand count as
																	// targets.
																	if (!targetUnit.Grave && targetUnit.Stand != unitController.Stand)
																	{
																		// When several attackers reach the same target, the
																		// entry is read, updated and written back. The
																		// update adds the attacker's AtkCnt to comboCount
																		// and bumps unitCount. The first attacker creates
																		// the entry with its AtkCnt and the target's
																		// BuffComboCnt. For example, a second attacker with
																		// AtkCnt 3 raises the stored combo by 3.
																		if (this.attackTargetStab.ContainsKey(targetUnit.Uid))
																		{
																			GameMainController.StAttackTarget attackTarget = this.attackTargetStab[targetUnit.Uid];
																			attackTarget.comboCount += unitController.AtkCnt;
																			attackTarget.unitCount++;
																			this.attackTargetStab[targetUnit.Uid] = attackTarget;
																		}
																		else
																		{
																			this.attackTargetStab.Add(targetUnit.Uid, new GameMainController.StAttackTarget(targetUnit, unitController.AtkCnt, targetUnit.BuffComboCnt));
																		}
																		// Larger attackers still add to combo counts but get
																		// no arrow or move icon.
																		if (UnityUtility.isNormal(unitController.Size))
																		{
																			unitController.AtkArrowInit(k, l, targetUnit.WorldPosition);
																			// Each recorded icon keeps the attacker and
																			// direction so ClearTargetMoveIconArray can reset
																			// that arrow later.
																			this.targetMoveIconArray.Add(new GameMainController.StTargetIcon(null, unitController, k, l));
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		// Counts are pushed only after the full scan so each target shows its final total. The
		// second argument flags targets hit by more than one unit.
		foreach (GameMainController.StAttackTarget stAttackTarget in this.attackTargetStab.Values)
		{
			stAttackTarget.unit.SetComboCount(stAttackTarget.comboCount, stAttackTarget.unitCount > 1, stAttackTarget.buffComboCount);
		}
		this.StartTargetMoveIocn();
	}

	/// <summary>
	/// Starts the icon animation only while the model's isFirstTargetMoveAction flag is set and at
	/// least one icon was recorded. Clearing the flag stops later calls from restarting it.
	/// </summary>
	private void StartTargetMoveIocn()
	{
		if (this.gameMainModel.isFirstTargetMoveAction && this.targetMoveIconArray.Count > 0)
		{
			this.unitRoot.StartTargetIconAnimation();
			this.PlayTargetMoveIcon();
			this.gameMainModel.isFirstTargetMoveAction = false;
		}
	}

	/// <summary>
	/// Hides the combo count on every unit and returns the largest duration any HideComboCount
	/// reported, so a caller can wait for the slowest one. Returns 0 when the board is empty.
	/// </summary>
	public float HideAttackTargetMark(bool animated)
	{
		float hideTime = 0f;
		for (int i = 0; i < GamePlayManager.F_COL; i++)
		{
			for (int j = 0; j < GamePlayManager.F_ROW; j++)
			{
				UnitController unitController = this.unitRoot.GetUnitController(i, j);
				if (!(unitController == null))
				{
					float unitHideTime = unitController.HideComboCount(animated);
					hideTime = Mathf.Max(hideTime, unitHideTime);
				}
			}
		}
		// Arrows are reset together with the markers; ShowAttackTargetMark depends on this
		// happening before it rebuilds.
		this.ClearTargetMoveIconArray();
		return hideTime;
	}

	private void ClearTargetMoveIconArray()
	{
		for (int i = 0; i < this.targetMoveIconArray.Count; i++)
		{
			// Calls AtkArrowInit with only the stored direction, unlike the three-argument call in
			// ShowAttackTargetMark that aims the arrow at a target.
			this.targetMoveIconArray[i].attacker.AtkArrowInit(this.targetMoveIconArray[i].atkCol, this.targetMoveIconArray[i].atkRow);
		}
		this.targetMoveIconArray.Clear();
	}

	/// <summary>
	/// The animation state is just this timer and flag; both play and stop restart the timer at
	/// zero.
	/// </summary>
	public void PlayTargetMoveIcon()
	{
		this.targetMoveIconAnimationTimer = 0f;
		this.isTargetMoveIconAnimation = true;
	}

	public void StopTargetMoveIcon()
	{
		this.targetMoveIconAnimationTimer = 0f;
		this.isTargetMoveIconAnimation = false;
	}

	/// <summary>
	/// Auto play is locked before Chk and the clear request so it cannot act while the result is
	/// pending.
	/// </summary>
	private void GoToResult()
	{
		AutoPlayModule.Instance.OnLock();
		this.Chk();
		this.WWWClearRequest();
	}

	/// <summary>
	/// Chooses the result screen by mode. Every path ends in ResultCallBack, called directly, from
	/// an overlay's close, or from a dialog. IsChallenge is tested first, so a challenge never
	/// reaches the dungeon branch even if IsDungeon is also true.
	/// </summary>
	private void ShowResultView()
	{
		if (this.IsChallenge)
		{
			if (GamePlayManager.Instance.ResultData.HasReward)
			{
				RewardModel[] rewards = GamePlayManager.Instance.FloorModel.c_data.rewards;
				// Only the first reward is shown. A missing or empty reward list falls back to
				// calling ResultCallBack directly.
				if (rewards != null && rewards.Length > 0)
				{
					DialogManager.Instance.ShowClearBonusDialog(rewards[0], true, new Action(this.ResultCallBack), false);
					GameManager.Instance.UpdateUserRTData = true;
					return;
				}
			}
			this.ResultCallBack();
		}
		else if (this.IsDungeon)
		{
			if (GamePlayManager.Instance.IsMpMode)
			{
				if (GamePlayManager.Instance.IsFortress)
				{
					this.overlayController.Show(GameOverlayViewController.OverlayView.MpFortressResultView, this, new Action(this.ResultCallBack), true, null);
				}
				else
				{
					this.overlayController.Show(GameOverlayViewController.OverlayView.MpResultView, this, new Action(this.ResultCallBack), true, null);
				}
			}
			else
			{
				this.overlayController.Show(GameOverlayViewController.OverlayView.Result, this, new Action(this.ResultCallBack), true, null);
			}
		}
		else if (this.IsBattle)
		{
			// A stone bet may show a notice before the battle result. On a win, ConsumeStone is
			// called with the ranking battle cost and the normal result overlay follows the
			// notice. On a loss or an "except" outcome, the bonus flag is cleared and action is
			// swapped for ResultCallBack, so the result overlay is skipped.
			bool showResultNow = true;
			Action action = delegate()
			{
				this.overlayController.Show(GameOverlayViewController.OverlayView.BattleResult, this, new Action(this.ResultCallBack), true, null);
			};
			if (GameManager.Instance.BetStoneBattleResult != GameManager.BetStoneResultType.NoBet)
			{
				string notice = string.Empty;
				if (GameManager.Instance.BetStoneBattleResult == GameManager.BetStoneResultType.WonWithBet)
				{
					notice = StringUtility.RANKING_BATTLE_WIN_STONE;
					UserManager.Instance.ConsumeStone(GameUtility.COST_RANKINGBATTLE_STONE);
				}
				else if (GameManager.Instance.BetStoneBattleResult == GameManager.BetStoneResultType.LoseWithBet)
				{
					notice = StringUtility.RANKING_BATTLE_LOSE_STONE;
					GameManager.Instance.HasBattleBonus = false;
					action = new Action(this.ResultCallBack);
				}
				else if (GameManager.Instance.BetStoneBattleResult == GameManager.BetStoneResultType.ExceptWithBet)
				{
					notice = StringUtility.RANKING_BATTLE_CLOSED_STONE;
					GameManager.Instance.HasBattleBonus = false;
					action = new Action(this.ResultCallBack);
				}
				// With a notice, the dialog's OK runs action. Any other bet value leaves notice
				// empty, so action runs at once below.
				if (!string.IsNullOrEmpty(notice))
				{
					DialogManager.Instance.ShowSimpleDialog(notice, StringUtility.OK, action, true, true);
					showResultNow = false;
				}
			}
			if (showResultNow)
			{
				action();
			}
		}
		else
		{
			this.overlayController.Show(GameOverlayViewController.OverlayView.GvmResult, this, new Action(this.ResultCallBack), true, null);
		}
	}

	/// <summary>
	/// Dungeon and Gvm modes go straight to the menu. Otherwise, a guild master with free slots
	/// facing an opponent without a guild (bGid &lt;= 0) is offered to recruit the opponent's
	/// leader. A guildless player facing a guilded opponent is offered to join that guild. Every
	/// branch finishes in GoToMenu.
	/// </summary>
	private void ResultCallBack()
	{
		if (this.IsDungeon)
		{
			this.GoToMenu();
		}
		else if (this.IsGvm)
		{
			this.GoToMenu();
		}
		else if (GuildManager.Instance.IsMaster && !GuildManager.Instance.Guild.IsMemberFull && GamePlayManager.Instance.BattleResultData.bGid <= 0L)
		{
			GameUnitModel leader = GamePlayManager.Instance.Enemy.GetLeader(0, false);
			// Builds the leader's unit model only for display in the recruit dialog. The
			// sub-attribute values are passed as 0 here, unlike the join dialog.
			UnitModel model = UnitModel.GetUnitModel(leader.Id, leader.Uid, leader.Lv, leader.LSkill, 0, 0, 0, leader.Badges, null, 0, null, false);
			string bname = GamePlayManager.Instance.Bname;
			string rank = GamePlayManager.Instance.Brank.ToString();
			DialogManager.Instance.ShowGuildRecruitGameDialog(model, bname, rank, delegate
			{
				this.RequestGuildInviteMember(new Action(this.GoToMenu));
			}, delegate
			{
				this.GoToMenu();
			}, true);
		}
		else if (GuildManager.Instance.GuildId <= 0L && 0L < GamePlayManager.Instance.BattleResultData.bGid)
		{
			this.ShowGuildJoinGameDialog(new Action(this.GoToMenu));
		}
		else
		{
			this.GoToMenu();
		}
	}

	/// <summary>
	/// Sends the invite to the opponent (Buid). attempt is declared as null first so the lambda can
	/// call itself from the retry dialog. The retry flag is forwarded to the request. The loading
	/// dialog is always hidden before any result dialog opens.
	/// </summary>
	private void RequestGuildInviteMember(Action whenEnd)
	{
		int buid = GamePlayManager.Instance.Buid;
		Action<bool> attempt = null;
		attempt = delegate(bool retry)
		{
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
			GuildManager.Instance.RequestGuildInviteMember(buid, delegate
			{
				DialogManager.Instance.Hide(delegate
				{
					DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_INVITE_SUCCESS, StringUtility.YES, whenEnd, true, true);
				});
			}, delegate(WWW_ERROR_CODE errorCode)
			{
				DialogManager.Instance.Hide(delegate
				{
					// The listed guild errors are final outcomes: the WWW queue is cleared, a
					// message is shown and whenEnd follows. Any other error offers a retry through
					// attempt(true), or whenEnd if declined.
					if (errorCode == WWW_ERROR_CODE.GuildUserAlreadyRequested)
					{
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_USER_ALREADY_REQUESTED, StringUtility.YES, whenEnd, true, true);
					}
					else if (errorCode == WWW_ERROR_CODE.GuildUserAlreadyRecruited)
					{
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ERROR_ALREADY_RECRUITED, StringUtility.YES, whenEnd, true, true);
					}
					else if (errorCode == WWW_ERROR_CODE.GuildAlreadyJoined)
					{
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ERROR_ALREADY_JOINED, StringUtility.YES, whenEnd, true, true);
					}
					else if (errorCode == WWW_ERROR_CODE.GuildMemberFull)
					{
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_MEMBER_FULL, StringUtility.YES, whenEnd, true, true);
					}
					else if (errorCode == WWW_ERROR_CODE.GuildRecruiteLimitOver)
					{
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_RECRUIT_LIMIT_OVER, StringUtility.YES, whenEnd, true, true);
					}
					else if (errorCode == WWW_ERROR_CODE.GuildInviteLimitOver)
					{
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_INVITE_LIMIT_OVER, StringUtility.YES, whenEnd, true, true);
					}
					else
					{
						DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate
						{
							attempt(true);
						}, whenEnd, true);
					}
				});
			}, retry);
		};
		attempt(false);
	}

	/// <summary>
	/// Looks up the opponent's guild by its id, passed as a string, using the same retry shape as
	/// the invite. An empty result shows "not found". Otherwise the first guild is offered, and
	/// accepting hands whenEnd on to RequestGuildJoin, so the menu is reached after the join
	/// request finishes.
	/// </summary>
	private void ShowGuildJoinGameDialog(Action whenEnd)
	{
		long gid = GamePlayManager.Instance.BattleResultData.bGid;
		Action<bool> attempt = null;
		attempt = delegate(bool retry)
		{
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
			GuildManager.Instance.RequestGuildSearch(4, gid.ToString(), delegate(GuildSearchResultModel res)
			{
				DialogManager.Instance.Hide(delegate
				{
					if (res.guilds.Length == 0)
					{
						DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_NOT_FOUND, StringUtility.YES, whenEnd, true, true);
					}
					else
					{
						GuildListModel guild = res.guilds[0];
						GameUnitModel leader = GamePlayManager.Instance.Enemy.GetLeader(0, false);
						// Unlike the recruit dialog, this model carries the leader's Sub1AttrVal
						// and Sub2AttrVal.
						UnitModel model = UnitModel.GetUnitModel(leader.Id, leader.Uid, leader.Lv, leader.LSkill, 0, leader.Sub1AttrVal, leader.Sub2AttrVal, leader.Badges, null, 0, null, false);
						DialogManager.Instance.ShowGuildJoinGameDialog(model, guild.gName, guild.gLv.ToString(), guild.gDismissSt, guild.gPolicy, delegate
						{
							this.RequestGuildJoin(gid, whenEnd);
						}, whenEnd, true);
					}
				});
			}, delegate(WWW_ERROR_CODE errorCode)
			{
				DialogManager.Instance.Hide(delegate
				{
					if (errorCode == WWW_ERROR_CODE.GuildNotFound)
					{
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_NOT_FOUND, StringUtility.YES, whenEnd, true, true);
					}
					else if (errorCode == WWW_ERROR_CODE.GuildUserAlreadyRequested)
					{
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ALREADY_REQUESTED, StringUtility.YES, whenEnd, true, true);
					}
					else if (errorCode == WWW_ERROR_CODE.GuildUserAlreadyRecruited)
					{
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_USER_ALREADY_INVITED, StringUtility.YES, whenEnd, true, true);
					}
					else
					{
						DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate
						{
							attempt(true);
						}, whenEnd, true);
					}
				});
			}, retry);
		};
		attempt(false);
	}

	/// <summary>
	/// Sends the join request with the same attempt and retry pattern. Success and the listed
	/// errors all end in whenEnd after the player confirms.
	/// </summary>
	private void RequestGuildJoin(long gid, Action whenEnd)
	{
		Action<bool> attempt = null;
		attempt = delegate(bool retry)
		{
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
			GuildManager.Instance.RequestGuildRequest(gid, delegate(GuildRequestResultModel res)
			{
				DialogManager.Instance.Hide(delegate
				{
					DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_JOIN_REQUESTED, StringUtility.YES, whenEnd, true, true);
				});
			}, delegate(WWW_ERROR_CODE errorCode)
			{
				DialogManager.Instance.Hide(delegate
				{
					if (errorCode == WWW_ERROR_CODE.GuildNotFound)
					{
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_NOT_FOUND, StringUtility.YES, whenEnd, true, true);
					}
					else if (errorCode == WWW_ERROR_CODE.GuildAlreadyJoined)
					{
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ALREADY_JOINED, StringUtility.YES, whenEnd, true, true);
					}
					else if (errorCode == WWW_ERROR_CODE.GuildMemberFull)
					{
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_MEMBER_FULL, StringUtility.YES, whenEnd, true, true);
					}
					else
					{
						DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate
						{
							attempt(true);
						}, whenEnd, true);
					}
				});
			}, retry);
		};
		attempt(false);
	}

	/// <summary>
	/// A locally saved continue hash that is non-empty and equal to UserManager's CDHash resumes
	/// the game directly through DoContinue(false), which consumes no stone. Anything else opens
	/// the game-over dialog.
	/// </summary>
	private void IsDidContinue()
	{
		string savedHash = SaveManager.Instance.LoadContinueHash();
		string cDHash = UserManager.Instance.CDHash;
		if (string.IsNullOrEmpty(savedHash) || string.IsNullOrEmpty(cDHash) || savedHash.CompareTo(cDHash) != 0)
		{
			this.ShowGameOverDialog();
		}
		else
		{
			this.input.OnLock();
			// Input is locked before the coroutine starts. StartCoroutine by string name requires
			// the method name to match exactly, so renaming DoDidContinue breaks this call.
			base.StartCoroutine("DoDidContinue");
		}
	}

	private IEnumerator DoDidContinue()
	{
		// Waits for the end of the frame before continuing.
		yield return this.m_waitEndFrame;
		this.DoContinue(false);
		yield break;
	}

	private void StopAutoPlay()
	{
		AutoPlayModule.Instance.OnPause();
		AutoPlayModule.Instance.OnSyncFlags();
	}

	private void ShowGameOverDialog()
	{
		base.StartCoroutine(this.ShowGameOverDialogWithWait());
	}

	/// <summary>
	/// Waits for any open dialog to close, then picks the message: endurance areas first, then
	/// turn-limited areas (area turn or not), otherwise the default. string.Format inserts the
	/// player's MStone count into the chosen template, and the title depends on whether the
	/// continue type is turnover.
	/// </summary>
	private IEnumerator ShowGameOverDialogWithWait()
	{
		while (DialogManager.Instance.IsShowDialog)
		{
			yield return null;
		}
		string message = StringUtility.GAMEOVER_DIALOG1_1_MESSAGE;
		if (GamePlayManager.Instance.IsEnduranceArea)
		{
			message = StringUtility.GAMEOVER_DIALOG1_4_MESSAGE;
		}
		else if (GamePlayManager.Instance.HasLimitTurn)
		{
			if (GamePlayManager.Instance.HasAreaTurn)
			{
				message = StringUtility.GAMEOVER_DIALOG1_3_MESSAGE;
			}
			else
			{
				message = StringUtility.GAMEOVER_DIALOG1_2_MESSAGE;
			}
		}
		// "Yes" with stones leads to a confirm and then WWWContinueRequest. "Yes" without stones
		// offers a purchase. "No" goes to the give-up confirmation. Every decline returns to
		// ShowGameOverDialog, so the loop lasts until a continue request or GameOver.
		DialogManager.Instance.ShowYesNoDialog((GamePlayManager.Instance.ContinueType != GamePlayManager.CONTINUE_TYPE.turnover) ? StringUtility.GAMEOVER_DIALOG1_TITLE : StringUtility.GAMEOVER_DIALOG1_2_TITLE, string.Format(message, UserManager.Instance.MStone), StringUtility.YES, StringUtility.NO, delegate
		{
			if (UserManager.Instance.MStone > 0)
			{
				DialogManager.Instance.ShowYesNoDialog(StringUtility.CONTINUE_CONFIRM_DIALOG_TITLE, StringUtility.CONTINUE_CONFIRM_DIALOG_MESSAGE, StringUtility.YES, StringUtility.NO, delegate
				{
					this.WWWContinueRequest();
				}, delegate
				{
					this.ShowGameOverDialog();
				}, false, 0);
			}
			else
			{
				DialogManager.Instance.ShowYesNoDialog(StringUtility.GAMEOVER_DIALOG3_TITLE, StringUtility.GAMEOVER_DIALOG3_MESSAGE, StringUtility.BUY_OK, StringUtility.NO, delegate
				{
					// If the purchase flow fails, the game-over dialog is reopened.
					this.BuyMStone(delegate
					{
						this.ShowGameOverDialog();
					});
				}, delegate
				{
					this.ShowGameOverDialog();
				}, false, 0);
			}
		}, delegate
		{
			this.ShowGameOverReDialog();
		}, false, 0);
		yield break;
	}

	/// <summary>
	/// Second confirmation before giving up: "Yes" ends the game, "No" returns to the first
	/// game-over dialog.
	/// </summary>
	private void ShowGameOverReDialog()
	{
		DialogManager.Instance.ShowYesNoDialog(StringUtility.GAMEOVER_DIALOG2_TITLE, StringUtility.GAMEOVER_DIALOG2_MESSAGE, StringUtility.YES, StringUtility.NO, delegate
		{
			this.GameOver();
		}, delegate
		{
			this.ShowGameOverDialog();
		}, false, 0);
	}

	private void GameOverReDialogCallBack(int index)
	{
		if (index == 0)
		{
			DialogManager.Instance.Hide(null);
		}
		else
		{
			DialogManager.Instance.Hide(null);
		}
	}

	/// <summary>
	/// Confirms the player's age first. AgeType.None reopens the game-over dialog. Otherwise input
	/// is locked, the age is stored and the purchase overlay opens with no close callback.
	/// DidBuyMStone is the way back out. The failure delegate calls whenFailed when it is not null.
	/// </summary>
	public void BuyMStone(Action whenFailed)
	{
		DialogManager.Instance.ShowConfirmAgeDialog(delegate(GameUtility.AgeType aType)
		{
			if (aType == GameUtility.AgeType.None)
			{
				this.ShowGameOverDialog();
			}
			else
			{
				this.input.OnLock();
				GamePlayManager.Instance.AgeType = aType;
				this.overlayController.Show(GameOverlayViewController.OverlayView.BuyMStone, this, null, true, null);
			}
		}, delegate(GameUtility.AgeType aType)
		{
			if (whenFailed != null)
			{
				whenFailed();
			}
		});
	}

	/// <summary>
	/// Hides the purchase overlay, unlocks input and reopens the game-over dialog so the new stone
	/// count appears in its message.
	/// </summary>
	public void DidBuyMStone()
	{
		this.overlayController.Hide(delegate
		{
			this.input.OffLock();
			this.ShowGameOverDialog();
		});
	}

	/// <summary>
	/// Clears the pawn, then hides the cut-in that matches the continue type. After that, hints are
	/// shown as failed with WWWFailedRequest as their continuation.
	/// </summary>
	private void GameOver()
	{
		GamePlayManager.Instance.ClearPawn();
		if (GamePlayManager.Instance.ContinueType == GamePlayManager.CONTINUE_TYPE.turnover)
		{
			this.cutIn.GameTurnLimitOverHide(false, delegate
			{
				this.ShowHints(true, new Action(this.WWWFailedRequest));
			});
		}
		else
		{
			this.cutIn.GameOverHide(false, delegate
			{
				this.ShowHints(true, new Action(this.WWWFailedRequest));
			});
		}
	}

	/// <summary>
	/// Locks input, saves the mode's result and marks units as checked in the book, then fades to
	/// black over one second before switching to the menu tab for the mode. Dungeons other than
	/// challenges mark the enemies shown in the current area. Battles mark the enemy units, and Gvm
	/// marks the first friend when one exists.
	/// </summary>
	public void GoToMenu()
	{
		this.input.OnLock();
		GamePlayManager.Instance.ClearVTransNoTurnResetUid();
		if (this.IsDungeon)
		{
			GamePlayManager.Instance.SaveResult();
			if (!this.IsChallenge)
			{
				List<int> showedEnemyIds = GamePlayManager.Instance.GetShowedEnemyIds(GamePlayManager.Instance.AreaIndex);
				for (int i = 0; i < showedEnemyIds.Count; i++)
				{
					int id = showedEnemyIds[i];
					UserManager.Instance.UpdateBook(id, GameUtility.BookStatus.Checked);
				}
			}
		}
		else if (this.IsBattle)
		{
			GamePlayManager.Instance.SaveBattleResult();
			List<GameUnitModel> enemies = GamePlayManager.Instance.Enemy.Units(0, false);
			for (int i = 0; i < enemies.Count; i++)
			{
				GameUnitModel gameUnitModel = enemies[i];
				bool skipBook = false;
				// An awakened enemy is skipped only when awakenSender[1].monsters exists and lacks
				// its id. With monsters holding id 500, an awakened enemy 500 is marked and an
				// awakened enemy 600 is not. Without sender data, awakened enemies are marked too.
				if (gameUnitModel.IsAwaken && GamePlayManager.Instance.awakenSender != null && GamePlayManager.Instance.awakenSender[1] != null && GamePlayManager.Instance.awakenSender[1].monsters != null)
				{
					List<GamePlayManager.AwakeningSenderUnit> monsters = GamePlayManager.Instance.awakenSender[1].monsters;
					skipBook = true;
					for (int j = 0; j < monsters.Count; j++)
					{
						if (monsters[j].id == gameUnitModel.Id)
						{
							skipBook = false;
							break;
						}
					}
				}
				if (!skipBook)
				{
					UserManager.Instance.UpdateBook(gameUnitModel.Id, GameUtility.BookStatus.Checked);
				}
			}
		}
		else
		{
			GamePlayManager.Instance.SaveGvmResult();
			GameUnitModel friend = GamePlayManager.Instance.Player.GetFriend(0);
			if (friend != null)
			{
				UserManager.Instance.UpdateBook(friend.Id, GameUtility.BookStatus.Checked);
			}
		}
		this.fadeMask.FadeOut(delegate
		{
			// Home is the default, so dungeon runs return to the Home tab.
			GameUtility.TabType type = GameUtility.TabType.Home;
			if (this.IsBattle)
			{
				type = GameUtility.TabType.Battle;
			}
			else if (this.IsGvm)
			{
				type = GameUtility.TabType.Guild;
			}
			SceneManager.Instance.GoToMenu(type, null);
		}, Color.black, 1f, true);
	}

	/// <summary>
	/// Locks input and fades out, then resets TokenSend before push notifications are initialised
	/// again and the title scene loads.
	/// </summary>
	private void GoToTitle()
	{
		this.input.OnLock();
		this.fadeMask.FadeOut(delegate
		{
			Initializer.TokenSend = false;
			Initializer.InitPushNotification();
			SceneManager.Instance.GoToTitle(null);
		}, Color.black, 1f, true);
	}

	/// <summary>
	/// The continue paid through WWWContinueRequest may consume one stone. The resume path from
	/// IsDidContinue passes false. The cut-in hide matching the continue type runs first, and the
	/// Continue overlay's close then runs DidContinue.
	/// </summary>
	private void DoContinue(bool doConsumeStone)
	{
		if (doConsumeStone)
		{
			UserManager.Instance.ConsumeStone(1);
		}
		if (GamePlayManager.Instance.ContinueType == GamePlayManager.CONTINUE_TYPE.turnover)
		{
			this.cutIn.GameTurnLimitOverHide(true, delegate
			{
				this.overlayController.Show(GameOverlayViewController.OverlayView.Continue, this, new Action(this.DidContinue), true, null);
			});
		}
		else
		{
			this.cutIn.GameOverHide(true, delegate
			{
				this.overlayController.Show(GameOverlayViewController.OverlayView.Continue, this, new Action(this.DidContinue), true, null);
			});
		}
	}

	/// <summary>
	/// Resets play state for the continue. The continue hash is deleted so a later IsDidContinue
	/// cannot resume again without payment. Auto play is paused before the turn changes. Field,
	/// unit queues, guides and leader skill are restored, the save is resumed, and auto play is
	/// unlocked.
	/// </summary>
	private void DidContinue()
	{
		AwakenWeakPoint.Continue(this.unitRoot, AwakenBase.CALL_TIMING.BEGIN_CONTINUE);
		AwakenSkillPillar.ResetUnitSkillPillarLv(this.unitRoot, 0);
		SaveManager.Instance.DeleteContinueHash();
		this.StopAutoPlay();
		// Captures whether it was already the player's turn before CurrentTurn is overwritten, so
		// this line must stay above that assignment.
		GamePlayManager.Instance.IsNotDecBuffAtTurnStart = (this.CurrentTurn == GameUtility.UnitStand.Player);
		this.CurrentTurn = GameUtility.UnitStand.Player;
		GamePlayManager.Instance.ResetAssault();
		this.gameMainModel.ClearChainSkillOrder();
		this.fieldRoot.DoContinue();
		this.MoveRange.HideMoveRange(false);
		this.AbilityRange.ClearGuides();
		this.unitRoot.EdgeArmorList.Clear();
		this.unitRoot.SkillDmgCounterList.Clear();
		this.unitRoot.ClearAttachList();
		this.unitRoot.ClearDrainQueue();
		this.unitRoot.ClearCurseCounterQueue();
		this.unitRoot.Continue();
		this.fieldRoot.SetSlate4Continue();
		this.fieldRoot.SetFieldObj(this.IsLargeUnitArea);
		this.fieldRoot.SetSkillFieldObjectWhenContinue(this.IsLargeUnitArea);
		this.fieldRoot.SetLavaDamageUidWhenContinue();
		this.gameMainModel.firstAttacking = false;
		this.LeaderSkill.DoSetPlayer(false, false);
		this.guiController.Continue();
		this.IsContinue = true;
		this.ResumeSave(false);
		GamePlayManager.Instance.ResumeSaveDisk();
		if (GamePlayManager.Instance.IsMpMode)
		{
			// In multiplayer, a connect status of 1 is reset to 0 before the time counts restart.
			if (MpManager.Instance.ConnectStatus == 1)
			{
				MpManager.Instance.ConnectStatus = 0;
			}
			MpManager.Instance.RestartTimeCounts(false);
			this.LockStampAndYellButton(false);
		}
		AutoPlayModule.Instance.OnUnlock();
		// Invoke by name needs the method name to match exactly. After 0.2 seconds HideContinue
		// closes the overlay, and DidHideContinue then shows the area.
		base.Invoke("HideContinue", 0.2f);
	}

	private void HideContinue()
	{
		this.overlayController.Hide(new Action(this.DidHideContinue));
	}

	private void DidHideContinue()
	{
		this.ShowArea();
	}
}
