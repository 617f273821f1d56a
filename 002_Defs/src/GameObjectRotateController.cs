/*
 * Spins this GameObject around its local Z axis by rotateSpeed degrees per second of frame time.
 * Reset sets the accumulated angle back to zero.
 */
using UnityEngine;

public class GameObjectRotateController : MonoBehaviour
{
    public float rotateSpeed;

    private float angle;

    private void Update()
    {
        this.angle += Time.deltaTime * this.rotateSpeed;

        while(this.angle > 360f)
        {
            this.angle -= 360f;
        }

        while(this.angle < 360f)
        {
            this.angle += 360f;
        }

        // AngleAxis replaces the whole local rotation each frame, so any X or Y rotation set
        // elsewhere is lost.
        base.gameObject.transform.localRotation = Quaternion.AngleAxis(this.angle, Vector3.forward);
    }

    public void Reset()
    {
        this.angle = 0f;
    }
}
