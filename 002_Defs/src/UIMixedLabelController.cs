/*
 * Lays out a one-line label of text pieces and icons side by side. The expected order is
 * Initialize, which destroys clones from a previous build and hides the templates; then AppendText
 * and AppendSprite in reading order, each taking a template or a clone of it, sizing it, setting
 * its vertical position from anchor and recording its size; then Build, which places items left to
 * right and shifts them for the horizontal part of anchor. The first text and the first sprite
 * reuse the hidden templates themselves, and later ones are clones under the same parent.
 */
using System.Collections.Generic;
using UnityEngine;

// ミックスラベル
// テキストやスプライトを横に並べるコントローラ
// 文章にアイコンが挿入されているようなものはこれを使っています
// 埋め込みスプライトはスプライト名で指定しています

public class UIMixedLabelController : MonoBehaviour
{
	private enum LabelType
    {
		Text,
        Sprite,
    }
	
	private struct ItemData
    {
        public LabelType type;
        public GameObject obj;
		public Vector2 size;
        
		public ItemData(LabelType type_, GameObject obj_, Vector2 size_)
        {
            type = type_;
            obj = obj_;
			size = size_;
        }
        
        public bool IsText
        {
            get
            {
                return type == LabelType.Text;
            }
		}
        
        public bool IsSprite
        {
            get
            {
                return type == LabelType.Sprite;
            }
        }
	}
	
	[SerializeField]
	private GameObject baseText;
	
	[SerializeField]
	private GameObject baseSprite;
	

	// テキストとスプライトの縦方向の位置合わせ
	[SerializeField]
	private TextAnchor anchor;
	
	// スプライトの左右のマージン
	[SerializeField]
	private float spriteMargin;

	// テキストのベースラインの高さをずらす
	private float textBaseLine = 0.2f;
    
    // スプライトの座標調整
    [SerializeField]
    private Vector2 spriteOffset = new Vector2(4f,-10f);
	
	/// <summary>
	/// Append order is the left-to-right order used by Build.
	/// </summary>
	private List<ItemData> items = new List<ItemData>();

    // 初期化
	public void Initialize()
	{
        //子オブジェクトが削除され正常に生成できるようにする処理
		for (int i = 0; i < items.Count; ++i)
		{
            var obj = items[i].obj;
            // Templates can be items themselves and must survive for later builds.
            if(obj == baseText || obj == baseSprite)continue;
			Destroy(obj);
		}
		
		items.Clear();
        
        //SetActiveをしないとサンプル画像が見えてしまうので、ここで非表示に設定をする。
        if(baseText != null)
        {
            // Hiding also marks the template as free, so CreateText hands it out again as the next
            // first item.
            baseText.SetActive(false);
        }
        if(baseSprite != null)
        {
            baseSprite.SetActive(false);
        }
	}
	
    // テキストの挿入
	public void AppendText(string text, float size)
	{
        var obj = CreateText();
        var uiText = obj.GetComponent<UIShadowTextController>();
		UnityUtility.SetText(uiText, text);
		uiText.SetScaleForce(new Vector3(size, size, 1f));
        
        Vector2 dimensions = uiText.GetMeshDimensions;
        dimensions.y = Mathf.Abs(dimensions.y);
        //上寄せの場合、テキストのアンカーを左上にする
        if(anchor == TextAnchor.UpperLeft || anchor == TextAnchor.UpperCenter || anchor == TextAnchor.UpperRight)
        {
            uiText.Anchor = TextAnchor.UpperLeft;
        }
        //下寄せの場合、テキストのアンカーを左下にする
        else if(anchor == TextAnchor.LowerLeft || anchor == TextAnchor.LowerCenter || anchor == TextAnchor.LowerRight)
        {
            uiText.Anchor = TextAnchor.LowerLeft;
        }
        //その他は左中央
        else
        {
            uiText.Anchor = TextAnchor.MiddleLeft;
        }
        //下寄せの場合、テキストの高さに応じてベースラインを調整する
		if(anchor == TextAnchor.LowerLeft || anchor == TextAnchor.LowerCenter || anchor == TextAnchor.LowerRight)
		{
            // Example: a text 30 high with textBaseLine 0.2 is moved to y = -6.
            obj.transform.SetLocalPositionY(-dimensions.y * textBaseLine); 
        }

		ItemData data = new ItemData(LabelType.Text, obj, dimensions);
		items.Add(data);
	}
	
