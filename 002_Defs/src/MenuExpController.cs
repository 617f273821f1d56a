/*
 * Shows the player's experience panel: the experience still needed, a gauge filled by progress
 * through the current level, and a crown. Start reads the gauge's full width, then UpdateStatus
 * picks either the max-rank layout or the normal one. SetExp and UpdateExpGauge fill the normal
 * layout from UserManager's user.
 */
using UnityEngine;

public class MenuExpController : MonoBehaviour {
	float GaugeMaxLength;
	
	public GameObject GaugeObject;
	public GameObject NextObject;

	tk2dTextMesh remainLabel;
	tk2dTextMesh lvMaxLabel;
	GameObject crownObj;

	tk2dSlicedSprite mGauge;
	UserModel userModel;
	tk2dTextMesh mNext;

	long old_remainExp = -1; //更新チェック用

	// Use this for initialization
	void Awake () 
	{
		mGauge = GaugeObject.GetComponent<tk2dSlicedSprite>();
		mNext = NextObject.GetComponent<tk2dTextMesh>();
		remainLabel = transform.Find("remain").GetComponent<tk2dTextMesh>();
		lvMaxLabel = transform.Find("lvMax").GetComponent<tk2dTextMesh>();
		crownObj = transform.Find("crown").gameObject;
	}
	
	void Start ()
	{
		old_remainExp = -1;

		UnityUtility.SetText(remainLabel, StringUtility.EXP_REMAIN);
		// Must be read before UpdateStatus resizes the gauge, because this width is the
		// full-length reference for every later fill.
		GaugeMaxLength = mGauge.dimensions.x;

		UpdateStatus();
	}
	
	void UpdateStatus()
	{
		userModel = UserManager.Instance.User;

		// In the max-rank layout the remaining label, next text and gauge are hidden, and the max
		// label and crown are shown.
		if(userModel.IsCountStoppedRank) //カンスト用の処理
		{
			remainLabel.gameObject.SetActive(false);

			lvMaxLabel.gameObject.SetActive(true);
			UnityUtility.SetText(lvMaxLabel, StringUtility.RANK_MAX);

			crownObj.SetActive(true);

			mNext.gameObject.SetActive(false);
			mGauge.gameObject.SetActive(false);
		}
		else
		{
			SetExp();
			UpdateExpGauge();

			// The crown is only switched on here, never off.
			if(GameUtility.IsCrownRank(userModel.Lv))
				crownObj.SetActive(true);
        }
    }

	private void UpdateExpGauge()
	{
		double needs = userModel.NextLvExp - userModel.NowLvExp;
		double remain = userModel.Exp - userModel.NowLvExp;
		
		// Example: NowLvExp 100, NextLvExp 300 and Exp 150 give 50/200 = 0.25 of the full width.
		double idou = remain / needs;
		
		mGauge.dimensions = new Vector2((float)(idou * GaugeMaxLength), mGauge.dimensions.y);
	}

	private void SetExp()
	{
		long next = userModel.NextLvExp;
		long _remain = next - userModel.Exp;

		// old_remainExp is reset to -1 in Start, so the first value is written unless it is itself
		// -1.
		if(_remain == old_remainExp)
			return;

		old_remainExp = _remain;

		string str_remain = _remain.ToString();

		// Text of eight or more characters, such as 12345678, gets the smaller scale.
		if(8 <= str_remain.Length)
			mNext.scale = new Vector3(0.52500004f, 0.52500004f);
		else
			mNext.scale = new Vector3(0.6f, 0.6f);

		mNext.text = str_remain;
		mNext.Commit();
	}
}
