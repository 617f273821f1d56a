/*
 * Runs the gacha connect-the-points screen: the player drags through the points in order, lines
 * fill in between them, and after the last point a chain of panel parts animates before a flash.
 * Touch events from BriterenInputManager feed TouchEvent and inputTouchEnd, and lifting the finger
 * before the last point resets progress. Once finished, OnMoveAction plays the charge sound and
 * dequeues each IGachaPanelParts in turn, and each part calls back into StartMoveAction when done.
 * The flash then grows, hides the panel, plays the photon sound, invokes whenEnd and fades out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GachaPanelController : MonoBehaviour {
	private static readonly string TAG = "GachaPanelController";
	public GameObject titleRoot;
	public GameObject titleObj;
	tk2dSprite titleSprite;
	public GameObject panelObj;
	public GameObject[] pointObjects;
	GachaPointController[] points;
	public GameObject[] lineObjects;
	GachaLineController[] lines;
	public GameObject[] partsObjects;
    public GameObject panelMaskObj;
	/// <summary>
	/// Parts run in partsObjects order and each is dequeued once, so the chain runs through them a
	/// single time.
	/// </summary>
	Queue<IGachaPanelParts> parts = new Queue<IGachaPanelParts> ();
	Camera viewCamera;
	/// <summary>
	/// Index of the next point to touch, which is also the number of points already connected.
	/// </summary>
	int selectCount = 0;
	bool isFinish = false;
	public AudioClip chargeSE;
	public AudioClip photonSe;
   
    System.Action whenEnd;

	readonly float intervalTime = 0.6f;
	readonly float titlePopAnimationTime = 0.3f;
	bool isTitleAnimation = false;
	bool isTitlePopAnimation = false;
	float intervalTimer = 0.0f;

    readonly float flashMaxSize = 10.0f;
    readonly float onFlashAnimationSpeed = 6.0f;
    readonly float offFlashAnimationTime = 0.6f;
    bool isOnFlashAnimation = false;
    /// <summary>
    /// Shared by the title pop and both flash phases; each of them resets it to 0 when it starts.
    /// </summary>
    float animationTimer = 0.0f;
    bool isOffFlashAnimation = false;

	bool isTouching = false;
    bool isMoving = false;

    bool effectPlaying = false;

	void Awake () {
		titleSprite = titleObj.GetComponent<tk2dSprite> ();

		points = new GachaPointController[pointObjects.Length];
		int i = 0;
		foreach (GameObject pointObj in pointObjects) {
			points[i] = pointObj.GetComponent<GachaPointController>();
			++i;
		}

		lines = new GachaLineController[lineObjects.Length];
		i = 0;
		foreach (GameObject lineObj in lineObjects) {
			lines[i] = lineObj.GetComponent<GachaLineController>();
			++i;
		}

		foreach (GameObject partsObj in partsObjects) {
			parts.Enqueue(partsObj.GetComponent(typeof(IGachaPanelParts)) as IGachaPanelParts);
		}
	}

	void Start()
	{
		// カメラ
		if(viewCamera == null) {
			Transform parent = this.transform;
			while(parent && parent.GetComponent<Camera>() == null)
				parent = parent.parent;
			if(parent && parent.GetComponent<Camera>() != null) {
				viewCamera = parent.GetComponent<Camera>();
			}
			if(viewCamera == null && tk2dCamera.Instance) {
				viewCamera = tk2dCamera.Instance.ScreenCamera;
			}
			if(viewCamera == null && tk2dCustomCamera.inst) {
				viewCamera = tk2dCustomCamera.inst.mainCamera;
			}
			if(viewCamera == null) {
				viewCamera = Camera.main;
			}
		}

		StartTitleAnimation ();

        tk2dSlicedSprite mask = panelMaskObj.GetComponent<tk2dSlicedSprite>();
        mask.dimensions = GameManager.Instance.GetScreen ();
	}
	
    public void SetUp(System.Action _whenEnd)
    {
        whenEnd = _whenEnd;
    }

	void Update () {
		float deltaTime = Time.deltaTime;
		TitleAnimation (deltaTime);
		OnFlashAnimation(deltaTime);
		OffFlashAnimation(deltaTime);
    }
    	
	void StartTitleAnimation () {
		animationTimer = 0;
		intervalTimer = 0;
		isTitleAnimation = true;
	}

	void StopTitleAnimation () {
		isTitleAnimation = false;
	}

	void TitleAnimation (float deltaTime) {
		if (!isTitleAnimation) {
			return;
		}
		if (!titleRoot.activeSelf) {
			return;
		}
		if (isFinish) return;
		if (isTitlePopAnimation) {
			animationTimer += deltaTime;
			if (animationTimer < titlePopAnimationTime) {
				// Uses a sine over 0–180 degrees so the scale rises from 1.0 to 1.1 at mid-pop and
				// returns to 1.0. At 0.15 s the ratio is 1 and the scale is 1.1.
				float ratio = Mathf.Sin(180*animationTimer/titlePopAnimationTime*Mathf.Deg2Rad);
				float scale = Mathf.Lerp(1.0f, 1.1f, ratio);
				titleSprite.scale = Vector3.one*scale;
			}
			else {
				titleSprite.scale = Vector3.one;
				intervalTimer = 0;
				animationTimer = 0;
				isTitlePopAnimation = false;
			}
		}
		else {
			intervalTimer += deltaTime;
			// The title waits 0.6 s between pops, and each pop lasts 0.3 s.
			if (this.intervalTimer > this.intervalTime) {
				intervalTimer = 0;
				animationTimer = 0;
				isTitlePopAnimation = true;
			}
		}
	}

    void OnFlashAnimation(float deltaTime) {
        if (!isOnFlashAnimation) return;
        animationTimer += Time.deltaTime;
        // Size doubles every 1/6 s and reaches flashMaxSize of 10 after about log2(10)/6 ≈ 0.55 s,
        // while alpha rises as size divided by 10.
        float size = Mathf.Pow(2.0f, animationTimer * onFlashAnimationSpeed);
        float alpha = size / flashMaxSize;
        if (size < flashMaxSize) {
            SetFlash(size, alpha);
        }
        else {
            SetFlash(flashMaxSize, 1.0f);
            animationTimer = 0;
            isOnFlashAnimation = false;
            StartOffFlash();
        }
    }

    void StartOffFlash() {
        OffParts();
        SoundManager.Instance.PlayOneShot(photonSe);
        // whenEnd is cleared after the call so it runs at most once per SetUp.
        if (whenEnd != null) {
		    whenEnd ();
            whenEnd = null;
	    }
	    animationTimer = 0;
        isOffFlashAnimation = true;
    }

    void OffFlashAnimation(float deltaTime) {
        if (!isOffFlashAnimation) return;
        animationTimer += deltaTime;
        if (animationTimer < offFlashAnimationTime) {
            // Alpha eases from 1 to 0 along a quarter sine over 0.6 s.
            float ratio = Mathf.Sin(90*animationTimer/offFlashAnimationTime*Mathf.Deg2Rad);
            SetFlash(flashMaxSize, 1.0f - ratio);
        }
        else {
            SetFlash(flashMaxSize, 0.0f);
            isOffFlashAnimation = false;
        }
    }

    void SetFlash(float scale, float alpha) {
        foreach (var point in points) {
            point.SetFlash(scale, alpha);
        }
    }

    void OffParts() {
        titleRoot.SetActive(false);
        panelObj.SetActive(false);
        panelMaskObj.SetActive(false);
        foreach ( GachaPointController p in points) {
            p.Off ();
        }
        foreach ( GachaLineController l in lines) {
            l.Off ();
        }
    }

    void OnEnable() {
        // These subscriptions match the removals in OnDisable, so the handlers are attached to the
        // static events only while this component is enabled.
        BriterenInputManager.inputTouchDownEvent += inputTouchDownEvent;
        BriterenInputManager.inputTouchMoveEvent += inputTouchMoveEvent;
        BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
        BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
    }

    void OnDisable() {
        BriterenInputManager.inputTouchDownEvent -= inputTouchDownEvent;
        BriterenInputManager.inputTouchMoveEvent -= inputTouchMoveEvent;
        BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
        BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
    }

	Vector3 convertWorldPosition(Vector3 pos) {
		return pos;
	}

	void inputTouchDownEvent(Vector2 pos) {
		TouchEvent(pos);
    }

    void inputTouchMoveEvent(Vector2 pos)
    {
		TouchEvent(pos);
    }

    void TouchEvent (Vector3 pos) {
		// isTouching blocks re-entry from inside the handler. Input is also ignored while a dialog
		// is shown or after all points are connected.
		if (isTouching || DialogManager.Instance.IsShowDialog || isFinish) {
			return;
		}
		isTouching = true;
		try {
			StopTitleAnimation ();
			Vector3 touchWorldPosition = convertWorldPosition(viewCamera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0)));

			PlayEffect (touchWorldPosition);

			if (selectCount >= pointObjects.Length) {
				return;
			}  
			isMoving = true;
			// While dragging, the line leading to the next point follows the projection of the
			// touch.
			if (selectCount > 0) {
				GachaLineController line = lines[selectCount-1];
				line.SetPoint(touchWorldPosition);
			}
			// A point counts as reached when the touch is within 50 units of it in x and y.
			// Reaching it locks the previous line to full length and advances selectCount.
			if (Vector2.Distance(pointObjects[selectCount].transform.position,touchWorldPosition) < 50.0f) {
				GachaPointController point = points[selectCount];
				if (!point.IsTouch) {
					point.IsTouch = true;
					if (selectCount > 0) {
						GachaLineController line = lines[selectCount-1];
						line.FinishPoint();
					}
					selectCount ++;
				}
			}
			if (selectCount >= pointObjects.Length) {
				isFinish = true;
				// The parts chain starts after a 0.1 s delay.
				Invoke("OnMoveAction",0.1f);
			}
		} finally {
			isTouching = false;
		}
	}

	void PlayEffect (Vector3 pos) {
        // Allows at most one touch effect per 0.02 s. Each effect becomes a child of this panel
        // and takes the panel's layer.
        if ( effectPlaying ) {
            return;
        }
        effectPlaying = true;
		GameObject effectObj = MenuFactory.Instance.CreateEffect (MenuEffect.GachaTouch);
		effectObj.transform.parent = this.gameObject.transform;
		GameUtility.ChangeLayersRecursively(effectObj,this.gameObject.layer);
		effectObj.transform.position = new Vector3(pos.x, pos.y, -20);	
        Invoke("OffEffect",0.02f);
	}

    void OffEffect() {
        effectPlaying = false;
    }

    void OnMoveAction() {
        SoundManager.Instance.PlayOneShot(chargeSE);
        StartMoveAction();    
    }

	void StartMoveAction()
	{
		if (parts.Count > 0) {
			IGachaPanelParts part = parts.Dequeue();
			part.StartAction(StartMoveAction);
		}
		else {
            StartFlash();
        }
	}

	void StartFlash() {
    	animationTimer = 0;
    	isOnFlashAnimation = true;
    }

	void inputTouchUpEvent (Vector2 pos) {
		inputTouchEnd (pos);
	}
	
	void inputTouchCancelEvent (Vector2 pos) {
		inputTouchEnd (pos);
	}

	void inputTouchEnd (Vector2 pos) {
		if (isTouching || DialogManager.Instance.IsShowDialog || isFinish) {
			return;
		}
		isTouching = true;
		try {
			StartTitleAnimation ();
			// Any release after a touch resets every point and line, so all points must be
			// connected in one drag.
			if (!isMoving ) {
				return;
			}    
			isMoving = false;
			Reset();
		} finally {
			isTouching = false;
		}
	}

    void Reset () {
        selectCount =0;
        foreach (GachaPointController p in points) {
            p.Reset ();
        }
        foreach (GachaLineController l in lines) {
            l.Reset ();
        }
    }

    /// <summary>
    /// Pausing the application also clears progress.
    /// </summary>
    void OnApplicationPause(bool pause) {
        Reset ();
    }
}
