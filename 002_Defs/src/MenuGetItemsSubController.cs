/*
 * Fills the collected-items panel once, in Start, from GamePlayManager's running totals. It sets
 * the coin, experience, ticket and slate counts and up to eight pawn slots, then localises the
 * titles. Nothing updates it after Start.
 */
using UnityEngine;

public class MenuGetItemsSubController : MonoBehaviour
{
	public GameObject coinNum;
	public GameObject expNum;
	public GameObject vsNum;
	public GameObject slateNum;
	public DropPawnController[] pawns;
	public GameObject[] pawnImages;

	// Use this for initialization
	void Start () 
	{
		UIShadowTextController coinNumLabel = coinNum.GetComponent<UIShadowTextController>();
		coinNumLabel.Text = GamePlayManager.Instance.TotalCoin.ToString();

		UIShadowTextController expNumLabel = expNum.GetComponent<UIShadowTextController>();
		expNumLabel.Text = GamePlayManager.Instance.TotalExp.ToString();

		UIShadowTextController vsNumLabel = vsNum.GetComponent<UIShadowTextController>();
		vsNumLabel.Text = GamePlayManager.Instance.TotalTicket.ToString();

		UIShadowTextController slateNumLabel = slateNum.GetComponent<UIShadowTextController>();
		slateNumLabel.Text = GamePlayManager.Instance.TotalSlate.ToString();


		// There are always eight slots, so pawns and pawnImages need at least eight entries. With
		// three pawns, slots 0 to 2 are built and shown and slots 3 to 7 are hidden.
		for(int cnt = 0;cnt < 8;cnt ++)
		{
			if(cnt < GamePlayManager.Instance.TotalPawn.Count)
			{
				tk2dSprite pawnImageSprite = pawnImages[cnt].GetComponent<tk2dSprite>();
				// The sprite name uses the pawn value plus one as two digits, e.g. 4 gives
				// "pawn_l05".
				pawnImageSprite.spriteId = pawnImageSprite.GetSpriteIdByName(string.Format("pawn_l{0:D2}", GamePlayManager.Instance.TotalPawn[cnt] + 1));
				// Rarity comes from the pawn value. The id falls back to 0 when TotalPawnId is
				// null or has no entry at cnt.
				pawns[cnt].Build(DropItemPawnController.GetRarityRank(UnitController.NumberOfAddPawnToEnum(GamePlayManager.Instance.TotalPawn[cnt])), GamePlayManager.Instance.TotalPawnId != null && GamePlayManager.Instance.TotalPawnId.Count > cnt ? GamePlayManager.Instance.TotalPawnId[cnt] : 0);
				pawns[cnt].gameObject.SetActive(true);
			}
			else
			{
				pawns[cnt].gameObject.SetActive(false);
			}
		}

		textLabel.Setup();
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	[SerializeField]
	private TextLabel textLabel;

	[System.Serializable]
	class TextLabel
	{
		public UIShadowTextController coinTitle;
		public UIShadowTextController expTitle;
		public UIShadowTextController vsTitle;
		public UIShadowTextController slateTitle;
		public tk2dTextMesh getItemsTitle;

		public void Setup()
		{
			UnityUtility.SetText(coinTitle, StringUtility.Game.Menu.GetItems.COIN_TITLE);
			UnityUtility.SetText(expTitle, StringUtility.Game.Menu.GetItems.EXP_TITLE);
			UnityUtility.SetText(vsTitle, StringUtility.Game.Menu.GetItems.VS_TITLE);
			UnityUtility.SetText(slateTitle, StringUtility.Game.Menu.GetItems.SLATE_TITLE);
			UnityUtility.SetText(getItemsTitle, StringUtility.Game.Menu.GetItems.GET_ITEMS_TITLE);
		}
	}
}