    // スプライトの挿入
	public void AppendSprite(string spriteName, float size)
	{
		var obj = CreateSprite();
        var sprite = obj.GetComponent<tk2dSprite>();
        sprite.SetSprite(spriteName);
		sprite.scale = new Vector3(size, size, 1f);

		// 座標調整
		Vector2 dimensions = sprite.GetBounds().size;
		if(anchor == TextAnchor.UpperLeft || anchor == TextAnchor.UpperCenter || anchor == TextAnchor.UpperRight)
		{
            // A sprite 40 high goes to y = -20 for top alignment and +20 for bottom; for middle
            // alignment it stays at 0.
            obj.transform.SetLocalPositionY(-dimensions.y/2); 
        }
        else if(anchor == TextAnchor.LowerLeft || anchor == TextAnchor.LowerCenter || anchor == TextAnchor.LowerRight)
        {
            obj.transform.SetLocalPositionY(dimensions.y/2); 
        }
		
		ItemData data = new ItemData(LabelType.Sprite, obj, dimensions);
		items.Add(data);
	}
	
	public void Build()
	{
		AdjustTransform();
	}
	
    private GameObject CreateText()
    {
        GameObject obj = null;
        // An inactive template means no item uses it yet, so it is taken as is; otherwise a clone
        // is made and put under the template's parent so every item shares one coordinate space.
        if(!baseText.activeSelf)
        {
            baseText.SetActive(true);
            obj = baseText;
        }
        else
        {
            obj = Instantiate(baseText) as GameObject;
            obj.transform.SetParent(baseText.transform.parent);
        }
			
		// Position and scale are reset because the template may carry values from an earlier
		// build; size is applied afterwards to the text or sprite component.
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
        
        return obj;
    }

    private GameObject CreateSprite()
    {
        GameObject obj = null;
        if(!baseSprite.activeSelf)
        {
            baseSprite.SetActive(true);
            obj = baseSprite;
        }
        else
        {
            obj = Instantiate(baseSprite) as GameObject;
            obj.transform.SetParent(baseSprite.transform.parent);
        }
        
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;

        return obj;
    }


	// アイテムデータ内の配置情報からテキスト、スプライトの配置を整える
	void AdjustTransform()
	{
		float posX = 0f;
        
		// アイテムデータを横に並べる
		for (int i=0; i<items.Count; i++)
		{
            ItemData item = items[i];
            
			float width = item.size.x;
			
			if (item.IsText)
			{
				// テキストの場合
                item.obj.transform.SetLocalPositionX(posX);
				posX += width;
			}
			else if (item.IsSprite)
			{
				// スプライトの場合
                item.obj.transform.SetLocalPositionX(posX + spriteOffset.x + spriteMargin + width/2f);
                // Y is added rather than set, so each further Build call moves sprites by
                // spriteOffset.y again.
                item.obj.transform.AddLocalPositionY(spriteOffset.y); 
				// Example: a text 50 wide then a sprite 20 wide, spriteMargin 5, spriteOffset
				// (4,-10): the text sits at x 0, the sprite at 50+4+5+10 = 69, and posX ends at
				// 80.
				posX += width + spriteMargin * 2;
			}
		}

		// アイテム全体の幅を計算してから位置補正
		switch (anchor)
		{
            // 左寄せ
			case TextAnchor.LowerLeft:
			case TextAnchor.MiddleLeft:
			case TextAnchor.UpperLeft:
                // 左寄せはオフセットしなくていい
				break;
            // 右寄せ
			case TextAnchor.LowerRight:
			case TextAnchor.MiddleRight:
			case TextAnchor.UpperRight:
				// posX now holds the full width, so right alignment shifts everything by it (-80
				// in the example above) and center alignment shifts by half of it (-40).
				for (int i=0; i<items.Count; i++)
				{
					items[i].obj.transform.AddLocalPositionX(-posX);
				}
				break;
            // 中央寄せ
			case TextAnchor.LowerCenter:
			case TextAnchor.MiddleCenter:
			case TextAnchor.UpperCenter:
				for (int i=0; i<items.Count; i++)
				{
					items[i].obj.transform.AddLocalPositionX(-posX / 2f);
				}
				break;
		}
	}
}
