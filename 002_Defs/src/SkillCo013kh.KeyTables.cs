/*
 * Declares, as static data on SkillCo013kh, arrays of cKey for the wing parts, two wing effect
 * sequences and sixteen stain pieces, plus a static tk2dSpriteCollectionData field that starts
 * null. Every cKey is built from fifteen arguments, each a cVal holding a number, a name string,
 * or null. Within every array the first argument rises from the first entry to the last and never
 * goes above 100. Because the arrays and m_sprCol are static, all instances of the component share
 * them, and since they are not readonly, replacing or editing one changes it for every instance at
 * once.
 */
using UnityEngine;

public partial class SkillCo013kh : MonoBehaviour
{
	/*------------------------------------静的メンバ------------------------------*/
	static cKey[] m_wing_anchor = new cKey[] {
		new cKey(new cVal(0f), null, new cVal(0f), new cVal(0f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), null, null, null, null, null, null, null),
	};

	/// <summary>
	/// Whole left side: two entries at 0 and 100 move the fifth argument from 10 to -3.5 and the
	/// sixth and seventh from 1 to 1.2, while the eighth stays 1. Like m_wing_anchor, whose single
	/// entry holds 0, 0, 0, 1, 1, 1, it passes null in the name slot and in the last seven slots.
	/// In the left part tables after it, m_wing_l01 names co013_kh_wing01 at 0 and drops its
	/// fourteenth argument from 255 to 0 between 90 and 100. Tables l01a, l01b and l01c bring in
	/// their names at 0, 10 and 20.
	/// </summary>
	static cKey[] m_wing_l_all = new cKey[] {
		new cKey(new cVal(0f), null, new cVal(0f), new cVal(0f), new cVal(10f), new cVal(1f), new cVal(1f), new cVal(1f), null, null, null, null, null, null, null),
		new cKey(new cVal(100f), null, new cVal(0f), new cVal(0f), new cVal(-3.5f), new cVal(1.2f), new cVal(1.2f), new cVal(1f), null, null, null, null, null, null, null),
	};

