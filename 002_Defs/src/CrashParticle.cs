/*
 * Plays a burst of sprite particles. CrashEmitter gets sixteen effect objects from GameFactory,
 * parents them under itself and launches each in a base direction. Each CrashParticle then moves,
 * spins and fades on its own every frame, until it deactivates and hands its object back to
 * GameFactory.
 */
using UnityEngine;
using System;

public class CrashEmitter : MonoBehaviour
{
    public void Shoot(GameUtility.Attr attr)
    {
        // Base directions come from integer maths, 360 * i / 16, so they step by 22 or 23: 0, 22,
        // 45, 67 and so on.
        int NUM = 16;
        int TOTAL_N = 360;
        for (int i = 0; i < NUM; i++)
        {
            GameObject particleObj = GameFactory.Instance.CreateSpriteEffect(SpriteEffectType.GaugeCrashParticle);

            if (particleObj != null)
            {
                CrashParticle particle = particleObj.GetComponent<CrashParticle>();
                // Parenting before Shoot so the emitter's origin is the spawn point in the
                // particle's local space.
                particleObj.transform.parent = transform;

                if (particle != null)
                {
                    particle.Shoot(Vector3.zero, TOTAL_N * i / NUM, attr);
                }
            }
        }
    }
}

public class CrashParticle : MonoBehaviour
{
    private tk2dCustomSprite sp;
    private Vector3 vec;
    private float alpha;
    private float rot;
    private bool isShoot = false;
    private float timer = 0.0f;
    private float time = 0.4f;

    private void Awake()
    {
        sp = GetComponent<tk2dCustomSprite>();
    }

    public void Shoot(Vector3 initPos, float basedir, GameUtility.Attr attr)
    {

        rot = UnityEngine.Random.Range(45f, 230f);
        transform.localScale = Vector3.one * UnityEngine.Random.Range(0.15f, 0.5f);
        transform.localPosition = initPos;
        transform.localRotation = Quaternion.Euler(new Vector3(0, 0, rot));
        // Random.Range with int arguments leaves out the upper bound, so the jitter is a whole
        // number from -20 to 19.
        basedir = basedir + UnityEngine.Random.Range(-20, 20);
        vec = new Vector3(Mathf.Cos(basedir), Mathf.Sin(basedir), transform.localPosition.z);
        vec *= UnityEngine.Random.Range(12f, 15.75f);
        alpha = UnityEngine.Random.Range(0.85f, 1.0f);
        sp.color = new Color(1f, 1f, 1f, alpha);
        isShoot = true;
        timer = 0;
        gameObject.SetActive(true);
    }


    void Update()
    {
        CalcVec(Time.deltaTime);
    }

    /// <summary>
    /// Each frame the position moves by the full vec, with no deltaTime scaling, and Z is then set
    /// back to 0.
    /// </summary>
    private void CalcVec(float deltaTime)
    {
        if (!this.isShoot) return;
        timer += deltaTime;
        rot += 0.75f * Time.deltaTime;
        alpha -= 6.85f * Time.deltaTime;
        sp.color = new Color(sp.color.r, sp.color.g, sp.color.b, alpha);
        transform.localRotation = Quaternion.Euler(new Vector3(0, 0, rot));
        transform.localPosition += vec;
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);

        // Alpha starts between 0.85 and 1.0 and falls by 6.85 per second. It therefore goes below
        // 0.05 after about 0.12 to 0.14 seconds, well before the 0.4 second timer ends.
        if (alpha < 0.05f || timer >= time)
        {
            timer = time;
            alpha = 0;
            isShoot = false;
            gameObject.SetActive(false);
            Dispose();
        }
    }

    private void Dispose()
    {
        GameFactory.Instance.DestroySpriteEffect(gameObject, SpriteEffectType.GaugeCrashParticle);
    }
}
