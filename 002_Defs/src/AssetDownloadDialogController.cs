/*
 * Shows a download dialog with a progress bar and an "n/total" counter. The caller passes the
 * asset total to SetUp, sets Progress as a fraction while an asset downloads, and calls CountUp as
 * each asset finishes. Update redraws the bar and counter from that state every frame.
 */
using UnityEngine;

public class AssetDownloadDialogController : UIDialogViewController
{
	public GameObject DownloadNum;
	tk2dTextMesh downloadNumText;

	public GameObject ProgressBarObj;
	tk2dSlicedSprite progressBar;
	Vector2 progressBarDim;
	int assetNum;
	int count;

	[SerializeField]
	TextLabel textLabel;
	
	[System.Serializable]
	private class TextLabel
	{
		[SerializeField]
		public tk2dTextMesh title;
		[SerializeField]
		public tk2dTextMesh explain;
		[SerializeField]
		public tk2dTextMesh attention;

		public void Setup()
		{
			// 文字情報のセットアップ
			UnityUtility.SetText(this.title,StringUtility.Dialogs.AssetDownloadDialog.TITLE );
			UnityUtility.SetText(this.explain,StringUtility.Dialogs.AssetDownloadDialog.EXPLAIN );
			UnityUtility.SetText(this.attention,StringUtility.Dialogs.AssetDownloadDialog.ATTENTION );
		}
	}

	float progress;
	public void SetUp(int num)
	{
		assetNum = num;
		progress = 0f;
	}

	public void CountUp()
	{
		// Count is capped at assetNum, so extra calls leave the counter at the total. The bar
		// resets for the next asset only while assets remain, so after the last one it keeps its
		// last value.
		count ++;
		if (count > assetNum) {
			count = assetNum;
		}
        if (count != assetNum)
        {
            progress = 0f;
        }
    }

    public float Progress
    {
        set { progress = value; }
    }

    void Awake()
	{
		downloadNumText = DownloadNum.GetComponent<tk2dTextMesh>();
		progressBar = ProgressBarObj.GetComponent<tk2dSlicedSprite> ();
	}

	protected override void Start()
	{
		base.Start();
		this.textLabel.Setup();

		// The full size is taken once, after Awake has cached the sprite. SetProgressBar always
		// scales from this value, not from the already shrunk bar.
		progressBarDim = progressBar.dimensions;
	}

	protected override void Update()
	{
		base.Update();
		this.SetProgressBar ();
		this.SetDownloadNumText ();
	}

	void SetProgressBar () {
		// Width is the full width times progress and height is unchanged; e.g. full width 400 at
		// progress 0.25 gives 100.
		progressBar.dimensions = new Vector2 (progressBarDim.x*progress, progressBarDim.y);
	}

	void SetDownloadNumText()
	{
		downloadNumText.text = string.Format("{0}/{1}", UnityUtility.NumString(this.count), UnityUtility.NumString(this.assetNum));
		downloadNumText.Commit();
	}
}
