/*
 * Runs a boss warning made of a 7 by 8 staggered grid of clones of one tk2d sprite. Awake builds
 * the grid once, gives each cell a fixed reveal delay and leaves the object inactive. Show
 * reactivates the object, hands the sound to the caller and enters the Show phase. Update then
 * turns cells on as their delays pass, holds the full grid for 1.8 s, turns the cells off in
 * reverse order and deactivates the object again.
 */
using UnityEngine;

public class Co005BossWarningViewController : MonoBehaviour, IBossWarning{

	private readonly string TAG = "Col005BossWarningViewController";

  	private static readonly int WIDTH = 7;
  	private static readonly int HEIGHT = 8;
  	private static readonly float PITCH_Y = 185f;
  	/// <summary>
  	/// Horizontal pitch is PITCH_Y times cos 30°, about 160.2 for 185, so with the half-pitch shift
  	/// of odd columns the cells pack like hexagons.
  	/// </summary>
  	private static readonly float PITCH_X = PITCH_Y * 1.5f / Mathf.Sqrt(3.0f);

    private enum Phase {
		Idle,
        Show,
        Stay,
        Hide,
    }
    
    class EmergencySprite {
        public tk2dSprite sprite;
        public float      baseDelay;
        public float      delay;
        public float      elapsed;
    }

    [SerializeField]
    private tk2dSprite baseEmergencySprite;

    [SerializeField]
    private GameObject objRoot;

    private EmergencySprite[,] emergencySprites = new EmergencySprite[WIDTH, HEIGHT];
    private Phase phase;
    /// <summary>
    /// Largest baseDelay in the grid, used to reverse the order on hide; it starts at the default
    /// 0, so it is never below 0.
    /// </summary>
    private float maxDelayTime;
    private float stayTime;
    private float elapsedTime;
    private System.Action whenShowed;
    [SerializeField]
    private AudioClip SE;
    
    public bool Playing {
        get { return phase != Phase.Idle; }
    }
    public bool HasMask {
        get { return false; }
    }
	// Use this for initialization
	void Awake () {
	    Vector3 pos = Vector3.zero;

		// Fixed seed, so the jitter pattern is the same on every run.
		long randState = 100L;
		UnityUtility.Active(baseEmergencySprite.gameObject);

        pos.x = PITCH_X * WIDTH * -0.5f + PITCH_X * 0.5f;

	    for (int x_cntr = 0; x_cntr < WIDTH; x_cntr++) {
	        // Even columns are centred on objRoot's origin, from -647.5 to 647.5, and odd columns
	        // sit half a pitch higher.
	        pos.y = PITCH_Y * HEIGHT * -0.5f + PITCH_Y * 0.5f * (x_cntr & 1);

            for (int y_cntr = 0; y_cntr < HEIGHT; y_cntr++) {
                EmergencySprite sprite = new EmergencySprite();

                sprite.sprite           = Instantiate(baseEmergencySprite.gameObject).GetComponent<tk2dSprite>();
           		sprite.sprite.gameObject.name = string.Format("[{0},{1}]", x_cntr, y_cntr);
                sprite.sprite.transform.parent = objRoot.transform;
                sprite.sprite.transform.localScale = Vector3.one;
                sprite.sprite.transform.localPosition = pos;

				// 64-bit linear congruential step; overflow wraps because C# arithmetic is
				// unchecked by default.
				randState = 6726279311198226789L * randState + 2531011L;
                // Delay grows 0.05 s per row and 0.1 s per column, plus jitter from the state's
                // top 32 bits scaled to about -0.125 to 0.125 s; cell [2,3] gets 0.35 s plus
                // jitter, and cell [0,0] can get a negative delay, which shows it on the first
                // frame.
                sprite.baseDelay        = (x_cntr * 2 + y_cntr) * 0.05f + ((randState >> 32) * 1000L >> 32) * 0.25f * 0.001f;
                if (maxDelayTime < sprite.baseDelay) {
                    maxDelayTime = sprite.baseDelay;
                }

                UnityUtility.Deactive(sprite.sprite.gameObject);

                emergencySprites[x_cntr, y_cntr] = sprite;

			    pos.y += PITCH_Y;
            }

		    pos.x += PITCH_X;
	    }

		UnityUtility.Deactive(baseEmergencySprite.gameObject);

        stayTime = 1.8f;
        phase = Phase.Idle;

        UnityUtility.Deactive(this.gameObject);
    }
	
