/*
 * Slides rows of UI objects sideways between a shown and a hidden x position, with a staggered
 * start for each row. Each Container holds one row as ContainerUnits that remember their shown
 * position and their original sprite alphas. Show or Hide on this component queues up to
 * animationLineNum containers. Update releases the head of each queue once its delay has passed
 * and then advances every container. Once no container is moving and the queue is empty, it snaps
 * all rows to their end state and invokes the stored callback.
 */
using UnityEngine;
using System.Collections;

public class UISlideAnimController_bk : MonoBehaviour {
	public delegate void UISlideAnimHandler();

	/// <summary>
	/// One row of objects animated together; its timer is shared by show and hide, so starting one
	/// stops the other first.
	/// </summary>
	private class Container{

		private class ContainerUnit{
			public GameObject obj;
			public Vector3 showPos;
			public Vector3 hidePos;
			public Vector3 startPos;
			public float len = 0;
			private tk2dBaseSprite[] sprites;
			private float[] spritesAlpha;
			private tk2dTextMesh[] texts;
			/// <summary>
			/// showPos is the object's local position when it is attached, and hidePos is that
			/// point shifted by moveLen on x; sprite alphas are captured here so later fades scale
			/// them instead of overwriting them.
			/// </summary>
			public ContainerUnit(GameObject o, float moveLen){
				obj = o;
				showPos = obj.transform.localPosition;
				hidePos = new Vector3( showPos.x + moveLen, showPos.y, showPos.z );
				sprites = o.GetComponentsInChildren<tk2dBaseSprite>();
				UpdateSpritesAlpha();
				texts = o.GetComponentsInChildren<tk2dTextMesh>();
			}
			public void Show(){
				SetAlpha( 1f );
				obj.transform.localPosition = showPos;
				startPos = showPos;
			}
			public void Hide(){
				SetAlpha( minAlpha );
				obj.transform.localPosition = hidePos;
				startPos = hidePos;
			}
			public void SetPos( Vector3 pos ){
				obj.transform.localPosition = pos;
			}
			/// <summary>
			/// Starts from the current position, so a show that interrupts a hide reverses from
			/// mid-slide; len is the remaining x distance, e.g. showPos.x 0 and current x 250 give
			/// len -250.
			/// </summary>
			public void StartShowAnimation(){
				startPos = obj.transform.localPosition;
				len = showPos.x - startPos.x;
				SetAlpha( minAlpha );
			}
			public void StartHideAnimation(){
				startPos = obj.transform.localPosition;
				len = hidePos.x - startPos.x;
				SetAlpha( 1 );
			}
			/// <summary>
			/// Each sprite gets its captured alpha times the factor, so a sprite built at 0.5 shows
			/// 0.25 at factor 0.5; text meshes get the factor itself and are committed so the
			/// change renders.
			/// </summary>
			public void SetAlpha( float alpha){
				for( int i=0; i<sprites.Length; i++ ){
					tk2dBaseSprite sprite = sprites[i];
					float originalAlpha = spritesAlpha[i];

					Color c = sprite.color;
					sprite.color = new Color( c.r, c.g, c.b, originalAlpha * alpha );
				}
				foreach( tk2dTextMesh txt in texts ){
					Color c = txt.color;
					txt.color = new Color( c.r, c.g, c.b, alpha );
					txt.Commit();
				}
			}
			private void UpdateSpritesAlpha(){
				spritesAlpha = new float[ sprites.Length ];
				for( int i=0; i<sprites.Length; i++ ){
					spritesAlpha[i] = sprites[i].color.a;
				}
			}
		}

		private bool isShowAnimation = false;
		private bool isHideAnimation = false;
		private float animationTimer = 0;
		private float animationTime;
		private float moveLength;
		private float delayTime;
		private float delayTimer;
		ArrayList objcts = new ArrayList();
		/// <summary>
		/// Start and end value of fades; Lerp from -1 to 1 only passes alpha 0 at rate 0.5.
		/// </summary>
		public static readonly float minAlpha = -1f;
		/// <summary>
		/// Uses the moveLength given to the constructor.
		/// </summary>
		public void AttachObject( GameObject obj ){
			ContainerUnit cu = new ContainerUnit( obj, moveLength );
			objcts.Add( cu );
		}
		public Container( float len, float time ){
			animationTime = time;
			moveLength = len;
		}
		public void Update( float deltaTime ){

			ShowAnimation(deltaTime);
			HideAnimation(deltaTime);
		}
		
