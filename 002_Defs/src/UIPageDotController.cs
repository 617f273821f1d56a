/*
 * Colors the dot whose index matches the active page with ActiveColor and every other dot with
 * InactiveColor, using sprites that Awake caches from dotObjs in order.
 */
using UnityEngine;

//
// 何ページ目を表示しているかのドット表示コントローラ
//

public class UIPageDotController : MonoBehaviour
{
	[SerializeField]
	private GameObject[] dotObjs;
    
    private tk2dSprite[] dotSprites;

	private static readonly Color ActiveColor = new Color32(0xff, 0xdb, 0x01, 0xff);
	private static readonly Color InactiveColor = new Color32(0x18, 0x0b, 0x02, 0xff);
	
    // 指定したページ数を表示しているという表示を更新する
	public void SetActivePage(int activeIndex)
	{
		// Does nothing before Awake; an index outside 0 to count-1 leaves every dot inactive.
		if(dotSprites == null)
        {
            return;
        }
		for(int i = 0, max = dotSprites.Length; i < max; ++i)
		{
			SetSpriteColor(dotSprites[i], activeIndex == i);
		}
	}
	
	void Awake()
	{
        dotSprites = new tk2dSprite[dotObjs.Length];
		for(int i = 0, max = dotSprites.Length; i < max; ++i)
		{
            dotSprites[i] = dotObjs[i].GetComponent<tk2dSprite>();
            
		}
	}
	
	private void SetSpriteColor(tk2dSprite spr, bool active)
	{
		spr.color = active ? ActiveColor : InactiveColor;
	}

}
