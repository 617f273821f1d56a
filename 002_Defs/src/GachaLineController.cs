/*
 * Draws a line between two gacha points as the player drags, then sweeps a fill across it. Awake
 * caches both sliced sprites, hides them and flattens the start and end points to z = 0. SetPoint
 * and FinishPoint size line A. StartAction grows line B on each Update until it matches line A,
 * then invokes the stored callback.
 */
using UnityEngine;

public class GachaLineController : MonoBehaviour,IGachaPanelParts {

    private static readonly string TAG = "GachaLineController"; 
    private  float moveSpeed = 700.0f; // +- magicnumber

	public GameObject lineAObj;
	private tk2dSlicedSprite lineA;

	public GameObject lineBObj;
	private tk2dSlicedSprite lineB;	

    public GameObject endPointObj;
    private Vector3 startPoint = Vector3.zero;
    private Vector3 endPoint = Vector3.zero;

	private bool isMoveAnimaiton = false;
	private System.Action whenEnd;


	void Awake () {
		lineA = lineAObj.GetComponent<tk2dSlicedSprite> ();
		lineAObj.SetActive (false);

		lineB = lineBObj.GetComponent<tk2dSlicedSprite> ();
		lineBObj.SetActive (false);

        startPoint = this.gameObject.transform.position;
        startPoint = new Vector3(startPoint.x, startPoint.y, 0);

        endPoint = endPointObj.transform.position;
        endPoint = new Vector3(endPoint.x, endPoint.y , 0);
	}

	void Start () {
		

	}
	
	void Update () {
		MoveAnimation (Time.deltaTime);
	}

	void MoveAnimation (float deltaTime) {
        if (!isMoveAnimaiton) {
            return;
        }
		// Line B widens by moveSpeed per second and takes line A's height. For example, 700 ×
		// 0.016 ≈ 11.2 units per frame at 60 fps.
		lineB.dimensions = new Vector2 (lineB.dimensions.x + (moveSpeed * deltaTime), lineA.dimensions.y);
		if ( lineB.dimensions.x >= lineA.dimensions.x ) {
			lineB.dimensions = lineA.dimensions;
			isMoveAnimaiton = false;
			if ( whenEnd != null ) whenEnd.Invoke();
		}
	}

    public void SetPoint (Vector3 pos) {
        float t;
        Vector3 p;
        // Projects the touch onto the start–end segment, and line A's width becomes the distance
        // from the start to the projected point.
        bool istouch = GameUtility.ClosestPtPointSegment(pos, startPoint, endPoint, out t, out p);

        if ( istouch ) {
            if (!lineAObj.activeSelf) lineAObj.SetActive(true);
            float x = Vector3.Distance(startPoint, p);
            float y = lineA.dimensions.y;
          
            lineA.dimensions = new Vector2(x, y);
        }
    }

    public void FinishPoint () {
        float x = Vector3.Distance(startPoint, endPoint);
        float y = lineA.dimensions.y;
        lineA.dimensions = new Vector2(x, y);
    }

    public void StartAction(System.Action _whenEnd)
	{
		lineBObj.SetActive(true);
		lineB.dimensions = Vector2.zero;
        whenEnd = _whenEnd;
        isMoveAnimaiton = true;
    }

    /// <summary>
    /// Hides only line A, leaving line B and any sweep in progress untouched.
    /// </summary>
    public void Reset()
    {
        lineAObj.SetActive(false);
    }

    public void Off () {
        lineAObj.SetActive(false);
        lineBObj.SetActive(false);
    }
}
