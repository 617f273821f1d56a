/*
 * Moves the object every frame along the x_pos, y_pos, z_pos vector, scaled by sps.
 */
using UnityEngine;

public class eff_move : MonoBehaviour
{
    private float times;

    public float x_pos;
    public float y_pos;
    public float z_pos;
    public float sps;

    private float x, y, z;

    Vector3 pos;

    // Use this for initialization
    void Start()
    {
	}
	
	// Update is called once per frame
	void Update()
    {
        // Multiplying by frame time makes the distance depend on seconds, not frames; sps 2 with
        // x_pos 1 moves 2 units per second.
        times = Time.deltaTime*sps;
        x=x_pos*times;
        y = y_pos * times;
        z = z_pos * times;

        transform.Translate (x,y,z);
	}
    void OnDisable()
    {
        
    }
    void OnEnable()
    {
        
    }
}
