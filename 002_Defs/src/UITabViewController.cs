using UnityEngine;
using System;
/*
 * タブビューコントローラー
 */
public class UITabViewController : MonoBehaviour {
	//インデックス
	public int Index;
	//コンテンツビュー(場合によってはnullもあり得ます)
	public GameObject ContentsView;
	/*
	 * コンテンツビューのコンポネント
	 * コンテンツビューがnullの場合はnull
	 */
	private UIViewController contentsViewController;
	public UIViewController ContentsViewController{
		get{ return contentsViewController; }
	}

	//現在Viewが開かれているかを保持
	private bool enable;
	public bool Enable{
		get{ return enable; }
	}

	private Action offFinish;

	// Use this for initialization
	void Awake () {
		if( ContentsView != null){
			contentsViewController = ContentsView.GetComponent<UIViewController>();
		}
		// Every tab view starts inactive; it is shown only through On.
		gameObject.SetActive(false);
		
	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/*
	 * タブをターゲットした時に呼び出して下さい
	 */
	public void On( int arg,bool animated, Action m)
	{

		//すでに開いていたらなにもしない
		if(enable) return;
		enable = true;
		gameObject.SetActive(true);
		if( contentsViewController != null){
			contentsViewController.Show(arg,animated,m);
		}
	}
	
	/*
	 * タブが選択解除された時に呼び出して下さい
	 */
	public void Off( bool animated, Action m )
	{
		//すでに閉じていたらなにもしない
		if(!enable) return;
		// With no contents view, Hide is never called, so the view is closed directly.
		offFinish = m;
		if( contentsViewController != null){
			contentsViewController.Hide(animated,offCallBack);
		}else{
			offCallBack();
		}
	}

	/// <summary>
	/// Runs when Hide finishes; it deactivates the view before clearing enable and then runs the
	/// caller's callback.
	/// </summary>
	private void offCallBack()
	{
	
		gameObject.SetActive(false);
		enable = false;
		if(offFinish != null){
			offFinish();
		}

	}



}