	//left
	static cKey[] m_wing_l01 = new cKey[] {
		//初期
		new cKey(new cVal(0f), new cVal("co013_kh_wing01"), new cVal(0f), new cVal(0f), new cVal(0f), new cVal(2f), new cVal(2f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(90f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(100f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
	};

	//left
	static cKey[] m_wing_l01a = new cKey[] {
		//初期
		new cKey(new cVal(0f), new cVal("co013_kh_wing01a"), new cVal(-248.5172f), new cVal(25.34562f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(5f), null, new cVal(-248.5172f), new cVal(25.34562f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(20f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(25f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(30f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(35f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(50f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(55f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(60f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(65f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(80f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(85f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
	};

	//left
	static cKey[] m_wing_l01b = new cKey[] {
		//初期
		new cKey(new cVal(0f), null, new cVal(-173.8069f), new cVal(94.35025f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(10f), new cVal("co013_kh_wing01b"), new cVal(-173.8069f), new cVal(94.35025f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(15f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(30f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(35f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(40f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(45f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(60f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(65f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(70f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(75f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(90f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(95f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
	};

	//left
	static cKey[] m_wing_l01c = new cKey[] {
		//初期
		new cKey(new cVal(0f), null, new cVal(-140.3122f), new cVal(9.541986f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(20f), new cVal("co013_kh_wing01c"), new cVal(-140.3122f), new cVal(9.541986f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(25f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(40f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(45f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(50f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(55f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(70f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(75f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(80f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(85f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(95f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(100f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
	};

	/// <summary>
	/// Right side: the same two entries as m_wing_l_all with the fifth and sixth arguments negated,
	/// so the fifth runs from -10 to 3.5 and the sixth from -1 to -1.2; keep the two tables
	/// opposite in sign when editing either. The right part tables reuse the left names and
	/// coordinates but swap timings: r01a follows the fourteenth-argument pattern of l01c, r01b
	/// that of l01a, and r01c that of l01b. In each a, b and c table that argument alternates in
	/// pairs on a 30-unit cycle; for example, l01a is 0 at 0, 255 at 5 and 20, 0 at 25 and 30, and
	/// 255 at 35 and 50.
	/// </summary>
	static cKey[] m_wing_r_all = new cKey[] {
		new cKey(new cVal(0f), null, new cVal(0f), new cVal(0f), new cVal(-10f), new cVal(-1f), new cVal(1f), new cVal(1f), null, null, null, null, null, null, null),
		new cKey(new cVal(100f), null, new cVal(0f), new cVal(0f), new cVal(3.5f), new cVal(-1.2f), new cVal(1.2f), new cVal(1f), null, null, null, null, null, null, null),
	};

	//right
	static cKey[] m_wing_r01 = new cKey[] {
		//初期
		new cKey(new cVal(0f), new cVal("co013_kh_wing01"), new cVal(0f), new cVal(0f), new cVal(0f), new cVal(2f), new cVal(2f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(90f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(100f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
	};

	//right
	static cKey[] m_wing_r01a = new cKey[] {
		//初期
		new cKey(new cVal(0f), new cVal("co013_kh_wing01a"), new cVal(-248.5172f), new cVal(25.34562f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(20f), null, new cVal(-248.5172f), new cVal(25.34562f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(25f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(40f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(45f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(50f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(55f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(70f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(75f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(80f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(85f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(95f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(100f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
	};

	//right
	static cKey[] m_wing_r01b = new cKey[] {
		//初期
		new cKey(new cVal(0f), new cVal("co013_kh_wing01b"), new cVal(-173.8069f), new cVal(94.35025f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(5f), null, new cVal(-173.8069f), new cVal(94.35025f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(20f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(25f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(30f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(35f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(50f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(55f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(60f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(65f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(80f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(85f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
	};

	//right
	static cKey[] m_wing_r01c = new cKey[] {
		//初期
		new cKey(new cVal(0f), null, new cVal(-140.3122f), new cVal(9.541986f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(10f), new cVal("co013_kh_wing01c"), new cVal(-140.3122f), new cVal(9.541986f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(15f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(30f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(35f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(40f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(45f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(60f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(65f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(70f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
		new cKey(new cVal(75f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(90f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(95f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
	};

	/// <summary>
	/// Seven bursts spaced 12 apart, starting at 11, 23, 35, 47, 59, 71 and 83, follow an entry at
	/// 0 with no name. Each burst is six entries one unit apart. It starts with co013_kh_ef01a,
	/// which sets the third and fourth arguments and resets the fifth to tenth to 0 and 1. Next
	/// come ef01b to ef01e, which carry only a name and the 255 values. It ends with
	/// co013_kh_ef_none, which repeats the burst's third and fourth arguments. For example, the
	/// burst at 23 sits at 131.3634, 110.8958 and ends at 28, and the same pair returns at 59.
	/// </summary>
	static cKey[] m_wing_eff1 = new cKey[] {
		new cKey(new cVal(0f), null, new cVal(0f), new cVal(0f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),

		new cKey(new cVal(11f), new cVal("co013_kh_ef01a"), new cVal(-109.4366f), new cVal(-20.70423f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(12f), new cVal("co013_kh_ef01b"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(13f), new cVal("co013_kh_ef01c"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(14f), new cVal("co013_kh_ef01d"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(15f), new cVal("co013_kh_ef01e"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(16f), new cVal("co013_kh_ef_none"), new cVal(-109.4366f), new cVal(-20.70423f), null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),

		new cKey(new cVal(23f), new cVal("co013_kh_ef01a"), new cVal(131.3634f), new cVal(110.8958f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(24f), new cVal("co013_kh_ef01b"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(25f), new cVal("co013_kh_ef01c"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(26f), new cVal("co013_kh_ef01d"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(27f), new cVal("co013_kh_ef01e"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(28f), new cVal("co013_kh_ef_none"), new cVal(131.3634f), new cVal(110.8958f), null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),

		new cKey(new cVal(35f), new cVal("co013_kh_ef01a"), new cVal(-223.9531f), new cVal(63.04768f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(36f), new cVal("co013_kh_ef01b"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(37f), new cVal("co013_kh_ef01c"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(38f), new cVal("co013_kh_ef01d"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(39f), new cVal("co013_kh_ef01e"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(40f), new cVal("co013_kh_ef_none"), new cVal(-223.9531f), new cVal(63.04768f), null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),

		new cKey(new cVal(47f), new cVal("co013_kh_ef01a"), new cVal(180.925f), new cVal(194.755f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(48f), new cVal("co013_kh_ef01b"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(49f), new cVal("co013_kh_ef01c"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(50f), new cVal("co013_kh_ef01d"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(51f), new cVal("co013_kh_ef01e"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(52f), new cVal("co013_kh_ef_none"), new cVal(180.925f), new cVal(194.755f), null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),

		new cKey(new cVal(59f), new cVal("co013_kh_ef01a"), new cVal(131.3634f), new cVal(110.8958f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(60f), new cVal("co013_kh_ef01b"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(61f), new cVal("co013_kh_ef01c"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(62f), new cVal("co013_kh_ef01d"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(63f), new cVal("co013_kh_ef01e"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(64f), new cVal("co013_kh_ef_none"), new cVal(131.3634f), new cVal(110.8958f), null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),

		new cKey(new cVal(71f), new cVal("co013_kh_ef01a"), new cVal(-223.9531f), new cVal(63.04768f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(72f), new cVal("co013_kh_ef01b"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(73f), new cVal("co013_kh_ef01c"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(74f), new cVal("co013_kh_ef01d"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(75f), new cVal("co013_kh_ef01e"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(76f), new cVal("co013_kh_ef_none"), new cVal(-223.9531f), new cVal(63.04768f), null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),

		new cKey(new cVal(83f), new cVal("co013_kh_ef01a"), new cVal(189.2205f), new cVal(75.56809f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(84f), new cVal("co013_kh_ef01b"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(85f), new cVal("co013_kh_ef01c"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(86f), new cVal("co013_kh_ef01d"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(87f), new cVal("co013_kh_ef01e"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(88f), new cVal("co013_kh_ef_none"), new cVal(189.2205f), new cVal(75.56809f), null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
	};

	/// <summary>
	/// Uses the same burst layout as m_wing_eff1 with the co013_kh_ef02 names, but has eight bursts
	/// starting at 5, 17, 29, 41, 53, 65, 77 and 89. Each start is 6 units before the matching
	/// m_wing_eff1 burst, and the last ef_none, at 94, is the latest entry in either effect table.
	/// Unlike m_wing_eff1, no coordinate pair repeats exactly: 17 uses -125.1951 and 53 uses
	/// -125.6097 with the same 84.14634. Moving a burst in either table means editing both its
	/// first entry and its ef_none entry, since each holds the pair.
	/// </summary>
	static cKey[] m_wing_eff2 = new cKey[] {
		new cKey(new cVal(0f), null, new cVal(0f), new cVal(0f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),

		new cKey(new cVal(5f), new cVal("co013_kh_ef02a"), new cVal(262.1951f), new cVal(80.4878f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(6f), new cVal("co013_kh_ef02b"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(7f), new cVal("co013_kh_ef02c"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(8f), new cVal("co013_kh_ef02d"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(9f), new cVal("co013_kh_ef02e"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(10f), new cVal("co013_kh_ef_none"), new cVal(262.1951f), new cVal(80.4878f), null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),

		new cKey(new cVal(17f), new cVal("co013_kh_ef02a"), new cVal(-125.1951f), new cVal(84.14634f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(18f), new cVal("co013_kh_ef02b"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(19f), new cVal("co013_kh_ef02c"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(20f), new cVal("co013_kh_ef02d"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(21f), new cVal("co013_kh_ef02e"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(22f), new cVal("co013_kh_ef_none"), new cVal(-125.1951f), new cVal(84.14634f), null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),

		new cKey(new cVal(29f), new cVal("co013_kh_ef02a"), new cVal(42.68294f), new cVal(-31.70731f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(30f), new cVal("co013_kh_ef02b"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(31f), new cVal("co013_kh_ef02c"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(32f), new cVal("co013_kh_ef02d"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(33f), new cVal("co013_kh_ef02e"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(34f), new cVal("co013_kh_ef_none"), new cVal(42.68294f), new cVal(-31.70731f), null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),

		new cKey(new cVal(41f), new cVal("co013_kh_ef02a"), new cVal(-163.4146f), new cVal(173.1707f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(42f), new cVal("co013_kh_ef02b"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(43f), new cVal("co013_kh_ef02c"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(44f), new cVal("co013_kh_ef02d"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(45f), new cVal("co013_kh_ef02e"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(46f), new cVal("co013_kh_ef_none"), new cVal(-163.4146f), new cVal(173.1707f), null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),

		new cKey(new cVal(53f), new cVal("co013_kh_ef02a"), new cVal(-125.6097f), new cVal(84.14634f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(54f), new cVal("co013_kh_ef02b"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(55f), new cVal("co013_kh_ef02c"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(56f), new cVal("co013_kh_ef02d"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(57f), new cVal("co013_kh_ef02e"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(58f), new cVal("co013_kh_ef_none"), new cVal(-125.6097f), new cVal(84.14634f), null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),

		new cKey(new cVal(65f), new cVal("co013_kh_ef02a"), new cVal(177.9034f), new cVal(-1.658331f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(66f), new cVal("co013_kh_ef02b"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(67f), new cVal("co013_kh_ef02c"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(68f), new cVal("co013_kh_ef02d"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(69f), new cVal("co013_kh_ef02e"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(70f), new cVal("co013_kh_ef_none"), new cVal(177.9034f), new cVal(-1.658331f), null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),

		new cKey(new cVal(77f), new cVal("co013_kh_ef02a"), new cVal(-140.115f), new cVal(55.93555f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(78f), new cVal("co013_kh_ef02b"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(79f), new cVal("co013_kh_ef02c"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(80f), new cVal("co013_kh_ef02d"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(81f), new cVal("co013_kh_ef02e"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(82f), new cVal("co013_kh_ef_none"), new cVal(-140.115f), new cVal(55.93555f), null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),

		new cKey(new cVal(89f), new cVal("co013_kh_ef02a"), new cVal(-312.8967f), new cVal(136.0662f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(90f), new cVal("co013_kh_ef02b"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(91f), new cVal("co013_kh_ef02c"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(92f), new cVal("co013_kh_ef02d"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(93f), new cVal("co013_kh_ef02e"), null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(94f), new cVal("co013_kh_ef_none"), new cVal(-312.8967f), new cVal(136.0662f), null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
	};

	//------------------------------------
	static cKey[] m_stain_btm0 = new cKey[] {
		//初期
		new cKey(new cVal(0f), new cVal("co013_kh_stain01"), new cVal(-48f), new cVal(43f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(40f), new cVal(40f), new cVal(40f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(1f), null, null, null, null, new cVal(2f), new cVal(2f), null, null, null, null, null, null, null, null),
		new cKey(new cVal(35f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(41f), null, null, null, new cVal(-10f), new cVal(2.4f), new cVal(2.4f), null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
	};

	/// <summary>
	/// Every stain table has four entries, at a start s of 0 or 3 and then at s+1, s+35 and s+41;
	/// here s is 3, giving 3, 4, 38 and 44. At s+1 only the sixth and seventh arguments change (1
	/// to 3 here). At s+35 the first three 0–255 slots reach 255 from their starting level (60
	/// here). At s+41 the fifth argument drops by exactly 10 (-212 to -222), the sixth and seventh
	/// rise by 0.4 (to 3.4), and the fourteenth becomes 0. Odd-numbered tables start at 3 and even
	/// ones at 0, and btmN and btmleftN share their name and fifth argument.
	/// </summary>
	static cKey[] m_stain_btm1 = new cKey[] {
		//初期
		new cKey(new cVal(3f), new cVal("co013_kh_stain01"), new cVal(29f), new cVal(-29f), new cVal(-212f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(60f), new cVal(60f), new cVal(60f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(4f), null, null, null, null, new cVal(3f), new cVal(3f), null, null, null, null, null, null, null, null),
		new cKey(new cVal(38f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(44f), null, null, null, new cVal(-222f), new cVal(3.4f), new cVal(3.4f), null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
	};

	//------------------------------------
	static cKey[] m_stain_btm2 = new cKey[] {
		//初期
		new cKey(new cVal(0f), new cVal("co013_kh_stain02"), new cVal(-25f), new cVal(29f), new cVal(-145f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(80f), new cVal(80f), new cVal(80f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(1f), null, null, null, null, new cVal(2f), new cVal(2f), null, null, null, null, null, null, null, null),
		new cKey(new cVal(35f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(41f), null, null, null, new cVal(-155f), new cVal(2.4f), new cVal(2.4f), null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
	};

	//------------------------------------
	static cKey[] m_stain_btm3 = new cKey[] {
		//初期
		new cKey(new cVal(3f), new cVal("co013_kh_stain01"), new cVal(45f), new cVal(9f), new cVal(-404f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(60f), new cVal(60f), new cVal(60f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(4f), null, null, null, null, new cVal(2f), new cVal(2f), null, null, null, null, null, null, null, null),
		new cKey(new cVal(38f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(44f), null, null, null, new cVal(-414f), new cVal(2.4f), new cVal(2.4f), null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
	};

	//------------------------------------
	static cKey[] m_stain_btm4 = new cKey[] {
		//初期
		new cKey(new cVal(0f), new cVal("co013_kh_stain02"), new cVal(-38f), new cVal(51f), new cVal(-340f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(120f), new cVal(120f), new cVal(120f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(1f), null, null, null, null, new cVal(2.6f), new cVal(2.6f), null, null, null, null, null, null, null, null),
		new cKey(new cVal(35f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(41f), null, null, null, new cVal(-350f), new cVal(3f), new cVal(3f), null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
	};

	//------------------------------------
	static cKey[] m_stain_btm5 = new cKey[] {
		//初期
		new cKey(new cVal(3f), new cVal("co013_kh_stain02"), new cVal(28f), new cVal(-24f), new cVal(-74f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(140f), new cVal(140f), new cVal(140f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(4f), null, null, null, null, new cVal(2f), new cVal(2f), null, null, null, null, null, null, null, null),
		new cKey(new cVal(38f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(44f), null, null, null, new cVal(-84f), new cVal(2.4f), new cVal(2.4f), null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
	};

	//------------------------------------
	static cKey[] m_stain_btm6 = new cKey[] {
		//初期
		new cKey(new cVal(0f), new cVal("co013_kh_stain01"), new cVal(-49f), new cVal(35f), new cVal(-235f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(1f), null, null, null, null, new cVal(2f), new cVal(2f), null, null, null, null, null, null, null, null),
		new cKey(new cVal(35f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(41f), null, null, null, new cVal(-245f), new cVal(2.4f), new cVal(2.4f), null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
	};

	//------------------------------------
	static cKey[] m_stain_btm7 = new cKey[] {
		//初期
		new cKey(new cVal(3f), new cVal("co013_kh_stain02"), new cVal(9.7f), new cVal(2f), new cVal(31f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(4f), null, null, null, null, new cVal(3f), new cVal(3f), null, null, null, null, null, null, null, null),
		new cKey(new cVal(38f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(44f), null, null, null, new cVal(21f), new cVal(3.4f), new cVal(3.4f), null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
	};

	//------------------------------------
	static cKey[] m_stain_btmleft0 = new cKey[] {
		//初期
		new cKey(new cVal(0f), new cVal("co013_kh_stain01"), new cVal(10f), new cVal(63f), new cVal(0f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(80f), new cVal(80f), new cVal(80f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(1f), null, null, null, null, new cVal(2f), new cVal(2f), null, null, null, null, null, null, null, null),
		new cKey(new cVal(35f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(41f), null, null, null, new cVal(-10f), new cVal(2.4f), new cVal(2.4f), null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
	};

	//------------------------------------
	static cKey[] m_stain_btmleft1 = new cKey[] {
		//初期
		new cKey(new cVal(3f), new cVal("co013_kh_stain01"), new cVal(-26f), new cVal(-38f), new cVal(-212f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(100f), new cVal(100f), new cVal(100f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(4f), null, null, null, null, new cVal(3f), new cVal(3f), null, null, null, null, null, null, null, null),
		new cKey(new cVal(38f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(44f), null, null, null, new cVal(-222f), new cVal(3.4f), new cVal(3.4f), null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
	};

	//------------------------------------
	static cKey[] m_stain_btmleft2 = new cKey[] {
		//初期
		new cKey(new cVal(0f), new cVal("co013_kh_stain02"), new cVal(33f), new cVal(42f), new cVal(-145f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(120f), new cVal(120f), new cVal(120f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(1f), null, null, null, null, new cVal(2f), new cVal(2f), null, null, null, null, null, null, null, null),
		new cKey(new cVal(35f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(41f), null, null, null, new cVal(-155f), new cVal(2.4f), new cVal(2.4f), null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
	};

	//------------------------------------
	static cKey[] m_stain_btmleft3 = new cKey[] {
		//初期
		new cKey(new cVal(3f), new cVal("co013_kh_stain01"), new cVal(-3f), new cVal(-13f), new cVal(-404f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(140f), new cVal(140f), new cVal(140f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(4f), null, null, null, null, new cVal(2f), new cVal(2f), null, null, null, null, null, null, null, null),
		new cKey(new cVal(38f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(44f), null, null, null, new cVal(-414f), new cVal(2.4f), new cVal(2.4f), null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
	};

	//------------------------------------
	static cKey[] m_stain_btmleft4 = new cKey[] {
		//初期
		new cKey(new cVal(0f), new cVal("co013_kh_stain02"), new cVal(26f), new cVal(53f), new cVal(-340f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(1f), null, null, null, null, new cVal(3f), new cVal(3f), null, null, null, null, null, null, null, null),
		new cKey(new cVal(35f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(41f), null, null, null, new cVal(-350f), new cVal(3.4f), new cVal(3.4f), null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
	};

	//------------------------------------
	static cKey[] m_stain_btmleft5 = new cKey[] {
		//初期
		new cKey(new cVal(3f), new cVal("co013_kh_stain02"), new cVal(-6f), new cVal(-22f), new cVal(-74f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(4f), null, null, null, null, new cVal(2.6f), new cVal(2.6f), null, null, null, null, null, null, null, null),
		new cKey(new cVal(38f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(44f), null, null, null, new cVal(-84f), new cVal(3f), new cVal(3f), null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
	};

	//------------------------------------
	static cKey[] m_stain_btmleft6 = new cKey[] {
		//初期
		new cKey(new cVal(0f), new cVal("co013_kh_stain01"), new cVal(-14f), new cVal(31f), new cVal(-235f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(1f), null, null, null, null, new cVal(2f), new cVal(2f), null, null, null, null, null, null, null, null),
		new cKey(new cVal(35f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(41f), null, null, null, new cVal(-245f), new cVal(2.4f), new cVal(2.4f), null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
	};

	//------------------------------------
	static cKey[] m_stain_btmleft7 = new cKey[] {
		//初期
		new cKey(new cVal(3f), new cVal("co013_kh_stain02"), new cVal(13f), new cVal(-19f), new cVal(31f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(1f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(4f), null, null, null, null, new cVal(2f), new cVal(2f), null, null, null, null, null, null, null, null),
		new cKey(new cVal(38f), null, null, null, null, null, null, null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f), new cVal(255f)),
		new cKey(new cVal(44f), null, null, null, new cVal(21f), new cVal(2.4f), new cVal(2.4f), null, null, null, new cVal(255f), new cVal(255f), new cVal(255f), new cVal(0f), new cVal(255f)),
	};

	//------------------------------------
	//------------------------------------

	/*---------------------------------------メンバ変数--------------------------*/
	private static tk2dSpriteCollectionData m_sprCol = null;        //SpriteCollectionData
}
