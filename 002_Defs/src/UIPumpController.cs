/*
 * Pulses this object's scale each frame on a one-second cosine cycle.
 */
using UnityEngine;

// UIを膨らませる

public class UIPumpController : MonoBehaviour
{
    float counter = 0f;
    float speed = 1f;

    
    void Update()
    {
        counter += Time.deltaTime;
        
        float t = Mathf.Cos(counter * Mathf.PI * 2f * speed);
        
        // Lerp clamps t to 0..1, so scale stays between 1 and 1.05 and holds at 1 while the cosine
        // is negative.
        float scale = Mathf.Lerp(1f, 1.05f, t);
        gameObject.transform.localScale = Vector3.one * scale;
    }
}