		private void ShowAnimation( float deltaTime ){
			if( !isShowAnimation ){
				return;
			}
			animationTimer += deltaTime;
			if( animationTimer < animationTime ){
				// Sine ease-out: with animationTime 0.1 and 0.05 s elapsed, rate is sin 45° ≈
				// 0.707, so each unit is about 71% of the way from startPos.
				float rate = Mathf.Sin( (animationTimer * 90 / animationTime) * Mathf.Deg2Rad );
				int len = objcts.Count;
				for( int i=0; i<len; i++ ){
					ContainerUnit cu = (ContainerUnit)objcts[i];
					Vector3 pos = cu.startPos;
					cu.SetPos( new Vector3( pos.x + cu.len * rate, pos.y, pos.z ) );
					
					//常に表示される左2つのusernameとrankそれ以外は左端の個数
					if( len < 2 ){
						cu.SetAlpha( Mathf.Lerp( minAlpha, 1, rate ) );
					}
				}
				
			}else{
				// rate never reaches 1 inside the loop, so this branch snaps every unit exactly to
				// showPos and full alpha.
				SetShow();
				animationTimer = 0;
				isShowAnimation = false;
			}
		}
		
		private void HideAnimation( float deltaTime ){
			if( !isHideAnimation ){
				return;
			}
			animationTimer += deltaTime;
			if( animationTimer < animationTime ){
				float rate = Mathf.Sin( (animationTimer * 90 / animationTime) * Mathf.Deg2Rad );
				int len = objcts.Count;
				for( int i=0; i<objcts.Count; i++ ){
					ContainerUnit cu = (ContainerUnit)objcts[i];
					Vector3 pos = cu.startPos;
					cu.SetPos ( new Vector3( pos.x + cu.len * rate, pos.y, pos.z ) );

					if( len < 2 ){
						cu.SetAlpha( Mathf.Lerp( 1, minAlpha, rate ) );
					}
				}
			}else{
				SetHide();
				animationTimer = 0;
				isHideAnimation = false;
			}
		}
		
		/// <summary>
		/// Ignored while already showing; a running hide is stopped first so the shared timer
		/// restarts at 0.
		/// </summary>
		public void Show( bool animated ){
			if( isShowAnimation ){
				return;
			}
			if( isHideAnimation ){
				Stop();
			}
			
			if( animated ){
				for( int i=0; i<objcts.Count; i++ ){
					ContainerUnit cu = (ContainerUnit)objcts[i];
					cu.StartShowAnimation();
				}
				animationTimer = 0;
				isShowAnimation = true;
			}else{
				SetShow();
			}
		}
		
		public void Hide( bool animated ){
			if( isHideAnimation ){
				return;
			}
			if( isShowAnimation ){
				Stop();
			}
			
			if( animated ){
				for( int i=0; i<objcts.Count; i++ ){
					ContainerUnit cu = (ContainerUnit)objcts[i];
					cu.StartHideAnimation();
				}
				animationTimer = 0;
				isHideAnimation = true;
			}else{
				SetHide();
			}
		}
		
		public void SetShow(){
			foreach( ContainerUnit c in objcts ){
				c.Show();
			}
		}
		
		public void SetHide(){
			foreach( ContainerUnit c in objcts ){
				c.Hide();
			}
		}
		
		public void SetAlpha( float alpha ){
			foreach( ContainerUnit c in objcts ){
				c.SetAlpha( alpha );
			}
		}
		
		public void Stop(){
			animationTimer = 0;
			isHideAnimation = false;
			isShowAnimation = false;
		}
		
		public bool IsAnimation(){
			if( isShowAnimation || isHideAnimation ){
				return true;
			}
			return false;
		}

		/// <summary>
		/// A container with more than one object gets no delay and leaves the queue on the first
		/// frame it reaches the head.
		/// </summary>
		public void SetDelayTime( float time ){
			delayTime = time;
			if( objcts.Count > 1 ){
				delayTime = 0.0f;
			}
			delayTimer = 0;
		}
		
		/// <summary>
		/// Called only while this container is at the head of a queue, so delays add up: with
		/// delayTime 0.05 the third queued container starts roughly 0.15 s after the call.
		/// </summary>
		public bool StartAnimation( float time ){
			delayTimer += time;
			if( delayTimer > delayTime ){
				return true;
			}else{
				return false;
			}
		}
	}

	private UISlideAnimHandler showed;
	private UISlideAnimHandler hided;
	private UISlideAnimHandler showedCallBack;
	private UISlideAnimHandler hidedCallBack;

	private bool isShowAnimation = false;
	private bool isHideAnimation = false;
	
