/*
 * Shows the detail screen for one member of a shared room. The constructor stores the member
 * record, the room master's user id and the room code. OnInitialize hands them to the inherited
 * view, and then fills in achievements. OnCreateHeader builds a static header with a fixed title
 * key and the menu's camera offset. GetPlayerModel returns the stored member record as the player
 * model.
 */
using UnityEngine;

/// <summary>
/// 共同部屋プレイヤー詳細.
/// </summary>
public class CoomMemberDetailViewImpl : CommonPlayerDetailViewImpl
{
	/// 補助表示領域
	private ContentsHeaderViewController contentsHeaderView;

	private MpRoomStatusMemberInfo	coopMemberModel;
	private int						masterUserId;
	private string					roomCode = string.Empty;

	/// コンストラクタ.
	public CoomMemberDetailViewImpl(MpRoomStatusMemberInfo coopMemberModel_, int masterUserId_, string roomCode_)
	{
		coopMemberModel	= coopMemberModel_;
		masterUserId	= masterUserId_;
		roomCode		= roomCode_;
	}

	/// 初期化.
	public override void OnInitialize()
	{
		// The master id goes in with the member so the view can tell whether this member is the
		// room master.
		view.SetUserInfo(coopMemberModel, masterUserId, roomCode);
		view.SetUserInfoAchievements();
	}

	/// ヘッダ情報生成.
	public override void OnCreateHeader(ContentsHeaderViewController headerView)
	{
		contentsHeaderView = headerView;
		contentsHeaderView.Build(this.view, ContentsHeaderViewController.ChangeType.Static);
		contentsHeaderView.SetTilte("mbg_f_pss");
		contentsHeaderView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
	}

	/// ユーザー情報取得.
	public override CommonPlayerModel GetPlayerModel()
	{
		return coopMemberModel;
	}
}
