/*
 * Builds and caches a fixed table of tutorial page records, each holding an id, an image id, a
 * title, two explanation lines and two button labels, all taken from StringUtility constants. The
 * first call to AllMasters or GetMaster runs InitMaster. InitMaster fills a static list in a set
 * order and then indexes that list by id in a static dictionary. The first pages come from a loop
 * over parallel arrays, filtered by the tutorial state read from GameManager at that moment. Every
 * later page is written out as its own block. The table is built once, so a later change in
 * tutorial state does not change which pages it holds.
 */
using System.Collections.Generic;


/// <summary>
/// The attribute marks this plain record as serializable, so serializers that honor it can include
/// its public fields. The static members below belong to the class, not to any instance, and hold
/// the one shared table.
/// </summary>
[System.Serializable]
public class TutorialMasterModel 
{
	//****************************************
	// メンバー変数
	//****************************************
	/// <summary>
	/// ID
	/// </summary>
	public int id;
	/// <summary>
	/// 画像ID
	/// </summary>
	public int imageId;
	/// <summary>
	/// タイトル
	/// </summary>
	public string title;
	/// <summary>
	/// 説明文字列 1行目
	/// </summary>
	public string explain1;
	/// <summary>
	/// 説明文字列 2行目
	/// </summary>
	public string explain2;
	/// <summary>
	/// ボタンラベル
	/// </summary>
	public string buttonLabel;


	/// <summary>
	/// ボタンラベル（遊び方表示用）
	/// </summary>
	public string buttonLabelForHowTo;
	//****************************************
	// staticメソッド
	//****************************************
	
	#region マスタ初期化

