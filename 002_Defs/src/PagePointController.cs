/*
 * Every frame, highlights the page dot matching the user's active deck and darkens the others.
 */
using UnityEngine;

    public class PagePointController : MonoBehaviour
    {
        public GameObject[] pointObjs;

        tk2dSprite[] points;

        // Use this for initialization
        void Awake()
        {

            // points[i] is the sprite on pointObjs[i], so a dot's position in the array is its
            // deck index.
            int MAX = this.pointObjs.Length;
            this.points = new tk2dSprite[MAX];

            for(int i = 0; i < MAX; i++)
            {
                this.points[i] = this.pointObjs[i].GetComponent<tk2dSprite>();
            }

        }

        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

            int deckIndex = UserManager.Instance.User.Deck.ActiveDeckIndex;

            for(int i = 0; i < this.points.Length; i++)
            {
                // Example: ActiveDeckIndex 2 colours dot 2 yellow (255, 219, 1)/255 and the others
                // dark brown. An index outside the array leaves every dot dark.
                this.points[i].color = i == deckIndex ?
                    new Color(255f / 255f, 219f / 255f, 1f / 255f) : new Color(24f / 255f, 11f / 255f, 2f / 255f);
            }


        }


    }
