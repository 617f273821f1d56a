/*
 * Shows a pulsing turn warning on two backgrounds, each covered by a 7 by 2 staggered grid of
 * clones of one tk2d sprite. Awake builds both grids with fixed column-based delays and leaves
 * every clone inactive. Update, driven by the base-class fields zanTurn and warningTurn, cycles
 * Show, Stay and Hide, then returns to Idle. From Idle it restarts Show on the next frame while
 * zanTurn is still at or under warningTurn, so the warning repeats. Speeds and times come from
 * tables indexed by zanTurn, so a lower zanTurn gives a faster, shorter pulse.
 */
using UnityEngine;

public class Co005TurnWarningController : TurnWarningBaseController {

	private readonly string TAG = "Col005TurnWarningController";

  	private static readonly int WIDTH = 7;
  	private static readonly int HEIGHT = 2;
  	private static readonly float PITCH_Y = 185f;
  	private static readonly float PITCH_X = PITCH_Y * 1.5f / Mathf.Sqrt(3.0f);
  	private static readonly float maxAlpha = 1f;
  	/// <summary>
  	/// Tables indexed by zanTurn from 0 to MaxIndex (3): ShowSpeed scales the reveal clock,
  	/// StayTimes is the hold and HideTimes the fade length, in seconds.
  	/// </summary>
  	private static readonly float[] ShowSpeed = {
  		2f,
		1.8f,
		1.4f,
		1f,
	};
	private static readonly float[] StayTimes = {
		0f,
		0f,
		0.1f,
		0.2f,
	};
	private static readonly float[] HideTimes = {
		0.8f,
		0.8f,
		1.2f,
		1.8f,
	};

	private static readonly int MaxIndex = ShowSpeed.Length - 1;

    private enum Phase {
		Idle,
        Show,
        Stay,
        Hide,
    }
    
    class EmergencySprite {
        public tk2dSprite sprite;
        public float      delay;
        public float      elapsed;
    }

    [SerializeField]
    private tk2dSprite baseEmergencySprite;

    private EmergencySprite[,,] emergencySprites = new EmergencySprite[2, WIDTH, HEIGHT];
    private Phase phase;
    private float maxDelayTime;
    private float elapsedTime;

	// Use this for initialization
	void Awake () {
	    Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);
		
		long randState = 1000L;
		UnityUtility.Active(baseEmergencySprite.gameObject);

	    for (int b_cntr = 0; b_cntr < 2; b_cntr++) {
            pos.x = PITCH_X * WIDTH * -0.5f + PITCH_X * 0.5f;

            for (int x_cntr = 0; x_cntr < WIDTH; x_cntr++) {
                // Odd columns start half a pitch lower here.
                pos.y = PITCH_Y * HEIGHT * -0.5f + PITCH_Y * -0.5f * (x_cntr & 1);

                for (int y_cntr = 0; y_cntr < HEIGHT; y_cntr++) {
                    EmergencySprite sprite = new EmergencySprite();

                    sprite.sprite           = Instantiate(baseEmergencySprite.gameObject).GetComponent<tk2dSprite>();
               		sprite.sprite.gameObject.name = string.Format("[{0},{1},{2}]", b_cntr, x_cntr, y_cntr);
                    sprite.sprite.transform.parent = backgrounds[b_cntr].transform;
                    sprite.sprite.transform.localScale = Vector3.one;
                    sprite.sprite.transform.localPosition = pos;

					randState = 6726279311198226789L * randState + 2531011L;
                    // Delay is 0.1 s per column plus jitter of about ±0.125 s, so both rows of a
                    // column reveal at nearly the same time.
                    sprite.delay            = x_cntr * 0.1f + ((randState >> 32) * 1000L >> 32) * 0.25f * 0.001f;
                    if (maxDelayTime < sprite.delay) {
                        maxDelayTime = sprite.delay;
                    }
                    UnityUtility.Deactive(sprite.sprite.gameObject);

                    emergencySprites[b_cntr, x_cntr, y_cntr] = sprite;

                    pos.y += PITCH_Y;
                }

                pos.x += PITCH_X;
            }
	    }

		UnityUtility.Deactive(baseEmergencySprite.gameObject);

