/*
 * Draws a screen-space lightning effect made of three parts: a tinted map filter quad, a flash
 * filter quad whose alpha pulses, and a pool of quad bolts that drop from the top edge. Create
 * copies its settings, sizes and shows the two filter objects, and builds the bolt pool once;
 * LateUpdate then drives everything each frame. The flash cycle in updateFlash waits until every
 * bolt is idle, then waits a random time and fades the flash in. At full brightness it hands bolts
 * to setThunder. Each activated bolt runs its own state machine in update until it marks itself
 * unused, and that lets the next flash cycle start.
 */
using System.Collections.Generic;
using UnityEngine;

public class EfcThunder : MonoBehaviour
{
    /// <summary>
    /// Set by Create and cleared by Destroy; while it is set, further Create calls return without
    /// changing anything.
    /// </summary>
    private bool m_init;
    public Material m_mat;
    /// <summary>
    /// Number of bolts built by createThunder, and also the count setThunder is asked to activate
    /// on each flash.
    /// </summary>
    public int m_thun_num = 1;
    /// <summary>
    /// Width and height of the effect area in local units; both filter quads are scaled to them,
    /// and bolts are placed relative to their half-extents.
    /// </summary>
    public float m_range_w = 4000;
    public float m_range_h = 4000;
    /// <summary>
    /// Width of each bolt quad and also its unscaled height; a bolt's drawn length is m_thickness
    /// times its Y scale.
    /// </summary>
    public float m_thickness = 80;
    /// <summary>
    /// Seconds a bolt spends stretching (FallSclY) and then sliding down while collapsing
    /// (FallPosY).
    /// </summary>
    public float m_thun_fallSclYTime = 0.2f;
    public float m_thun_fallPosYTime = 0.2f;
    /// <summary>
    /// After activation, each bolt waits a random delay in this range, so the bolts of one flash do
    /// not all start together.
    /// </summary>
    public float m_thun_delayTimeMin = 0.0f;
    public float m_thun_delayTimeMax = 1.0f;
    public Color m_thunCol = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    /// <summary>
    /// Reapplied to the map filter's material every frame in update.
    /// </summary>
    public Color m_mapFilterCol = new Color(0.0f, 0.0f, 0.0f, 0.2f);
    /// <summary>
    /// Only the RGB of this color is kept; updateFlash overwrites its alpha every frame with
    /// m_flashAlphaRate.
    /// </summary>
    public Color m_flashFilterCol = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    /// <summary>
    /// Range of the random pause, in seconds, between the last bolt going idle and the next flash
    /// fade-in.
    /// </summary>
    public float m_flashWaitRndMinTime = 1.0f;
    public float m_flashWaitRndMaxTime = 5.0f;
    public float m_flashFadeInTime = 0.2f;
    public float m_flashFadeOutTime = 2.0f;
    /// <summary>
    /// Peak alpha of the flash filter at the end of the fade-in.
    /// </summary>
    public float m_flashAlpha = 0.65f;
    public GameObject m_mapFilter;
    private MeshRenderer m_mapFilterRrenderer;
    public GameObject m_flashFilter;
    private MeshRenderer m_flashFilterRrenderer;
    /// <summary>
    /// Starts at Init, the enum's zero value, so the flash cycle runs from the first LateUpdate,
    /// even before Create has filled the pool.
    /// </summary>
    private eFlashState m_flashState;
    private float m_flashAniTimer;
    private float m_flashWaitTime;
    /// <summary>
    /// Normalized progress, 0 to 1, of the current fade; m_flashAlphaRate is the alpha it produces.
    /// </summary>
    private float m_flashRate;
    private float m_flashAlphaRate;