	private static void InitMaster()
	{
		// InitMaster starts by replacing the list with a new empty one. Its order of appends
		// becomes the order AllMasters exposes, so inserting, removing or reordering blocks below
		// changes what callers see when they iterate. masterMap is rebuilt from this list only at
		// the end, after every page has been added.
		allMasters = new List<TutorialMasterModel>();
		// This flag is read once per build. It is true only when IsPlayTutorial holds and the
		// BreakDungeon tutorial state is not yet finished. Because the result is cached, the loop
		// filter reflects GameManager's state at the first access only. A player who finishes that
		// state later still sees the set chosen at build time until the static fields are reset.
		bool isPlayTutorialBreakDungeon = GameManager.Instance.IsPlayTutorial && !GameManager.Instance.IsFinishTutorial(GameUtility.TutorialStateNew.BreakDungeon);

		// The loop length comes from TUTORIAL_FIRST_TITLE alone. TUTORIAL_FIRST_EXPLAIN and
		// TUTORIAL_FIRST_BUTTON_LABEL are indexed with the same i, so each of them must be at
		// least as long as the title array. Otherwise the indexing below throws when a kept index
		// runs past their end.
		for (int i = 0; i < StringUtility.Tutorial.TUTORIAL_FIRST_TITLE.Length; i++)
		{
			// When the flag is true, every index is kept. When it is false, only indices 2, 3, 4,
			// 5 and 7 pass, giving ids 10003, 10004, 10005, 10006 and 10008 (for those indices
			// that exist in the array). For example, with the flag false, i = 0 is skipped, so id
			// 10001 is never built. Index 6 is also skipped, so 10007 is left out even though
			// 10006 and 10008 are present.
			if (!isPlayTutorialBreakDungeon && i != 2 && i != 3 && i != 4 && i != 5 && i != 7)
			{
				// Skipped indices produce no record at all. GetMaster returns null for their ids,
				// rather than an empty page.
				continue;
			}
			TutorialMasterModel master = new TutorialMasterModel ();
			// The id is derived from the array position: i = 0 gives 10001 and i = 7 gives 10008.
			// Shifting the arrays or inserting an element moves every later page to a different
			// id.
			master.id = 10001 + i;
			// For this loop, the image id always equals the page id, so the image numbering
			// follows the same array position.
			master.imageId = 10001 + i;
			master.title = StringUtility.Tutorial.TUTORIAL_FIRST_TITLE [i];
			master.explain1 = StringUtility.Tutorial.TUTORIAL_FIRST_EXPLAIN [i];
			// These pages have a single explanation line, so the second one is set to an empty
			// string rather than left null.
			master.explain2 = string.Empty;
			// Only these loop pages take the main button label from a per-index array. The how-to
			// label on the next line is OK for every loop page.
			master.buttonLabel = StringUtility.Tutorial.TUTORIAL_FIRST_BUTTON_LABEL [i];
			master.buttonLabelForHowTo = StringUtility.OK;
			// Loop pages are appended in index order before any of the fixed blocks, so they
			// always come first in AllMasters.
			allMasters.Add(master);
		}

		{
			// Each fixed block below is scoped in braces so the local name master can be reused
			// for a new record. Each block builds one record and appends it, and blocks run in
			// source order regardless of their id values.
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 10101;
			master.imageId = 10101;
			master.title = StringUtility.Tutorial.TUTORIAL_EXPLORE1_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_EXPLORE1_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_EXPLORE1_EXPLAIN2;
			// In this pair, 10101 uses NEXT for both labels and 10102 uses OK for both. Many later
			// pairs and series follow the same arrangement, with NEXT on earlier pages and OK on
			// the last.
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 10102;
			master.imageId = 10102;
			master.title = StringUtility.Tutorial.TUTORIAL_EXPLORE2_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_EXPLORE2_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_EXPLORE2_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}

		{
			// Id 12101 is appended between 10102 and 10201. The list is not sorted by id, and
			// lookups by id go only through masterMap.
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 12101;
			master.imageId = 12101;
			master.title = StringUtility.Tutorial.TUTORIAL_PREMIUM_GACHA_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_PREMIUM_GACHA_EXPLAIN;
			// This page, like the loop pages, has no second explanation constant, so explain2 is
			// empty.
			master.explain2 = string.Empty;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}

		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 10201;
			master.imageId = 10201;
			master.title = StringUtility.Tutorial.TUTORIAL_NOVICE_BONUS1_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_NOVICE_BONUS1_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_NOVICE_BONUS1_EXPLAIN2;
			// 10201 carries NEXT and 10202 carries OK for both label fields, matching the two-page
			// arrangement used above.
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 10202;
			master.imageId = 10202;
			master.title = StringUtility.Tutorial.TUTORIAL_NOVICE_BONUS2_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_NOVICE_BONUS2_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_NOVICE_BONUS2_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 10301;
			master.imageId = 10301;
			master.title = StringUtility.Tutorial.TUTORIAL_MAIL_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_MAIL_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_MAIL_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 10401;
			master.imageId = 10401;
			master.title = StringUtility.Tutorial.TUTORIAL_MISSION_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_MISSION_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_MISSION_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 10501;
			master.imageId = 10501;
			master.title = StringUtility.Tutorial.TUTORIAL_SOUL_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_SOUL_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_SOUL_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			// The 105xx ids are not contiguous: 10501 is followed by 10511 and 10512. Anything
			// that steps through ids by adding one would miss them, while masterMap lookups by
			// exact id work.
			master.id = 10511;
			master.imageId = 10511;
			master.title = StringUtility.Tutorial.TUTORIAL_SOUL2_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_SOUL2_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_SOUL2_EXPLAIN2;
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 10512;
			master.imageId = 10512;
			master.title = StringUtility.Tutorial.TUTORIAL_SOUL3_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_SOUL3_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_SOUL3_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 10601;
			master.imageId = 10601;
			master.title = StringUtility.Tutorial.TUTORIAL_GP_GACHA_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_GP_GACHA_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_GP_GACHA_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 10701;
			master.imageId = 10701;
			master.title = StringUtility.Tutorial.TUTORIAL_RANKING_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_RANKING_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_RANKING_EXPLAIN2;
			// Here the two label fields differ: buttonLabel is NEXT, while buttonLabelForHowTo is
			// OK. Code choosing between the fields therefore shows a different button for the same
			// page.
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 10702;
			master.imageId = 10702;
			master.title = StringUtility.Tutorial.TUTORIAL_RANKING_REWARD_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_RANKING_REWARD_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_RANKING_REWARD_EXPLAIN2;
			// 10702 repeats the split of 10701, with NEXT as the main label and OK as the how-to
			// label. 10703 then uses OK for both.
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 10703;
			master.imageId = 10703;
			master.title = StringUtility.Tutorial.TUTORIAL_VS_TICKET_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_VS_TICKET_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_VS_TICKET_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 10801;
			master.imageId = 10801;
			master.title = StringUtility.Tutorial.TUTORIAL_BP_FEVER_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_BP_FEVER_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_BP_FEVER_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 10901;
			master.imageId = 10901;
			master.title = StringUtility.Tutorial.TUTORIAL_GUILD_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_GUILD_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_GUILD_EXPLAIN2;
			// 10901 and 10902 use NEXT as the main label and OK as the how-to label.
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 10902;
			master.imageId = 10902;
			master.title = StringUtility.Tutorial.TUTORIAL_GUILD_REWARD_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_GUILD_REWARD_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_GUILD_REWARD_EXPLAIN2;
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 10903;
			master.imageId = 10903;
			master.title = StringUtility.Tutorial.TUTORIAL_GUILD_BONUS_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_GUILD_BONUS_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_GUILD_BONUS_EXPLAIN2;
			// 10903 reverses the split: its main label is OK and its how-to label is NEXT.
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 11001;
			master.imageId = 11001;
			master.title = StringUtility.Tutorial.TUTORIAL_GUILD_GROW_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_GUILD_GROW_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_GUILD_GROW_EXPLAIN2;
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			// 11003 is appended before 11002, so list order and numeric id order disagree within
			// this group as well.
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 11003;
			master.imageId = 11003;
			master.title = StringUtility.Tutorial.TUTORIAL_GUILD_BP_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_GUILD_BP_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_GUILD_BP_EXPLAIN2;
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 11002;
			master.imageId = 11002;
			master.title = StringUtility.Tutorial.TUTORIAL_GUILD_LEVEL_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_GUILD_LEVEL_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_GUILD_LEVEL_EXPLAIN2;
			// 11002 uses the same NEXT and OK split as 11001 and 11003.
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 11004;
			master.imageId = 11004;
			master.title = StringUtility.Tutorial.TUTORIAL_RAID_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_RAID_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_RAID_EXPLAIN2;
			// 11004 uses OK for both labels.
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 11101;
			master.imageId = 11101;
			master.title = StringUtility.Tutorial.TUTORIAL_SLATE1_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_SLATE1_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_SLATE1_EXPLAIN2;
			// Each two-page series from here (slate, stun, boss area attack) gives NEXT to both
			// labels on its first page and OK to both on its second.
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 11102;
			master.imageId = 11102;
			master.title = StringUtility.Tutorial.TUTORIAL_SLATE2_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_SLATE2_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_SLATE2_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 11201;
			master.imageId = 11201;
			master.title = StringUtility.Tutorial.TUTORIAL_STUN1_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_STUN1_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_STUN1_EXPLAIN2;
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 11202;
			master.imageId = 11202;
			master.title = StringUtility.Tutorial.TUTORIAL_STUN2_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_STUN2_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_STUN2_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 11301;
			master.imageId = 11301;
			master.title = StringUtility.Tutorial.TUTORIAL_BOSS_AOE1_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_BOSS_AOE1_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_BOSS_AOE1_EXPLAIN2;
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 11302;
			master.imageId = 11302;
			master.title = StringUtility.Tutorial.TUTORIAL_BOSS_AOE2_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_BOSS_AOE2_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_BOSS_AOE2_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 11401;
			master.imageId = 11401;
			// 11401 is a single page with OK for both labels.
			master.title = StringUtility.Tutorial.TUTORIAL_ADDITIONAL_ATTACK_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_ADDITIONAL_ATTACK_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_ADDITIONAL_ATTACK_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 11501;
			master.imageId = 11501;
			master.title = StringUtility.Tutorial.TUTORIAL_TECH_DUNGEON_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_TECH_DUNGEON_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_TECH_DUNGEON_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 11601;
			master.imageId = 11601;
			master.title = StringUtility.Tutorial.TUTORIAL_ATTR_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_ATTR_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_ATTR_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 11701;
			master.imageId = 11701;
			master.title = StringUtility.Tutorial.TUTORIAL_SUB_ATTR1_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_SUB_ATTR1_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_SUB_ATTR1_EXPLAIN2;
			// Of the three 117xx pages, the first two use NEXT for both labels and only 11703 uses
			// OK.
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 11702;
			master.imageId = 11702;
			master.title = StringUtility.Tutorial.TUTORIAL_SUB_ATTR2_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_SUB_ATTR2_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_SUB_ATTR2_EXPLAIN2;
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 11703;
			master.imageId = 11703;
			master.title = StringUtility.Tutorial.TUTORIAL_SUB_ATTR3_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_SUB_ATTR3_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_SUB_ATTR3_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 11801;
			master.imageId = 11801;
			master.title = StringUtility.Tutorial.TUTORIAL_DECK_EDIT_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_DECK_EDIT_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_DECK_EDIT_EXPLAIN2;
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 11802;
			master.imageId = 11802;
			master.title = StringUtility.Tutorial.TUTORIAL_DECK_EDIT2_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_DECK_EDIT2_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_DECK_EDIT2_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 12901;
			master.imageId = 12901;
			master.title = StringUtility.Tutorial.TUTORIAL_LEADER_SKILL_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_LEADER_SKILL_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_LEADER_SKILL_EXPLAIN2;
			// 12901 uses NEXT for both labels. 12902 keeps NEXT as the main label but uses OK for
			// the how-to label.
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 12902;
			master.imageId = 12902;
			master.title = StringUtility.Tutorial.TUTORIAL_LEADER_SKILL2_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_LEADER_SKILL2_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_LEADER_SKILL2_EXPLAIN2;
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 13001;
			master.imageId = 13001;
			master.title = StringUtility.Tutorial.TUTORIAL_PT_ASSIST_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_PT_ASSIST_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_PT_ASSIST_EXPLAIN2;
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 13002;
			master.imageId = 13002;
			master.title = StringUtility.Tutorial.TUTORIAL_PT_ASSIST2_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_PT_ASSIST2_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_PT_ASSIST2_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			// 11901 and 12001 are appended after the 13xxx entries above them, again independent
			// of numeric order.
			master.id = 11901;
			master.imageId = 11901;
			master.title = StringUtility.Tutorial.TUTORIAL_COMPOSITION_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_COMPOSITION_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_COMPOSITION_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 12001;
			master.imageId = 12001;
			master.title = StringUtility.Tutorial.TUTORIAL_EVOLUTION_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_EVOLUTION_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_EVOLUTION_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 12201;
			master.imageId = 12201;
			// The trade pages read fixed positions 0 and 1 of TUTORIAL_TRADE_TITLE and
			// TUTORIAL_TRADE_EXPLAIN. Both arrays must hold at least two elements, or building the
			// table throws when it reaches these blocks.
			master.title = StringUtility.Tutorial.TUTORIAL_TRADE_TITLE[0];
			master.explain1 = StringUtility.Tutorial.TUTORIAL_TRADE_EXPLAIN[0];
			master.explain2 = string.Empty;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 12301;
			master.imageId = 12301;
			// Position 1 of the trade arrays becomes id 12301. The ids for the two trade pages are
			// written by hand, not derived from the index, unlike the loop at the top.
			master.title = StringUtility.Tutorial.TUTORIAL_TRADE_TITLE[1];
			master.explain1 = StringUtility.Tutorial.TUTORIAL_TRADE_EXPLAIN[1];
			master.explain2 = string.Empty;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 12801;
			master.imageId = 12801;
			// The three awaken pages 12801 to 12803 share one title constant and differ only in
			// explain1. Each has an empty explain2, and only the last uses OK.
			master.title = StringUtility.Tutorial.TUTORIAL_AWAKEN_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_AWAKEN1_EXPLAIN1;
			master.explain2 = string.Empty;
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 12802;
			master.imageId = 12802;
			master.title = StringUtility.Tutorial.TUTORIAL_AWAKEN_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_AWAKEN2_EXPLAIN1;
			master.explain2 = string.Empty;
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 12803;
			master.imageId = 12803;
			master.title = StringUtility.Tutorial.TUTORIAL_AWAKEN_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_AWAKEN3_EXPLAIN1;
			master.explain2 = string.Empty;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 13101;
			master.imageId = 13101;
			master.title = StringUtility.Tutorial.TUTORIAL_COOP1_1_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_COOP1_1_EXPLAIN1;
			master.explain2 = string.Empty;
			master.buttonLabel = StringUtility.NEXT;
			// 13101 uses NEXT as its main label and OK as its how-to label. 13102 on the next
			// block uses OK as its main label and NEXT as its how-to label.
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 13102;
			master.imageId = 13102;
			master.title = StringUtility.Tutorial.TUTORIAL_COOP1_2_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_COOP1_2_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_COOP1_2_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 13201;
			master.imageId = 13201;
			master.title = StringUtility.Tutorial.TUTORIAL_COOP2_1_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_COOP2_1_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_COOP2_1_EXPLAIN2;
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 13202;
			master.imageId = 13202;
			master.title = StringUtility.Tutorial.TUTORIAL_COOP2_2_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_COOP2_2_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_COOP2_2_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			// 13202 has the same reversed split as 13102: its main label is OK and its how-to
			// label is NEXT.
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 13301;
			master.imageId = 13301;
			master.title = StringUtility.Tutorial.TUTORIAL_COOP3_1_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_COOP3_1_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_COOP3_1_EXPLAIN2;
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 13302;
			master.imageId = 13302;
			master.title = StringUtility.Tutorial.TUTORIAL_COOP3_2_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_COOP3_2_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_COOP3_2_EXPLAIN2;
			// 13301 and 13302 both use NEXT for both labels, and only 13303 closes the series with
			// OK.
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 13303;
			master.imageId = 13303;
			master.title = StringUtility.Tutorial.TUTORIAL_COOP3_3_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_COOP3_3_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_COOP3_3_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 13401;
			master.imageId = 13401;
			master.title = StringUtility.Tutorial.TUTORIAL_COOP4_1_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_COOP4_1_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_COOP4_1_EXPLAIN2;
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 13402;
			master.imageId = 13402;
			master.title = StringUtility.Tutorial.TUTORIAL_COOP4_2_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_COOP4_2_EXPLAIN1;
			// 13402 and 13501 have no second explanation constant, so explain2 is empty.
			master.explain2 = string.Empty;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 13501;
			master.imageId = 13501;
			master.title = StringUtility.Tutorial.TUTORIAL_COOP5_1_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_COOP5_1_EXPLAIN1;
			master.explain2 = string.Empty;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 13601;
			master.imageId = 13601;
			master.title = StringUtility.Tutorial.TUTORIAL_COOP6_1_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_COOP6_1_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_COOP6_1_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 13701;
			master.imageId = 13701;
			master.title = StringUtility.Tutorial.TUTORIAL_COOP7_1_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_COOP7_1_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_COOP7_1_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 13801;
			master.imageId = 13801;
			master.title = StringUtility.Tutorial.TUTORIAL_COOP8_1_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_COOP8_1_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_COOP8_1_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);	
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 13901;
			master.imageId = 13901;
			master.title = StringUtility.Tutorial.TUTORIAL_COOP9_1_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_COOP9_1_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_COOP9_1_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 14001;
			master.imageId = 14001;
			master.title = StringUtility.Tutorial.TUTORIAL_COOP10_1_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_COOP10_1_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_COOP10_1_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);	
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 14101;
			master.imageId = 14101;
			master.title = StringUtility.Tutorial.TUTORIAL_COOP11_1_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_COOP11_1_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_COOP11_1_EXPLAIN2;
			// 14101 uses NEXT for both labels and 14102 uses OK for both.
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 14102;
			master.imageId = 14102;
			master.title = StringUtility.Tutorial.TUTORIAL_COOP11_2_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_COOP11_2_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_COOP11_2_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 14201;
			master.imageId = 14201;
			master.title = StringUtility.Tutorial.TUTORIAL_COOP12_1_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_COOP12_1_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_COOP12_1_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 14301;
			master.imageId = 14301;
			master.title = StringUtility.Tutorial.TUTORIAL_COOP13_1_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_COOP13_1_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_COOP13_1_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			// 14301 uses OK as its main label and NEXT as its how-to label.
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 14401;
			master.imageId = 14401;
			master.title = StringUtility.Tutorial.TUTORIAL_COOP14_1_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_COOP14_1_EXPLAIN1;
			// 14401 is a one-line page with OK for both labels.
			master.explain2 = string.Empty;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		//////////////////////////////////////////////////////
		// ジュエルチュートリアル
		//////////////////////////////////////////////////////
		{
			// The jewel pages 14501 to 14504 use NEXT for both labels, and 14505 uses OK for both.
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 14501;
			master.imageId = 14501;
			master.title = StringUtility.Tutorial.TUTORIAL_JEWEL_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_JEWEL_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_JEWEL_EXPLAIN2;
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 14502;
			master.imageId = 14502;
			master.title = StringUtility.Tutorial.TUTORIAL_JEWEL2_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_JEWEL2_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_JEWEL2_EXPLAIN2;
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 14503;
			master.imageId = 14503;
			master.title = StringUtility.Tutorial.TUTORIAL_JEWEL3_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_JEWEL3_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_JEWEL3_EXPLAIN2;
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 14504;
			master.imageId = 14504;
			master.title = StringUtility.Tutorial.TUTORIAL_JEWEL4_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_JEWEL4_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_JEWEL4_EXPLAIN2;
			master.buttonLabel = StringUtility.NEXT;
			master.buttonLabelForHowTo = StringUtility.NEXT;
			allMasters.Add(master);
		}
		{
			TutorialMasterModel master = new TutorialMasterModel ();
			master.id = 14505;
			// 14505 is the only record in the table whose imageId is not equal to its id. Any code
			// deriving the image from the id would disagree with this field for this page.
			master.imageId = 0;
			master.title = StringUtility.Tutorial.TUTORIAL_JEWEL5_TITLE;
			master.explain1 = StringUtility.Tutorial.TUTORIAL_JEWEL5_EXPLAIN1;
			master.explain2 = StringUtility.Tutorial.TUTORIAL_JEWEL5_EXPLAIN2;
			master.buttonLabel = StringUtility.OK;
			master.buttonLabelForHowTo = StringUtility.OK;
			allMasters.Add(master);
		}
		//////////////////////////////////////////////////////
		// ID検索用のマップ生成
		//////////////////////////////////////////////////////
		masterMap = new Dictionary<int, TutorialMasterModel>();
		// The map is filled from the finished list, so it holds exactly the records built in this
		// call and no others.
		foreach( var master in allMasters)
		{
			// Indexer assignment is used rather than Add, so a repeated id does not throw. The
			// later record in list order replaces the earlier one in the map, while the list keeps
			// both. For example, two records with id 10101 would leave GetMaster(10101) returning
			// the second.
			masterMap[master.id] = master; // 重複は想定しない
		}
	}
	#endregion 

	#region マスタデータ アクセサ

	/// <summary>
	/// The getter returns the cached list object itself, not a copy. Anything a caller adds,
	/// removes or changes in it is seen by every later caller.
	/// </summary>
	public static List<TutorialMasterModel> AllMasters
	{
		get
		{
			// A null list means the table has not been built yet. After the first build the list
			// is never set back to null by the code here, so InitMaster runs only once.
			if(allMasters == null)
			{
				// InitMaster assigns both static fields, so this single call also prepares the
				// dictionary used by GetMaster.
				InitMaster();
			}
			return allMasters;
		}
	}
	/// <summary>
	/// Null here serves as the build-needed flag for both allMasters and masterMap.
	/// </summary>
	private static List<TutorialMasterModel> allMasters = null;
	
	/// <summary>
	/// This getter tests allMasters, not masterMap, before building. The list acts as the single
	/// flag for both caches, since InitMaster creates the list first and the map last.
	/// </summary>
	private static Dictionary<int, TutorialMasterModel> MasterMap
	{
		get
		{
			if(allMasters == null) // 初期化
			{
				// This is the same lazy build as in AllMasters. Whichever accessor is reached
				// first triggers it, and the other then finds the list non-null.
				InitMaster();
			}
			return masterMap;
		}
	}
	/// <summary>
	/// masterMap has no initializer, so it stays null until InitMaster runs. Reading it directly
	/// instead of through MasterMap could therefore see null.
	/// </summary>
	private static Dictionary<int, TutorialMasterModel> masterMap;

	/// <summary>
	/// GetMaster looks up one page by exact id through the lazily built map. It returns the shared
	/// record object, not a copy.
	/// </summary>
	public static TutorialMasterModel GetMaster( int id)
	{
		// Starting with null makes the miss case explicit. For example, when the BreakDungeon flag
		// was false at build time, GetMaster(10001) finds nothing and returns null.
		TutorialMasterModel ret = null;
		// The bool result of TryGetValue is ignored. On a miss, TryGetValue sets ret to the
		// default for a reference type, which is null, so callers must check for null.
		MasterMap.TryGetValue(id, out ret);
		// The method returns either the record stored for this id or null, and it never throws for
		// an unknown id.
		return ret;
	}

	#endregion
}