	/// <summary>
	/// Local x distance between shown and hidden positions; a value near 0 is replaced in Awake by
	/// the x of GameManager.Instance.GetScreen().
	/// </summary>
	public float moveLength = 400f;

	public int animationLineNum = 5;
	
	private float animationTime = 0.1f;
	private float delayTime = 0.05f;

	ArrayList containers = new ArrayList();
	private Queue showAnimationQue = new Queue();
	private Queue hideAnimationQue = new Queue();


	void Awake(){
		if (Mathf.Approximately(moveLength, 0.0f)) {
			moveLength = GameManager.Instance.GetScreen().x;
		}
	}

	/// <summary>
	/// At most one container leaves each queue per frame, and only after its own delay, which
	/// staggers the rows.
	/// </summary>
	void Update () {
		if(!isShowAnimation && !isHideAnimation){
			return;
		}

		float dt = Time.deltaTime;

		if( showAnimationQue.Count > 0 ){
			Container c = (Container)showAnimationQue.Peek();
			if( c.StartAnimation( dt ) ){
				c = (Container)showAnimationQue.Dequeue();
				c.Show( true );
			}
		}
			

		if( hideAnimationQue.Count > 0 ){
			Container c = (Container)hideAnimationQue.Peek();
			if( c.StartAnimation( dt ) ){
				c = (Container)hideAnimationQue.Dequeue();
				c.Hide( true );
			}
		}


		for(int i=0; i<containers.Count; i++){
			Container container = (Container)containers[i];
			if(container != null){
				container.Update(dt);
			}
		}

		bool isNowAnimation = false;
		for(int i=0; i<containers.Count; i++){
			Container c = (Container)containers[i];
			if( c != null && c.IsAnimation() ){
				isNowAnimation = true;
				break;
			}
		}
		// Finishes only when no container is moving and the matching queue is empty.
		if(!isNowAnimation){ 
			if(isShowAnimation && showAnimationQue.Count<1){
				ShowCallBack();           
			}else if(isHideAnimation && hideAnimationQue.Count<1){
				HideCallBack();     
			}
		}        
	}
	
	// index 番目からアニメーション.
	public void Show( int index, bool animated, UISlideAnimHandler m){
		if(isShowAnimation){
			return;
		}
		
		// Starting a show drops hides still waiting in the queue.
		if(isHideAnimation){
			hideAnimationQue.Clear();
			isHideAnimation = false;
		}

		showedCallBack = m;
		if( animated ){
			isShowAnimation = true;
			// stack is the smaller of animationLineNum and the containers left from index: 8
			// containers, index 5 and limit 5 enqueue containers 5, 6 and 7; an index at or past
			// the end enqueues nothing, and Update then finishes as soon as no container is
			// moving.
			int stack = animationLineNum > (containers.Count - index) ? (containers.Count - index) : animationLineNum;
			for( int i=index; i < index + stack; i++){
				Container c = (Container)containers[i];
				c.SetDelayTime( delayTime );
				showAnimationQue.Enqueue( c );
			}
		} else {
			foreach(Container c in containers){
				c.SetShow();
			}
			ShowCallBack();
		}
	}

	// index 番目からアニメーション.
	public void Hide( int index, bool animated, UISlideAnimHandler m){
		if(isHideAnimation){
			return;
		}
		
		if(isShowAnimation){
			showAnimationQue.Clear();
			isShowAnimation = false;
		}
		
		hidedCallBack = m;
		if( animated ){
			isHideAnimation = true;
			int stack = animationLineNum > (containers.Count - index) ? (containers.Count - index) : animationLineNum;
			for( int i=index; i < index + stack; i++){
				Container c = (Container)containers[i];
				c.SetDelayTime( delayTime );
				hideAnimationQue.Enqueue( c );
			}
		}else{
			// HideCallBack both snaps every container to hidden and fires the callback at once.
			HideCallBack();
		}
	}

	/// <summary>
	/// Snaps all containers, not only the queued ones, to their shown state and clears their timers
	/// before invoking the callback.
	/// </summary>
	private void ShowCallBack(){
		foreach(Container c in containers){
			c.SetShow();
			c.Stop();
		}
		isShowAnimation = false;
		if( showedCallBack != null ){
			showedCallBack();
		}
		
	}

	private void HideCallBack(){
		foreach(Container c in containers){
			c.SetHide();
			c.Stop();
		}
		isHideAnimation = false;
		if( hidedCallBack != null ){
			hidedCallBack();
		}
	}

	public void SetAlpha( float alpha ){
		foreach( Container c in containers ){
			c.SetAlpha( alpha );
		}
	}

}