	void Update() {
		if( phase == Phase.Show ) {
			bool end = false;

			for (int x_cntr = 0; x_cntr < WIDTH; x_cntr++) {
				for (int y_cntr = 0; y_cntr < HEIGHT; y_cntr++) {
					var sprite = emergencySprites[x_cntr, y_cntr];

					sprite.elapsed += Time.deltaTime;

					// Any cell still waiting sets end, so the phase advances only once every cell
					// is visible.
					if (sprite.elapsed >= sprite.delay) {
						if (!sprite.sprite.gameObject.activeSelf) {
							UnityUtility.Active(sprite.sprite.gameObject);
						}
					} else {
						end = true;
					}
				}
			}

			if (!end) {
                elapsedTime = 0.0f;
                phase = Phase.Stay;

                if (whenShowed != null) {
                    // The callback is cleared before it is called, and the phase is already Stay, so it
                    // runs only once and a Show it calls starts a new reveal.
                    var wsBak = whenShowed;
                    whenShowed = null;

                    wsBak();
                }
			}
		}
        else if (phase == Phase.Stay) {
            elapsedTime += Time.deltaTime;

            if (elapsedTime >= stayTime) {
                for (int x_cntr = 0; x_cntr < WIDTH; x_cntr++) {
                    for (int y_cntr = 0; y_cntr < HEIGHT; y_cntr++) {
                        var sprite = emergencySprites[x_cntr, y_cntr];

                        sprite.elapsed = 0.0f;
                        // Reversed delays make the cell that appeared last disappear first; with
                        // maxDelayTime 0.95 a cell whose baseDelay was 0.35 hides after 0.6 s.
                        sprite.delay = maxDelayTime - sprite.baseDelay;
                    }
                }

                elapsedTime = 0.0f;
                phase = Phase.Hide;
            }
        }
		else if( phase == Phase.Hide ) {
			var end = false;

			for (int x_cntr = 0; x_cntr < WIDTH; x_cntr++) {
				for (int y_cntr = 0; y_cntr < HEIGHT; y_cntr++) {
					var sprite = emergencySprites[x_cntr, y_cntr];

					sprite.elapsed += Time.deltaTime;

					if (sprite.elapsed >= sprite.delay) {
						if (sprite.sprite.gameObject.activeSelf) {
							UnityUtility.Deactive(sprite.sprite.gameObject);
						}
					} else {
						end = true;
					}
				}
			}

			if (!end) {
				phase = Phase.Idle;
				UnityUtility.Deactive(this.gameObject);
			}
		}
	}

    public void Show(System.Action callback,System.Action<AudioClip> playOneShot) {
        UnityUtility.Active(this.gameObject);

        if (playOneShot != null) {
            // A null playOneShot skips the warning sound.
            playOneShot(SE);
        }
        
        for (int x_cntr = 0; x_cntr < WIDTH; x_cntr++) {
            for (int y_cntr = 0; y_cntr < HEIGHT; y_cntr++) {
                var sprite = emergencySprites[x_cntr, y_cntr];

                sprite.elapsed = 0.0f;
                sprite.delay = sprite.baseDelay;

                // Cells left visible by an earlier run are hidden, so a repeated Show restarts the
                // reveal from an empty grid.
                if (sprite.sprite.gameObject.activeSelf) {
                    UnityUtility.Deactive(sprite.sprite.gameObject);
                }
            }
        }

        this.whenShowed = callback;
        this.elapsedTime = 0.0f;
        this.phase = Phase.Show;
    }

}