    /// <summary>
    /// Pool of bolts built once by createThunder; entries are reused by toggling m_bUse rather than
    /// created for each flash.
    /// </summary>
    private List<Thunder> m_thunList = new List<Thunder>();

    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Copies all settings, prepares both filter objects and builds the bolt pool. A null filter
    /// object is skipped. A filter object without a MeshRenderer is still activated and scaled to
    /// the area, but it gets no color.
    /// </summary>
    public void Create(float _width, float _height, int _thun_num, float _thun_thickness,
                                float _thun_fallSclYTime, float _thun_fallPosYTime, float _thun_delayTimeMin, float _thun_delayTimeMax,
                                Color _thun_col,
                                Color _mapFilterCol, GameObject _mapFilterObj,
                                Color _flashFilterCol, GameObject _flashFilterObj, float _flashWaitRndMinTime, float _flashWaitRndMaxTime, float _flashFadeInTime, float _flashFadeOutTime, float _flashAlpha)
    {
        if (m_init)
        {
            return;
        }

        this.m_range_w = _width;
        this.m_range_h = _height;
        this.m_thun_num = _thun_num;
        this.m_thickness = _thun_thickness;
        this.m_thun_fallSclYTime = _thun_fallSclYTime;
        this.m_thun_fallPosYTime = _thun_fallPosYTime;
        this.m_thun_delayTimeMin = _thun_delayTimeMin;
        this.m_thun_delayTimeMax = _thun_delayTimeMax;
        this.m_thunCol = _thun_col;
        this.m_mapFilterCol = _mapFilterCol;
        this.m_mapFilter = _mapFilterObj;
        if (m_mapFilter != null)
        {
            m_mapFilterRrenderer = m_mapFilter.GetComponent<MeshRenderer>();
            if (m_mapFilterRrenderer != null)
            {
                m_mapFilterRrenderer.material.SetColor("_Color", m_mapFilterCol);
            }
            m_mapFilter.SetActive(true);
            m_mapFilter.transform.localScale = new Vector3(_width, _height, 1);
        }
        this.m_flashFilterCol = _flashFilterCol;
        this.m_flashFilter = _flashFilterObj;
        if (m_flashFilter != null)
        {
            m_flashFilterRrenderer = m_flashFilter.GetComponent<MeshRenderer>();
            if (m_flashFilterRrenderer != null)
            {
                m_flashFilterRrenderer.material.SetColor("_Color", m_flashFilterCol);
            }
            m_flashFilter.SetActive(true);
            m_flashFilter.transform.localScale = new Vector3(_width, _height, 1);
        }

        this.m_flashWaitRndMinTime = _flashWaitRndMinTime;
        this.m_flashWaitRndMaxTime = _flashWaitRndMaxTime;
        this.m_flashFadeInTime = _flashFadeInTime;
        this.m_flashFadeOutTime = _flashFadeOutTime;
        this.m_flashAlpha = _flashAlpha;

        // Runs after the fields above are set, because createThunder reads m_thun_num,
        // m_thickness, m_thunCol and m_range_h.
        createThunder();

        m_init = true;
    }

