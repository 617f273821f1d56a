/*
 * Debug page for field-object settings: Start fills the three input fields from DebugManager's
 * stored values, and OnChange reads back which type toggle is on and the three numbers typed in.
 */
using UnityEngine;
using UnityEngine.UI;


// =========================================================

public class UIGameDebugSetFieldItemController : UIGameDebugPageController
{
	// Editorのように記述できる。
	[SerializeField] private Toggle[]	types;
	[SerializeField] private Toggle		delete;
	[SerializeField] private InputField[]	inputs;

	//-----------------------------------------------------------
	private void Start()
	{
		base.Start();

		inputs[0].text	= DebugManager.Instance.FieldObjectVal1.ToString();
		inputs[1].text	= DebugManager.Instance.FieldObjectVal2.ToString();
		inputs[2].text	= DebugManager.Instance.FieldObjectVal3.ToString();
	}

	//-----------------------------------------------------------
	private void Update( )
	{
	}

	//-----------------------------------------------------------
	public void OnChange()
	{
		// The first toggle that is on wins, and toggle i maps to FieldObject value i+1; for
		// example, toggle 0 gives enum value 1, and None remains when no toggle is on.
		GameUtility.FieldObject obj = GameUtility.FieldObject.None;

		for ( int i = 0; i < types.Length; i++ )
		{
			var def = types[i];
			if ( def.isOn ){
				obj = (GameUtility.FieldObject)(i+1);
				break;
			}
		}

		// input
		var inp0str		= GameUtility.TrimString(inputs[0].text);
		var inp1str		= GameUtility.TrimString(inputs[1].text);
		var inp2str		= GameUtility.TrimString(inputs[2].text);
		// Blank text, after trimming, counts as 0; any other text goes through int.Parse, which
		// throws FormatException on input that is not a whole number.
		var inp0		= string.IsNullOrEmpty(inp0str) ? 0 : int.Parse(inp0str);
		var inp1		= string.IsNullOrEmpty(inp1str) ? 0 : int.Parse(inp1str);
		var inp2		= string.IsNullOrEmpty(inp2str) ? 0 : int.Parse(inp2str);
	}
}
