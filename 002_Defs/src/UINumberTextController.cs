/*
 * Shows a long value in a text component, either set at once or animated from the old value to the
 * new one over animationTime seconds. SetVal starts the change, Update steps it each frame, and
 * SetText writes the result.
 */
using UnityEngine;

public class UINumberTextController : MonoBehaviour
{
	public GameObject Number;
	public string Format = "{0:0000}";
	private UIShadowTextController mText;
	private tk2dTextMesh textMesh;
    public float animationTime = 1.0f;
    private float animationTimer;
    private long val;
    public long Val{ get{ return val; } }
	
    private double showVal;
    private long startVal;
    private Vector2 currentDimensions;
    private bool isAnimation = false;
    private float maxD;
    private long amount = 0;

	void Awake()
	{
        mText = Number.GetComponent<UIShadowTextController>();
        if (mText == null)
        {
		    textMesh = Number.GetComponent<tk2dTextMesh>();
        }
        // This is just under 2, so dividing by it roughly halves amount * ratio, whose ratio runs
        // from 0 to 2 over the animation.
        maxD = 1.9999999f;
	}
	
    public void SetVal(long _val, bool animated)
    {
        // Repeating the current value is ignored, including a 0 passed while val is still 0 and no
        // text has been written yet.
        if (val == _val) {
            return;
        }
        if (animated)
        {
            startVal = val;
            showVal = val;
            // amount is old minus new, so subtracting a growing share of it from startVal moves
            // the display toward the new value.
            amount = val - _val;
            val = _val;
            animationTimer = 0.0f;
            isAnimation = true;
        }
        else
        {
            val = _val;
            showVal = _val;
            SetText(_val);
        } 
    }

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
        if (isAnimation == false)
        {
            // アニメしてない時は何もしない
            return;
        }

        animationTimer += Time.deltaTime;
        if (animationTimer < animationTime)
        {
            var t = (Mathf.PI * animationTimer) / animationTime;
            var ratio = ((2 * t) / Mathf.PI);
            // ratio is 2 * animationTimer / animationTime. For example, going from 100 to 200 over
            // 1 second, w is about -50 at 0.5 s, so about 150 is shown, truncated by the long
            // cast.
            var w = (amount * ratio) / maxD;
            showVal = startVal - w;
            SetText((long)showVal);
        }
        else
        {
            // Once the time runs out, the exact target is written and the animation stops.
            showVal = val;
            SetText(val);
            isAnimation = false;
        }
	}

    private void SetText(long val)
    {
        // 不正チェック
        if ((mText == null) && (textMesh == null))
        {
            return;
        }

        if (string.IsNullOrEmpty(Format))
        {
            if (mText != null)
            {
                mText.Text = val.ToString();
            }
            else
            {
                textMesh.text = val.ToString();
                textMesh.Commit();
            }
        }
        else
        {
            if (mText != null)
            {
                mText.Text = string.Format(Format, val);
            }
            else
            {
                textMesh.text = string.Format(Format, val);
                textMesh.Commit();
            }
        }
	}
}