        phase = Phase.Idle;
	}
	
	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {

		if (isPause)
			return;

		// Once zanTurn rises above warningTurn the warning stops at once by making visible cells
		// transparent; the clones stay active.
		if (phase != Phase.Idle && zanTurn > warningTurn ) {
			phase = Phase.Idle;
			SetAlpha (0);
			return;
		}
		// Entering Idle while still in range restarts the cycle, so the end of Hide leads straight
		// back into Show.
		if (phase == Phase.Idle && zanTurn <= warningTurn) {
			Show ();
		}

		// Clamping writes back to the base-class field, so with zanTurn 5 the tables are read at
		// index 3.
		if (zanTurn > MaxIndex) {
			zanTurn = MaxIndex;
		}

		if( phase == Phase.Show ) {
			// Scaled clock: at zanTurn 0 each cell's delay passes twice as fast as real time.
			float time = Time.deltaTime * ShowSpeed [zanTurn];
			bool end = false;
			for( int b_cntr=0; b_cntr<2; b_cntr++ ) {
	            for (int x_cntr = 0; x_cntr < WIDTH; x_cntr++) {
	                for (int y_cntr = 0; y_cntr < HEIGHT; y_cntr++) {
	                    EmergencySprite sprite = emergencySprites[b_cntr, x_cntr, y_cntr];
	                    if (sprite == null)
	                        continue;
						sprite.elapsed += time;

	                    if( sprite.elapsed >= sprite.delay ) {
	                    	if( !sprite.sprite.gameObject.activeSelf ) {
								UnityUtility.Active(sprite.sprite.gameObject);
								sprite.sprite.color = new Color(1f, 1f, 1f, maxAlpha);
							}
	                    } else {
	                    	end = true;
	                    }
	                }
	            }
	        }
	        if( !end ) {
	        	elapsedTime = 0.0f;
	        	phase = Phase.Stay;
	        } else {
	        	elapsedTime += time;
	        }
	    } else if ( phase == Phase.Stay ) {
	    
	    	if(zanTurn > 3) {
	    		SetAlpha(0);
	    	} else if (zanTurn == 0) {
				// At zanTurn 0 the grid is forced fully opaque during the hold.
				SetAlpha(1);
	    	}
	        elapsedTime += Time.deltaTime;
	        if (elapsedTime > StayTimes[zanTurn]) {
	            elapsedTime = 0.0f;
	            phase = Phase.Hide;
	        }
	    } else if( phase == Phase.Hide ) {
	        elapsedTime += Time.deltaTime;
	        if (elapsedTime < HideTimes[zanTurn]) {
	            // Alpha follows a quarter cosine from 1 towards 0; with HideTimes 0.8 s, at 0.4 s
	            // it is cos 45°, about 0.71, and the last value stays on the clones until Show
	            // deactivates them.
	            var alpha = Mathf.Cos(90.0f * elapsedTime / HideTimes[zanTurn] * Mathf.Deg2Rad);
	            SetAlpha(alpha);
	        } else {
	            phase = Phase.Idle;
	        }
	    }
	}
	private void Show() {
		for( int b_cntr=0; b_cntr<2; b_cntr++ ) {
            for (int x_cntr = 0; x_cntr < WIDTH; x_cntr++) {
                for (int y_cntr = 0; y_cntr < HEIGHT; y_cntr++) {
                    EmergencySprite sprite = emergencySprites[b_cntr, x_cntr, y_cntr];
                    if (sprite == null)
                        continue;
                    // Every clone is switched off and its clock reset so the reveal starts from an
                    // empty grid; delays stay as Awake set them.
                    UnityUtility.Deactive(sprite.sprite.gameObject);
                    sprite.elapsed = 0.0f;
                }
            }
        }
        elapsedTime = 0.0f;
        phase = Phase.Show;
    }
    private void SetAlpha ( float alpha) {

    	// Only active clones are tinted, so hidden ones keep their colour until revealed.
    	Color color = new Color(1f, 1f, 1f, alpha*maxAlpha);

		for (int b_cntr = 0; b_cntr < 2; b_cntr++) {
			for (int x_cntr = 0; x_cntr < WIDTH; x_cntr++) {
				for (int y_cntr = 0; y_cntr < HEIGHT; y_cntr++) {
					if( emergencySprites[b_cntr, x_cntr, y_cntr] != null && emergencySprites [b_cntr, x_cntr, y_cntr].sprite.gameObject.activeSelf ) {
						emergencySprites [b_cntr, x_cntr, y_cntr].sprite.color = color;
					}
				}
			}
		}
	}
}