    /// <summary>
    /// Releases each bolt's mesh data, material instance, MeshFilter and MeshRenderer, empties the
    /// pool and clears m_init so Create may run again. The bolt GameObjects themselves stay under
    /// this transform. The filter objects are only deactivated, and that happens even when Create
    /// never ran.
    /// </summary>
    public void Destroy()
    {
        if (m_init)
        {
            //destroy
            for (int i = 0; i < m_thunList.Count; i++)
            {
                var meshFilter = m_thunList[i].m_obj.GetComponent<MeshFilter>();
                if (meshFilter != null)
                {
                    meshFilter.sharedMesh.Clear();
                    Destroy(meshFilter);
                }
                var mat = m_thunList[i].m_obj.GetComponent<MeshRenderer>();
                if (mat != null)
                {
                    // Reading mat.material returns this renderer's own material instance, made in
                    // createThunder; it is destroyed at once rather than at the end of the frame.
                    DestroyImmediate(mat.material);
                    Destroy(mat);
                }
            }
            m_thunList.Clear();

            m_init = false;
        }
        if(m_mapFilter != null)
        {
            m_mapFilter.SetActive(false);
        }
        if (m_flashFilter != null)
        {
            m_flashFilter.SetActive(false);
        }

    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// All animation runs in LateUpdate, after the Update calls of other scripts in the same frame.
    /// </summary>
    void LateUpdate()
    {
        update();
    }

    /// <summary>
    /// Advances the flash first, so bolts that setThunder activates this frame are already in Init
    /// when the loop below reaches them.
    /// </summary>
    private void update()
    {
        //フラッシュ幕
        updateFlash();

        //電撃
        for (int i = 0; i < m_thunList.Count; i++)
        {
            Thunder thun = m_thunList[i];
            // An idle bolt keeps its last transform; after a full run that has a Y scale of 0, so
            // the bolt stays invisible.
            if (thun.m_bUse == false)
            {
                continue;
            }

            switch (thun.m_state)
            {
                default:
                case Thunder.eState.None: { }
                    break;

                case Thunder.eState.Init:
                    {
                        // Places the bolt just above the top edge. x is random within the middle
                        // 90% of the width, and y is half the height plus one thickness. Example
                        // with width 4000, height 4000 and thickness 80: x falls in -1800..1800
                        // and y is 2080.
                        float wrange = m_range_w * 0.9f;
                        float xpos = Random.Range(-(wrange / 2), wrange / 2);

                        float ypos = m_range_h / 2 + m_thickness;
                        thun.m_obj.transform.localPosition = new Vector3(xpos, ypos, -3);
                        thun.m_obj.transform.localScale = new Vector3(1.0f, 1.0f, 1);
                        thun.m_aniTimer = 0.0f;
                        thun.m_delayTime = Random.Range(m_thun_delayTimeMin, m_thun_delayTimeMax);
                        thun.m_fallSclYTime = m_thun_fallSclYTime;
                        thun.m_fallPosYTime = m_thun_fallPosYTime;
                        // The stretched Y scale is random between 2 and m_range_h / m_thickness,
                        // so the longest bolt is as tall as the area. With 4000 and 80 the scale
                        // is 2..50, a length of 160..4000.
                        thun.m_fallSclY = Random.Range(2.0f, (m_range_h / m_thickness));
                        thun.m_stFallPosY = thun.m_obj.transform.localPosition.y;
                        // The slide ends where the top edge has dropped by the stretched length
                        // minus one thickness. Example: y 2080, scale 10 and thickness 80 give a
                        // length of 800 and an end Y of 2080 - 720 = 1360. That is one thickness
                        // above the bolt's lower tip (1280) at the start of the slide.
                        thun.m_edFallPosY = thun.m_obj.transform.localPosition.y - (m_thickness * thun.m_fallSclY - m_thickness);

                        thun.m_state = Thunder.eState.Delay;
                    }
                    break;

                case Thunder.eState.Delay:
                    {
                        // Every phase shares m_aniTimer, which is reset on each state change so
                        // each phase times from zero.
                        thun.m_aniTimer += Time.deltaTime;
                        if (thun.m_aniTimer >= thun.m_delayTime)
                        {
                            thun.m_aniTimer = 0.0f;
                            thun.m_state = Thunder.eState.FallSclY;
                        }
                    }
                    break;

                case Thunder.eState.FallSclY:
                    {
                        thun.m_aniTimer += Time.deltaTime;
                        // The quad's top edge sits at its local origin (its vertices run from y 0
                        // down to -thickness), so scaling Y lengthens the bolt downward while the
                        // top stays put.
                        if (thun.m_aniTimer < thun.m_fallSclYTime)
                        {
                            var rate = thun.m_aniTimer / thun.m_fallSclYTime;
                            float y = Mathf.Lerp(1.0f, thun.m_fallSclY, rate);

                            thun.m_obj.transform.localScale = new Vector3(1.0f, y, 1);
                        }
                        else
                        {
                            // Snaps to the exact target scale, because the timer on the last frame
                            // usually overshoots.
                            thun.m_obj.transform.localScale = new Vector3(1.0f, thun.m_fallSclY, 1);
                            thun.m_state = Thunder.eState.FallPosY;
                            thun.m_aniTimer = 0.0f;
                        }
                    }
                    break;

                case Thunder.eState.FallPosY:
                    {
                        thun.m_aniTimer += Time.deltaTime;
                        if (thun.m_aniTimer < thun.m_fallPosYTime)
                        {
                            var rate = thun.m_aniTimer / thun.m_fallPosYTime;
                            float fallPosY = Mathf.Lerp(thun.m_stFallPosY, thun.m_edFallPosY, rate);
                            // The top moves down while the scale collapses from the stretched
                            // value to 0, so the bolt drains toward its lower end and vanishes.
                            float fallSclY = Mathf.Lerp(thun.m_fallSclY, 0.0f, rate);

                            thun.m_obj.transform.localPosition = new Vector3(thun.m_obj.transform.localPosition.x, fallPosY, thun.m_obj.transform.localPosition.z);
                            thun.m_obj.transform.localScale = new Vector3(1.0f, fallSclY, 1);
                        }
                        else
                        {
                            thun.m_obj.transform.localPosition = new Vector3(thun.m_obj.transform.localPosition.x, thun.m_edFallPosY, thun.m_obj.transform.localPosition.z);
                            thun.m_obj.transform.localScale = new Vector3(1.0f, 0.0f, 1);
                            // End takes one more frame before the bolt is released.
                            thun.m_state = Thunder.eState.End;
                        }
                    }
                    break;

                case Thunder.eState.End:
                    {
                        // Releasing the bolt lets isThunderEmptyAll return true once every bolt
                        // has reached this point, and that restarts the flash cycle.
                        thun.m_bUse = false;
                    }
                    break;
            }
        }


        //フィルター：半分黒
        if(m_mapFilterRrenderer != null)
        {
            // Reapplied every frame, so changes made to m_mapFilterCol after Create take effect.
            m_mapFilterRrenderer.material.SetColor("_Color", m_mapFilterCol);
        }
    }

    //フラッシュ幕のアニメーション
    private void updateFlash()
    {
        // The cycle runs Init, Wait, FadeIn, FadeOut, then back to Init.
        switch (m_flashState)
        {
            default:
            case eFlashState.None: { }
                break;

            case eFlashState.Init:
                {
                    // Init holds until no bolt is in use, so a new flash never starts while bolts
                    // from the previous one are still animating. An empty pool counts as all idle.
                    if(isThunderEmptyAll() == false)
                    {
                        return;
                    }
                    m_flashAniTimer = 0.0f;
                    // With the defaults 1 and 5, the next flash starts 1 to 5 seconds after the
                    // last bolt finished.
                    m_flashWaitTime = Random.Range(m_flashWaitRndMinTime, m_flashWaitRndMaxTime);
                    m_flashState = eFlashState.Wait;
                }
                break;
            case eFlashState.Wait:
                {
                    m_flashAniTimer += Time.deltaTime;
                    if (m_flashAniTimer < m_flashWaitTime)
                    {

                    }
                    else
                    {
                        m_flashAniTimer = 0.0f;
                        m_flashState = eFlashState.FadeIn;
                    }
                }
                break;

            case eFlashState.FadeIn:
                {
                    m_flashAniTimer += Time.deltaTime;
                    if (m_flashAniTimer < m_flashFadeInTime)
                    {
                        // Example with a fade-in of 0.2 and an alpha of 0.65: at 0.1 s the rate is
                        // 0.5 and the alpha is 0.325.
                        m_flashRate = m_flashAniTimer / m_flashFadeInTime;
                        m_flashAlphaRate = Mathf.Lerp(0.0f, m_flashAlpha, m_flashRate);
                    }
                    else
                    {
                        m_flashRate = 1.0f;
                        m_flashAlphaRate = m_flashAlpha;
                        m_flashAniTimer = 0.0f;
                        m_flashState = eFlashState.FadeOut;

                        //電撃グラフィックセット
                        setThunder(m_thun_num);
                    }
                }
                break;

            case eFlashState.FadeOut:
                {
                    m_flashAniTimer += Time.deltaTime;
                    if (m_flashAniTimer < m_flashFadeOutTime)
                    {
                        m_flashRate = m_flashAniTimer / m_flashFadeOutTime;
                        m_flashAlphaRate = Mathf.Lerp(m_flashAlpha, 0.0f, m_flashRate);
                    }
                    else
                    {
                        m_flashRate = 1.0f;
                        m_flashAlphaRate = 0.0f;
                        // Back to Init, which waits for the bolts launched above; m_flashAniTimer
                        // is reset there.
                        m_flashState = eFlashState.Init;
                    }
                }
                break;
        }

        if(m_flashFilterRrenderer != null)
        {
            // Only the alpha changes; the RGB stays as the color given to Create.
            m_flashFilterCol = new Color(m_flashFilterCol.r, m_flashFilterCol.g, m_flashFilterCol.b, m_flashAlphaRate);
            m_flashFilterRrenderer.material.SetColor("_Color", m_flashFilterCol);
        }
    }


    /// <summary>
    /// Activates idle bolts in list order by setting their state to Init; update then positions
    /// them. The count check comes after the first activation, so a _num of 0 or less still
    /// activates the first idle bolt. A _num above the idle count activates all of them.
    /// </summary>
    private void setThunder(int _num)
    {
        int activated = 0;
        for (int i = 0; i < m_thunList.Count; i++)
        {
            var obj = m_thunList[i];
            if (obj.m_bUse == false)
            {
                Thunder g = m_thunList[i];
                g.m_state = Thunder.eState.Init;
                g.m_bUse = true;
                activated++;
                if (activated >= _num)
                {
                    return;
                }
            }
        }
    }

    /// <summary>
    /// True when no bolt has m_bUse set, including when the pool is empty.
    /// </summary>
    private bool isThunderEmptyAll()
    {
        for (int i = 0; i < m_thunList.Count; i++)
        {
            var g = m_thunList[i];
            if (g.m_bUse)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Builds m_thun_num bolt objects, each with its own quad mesh and material instance, parents
    /// them here and places them above the top edge. The quad spans x ±thickness/2 and y 0 to
    /// -thickness. Its top is at the object's origin, so Y scaling grows the bolt downward.
    /// </summary>
    private void createThunder()
    {
        for (int i = 0; i < m_thun_num; i++)
        {
            GameObject thunderObj = new GameObject("Thunder" + i);
            var meshRenderer = thunderObj.AddComponent<MeshRenderer>();
            // Assigning m_mat and then reading .material gives this renderer its own material
            // instance, so the tint below does not change the shared m_mat asset.
            meshRenderer.material = m_mat;
            meshRenderer.material.color = m_thunCol;
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            meshRenderer.receiveShadows = false;
            meshRenderer.useLightProbes = false;
            meshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;

            var mesh = new Mesh();
            mesh.name = "Thunder Mesh" + i;

            var meshfilter = thunderObj.AddComponent<MeshFilter>();
            meshfilter.sharedMesh = mesh;

            var mkVertices = new Vector3[4];
            mkVertices[0] = new Vector3(-(m_thickness / 2), 0, 0);
            mkVertices[1] = new Vector3(m_thickness / 2, 0, 0);
            mkVertices[2] = new Vector3(-(m_thickness / 2), -m_thickness, 0);
            mkVertices[3] = new Vector3(m_thickness / 2, -m_thickness, 0);
            mesh.vertices = mkVertices;

            var mkTriangles = new int[6];
            // Two triangles, 0-1-2 and 2-1-3, cover the quad; the uvs map its top edge to v 1 and
            // its bottom edge to v 0.
            mkTriangles[0] = 0;
            mkTriangles[1] = 1;
            mkTriangles[2] = 2;
            mkTriangles[3] = 2;
            mkTriangles[4] = 1;
            mkTriangles[5] = 3;
            mesh.triangles = mkTriangles;

            var mkColor = new Color[4];
            mkColor[0] = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            mkColor[1] = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            mkColor[2] = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            mkColor[3] = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            mesh.colors = mkColor;

            var uv = new Vector2[4];
            uv[0] = new Vector2(0f, 1f);
            uv[1] = new Vector2(1f, 1f);
            uv[2] = new Vector2(0f, 0f);
            uv[3] = new Vector2(1f, 0f);
            mesh.uv = uv;
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();

            thunderObj.transform.parent = this.transform;
            // The z of -3 matches the z used when update re-places a bolt.
            thunderObj.transform.localPosition = new Vector3(0, m_range_h / 2 + m_thickness, -3);
            thunderObj.layer = LayerMask.NameToLayer("GUILayer1");

            Thunder g = new Thunder();
            g.m_obj = thunderObj;
            m_thunList.Add(g);
        }
    }

    /// <summary>
    /// Flash cycle states; only Init through FadeOut are ever assigned, and None falls into the
    /// same no-op branch as default.
    /// </summary>
    public enum eFlashState
    {
        None = -1,
        Init = 0,
        Wait,
        FadeIn,
        FadeOut,
    }

    //電撃
    private class Thunder
    {
        /// <summary>
        /// True from setThunder until the bolt reaches End; update skips any bolt without it.
        /// </summary>
        public bool m_bUse;
        public enum eState
        {
            None = -1,
            Init = 0,
            Delay,
            FallSclY,
            FallPosY,
            End,
            Num,
        }
        /// <summary>
        /// Defaults to Init, the zero value, but the bolt does nothing until setThunder also sets
        /// m_bUse.
        /// </summary>
        public eState m_state;
        public GameObject m_obj;
        public float m_aniTimer;
        public float m_delayTime;
        /// <summary>
        /// Overwritten from the EfcThunder settings in each Init step, so these defaults only hold
        /// before a bolt's first run.
        /// </summary>
        public float m_fallSclYTime = 0.2f;
        public float m_fallSclY;
        public float m_fallPosYTime = 0.2f;
        /// <summary>
        /// Start and end Y of the FallPosY slide, computed in the Init step.
        /// </summary>
        public float m_stFallPosY;
        public float m_edFallPosY;
    }
}
