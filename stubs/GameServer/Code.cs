// The game server's stand-in: the numbers it answers with, as the client's WWW_ERROR_CODE (002_Defs/src/WWWTypes.cs) and enums read them.
namespace GameServer
{
	public static class Code
	{
		public const int Normal = 0;
		public const int RootSelectErr = 10000003;
		public const int SystemErr = 10000004;
		public const int RequestParamErr = 10000005;
		public const int SessionTimeOut = 20000001;
		public const int AddedUserData = 20010001;
		public const int NotUserData = 20010002;
		public const int FailedBreakDungeon = 20020001;
		public const int FailedDecStamina = 20020002;
		public const int FailedClearDungeon = 20030001;
		public const int CompositeFailed = 20040001;
		public const int EvolutionFailed = 20050001;
		public const int SellFailed = 20060001;
		public const int GachaFailed = 20070001;
		public const int GachaPointFailed = 20070002;
		public const int GachaMonsterBoxFull = 20070004;
		public const int GachaNotFound = 20070006;
		public const int NameChangeFailed = 20080001;
		public const int GuildCreateFailed = 20090001;
		public const int GuildNotFound = 20090002;
		public const int GuildMemberFull = 20090003;
		public const int GuildJoinCancelFailed = 20090004;
		public const int GuildAcceptFailed = 20090005;
		public const int GuildChangeMasterFailed = 20090008;
		public const int GuildMasterKickFailed = 20090009;
		public const int GuildAlreadyJoined = 20090011;
		public const int GuildUserAlreadyRequested = 20090013;
		public const int GuildMasterDissolveFailed = 20090018;
		public const int GuildUserLeaveFailed = 20090019;
		public const int GuildNurturePointFailed = 20090020;
		public const int BattleCantStart = 20100004;
		public const int BattleCantClear = 20100005;
		public const int BattleLackOfVsTicket = 20100003;
		public const int BattleCantContinue = 20200001;
		public const int RecoverStaminaLackOfMstone = 20300001;
		public const int RecoverStaminaFull = 20300002;
		public const int RecoverStaminaLackOfDrug = 20300003;
		public const int RecoverApLackOfDrug = 20300004;
		public const int ExtendBoxLackOfMstone = 20400001;
		public const int PurchaseAlreadyDone = 20600001;
		public const int PurchaseInvalidReceipt = 20600002;
		public const int ResumeNotDungeonData = 20700001;
		public const int ResumeNotBattleData = 20700003;
		public const int MailBonusNoInformation = 20900001;
		public const int MailBonusAlreadyReceived = 20900002;
		public const int ExploreFailed = 21000001;
		public const int ExploreDataNotFound = 21000002;
		public const int ExploreNowProcessing = 21000004;
		public const int CollaborationAlreadyReceived = 21100001;
		public const int LoginBonusAlreadyReceived = 21300002;
		public const int NoContinueError = 21400002;
		public const int TradeItemExpired = 21600001;
		public const int TradeItemSoldOut = 21600002;
		public const int TradeNotEnoughResource = 21700001;
		public const int MdCodeNotFound = 22000003;
		public const int MdCodeHashExpired = 22000005;
		public const int MakeJewelItemFailed = 22100001;
		public const int SlateRewardAlreadyReceived = 25000001;
		public const int SlateLackError = 25000002;
		public const int GvmLackOfAp = 28000001;
		public const int GvmBreakFailed = 28000003;
		public const int GvmClearFailed = 28000004;
		public const int MissionNotFound = 29000001;
		public const int MissionAlreadyReceived = 29000003;
		public const int MpRequestParamError = 70010000;
		public const int MpEventNotBeingHeld = 70020100;
		public const int MpMatchingStatusIsNotJoinedRoom = 70100120;
		public const int MpRoomNotFound = 70200000;
		public const int MpRoomMemberNotFound = 70300100;
		public const int MpRoomTreasureAlreadyReceived = 70300200;
		public const int MpDungeonFinishNotMatchedHash = 70400201;
		public const int MpDungeonRecoverFailure = 70400300;
		public const int MpUserInsufficientStamina = 70600100;
		public const int PurchaseAlreadyExpiredItem = 20600003;
		public const int PurchasePointEmptyEncodedSignedData = 20600005;
		public const int PurchasePointWithoutRewSuffix = 20600006;
		public const int PurchasePointNotFoundMasterData = 20600007;
		public const int PurchasePointInvalidState = 20600009;
		public const int ResumeBreakDungeonFailed = 20700002;
		public const int ResumeBreakBattleFailed = 20700004;
		public const int MailBonusAlreadyExpired = 20900003;
		public const int ReviewBonusAlreadyReceived = 24000001;
		public const int LoginBonusNotExists = 21300003;
		public const int MissionNotAchieved = 29000002;
		public const int GachaInconsistence = 20070007;
		public const int FailedDungeonExpired = 20020003;
		public const int DungeonEscapeFailure = 20500001;
		public const int RequestAuthErr = 10000006;
		public const int GuildNameChangeFailed = 20090006;
		public const int GuildMasterInviteFailed = 20090012;
		public const int GuildMasterInviteCancelFailed = 20090017;
		public const int GuildHasGone = 20090026;
		public const int GuildDismissStAlreadySet = 20090029;
		public const int GvmRebreakFailed = 28000007;
		public const int MpRoomStatusDenyingJoining = 70200200;
		public const int MpRoomMemberMaxSize = 70300000;
		public const int MpFortressMonstersCompleted = 70500100;

		/// <summary>GameUtility.BookStatus.Geted: the unit has been owned.</summary>
		public const int BookGot = 2;

		/// <summary>The mask the bm library stand-in (stubs/bm) encodes battle damage with (_g_enc_dg).</summary>
		public const long DamageMask = 0x5D3A9C17E2B4F60BL;

		/// <summary>GameUtility.NOVICE_BOOST_LV: up to this rank a floor costs half its stamina.</summary>
		public const int NoviceBoostLv = 30;

		/// <summary>GameUtility.BonusType.Stamina.</summary>
		public const int BonusStamina = 1;

		/// <summary>GameUtility.BattleResult.Win.</summary>
		public const int BattleWin = 0;

		// GameUtility.RewardType.
		public const int RewardCoin = 1;
		public const int RewardStone = 2;
		public const int RewardCrystal = 3;
		public const int RewardMonster = 4;
		public const int RewardBTicket = 5;
		public const int RewardStaDrug = 6;
		public const int RewardApDrug = 7;
		public const int RewardBoxExpander = 8;
		public const int RewardPoint = 11;

		// GameUtility.TutorialStateNew.
		public const int TutorialNone = 0;
		public const int TutorialBegin = 1000;
		public const int TutorialFinish = 9000;
		public const int TutorialSkip = 9100;
	}
}
