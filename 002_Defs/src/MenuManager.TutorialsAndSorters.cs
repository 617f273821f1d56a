/*
 * Drives the menu screen's one-time guide dialogs, the name-registration step that ends the
 * opening tutorial, and prompts for guild invitations, slate rewards and app review. It also
 * builds comparers for unit lists, prunes stale sort filters, and keeps a local mail cache. Most
 * Check* methods take a whenEnd continuation and either show a dialog or call whenEnd at once, so
 * callers can chain them; completion is recorded through TutorialManager.SetExtTutorialClear,
 * which is handed the continuation. The mail methods share the mails dictionary, the readMails
 * list and the mailUpdated dirty flag, and SaveMails writes the cache only when that flag is set
 * or a save is forced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class MenuManager : SingletonMonoBehaviour, WWWOperationDelegate, WWWManagerDelegate
{
   #region battle ticket tutorial

   /// <summary>
   /// Shows the battle-ticket guide with an arrow; when the dialog closes, the arrow is destroyed
   /// before id 1260 is recorded, and whenEnd runs through SetExtTutorialClear once the record is
   /// done.
   /// </summary>
   private void BattleTicketTutorial(Action whenEnd)
   {
      GameManager.Instance.CreateVsTicketArrow();
      DialogManager.Instance.ShowTutorialDialog(StringUtility.Tutorial.TUTORIAL_BATTLE_TICKET_01,
         GameUtility.DialogPosition.Middle,
         () =>
         {
            GameManager.Instance.DestroyTutorialArrow();
            TutorialManager.Instance.SetExtTutorialClear(1260, whenEnd);
         }
      );
   }

   #endregion

   #region check bp fever tutorial

   /// <summary>
   /// Shows the guide only if id 1080 is not yet cleared and fever is active right now; otherwise
   /// the chain continues at once, with a null whenEnd allowed.
   /// </summary>
   public void CheckBPFeverTutorial(Action whenEnd)
   {
      if (!TutorialManager.Instance.IsExtTutorialClear(1080) && GameManager.Instance.IsBpFever)
      {
         BPFeverTutorial(whenEnd);
      }
      else
      {
         if (whenEnd != null)
         {
            whenEnd();
         }
      }
   }

   /// <summary>
   /// A true result marks 1080 cleared and continues from there; a false result continues without
   /// marking, so the same images are offered again on the next check.
   /// </summary>
   private void BPFeverTutorial(Action whenEnd)
   {
      DialogManager.Instance.ShowTutorialImages(TutorialManager.GetExtTutorialAssetIds(1080),
         false, GameUtility.DialogPosition.Middle, (result) =>
         {
            if (result)
            {
               TutorialManager.Instance.SetExtTutorialClear(1080, whenEnd);
            }
            else
            {
               if (whenEnd != null)
               {
                  whenEnd();
               }
            }
         }, false, true);
   }

   #endregion

   #region check novice boost tutorial

   /// <summary>
   /// Needs both an uncleared id 1020 and an active novice bonus; a user without the bonus skips
   /// straight to whenEnd.
   /// </summary>
   private void CheckNoviceBoostTutorial(Action whenEnd)
   {
      if (!TutorialManager.Instance.IsExtTutorialClear(1020) && UserManager.Instance.HasNoviceBonus)
      {
         NoviceBoostTutorial(whenEnd);
      }
      else
      {
         if (whenEnd != null)
         {
            whenEnd();
         }
      }
   }

   /// <summary>
   /// Same result handling as the fever guide: only a true result records 1020, and a false one
   /// leaves it to be offered again.
   /// </summary>
   private void NoviceBoostTutorial(Action whenEnd)
   {
      DialogManager.Instance.ShowTutorialImages(TutorialManager.GetExtTutorialAssetIds(1020),
         false, GameUtility.DialogPosition.Middle, (result) =>
         {
            if (result)
            {
               TutorialManager.Instance.SetExtTutorialClear(1020, whenEnd);
            }
            else
            {
               if (whenEnd != null)
               {
                  whenEnd();
               }
            }
         }, false, true);
   }

   #endregion

   #region check explore tutorial

   /// <summary>
   /// Gated only on id 1010 not being cleared, with no other game-state condition.
   /// </summary>
   public void CheckExploreTutorial(Action whenEnd)
   {
      if (!TutorialManager.Instance.IsExtTutorialClear(1010))
      {
         ExploreTutorial(whenEnd);
      }
      else
      {
         if (whenEnd != null)
         {
            whenEnd();
         }
      }
   }

   /// <summary>
   /// Id 1010 is recorded only on a true result; either way whenEnd is reached.
   /// </summary>
   private void ExploreTutorial(Action whenEnd)
   {
      DialogManager.Instance.ShowTutorialImages(TutorialManager.GetExtTutorialAssetIds(1010),
         false, GameUtility.DialogPosition.Middle, (result) =>
         {
            if (result)
            {
               TutorialManager.Instance.SetExtTutorialClear(1010, whenEnd);
            }
            else
            {
               if (whenEnd != null)
               {
                  whenEnd();
               }
            }
         }, false, true);
   }

   #endregion

   #region check gp gacha tutorial

   /// <summary>
   /// Gated only on id 1060 not being cleared.
   /// </summary>
   public void CheckGpGachaTutorial(Action whenEnd)
   {
      if (!TutorialManager.Instance.IsExtTutorialClear(1060))
      {
         GpGachaTutorial(whenEnd);
      }
      else
      {
         if (whenEnd != null)
         {
            whenEnd();
         }
      }
   }

   /// <summary>
   /// Id 1060 is recorded only on a true result; a false result continues without recording.
   /// </summary>
   private void GpGachaTutorial(Action whenEnd)
   {
      DialogManager.Instance.ShowTutorialImages(TutorialManager.GetExtTutorialAssetIds(1060),
         false, GameUtility.DialogPosition.Middle, (result) =>
         {
            if (result)
            {
               TutorialManager.Instance.SetExtTutorialClear(1060, whenEnd);
            }
            else
            {
               if (whenEnd != null)
               {
                  whenEnd();
               }
            }
         }, false, true);
   }

   #endregion

   #region tutorial name input

   /// <summary>
   /// Runs three steps in order: name request, then login, then user-data load, then whenEnd. Each
   /// step assigns the shared successCallback and failedCallBack fields just before it starts its
   /// request, replacing whatever the previous step set, so the steps must run one after another
   /// and not overlap.
   /// </summary>
   public void TutorialNameInput(Action whenEnd)
   {
      // Both locals are declared as null first so that their lambdas can refer to themselves in
      // the retry path.
      Action<Action> login = null;
      Action<Action> loadUserData = null;

      login = (_endAction) =>
      {
         successCallback = () =>
         {
            // Success hides the loading dialog and hands control to the step's continuation only
            // after the hide completes.
            DialogManager.Instance.Hide(_endAction);
         };
         failedCallBack = (errCode) =>
         {
            // On failure the loading dialog is hidden first, and then a retry dialog shows the
            // error code; retrying re-runs this same step with the same continuation.
            DialogManager.Instance.Hide(
               () =>
               {
                  DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE,
                     StringUtility.COMMUNICATION_RETRY,
                     errCode,
                     () =>
                     {
                        login(_endAction);
                     });
               }
            );
         };

         DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
         // Passes this menu manager as the login delegate, so the callbacks assigned above are the
         // ones that handle the result.
         WWWManager.Instance.StartLogin(this);
      };

      loadUserData = (_endAction) =>
      {
         successCallback = () =>
         {
            // Refreshes the user from the loaded data before the loading dialog is hidden and the
            // chain goes on.
            UserManager.Instance.UpdateUser(null);
            DialogManager.Instance.Hide(_endAction);
         };
         failedCallBack = (errCode) =>
         {
            DialogManager.Instance.Hide(
               () =>
               {
                  DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE,
                     StringUtility.COMMUNICATION_RETRY,
                     errCode,
                     () =>
                     {
                        loadUserData(_endAction);
                     });
               }
            );
         };
         DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
         // The user operation is registered on this object before the queued operations are
         // started.
         UserManager.Instance.SetOperation(this);
         WWWManager.Instance.StartOperations(this);
      };

      // For example, after a valid name: name change succeeds, then login, then data load, and
      // finally the caller's whenEnd runs.
      TutorialRequestChangeName(() =>
      {
         login(() =>
         {
            loadUserData(whenEnd);
         });
      });
   }

   /// <summary>
   /// Asks for a user name. A name that fails the NG-word check shows a notice, and on YES it
   /// re-enters TutorialNameInput with this method's own continuation. An accepted name is sent
   /// through a retryable request that finishes the tutorial.
   /// </summary>
   private void TutorialRequestChangeName(Action whenEnd)
   {
      DialogManager.Instance.ShowRegistUserNameDialog((name) =>
      {
         if (GameUtility.IsNgWord(name))
         {
            DialogManager.Instance.ShowSimpleDialog(StringUtility.USER_NAME_INVALID, StringUtility.YES,
               () =>
               {
                  TutorialNameInput(whenEnd);
               });
         }
         else
         {
            // attempt carries a retry flag: the first call passes false, and every retry from the
            // error dialog passes true on to RequestChangeName.
            Action<bool> attempt = null;
            attempt = (retry) =>
            {
               DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);

               RequestChangeName(name,
                  () =>
                  {
                     // After the loading dialog hides, the finish state is sent, the finish dialog
                     // is shown, and only when that dialog closes are the tab and back locks
                     // released and whenEnd called.
                     DialogManager.Instance.Hide(
                        () =>
                        {
                           // 報酬で必要なので、実績を送る
                           GameManager.Instance.FinishTutorial(GameUtility.TutorialStateNew.Finish);
                           DialogManager.Instance.ShowTutorialDialog(StringUtility.Tutorial.TUTORIAL_FINISH,
                              GameUtility.DialogPosition.Middle,
                              () =>
                              {
                                 GameManager.Instance.OffTabLockAll();
                                 GameManager.Instance.OffBackLock();

                                 if (whenEnd != null)
                                 {
                                    whenEnd();
                                 }
                              }
                           );
                        }
                     );
                  },
                  (errorCode) =>
                  {
                     // A failed request hides the loading dialog, then offers a retry that calls
                     // attempt(true) with the same name.
                     DialogManager.Instance.Hide(
                        () =>
                        {
                           DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE,
                              StringUtility.COMMUNICATION_RETRY, errorCode,
                              () =>
                              {
                                 attempt(true);
                              },
                              true);
                        }
                     );
                  },
                  retry);
            };

            attempt(false);
         }
      });
   }
   #endregion

   #region check invitation

   /// <summary>
   /// Skips when invitations were already checked on this login day, the user has joined a guild,
   /// or there are no invitations. Choosing YES jumps to the invitation list and does not call
   /// whenEnd. Choosing LATER stamps the check day so the prompt is not repeated that day, then
   /// continues.
   /// </summary>
   public void CheckInvitation(Action whenEnd)
   {
      var gManager = GuildManager.Instance;
      var invCnt = gManager.GetNotificationCount();

      // ギルドに何かしら所属 or とっくにチェック済み or 招待がない
      if (lastInvitaionCheckDay == loginDays || gManager.HasJoined || invCnt == 0)
      {
         if (whenEnd != null)
         {
            whenEnd();
         }

         return;
      }

      // After the early exit this holds for any positive count; the else branch is reached only
      // for a negative count.
      if (0 < invCnt)
      {
         DialogManager.Instance.ShowYesNoDialog(StringUtility.GUILD_INVITATION_JUMP_TITLE,
            StringUtility.GUILD_INVITATION_JUMP_EXPLAIN,
            StringUtility.YES,
            StringUtility.LATER,
            () =>
            {
               GotoInvitationList();
            },
            () =>
            {
               RenewalLastInvitaionCheckDay(); // 最終チェック日を更新

               if (whenEnd != null)
               {
                  whenEnd();
               }
            });
      }
      else
      {
         if (whenEnd != null)
         {
            whenEnd();
         }
      }
   }

   /// <summary>
   /// Stores loginDays through the LastInvitaionCheckDay property; CheckInvitation compares the
   /// lastInvitaionCheckDay field against loginDays to decide whether to skip.
   /// </summary>
   public void RenewalLastInvitaionCheckDay()
   {
      LastInvitaionCheckDay = loginDays;
   }


   /// <summary>
   /// Finds the menu tab object by tag and does nothing if none is present.
   /// </summary>
   private void GotoInvitationList()
   {
      GameObject tabObject = GameObject.FindGameObjectWithTag("MenuTab");
      if (tabObject != null)
      {
         UITabController controller = tabObject.GetComponent<UITabController>();
         controller.GoToInvitationListView();
      }
   }
   #endregion

   #region check slate receivable rewards

   /// <summary>
   /// Skips the prompt only while the user has chosen LATER and the count from
   /// GetReceivableSlateRewardCountSub is unchanged since then. When that count changes, the prompt
   /// can appear again. Whether to prompt is decided by the separate GetReceivableSlateRewardCount.
   /// </summary>
   public void CheckSlateReceivable(Action whenEnd)
   {
      if
      (
         SlateRewardCheckLater
         && lastReceivableSlateReward == GetReceivableSlateRewardCountSub()
      )
      {
         if (whenEnd != null)
         {
            whenEnd();
         }

         return;
      }

      if (0 < GetReceivableSlateRewardCount())
      {
         DialogManager.Instance.ShowYesNoDialog(StringUtility.SLATE_RECEIVABLE_TITLE,
            StringUtility.SLATE_RECEIVABLE_EXPLAIN,
            StringUtility.YES,
            StringUtility.LATER,
            () =>
            {
               // Choosing YES navigates to the slate list and does not call whenEnd.
               GotoSlateList();
            },
            () =>
            {
               // Snapshots the current count so the next check can tell whether new rewards have
               // appeared.
               SlateRewardCheckLater = true;
               LastReceivableSlateReward = GetReceivableSlateRewardCountSub();

               if (whenEnd != null)
               {
                  whenEnd();
               }
            });
      }
      else
      {
         if (whenEnd != null)
         {
            whenEnd();
         }
      }
   }

   /// <summary>
   /// Does nothing when no object tagged MenuTab exists.
   /// </summary>
   private void GotoSlateList()
   {
      GameObject tabObject = GameObject.FindGameObjectWithTag("MenuTab");

      if (tabObject != null)
      {
         UITabController controller = tabObject.GetComponent<UITabController>();

         controller.GoToSlateListView();
      }
   }

   /// <summary>
   /// Gated only on id 1110 not being cleared.
   /// </summary>
   public void CheckSlateListTutorial(Action whenEnd)
   {
      if (!TutorialManager.Instance.IsExtTutorialClear(1110))
      {
         SlateListTutorial(whenEnd);
      }
      else
      {
         if (whenEnd != null)
         {
            whenEnd();
         }
      }
   }

   /// <summary>
   /// Id 1110 is recorded only on a true result; a false result continues without recording.
   /// </summary>
   private void SlateListTutorial(Action whenEnd)
   {
      DialogManager.Instance.ShowTutorialImages(TutorialManager.GetExtTutorialAssetIds(1110),
         false, GameUtility.DialogPosition.Middle, (result) =>
         {
            if (result)
            {
               TutorialManager.Instance.SetExtTutorialClear(1110, whenEnd);
            }
            else
            {
               if (whenEnd != null)
               {
                  whenEnd();
               }
            }
         }, false, true);
   }

   #endregion

   #region goto userinfo

   /// <summary>
   /// Navigates through the tagged menu tab controller; the call is skipped when the tag finds no
   /// object.
   /// </summary>
   public void GoToUserInfo()
   {
      GameObject tabObject = GameObject.FindGameObjectWithTag("MenuTab");
      if (tabObject != null)
      {
         UITabController controller = tabObject.GetComponent<UITabController>();
         controller.GoToUserInfoView();
      }
   }

   #endregion

   #region goto mission list

   /// <summary>
   /// Same tag lookup as the other navigation helpers, ending in the mission list view.
   /// </summary>
   public void GotoMissionList()
   {
      GameObject tabObject = GameObject.FindGameObjectWithTag("MenuTab");

      if (tabObject != null)
      {
         UITabController controller = tabObject.GetComponent<UITabController>();

         controller.GoToMissionListView();
      }
   }

   #endregion

   #region goto mail list

   /// <summary>
   /// Same tag lookup, ending in the mail view.
   /// </summary>
   public void GotoMail()
   {
      GameObject tabObject = GameObject.FindGameObjectWithTag("MenuTab");

      if (tabObject != null)
      {
         UITabController controller = tabObject.GetComponent<UITabController>();

         controller.GoToMailView();
      }
   }

   #endregion

   #region check mission tutorial

   /// <summary>
   /// While the main tutorial is playing, the mission guide is suppressed and the chain continues.
   /// Otherwise the guide is shown only if id 1040 is not cleared.
   /// </summary>
   public void CheckMissionTutorial(Action whenEnd)
   {
      if (GameManager.Instance.IsPlayTutorial)
      {
         // チュートリアル中の場合は出さない
         if (whenEnd != null)
         {
            whenEnd();
         }
      }
      else
      {
         if (!TutorialManager.Instance.IsExtTutorialClear(1040))
         {
            MissionTutorial(whenEnd);
         }
         else
         {
            if (whenEnd != null)
            {
               whenEnd();
            }
         }
      }
   }

   /// <summary>
   /// Marks the guild-join mission achieved when it exists in master data and is still Incomplete.
   /// The achievement is stamped with the server's current time, and then CheckMissionUpdated(null)
   /// is run. A missing master entry, or any status other than Incomplete, returns without changes.
   /// </summary>
   public void CheckMissionGuildJoinAchieved()
   {
      var missionMaster = MasterManager.Instance.GetMissionByCid(GameUtility.MissionCtrlKey.GuildJoin);

      if (missionMaster == null)
      {
         return;
      }

      var missionStatus = UserManager.Instance.GetMissionStatus(missionMaster.id);

      if (missionStatus != GameUtility.MissionStatus.Incomplete)
      {
         return;
      }

      var achievedModels = new UserAchievedMisModel[]
      {
         new UserAchievedMisModel(missionMaster.id, GameUtility.ParseDate(WWWManager.Instance.Now)),
      };

      UserManager.Instance.AchieveMission(achievedModels);
      CheckMissionUpdated(null);
   }

   /// <summary>
   /// Id 1040 is recorded only on a true result; a false result continues without recording.
   /// </summary>
   private void MissionTutorial(Action whenEnd)
   {
      DialogManager.Instance.ShowTutorialImages(TutorialManager.GetExtTutorialAssetIds(1040),
         false, GameUtility.DialogPosition.Middle, (result) =>
         {
            if (result)
            {
               TutorialManager.Instance.SetExtTutorialClear(1040, whenEnd);
            }
            else
            {
               if (whenEnd != null)
               {
                  whenEnd();
               }
            }
         }, false, true);
   }

   #endregion

   /// <summary>
   /// Offered once the review dungeon is cleared and id 1240 is not yet cleared. Both choices
   /// record 1240, so the prompt appears at most until one choice is made. The review choice opens
   /// the review URL after recording and then continues.
   /// </summary>
   public void CheckUserReview(Action whenEnd)
   {
      // NOTE: ゲーム内でレビューするかどうかの確認と.
      // NOTE: 「今後表示しない」を[戻る]で戻したら表示しないようになる。
      // NOTE: そのため、こちらからは、外部のUserReviewDialog以外をだしてはいけない。
      // NOTE: ロジックを変えるときは注意

      // 表示するといったのと、初めてそのダンジョンをクリアした場合にレビュー画面を表示する
      if
      (
         !TutorialManager.Instance.IsExtTutorialClear(1240)
         && UserManager.Instance.IsClearDungeon(GameUtility.REVIEW_DIALOG_DUNGEON_ID)
      )
      {
         DialogManager.Instance.ShowShihandaiSelectDialog(StringUtility.DIALOG_REVIEW_EXPLAIN, StringUtility.REVIEW,
            StringUtility.LATER,
            () =>
            {
               TutorialManager.Instance.SetExtTutorialClear(1240, () =>
                  {
                     Application.OpenURL(GameUtility.URL_REVIEW_SITE);

                     if (whenEnd != null)
                     {
                        whenEnd();
                     }
                  });
            },
            () =>
            {
               TutorialManager.Instance.SetExtTutorialClear(1240, whenEnd);
            },
            true);
      }
      else
      {
         if (whenEnd != null)
         {
            whenEnd();
         }
      }
   }

   /// <summary>
   /// Skips when there is no technical master data. Clearing unlock dungeon [2] without 1270 shows
   /// the 1150 images if 1150 is unseen, and a true result records 1150 and 1270 together; if 1150
   /// was already seen, it shows the text dialog and records 1270. Otherwise, clearing dungeon [0]
   /// without 1150 shows only the 1150 images. For example, a player who reaches [2] before ever
   /// seeing 1150 gets the images alone, with both ids marked.
   /// </summary>
   public void CheckTechDungeonTutorial(Action whenEnd)
   {
      // 干渉地帯データがない場合は出さない
      if (!MasterManager.Instance.HasTechnical)
      {
         if (whenEnd != null)
         {
            whenEnd();
         }
         return;
      }

      if
      (
         !TutorialManager.Instance.IsExtTutorialClear(1270)
         && UserManager.Instance.IsClearDungeon(GameUtility.TECHNICAL_DUNGEON_UNLOCK_IDS[2])
      )
      {
         // 干渉地帯解放チュートリアルを見ていなければ見る
         if (!TutorialManager.Instance.IsExtTutorialClear(1150))
         {
            DialogManager.Instance.ShowTutorialImages(TutorialManager.GetExtTutorialAssetIds(1150),
               false, GameUtility.DialogPosition.Middle, (result) =>
               {
                  if (result)
                  {
                     var exts = new List<int>();
                     exts.Add(1150);
                     exts.Add(1270);
                     TutorialManager.Instance.SetExtTutorialClear(exts, whenEnd, false);
                  }
                  else
                  {
                     if (whenEnd != null)
                     {
                        whenEnd();
                     }
                  }
               }, false, true);
         }
         // 見ていれば、自分の解放チュートリアルを見る
         else
         {
            // The text dialog records 1270 whenever it closes; there is no result to check here.
            DialogManager.Instance.ShowTutorialDialog(StringUtility.Tutorial.TUTORIAL_TECHNICAL_DUNGEON_02,
               GameUtility.DialogPosition.Middle,
               () =>
               {
                  TutorialManager.Instance.SetExtTutorialClear(1270, whenEnd);
               }
            );
         }
      }
      else if
      (
         !TutorialManager.Instance.IsExtTutorialClear(1150)
         && UserManager.Instance.IsClearDungeon(GameUtility.TECHNICAL_DUNGEON_UNLOCK_IDS[0])
      )
      {
         // 干渉地帯解放チュートリアルを見ていなければ見る
         DialogManager.Instance.ShowTutorialImages(TutorialManager.GetExtTutorialAssetIds(1150),
            false, GameUtility.DialogPosition.Middle, (result) =>
            {
               if (result)
               {
                  TutorialManager.Instance.SetExtTutorialClear(1150, whenEnd);
               }
               else
               {
                  if (whenEnd != null)
                  {
                     whenEnd();
                  }
               }
            }, false, true);
      }
      // それ以外は不要
      else
      {
         if (whenEnd != null)
         {
            whenEnd();
         }
      }
   }

   #region goto set deck list

   /// <summary>
   /// Navigates to the unit deck list when a tagged menu tab is found.
   /// </summary>
   public void GotoUnitDeckList()
   {
      GameObject tabObject = GameObject.FindGameObjectWithTag("MenuTab");

      if (tabObject != null)
      {
         UITabController controller = tabObject.GetComponent<UITabController>();

         controller.GoToUnitDeckListView();
      }
   }

   #endregion

   #region check leader skill tutorial

   /// <summary>
   /// Gated only on id 1290 not being cleared; the id is recorded only on a true result.
   /// </summary>
   public void CheckLeaderSkillTutorial(Action whenEnd)
   {
      if (!TutorialManager.Instance.IsExtTutorialClear(1290))
      {
         DialogManager.Instance.ShowTutorialImages(TutorialManager.GetExtTutorialAssetIds(1290),
            false, GameUtility.DialogPosition.Middle, (result) =>
            {
               if (result)
               {
                  TutorialManager.Instance.SetExtTutorialClear(1290, whenEnd);
               }
               else
               {
                  if (whenEnd != null)
                  {
                     whenEnd();
                  }
               }
            }, false, true);
      }
      else
      {
         if (whenEnd != null)
         {
            whenEnd();
         }
      }
   }

   #endregion

   #region sort

   /// <summary>
   /// Fills the caller's builder from the saved sort settings for place, then returns the
   /// non-generic comparer it makes.
   /// </summary>
   private System.Collections.IComparer GetUnitModelSorter(
      SortUtility.UnitModelCaster caster,
      SortUtility.UnitModelComparerBuilder builder,
      SortUtility.SortPlace place
   )
   {
      SetUnitModelComparerBuilder(caster, builder, place);
      return builder.Make();
   }

   /// <summary>
   /// Fills the builder the same way, but returns the generic comparer over scroll cell models.
   /// </summary>
   private IComparer<UIScrollCellModel> GetUnitModelGenericSorter(
      SortUtility.UnitModelCaster caster,
      SortUtility.UnitModelComparerBuilder builder,
      SortUtility.SortPlace place
   )
   {
      SetUnitModelComparerBuilder(caster, builder, place);
      return builder.MakeGeneric();
   }

   /// <summary>
   /// Version for ISortableUnit models, filled by SetGenericModelComparerBuilder instead.
   /// </summary>
   private IComparer<UIScrollCellModel> GetSortableUnitGenericSorter(
      SortUtility.GenericModelCaster<ISortableUnit> caster,
      SortUtility.GenericModelComparerBuilder<ISortableUnit> builder,
      SortUtility.SortPlace place
   )
   {
      SetGenericModelComparerBuilder(caster, builder, place);
      return builder.MakeGeneric();
   }

   /// <summary>
   /// In custom mode, returns true if any configured custom type equals sortType, and false when
   /// the list is null or has no match. Otherwise it compares against the single default SortType.
   /// </summary>
   public bool HasSort(SortUtility.SortType sortType, SortUtility.SortPlace place)
   {
      var sort = Instance.GetSort(place);

      if (sort.IsCustomSort)
      {
         var sortTypes = sort.CustomSortTypes;
         if (sortTypes != null)
         {
            foreach (var hasSortType in sortTypes)
            {
               if (sortType == hasSortType)
               {
                  return true;
               }
            }
         }
         return false;
      }

      return sortType == sort.SortType;
   }
   
   /// <summary>
   /// Appends sorters to the builder in this order: the common filter when enabled, the reserved
   /// sorter in custom mode unless NoUsedPriority is set, the chosen sort keys, then an ascending
   /// Number key and entry 0 of AscSorters as tie-breakers. Each tie-breaker is added only if the
   /// builder does not already contain it.
   /// </summary>
   private void SetUnitModelComparerBuilder
   (
      SortUtility.UnitModelCaster caster,
      SortUtility.UnitModelComparerBuilder builder,
      SortUtility.SortPlace place
   )
   {
      var sort = Instance.GetSort(place);

      // 共通フィルタ
      if (sort.EnableFilter)
      {
         builder.Append(new SortUtility.FilterSorter(place));
      }

      // Evaluated only when a skill sort is built for composition materials. It returns the skill
      // level of the unit chosen by compositionSelectedUserUnitId, or 0 when that unit is not
      // found.
      Func<int> getLeaderSkillLv = () =>
      {
         int skillLv = 0;

         var useUnit = UserManager.Instance.User.GetUnit(compositionSelectedUserUnitId);

         if (useUnit != null)
         {
            skillLv = useUnit.Skill;
         }

         return skillLv;
      };
      
      if (sort.IsCustomSort)
      {
         // カスタムの場合
         if (!sort.NoUsedPriority)
         {
            builder.Append(new SortUtility.ReservedSorter());
         }

         var sortTypes = sort.CustomSortTypes;
         var sortOrders = sort.SortOrders;

         // Custom keys are used only when both arrays exist and have equal length; otherwise no
         // custom keys are appended, and only the filter, reserved and tie-breaker sorters remain.
         if (sortTypes != null && sortOrders != null && sortTypes.Length == sortOrders.Length)
         {
            for (int i = 0; i < sortTypes.Length; i++)
            {
               var sortType = sortTypes[i];
               var isDesc = sortOrders[i];

               // None entries are skipped, so unused slots in the custom list add no key.
               if (sortType != SortUtility.SortType.None)
               {
                  // For composition materials, skill order is built relative to the selected
                  // unit's skill level rather than taken from the fixed tables.
                  if (place == SortUtility.SortPlace.SelectCompositMaterials && sortType == SortUtility.SortType.Skill)
                  {
                     int skillLv = getLeaderSkillLv();

                     var skillSorter = SortUtility.GetSkillSorterByOrder(skillLv, isDesc);

                     builder.Append(skillSorter);
                  }
                  else if
                  (
                     place == SortUtility.SortPlace.SelectCompositMaterials 
                     && sortType == SortUtility.SortType.Badge)
                  {
                     var targetBadges = GetTargetBadges();
                     var skillSorter = SortUtility.GetBadgeSorterByOrder(targetBadges, isDesc);

                     builder.Append(skillSorter);
                  }
                  else
                  {
                     // The fixed sorter tables are indexed by the enum's integer value, so each
                     // SortType must have an entry in both AscSorters and DescSorters.
                     var sorter = (isDesc) ? SortUtility.DescSorters[(int) sortType] : SortUtility.AscSorters[(int) sortType];

                     builder.Append(sorter);
                  }
               }
            }
         }
      }
      else
      {
         // デフォルトの場合
         // スキルレベルソートは特殊
         if (place == SortUtility.SortPlace.SelectCompositMaterials && sort.SortType == SortUtility.SortType.Skill)
         {
            int skillLv = getLeaderSkillLv();

            var skillSorter = SortUtility.GetSkillSorterByOrder(skillLv, false);

            builder.Append(skillSorter);
         }
         else if (place == SortUtility.SortPlace.SelectCompositMaterials && sort.SortType == SortUtility.SortType.Badge)
         {
            var targetBadges = GetTargetBadges();
            var badgeSorter = SortUtility.GetBadgeSorterByOrder(targetBadges, true);

            builder.Append(badgeSorter);
         }
         else
         {
            // Other default sorts use CurrentSorters, indexed by the enum value.
            builder.Append(SortUtility.CurrentSorters[(int) sort.SortType]);
         }
      }

      var tokenNumberSorter = SortUtility.AscSorters[(int) SortUtility.SortType.Number];

      // For example, a custom list ending in Number ascending already holds this sorter, so it is
      // not added twice; with Number descending, the ascending one is still appended after it.
      if (!builder.Contains(tokenNumberSorter))
      {
         builder.Append(tokenNumberSorter);
      }

      // Entry 0 of AscSorters is appended last unless it is already present.
      var cidSorter = SortUtility.AscSorters[0];
      if (!builder.Contains(cidSorter))
      {
         builder.Append(cidSorter);
      }
   }
   #region ユニット

   /// <summary>
   /// Creates a fresh builder for the caster and fills it through the builder-taking overload.
   /// </summary>
   private IComparer GetUnitModelSorter(SortUtility.UnitModelCaster caster, SortUtility.SortPlace place)
   {
      var builder = new SortUtility.UnitModelComparerBuilder(caster);

      return GetUnitModelSorter(caster, builder, place);
   }

   private IComparer<UIScrollCellModel> GetUnitModelGenericSorter(
      SortUtility.UnitModelCaster caster,
      SortUtility.SortPlace place
   )
   {
      // Creates a fresh builder so each call produces an independent comparer.
      var builder = new SortUtility.UnitModelComparerBuilder(caster);

      return GetUnitModelGenericSorter(caster, builder, place);
   }
   #endregion

   #region 汎用

   /// <summary>
   /// Works like the unit-model builder but uses UnitFilterSorter, adds no reserved sorter, and has
   /// no composition special cases. It takes every key from GetUnitSorter with the IsLvMax and
   /// IsAwaken flags, and its only tie-breaker is an ascending Number key.
   /// </summary>
   private void SetGenericModelComparerBuilder
   (
      SortUtility.GenericModelCaster<ISortableUnit> caster,
      SortUtility.GenericModelComparerBuilder<ISortableUnit> builder,
      SortUtility.SortPlace place
   )
   {
      var sort = GetSort(place);

      if (sort.EnableFilter)
      {
         builder.Append(new SortUtility.UnitFilterSorter(place));
      }
      // 条件ソート
      if (sort.IsCustomSort)
      {
         // カスタムの場合
         var sortTypes = sort.CustomSortTypes;
         var sortOrders = sort.SortOrders;

         // As in the unit-model version, mismatched or missing arrays leave out all custom keys.
         if (sortTypes != null && sortOrders != null && sortTypes.Length == sortOrders.Length)
         {
            for (int i = 0, len = sortTypes.Length; i < len; i++)
            {
               var sortType = sortTypes[i];
               var isDesc = sortOrders[i];

               if (sortType != SortUtility.SortType.None)
               {
                  var sorter = SortUtility.GetUnitSorter(sortType, isDesc, sort.IsLvMax, sort.IsAwaken);
                  builder.Append(sorter);
               }
            }
         }
      }
      else
      {
         builder.Append(SortUtility.GetDefaultUnitSorter(sort.SortType, sort.IsLvMax, sort.IsAwaken));
      }

      // Noソート
      var tokenNumberSorter = SortUtility.GetUnitSorter(SortUtility.SortType.Number, false, sort.IsLvMax, sort.IsAwaken);
      // The tie-breaker is appended only if the builder does not already contain an equal sorter.
      if (!builder.Contains(tokenNumberSorter))
      {
         builder.Append(tokenNumberSorter);
      }
   }

   private IComparer<UIScrollCellModel> GetSortableUnitGenericSorter(
      SortUtility.GenericModelCaster<ISortableUnit> caster,
      SortUtility.SortPlace place
   )
   {
      // Creates a fresh generic builder and fills it through the builder-taking overload.
      var builder = new SortUtility.GenericModelComparerBuilder<ISortableUnit>(caster);

      return GetSortableUnitGenericSorter(caster, builder, place);
   }
   #endregion
   /// <summary>
   /// Non-generic comparer for unit cells, using the saved sort for the given place.
   /// </summary>
   public IComparer GetCommonUnitCellSorter(SortUtility.SortPlace place)
   {
      return GetUnitModelSorter(GameUtility.ObjectToUnitModel, place);
   }

   /// <summary>
   /// Generic counterpart of GetCommonUnitCellSorter for the same place.
   /// </summary>
   public IComparer<UIScrollCellModel> GetUnitCellModelSorter(SortUtility.SortPlace place)
   {
      return GetUnitModelGenericSorter(GameUtility.ObjectToUnitModel, place);
   }

   /// <summary>
   /// Always uses the composition-materials place, so the skill and badge special cases apply.
   /// </summary>
   public IComparer<UIScrollCellModel> GetCompositionMaterialSorter()
   {
      return GetUnitModelGenericSorter
      (
         GameUtility.ObjectToUnitModel,
         SortUtility.SortPlace.SelectCompositMaterials
      );
   }

   /// <summary>
   /// The evolvable sorter is appended before the filter and the saved sort keys, so it comes first
   /// in the builder.
   /// </summary>
   public IComparer<UIScrollCellModel> GetEvolutionSorter
   (
      Dictionary<int, UnitEvolutionModel> evolutionTable,
      SortUtility.SortPlace place
   )
   {
      var builder = new SortUtility.UnitModelComparerBuilder(GameUtility.ObjectToUnitModel);
      builder.Append(new SortUtility.EvolutableSorter(evolutionTable, place));
      return GetUnitModelGenericSorter(GameUtility.ObjectToUnitModel, builder, place);
   }

   /// <summary>
   /// Uses the album's saved sort with ISortableUnit models.
   /// </summary>
   public IComparer<UIScrollCellModel> GetAlbumSorter()
   {
      return GetSortableUnitGenericSorter
      (
         SortUtility.ObjectToSortableUnit,
         SortUtility.SortPlace.Album
      );
   }
   #endregion

   #region 条件ソートが出現してなかったら強制解除する

   /// <summary>
   /// For every ability group from FlyingGroup to SlowResist inclusive that no monster in the box
   /// carries, turns the filter off in both the default and composition settings. Both settings are
   /// saved if any group was switched off, and changed is set even when a filter was already off.
   /// The loop assumes the enum values in that range are contiguous.
   /// </summary>
   public void ForceOffAbility()
   {
      var ss = Instance.GetSort(SortUtility.SortPlace.Default);
      var sc = Instance.GetSort(SortUtility.SortPlace.SelectCompositMaterials);

      bool changed = false;

      for (var a = Defs.AbilityGroup.FlyingGroup; a <= Defs.AbilityGroup.SlowResist; a++)
      {
         if (!MasterManager.Instance.HasAbiBringerInMonsBox(a))
         {
            ss.NewAbilityFilter.Off((int)a);
            sc.NewAbilityFilter.Off((int)a);

            changed = true;
         }
      }

      if (changed)
      {
         ss.SaveFilter();
         sc.SaveFilter();
      }
   }

   #endregion

   #region force off badge

   /// <summary>
   /// Removes each badge the user does not own in the monster box from the badge filter of both
   /// places. A place is saved only if Remove reported an actual removal, so unchanged filters are
   /// not written.
   /// </summary>
   public void ForceOffBadge()
   {
      UserManager um = UserManager.Instance;
      SortUtility.SortPlace[] places = { SortUtility.SortPlace.Default, SortUtility.SortPlace.SelectCompositMaterials };
      bool[] updated = new bool[places.Length];

      var badgeMasters = MasterManager.Instance.BadgeList;

      for(int i = 0; i < badgeMasters.Count; i++)
      {
         var badgeMaster = badgeMasters[i];

         if(!um.HasOwnedBadgeInMonsBox(badgeMaster.id))
         {
            for(int j = 0; j < places.Length; j++)
            {
               var sortModel = GetSort(places[j]);

               if(sortModel.BadgeFilter.Remove(badgeMaster.id))
               {
                  updated[j] = true;
               }
            }
         }
      }

      for(int i = 0; i < places.Length; i++)
      {
         if(updated[i])
         {
            var sortModel = GetSort(places[i]);
            sortModel.SaveFilter();
         }
      }
   }
   #endregion

   #region mail

   // メール機能はサーバーがログイン時にもらいます

   private bool CheckReadMail(MailModel mail)
   {
      // With no locally read mail ids, there is nothing to reconcile.
      if (0 == readMails.Count)
      {
         return false;
      }

      int mailId = mail.mail.id;
      // A stored read id matching this mail is consumed: it is removed from readMails, and the
      // mail is marked read. The true result tells LoadMail to save both collections.
      if (readMails.Contains(mailId))
      {
         // 既読なのに、ここに入ってきてる場合はメールの有効期限切れ。
         readMails.Remove(mailId);
         mail.hasRead = true;

         return true;
      }

      return false;
   }

   /// <summary>
   /// Clears the dirty flag and loads the read-id list first. Stored mails are then loaded and
   /// reconciled against it, and both are saved only if any mail changed. When no stored mails
   /// exist, mails is not assigned here.
   /// </summary>
   private void LoadMail()
   {
      mailUpdated = false;

      readMails = SaveManager.Instance.LoadReadMails();

      if (SaveManager.Instance.MailsExist())
      {
         mails = SaveManager.Instance.LoadMails();

         bool readMailUpdate = false;

         if (mails != null)
         {
            foreach (MailModel m in mails.Values)
            {
               if (CheckReadMail(m))
               {
                  readMailUpdate = true;
               }
            }
         }

         if (readMailUpdate)
         {
            SaveMails(true);
            SaveManager.Instance.SaveReadMail(readMails);
         }
      }
   }

   /// <summary>
   /// Writes only when the cache is dirty or a save is forced, and clears the flag after writing.
   /// </summary>
   public void SaveMails(bool forceSave = false)
   {
      if (mailUpdated || forceSave)
      {
         SaveManager.Instance.SaveMails(mails);
         mailUpdated = false;
      }
   }

   /// <summary>
   /// Replaces any existing mail with the same id while keeping its read state, marks the cache
   /// dirty, and trims to MAIL_NUM_MAX. For example, with the cache full at the maximum, adding a
   /// new id makes the count one too many, and the mail with the smallest id is removed. That may
   /// be the mail just added, if its id is the smallest.
   /// </summary>
   private MailModel AddMail(UserMailModel _userMail)
   {
      bool hasRead = false;

      var mail = UnityUtility.GetValue(mails, _userMail.id);

      if (mail != null)
      {
         hasRead = mail.hasRead;

         // Deleting first lets the following Add run without a duplicate-key clash.
         DeleteMail(_userMail.id);
      }

      MailModel newMail = new MailModel();
      newMail.mail = _userMail;
      newMail.hasRead = hasRead; // サーバーの最大数と合わせるためメールが存在する場合は、既読情報を引き継ぐ

      mails.Add(_userMail.id, newMail);

      // 最大数を超えるようなら最古のメールを消す
      if (GameUtility.MAIL_NUM_MAX < mails.Count)
      {
         DeleteOldestMail();
      }

      mailUpdated = true;

      return newMail;
   }

   /// <summary>
   /// Treats the smallest id as the oldest mail. int.MaxValue is the sentinel for an empty cache,
   /// in which case nothing is deleted.
   /// </summary>
   private void DeleteOldestMail()
   {
      int minMailId = int.MaxValue;

      foreach (int mailId in mails.Keys)
      {
         if (mailId < minMailId)
         {
            minMailId = mailId;
         }
      }

      if (minMailId != int.MaxValue)
      {
         DeleteMail(minMailId);
      }
   }

   /// <summary>
   /// Marks the cache dirty only when the id was actually present.
   /// </summary>
   private void DeleteMail(int mailId)
   {
      if (mails.ContainsKey(mailId))
      {
         mails.Remove(mailId);
         mailUpdated = true;
      }
   }

   /// <summary>
   /// Sets offered to 1 for a known id and, by default, forces a save; an unknown id is ignored.
   /// </summary>
   public void SetMailBonusReceived(int mailId, bool saveMail = true)
   {
      if (mails.ContainsKey(mailId))
      {
         mails[mailId].mail.offered = 1;
         if (saveMail)
         {
            SaveMails(true);
         }
      }
   }

   /// <summary>
   /// Returns 0 when the mail cache has not been loaded.
   /// </summary>
   public int GetUnreadMailCount()
   {
      int count = 0;

      if (mails != null)
      {
         foreach (MailModel m in mails.Values)
         {
            if (!m.HasRead)
            {
               ++count;
            }
         }
      }
      return count;
   }

   /// <summary>
   /// Counts mails that carry a bonus not yet received, whether they are read or not.
   /// </summary>
   public int GetReceivableMailCount()
   {
      int count = 0;

      if (mails != null)
      {
         foreach (MailModel m in mails.Values)
         {
            if (m.HasBonus)
            {
               if (!m.HasReceived)
               {
                  ++count;
               }
            }
         }
      }
      return count;
   }

   /// <summary>
   /// Counts each mail at most once: unread, or read with an unreceived bonus. For example, one
   /// unread mail, one read mail with a pending bonus and one fully received mail give 2.
   /// </summary>
   public int GetReceivableOrUnreadMailCount()
   {
      int count = 0;

      if (mails != null)
      {
         foreach (MailModel m in mails.Values)
         {
            if (!m.HasRead)
            {
               ++count;
            }
            else
            {
               if (m.HasBonus)
               {
                  if (!m.HasReceived)
                  {
                     ++count;
                  }
               }
            }
         }
      }
      return count;
   }

   /// <summary>
   /// Sums the units in pending bonuses rather than counting mails.
   /// </summary>
   public int GetReceivableUnitCount()
   {
      int count = 0;

      if (mails != null)
      {
         foreach (MailModel m in mails.Values)
         {
            if (m.HasBonus)
            {
               if (!m.HasReceived)
               {
                  count += m.BonusUnitCount;
               }
            }
         }
      }
      return count;
   }

   /// <summary>
   /// Sums the StaDrug amount across mails whose bonus is still pending.
   /// </summary>
   public int GetReceivableStaDrugCount()
   {
      int count = 0;

      if (mails != null)
      {
         foreach (MailModel m in mails.Values)
         {
            if (m.HasBonus)
            {
               if (!m.HasReceived)
               {
                  count += m.GetBonusCount(GameUtility.LoginBonusType.StaDrug);
               }
            }
         }
      }
      return count;
   }

   #endregion
}
