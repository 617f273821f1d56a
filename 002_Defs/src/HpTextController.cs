/*
 * Displays an HP percentage with a separate percent sign, redrawing every frame from the stored hp
 * values. SetHp and SetColor store values and redraw when the meshes exist. SetAlpha only stores,
 * so its opacity appears on the next redraw. Forced hiding overrides Show(true) until it is
 * cleared.
 */
using UnityEngine;
using static GameUtility;

// GameText: HP
public class HpTextController : GameTextController
{
	public GameObject	numObj;
	tk2dTextMesh		_textMesh;
	
	public GameObject	percentObj;
	tk2dTextMesh		_textPerMesh;
	
	long				_hp;
	long				_hp_max;
	
	/// <summary>
	/// While true, Show(true) still deactivates the object; SetForceHide(false) reactivates it.
	/// </summary>
	bool				_isForcedHide = false;
	
	// hp値から％を移動させるための計算
	Vector3				_orgPos = new Vector3(0.0f, 0.0f, 0.0f);
	
	// テクスチャのサイズから、’％’の場所をずらすため
	static float[]		_digitWidth = new float[] { 14.5f, 6.6f, 0.0f };
	
	float				_alpha = 1.0f;
	
	Color				_color = new Color(1.0f, 1.0f, 1.0f, 1.0f);


	void Awake ()
	{
		_textMesh = numObj.GetComponent<tk2dTextMesh>();
		_textPerMesh = percentObj.GetComponent<tk2dTextMesh>();
		
		// Captured once, so the percent-sign shift in textUpdate always starts from the authored
		// position.
		_orgPos = gameObject.transform.localPosition;
	}

	// Use this for initialization
	void Start ()
	{
	}

	public void Destroy ()
	{
	}
	
	public void SetHp (long hp, long hp_max)
	{
		_hp = hp;
		_hp_max = hp_max;

		if (_textMesh != null)
			textUpdate();
	}
	
	public void SetColor (float r, float g, float b)
	{
		_color.r = r;
		_color.g = g;
		_color.b = b;

		if (_textMesh != null)
		{
			// Alpha comes from _alpha, so an earlier SetAlpha also takes effect here.
			_textMesh.color = new Color(_color.r, _color.g, _color.b, _alpha);
			_textMesh.Commit();
		}

		if (_textPerMesh != null)
		{
			_textPerMesh.color = new Color(_color.r, _color.g, _color.b, _alpha);
			_textPerMesh.Commit();
		}
	}
	
	public void SetAlpha (float alpha)
	{
		_alpha = alpha;
	}
	public void Show (bool show)
	{
		if( show && !_isForcedHide ) {
			UnityUtility.Active(gameObject);
		}
		else {
			UnityUtility.Deactive(gameObject);
		}
	}
	
	public void SetForceHide (bool isForceHide = true)
	{
		_isForcedHide = isForceHide;
		
		if( _isForcedHide ) {
			Show(false);
		}
		else {
			Show(true);
		}
	}

	// Update is called once per frame
	void Update ()
	{
		textUpdate();
	}
	
	// 色は別関数で設定
	void textUpdate ()
	{
		int percent = SkillHelper.GetHpPercentWithFix(_hp, _hp_max);
		
		// クエストで、倒せるはずなのに0になることがあるので、残り体力1％として修正
		if (percent == 0)
			percent = 1;
		
		_textMesh.text = UnityUtility.NumString(percent);
		_textMesh.color = new Color(_color.r, _color.g, _color.b, _alpha);
		_textMesh.Commit();

		// ％
		if (_textPerMesh != null)
		{
			_textPerMesh.color = new Color(_color.r, _color.g, _color.b, _alpha);
			_textPerMesh.Commit();

			// ％の配置位置を移動させる
			int length = _textMesh.text.Length - 1;	// 配列の要素数を使うため-1
			// Shifts this object left by the width for the digit count: one digit moves it 14.5,
			// two move it 6.6, three leave it in place. Longer text keeps the previous position.
			if (length >= 0 && length < _digitWidth.Length)
				gameObject.transform.localPosition = new Vector3(_orgPos.x - _digitWidth[length], _orgPos.y, _orgPos.z);
		}
	}
}
