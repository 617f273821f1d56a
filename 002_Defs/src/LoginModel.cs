/*
 * Serializable login response: WWWLoginModel wraps LoginModel under vals, which carries uid, sid,
 * server time, stg2 and tutorial state.
 */
using System;

[Serializable]
public class WWWLoginModel : WWWModel
{
	public LoginModel vals;
}

[Serializable]
public class LoginModel
{
	//ユーザーID
	public int uid;
	//SID
	public string sid;
	//サーバー現在時刻
	public string time;
	//進行ギミック最新ID(誤差の修正時に使う　取得できていない場合は0が返る
	public int stg2;
	//チュートリアル進行フラグ
	public GameUtility.TutorialStateNew tutorial;
}
