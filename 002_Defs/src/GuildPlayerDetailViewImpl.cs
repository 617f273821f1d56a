/*
 * Fills the shared player detail view with a guild member's data and lets the header button switch
 * between points and achievements. OnCreateHeader must run before OnInitialize, because SetButton
 * uses the header stored there. userInfoBp starts false, so achievements are shown first, and each
 * OnChange flips it, updating both the button sprite and the info shown.
 */
using UnityEngine;

public class GuildPlayerDetailViewImpl : CommonPlayerDetailViewImpl {

	private GuildMemberModel guildMemberModel;
	private ContentsHeaderViewController contentsHeaderView;
	private bool userInfoBp;


	public GuildPlayerDetailViewImpl(GuildMemberModel guildMemberModel_)
	{
		guildMemberModel = guildMemberModel_;
	}

	public override void OnInitialize()
	{
		view.SetUserInfo(guildMemberModel);
		SetButton(userInfoBp);
		UpdateInfos();
	}

	public override void OnCreateHeader(ContentsHeaderViewController headerView)
	{
		contentsHeaderView = headerView;
		contentsHeaderView.Build(this.view, ContentsHeaderViewController.ChangeType.Static, ContentsHeaderViewController.ChangeType.None);
		contentsHeaderView.SetTilte("mbg_f_pss", false);
		contentsHeaderView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
	}

	public override void OnChange()
	{
		SoundManager.Instance.PlayOK();
		userInfoBp = !userInfoBp;
		SetButton(userInfoBp);
		UpdateInfos();
	}

	public override CommonPlayerModel GetPlayerModel()
	{
		return guildMemberModel;
	}

	private void SetButton(bool onBp)
	{
		// The sprite shows the other view: while points are shown, the button offers the
		// achievements view, and the reverse.
		string spriteName = onBp ? "mbg_b_syogo" : "mbg_b_kakutoku";
		contentsHeaderView.SetChangeButtonSprite(spriteName);
	}
	
	private void UpdateInfos()
	{
		if (userInfoBp)
		{
			view.SetUserInfoPoints();
		}
		else
		{
			view.SetUserInfoAchievements();
		}
	}
}
