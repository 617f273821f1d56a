/*
 * Declares the data types behind the SkillCo013kh skill animation: keyframes whose slots are
 * indexed by eValType, bones that pair a GameObject with its key array, a timed state holder, and
 * the Stain effect. A Stain builds an anchor bone and two stain bones from key tables chosen by
 * its eType, and parents the stain bones under the anchor. On each frame it waits out an optional
 * delay, fires its hit callback once, and then advances all three bones through updateBone with
 * its accumulated time. IsAnimEnd reports when every bone it built has set its end flag.
 */
using UnityEngine;

public partial class SkillCo013kh : MonoBehaviour {

    public enum eKeyType {
        Trans=0,
        Image,
    }
    /// <summary>
    /// Holds one keyframe value, either a number or a string; the field its constructor does not
    /// set stays at its default, 0 or null.
    /// </summary>
    public class cVal {
        public float fVal;
        public string sVal;
        public cVal(float _fVal) { fVal = _fVal; }
        public cVal(string _sVal) { sVal = _sVal; }
    }
    /// <summary>
    /// Each key is an array of eValType.Num (15) slots indexed by eValType, so slot 0 holds the
    /// frame number and slot 1 the SPR value.
    /// </summary>
    public class cKey {
        public cVal[] m_val;
        /// <summary>
        /// The first eight values are required, and _frame must not be null because its fVal is
        /// read at once. The image-scale and colour values default to null, so code reading m_val
        /// must allow empty slots.
        /// </summary>
        public cKey(cVal _frame, cVal _spr, cVal _lPosX, cVal _lPosY, cVal _lRot, cVal _lSclX, cVal _lSclY, cVal _lSclZ,
            cVal _imgSclX = null, cVal _imgSclY = null, cVal _colR = null, cVal _colG = null, cVal _colB = null, cVal _colA = null, cVal _colBlend = null
           ) {
            m_val = new cVal[(int)eValType.Num];
            _frame.fVal = _frame.fVal;
            m_val[(int)eValType.Frame] = _frame;
            m_val[(int)eValType.SPR] = _spr;
            m_val[(int)eValType.LPosX] = _lPosX;
            m_val[(int)eValType.LPosY] = _lPosY;
            m_val[(int)eValType.LRot] = _lRot;
            m_val[(int)eValType.LSclX] = _lSclX;
            m_val[(int)eValType.LSclY] = _lSclY;
            m_val[(int)eValType.LSclZ] = _lSclZ;
            m_val[(int)eValType.ImgSclX] = _imgSclX;
            m_val[(int)eValType.ImgSclY] = _imgSclY;
            m_val[(int)eValType.ColR] = _colR;
            m_val[(int)eValType.ColG] = _colG;
            m_val[(int)eValType.ColB] = _colB;
            m_val[(int)eValType.ColA] = _colA;
            m_val[(int)eValType.ColBlend] = _colBlend;
        }
        /// <summary>
        /// Produces a key with every slot null, to be filled in by index later.
        /// </summary>
        public cKey() {
            m_val = new cVal[(int)eValType.Num];
        }
    }
    /// <summary>
    /// Each member's value is its index into cKey.m_val, so the order matters, and Num must stay
    /// after the primary names so the array covers every slot. The aliases below reuse existing
    /// indices and add no slots.
    /// </summary>
    public enum eValType {
        Frame=0,
        SPR,
        LPosX,
        LPosY,
        LRot,
        LSclX,
        LSclY,
        LSclZ,
        ImgSclX,
        ImgSclY,
        ColR,
        ColG,
        ColB,
        ColA,
        ColBlend,

        Num,

        // The same slots under the names the wing animation (SkillCo013kh.cs) reads them by.
        FRM = Frame, POSX = LPosX, POSY = LPosY, ROTZ = LRot, SCLX = LSclX, SCLY = LSclY, SCLZ = LSclZ,
        PVTX = ImgSclX, PVTY = ImgSclY, COLR = ColR, COLG = ColG, COLB = ColB, COLA = ColA, PRIORITY = ColBlend,
        MAX = Num,
    }
    private delegate void stateFunc( cState _st );

    /// <summary>
    /// Pairs an init callback with a per-frame exec callback; both receive the state itself, so
    /// they can read and reset m_animTimer.
    /// </summary>
    private class cState {
        public stateFunc m_init;
        public stateFunc m_exec;
        public float m_animTimer;

        public cState(stateFunc _init,stateFunc _exe) {
            m_init = _init;
            m_exec = _exe;
            m_animTimer = 0.0f;
        }
		
		/// <summary>
		/// Converts elapsed seconds into animation frames using the class-wide FPS, without
		/// rounding; for example, 0.5 s gives 0.5 × FPS frames.
		/// </summary>
		public float Frame{
			get{
				return m_animTimer * FPS;
			}
		}
	
    }
    //--------------------------------------------------------
    public class Bone {
        public GameObject m_obj;
        public tk2dSprite m_spr;
        public cKey[] m_key;
        /// <summary>
        /// Starts false and IsEnd only reports it, so whatever drives the keys must set it before a
        /// Stain holding this bone counts as finished.
        /// </summary>
        public bool m_end;

        public Bone( GameObject _obj, cKey[] _key,tk2dSprite _spr=null) {
            m_obj = _obj;
            m_key = _key;
            m_spr = _spr;
            m_end = false;
        }
        /// <summary>
        /// Unlike the two setters below, this has no null check, so m_obj must exist.
        /// </summary>
        public void SetParent( Transform _parent ) {
            m_obj.transform.SetParent(_parent);
        }
        public void SetLocalPos(Vector3 _pos) {
            if (m_obj != null) {
                m_obj.transform.localPosition = _pos;
            }
        }
        public void SetScale(Vector3 _scl) {
            if (m_obj != null) {
                m_obj.transform.localScale = _scl;
            }
        }
        public bool IsEnd() { return m_end; }
    }

    private class Stain {
        public enum eType {
            BTM_0 = 0,
            BTM_1,
            BTM_2,
            BTM_3,
            BTMLEFT_0,
            BTMLEFT_1,
            BTMLEFT_2,
            BTMLEFT_3,
            Num,
        }
        /// <summary>
        /// Indices into m_bone for this stain only; inside Stain this enum hides the wing eBone
        /// enum declared further down.
        /// </summary>
        private enum eBone {
            Anchor=0,
            Stain0,
            Stain1,
            Num,
        }
        public Bone[] m_bone = new Bone[(int)eBone.Num];
        public float m_animTimer;
        public Vector3 m_pos = Vector3.zero;
        /// <summary>
        /// Seconds left before the hit callback; Update counts it down only while m_delayFlg is
        /// set.
        /// </summary>
        private float m_delayTime;
        public delegate void hitFunc();
        public hitFunc m_hitFunc;
        private bool m_delayFlg;

        private bool m_isDervation;

        /// <summary>
        /// _type must be one of the eight named values, because any other value leaves both stain
        /// bones null and the parenting steps below dereference them.
        /// </summary>
        public Stain( eType _type, Transform _parent, Vector3 _pos, float _rot, Vector3 _scl, GameObject _spriteObj, hitFunc _hitFunc, bool _isDervation,
            bool _isBootDerivation, float _stainStayTime, float _stainStayRot,
            float _delayTime=0.0f) {
            m_pos = _pos;
            // The anchor uses the m_wing_anchor keys for every type; only the two stain bones
            // vary.
            m_bone[(int)eBone.Anchor] = createBone("wing_anchor", m_wing_anchor, _spriteObj);
            switch (_type) {
                case eType.BTM_0: {
                        cKey[] stain0_keys = getCopyKeyTbl(m_stain_btm0);
                        cKey[] stain1_keys = getCopyKeyTbl(m_stain_btm1);
                        m_bone[(int)eBone.Stain0] = createBone("stain_btm0", stain0_keys, _spriteObj);
                        m_bone[(int)eBone.Stain1] = createBone("stain_btm1", stain1_keys, _spriteObj);
                    }
                    break;
                case eType.BTM_1: {
                        cKey[] stain0_keys = getCopyKeyTbl(m_stain_btm2);
                        cKey[] stain1_keys = getCopyKeyTbl(m_stain_btm3);
                        m_bone[(int)eBone.Stain0] = createBone("stain_btm2", stain0_keys, _spriteObj);
                        m_bone[(int)eBone.Stain1] = createBone("stain_btm3", stain1_keys, _spriteObj);
                    }
                    break;
                case eType.BTM_2: {
                        cKey[] stain0_keys = getCopyKeyTbl(m_stain_btm4);
                        cKey[] stain1_keys = getCopyKeyTbl(m_stain_btm5);
                        m_bone[(int)eBone.Stain0] = createBone("stain_btm4", stain0_keys, _spriteObj);
                        m_bone[(int)eBone.Stain1] = createBone("stain_btm5", stain1_keys, _spriteObj);
                    }
                    break;
                case eType.BTM_3: {
                        cKey[] stain0_keys = getCopyKeyTbl(m_stain_btm6);
                        cKey[] stain1_keys = getCopyKeyTbl(m_stain_btm7);
                        m_bone[(int)eBone.Stain0] = createBone("stain_btm6", stain0_keys, _spriteObj);
                        m_bone[(int)eBone.Stain1] = createBone("stain_btm7", stain1_keys, _spriteObj);
                    }
                    break;

                case eType.BTMLEFT_0: {
                        cKey[] stain0_keys = getCopyKeyTbl(m_stain_btmleft0);
                        cKey[] stain1_keys = getCopyKeyTbl(m_stain_btmleft1);
                        m_bone[(int)eBone.Stain0] = createBone("stain_btmleft0", stain0_keys, _spriteObj);
                        m_bone[(int)eBone.Stain1] = createBone("stain_btmleft1", stain1_keys, _spriteObj);
                    }
                    break;
                case eType.BTMLEFT_1: {
                        cKey[] stain0_keys = getCopyKeyTbl(m_stain_btmleft2);
                        cKey[] stain1_keys = getCopyKeyTbl(m_stain_btmleft3);
                        m_bone[(int)eBone.Stain0] = createBone("stain_btmleft2", stain0_keys, _spriteObj);
                        m_bone[(int)eBone.Stain1] = createBone("stain_btmleft3", stain1_keys, _spriteObj);
                    }
                    break;
                case eType.BTMLEFT_2: {
                        cKey[] stain0_keys = getCopyKeyTbl(m_stain_btmleft4);
                        cKey[] stain1_keys = getCopyKeyTbl(m_stain_btmleft5);
                        m_bone[(int)eBone.Stain0] = createBone("stain_btmleft4", stain0_keys, _spriteObj);
                        m_bone[(int)eBone.Stain1] = createBone("stain_btmleft5", stain1_keys, _spriteObj);
                    }
                    break;
                case eType.BTMLEFT_3: {
                        cKey[] stain0_keys = getCopyKeyTbl(m_stain_btmleft6);
                        cKey[] stain1_keys = getCopyKeyTbl(m_stain_btmleft7);
                        m_bone[(int)eBone.Stain0] = createBone("stain_btmleft6", stain0_keys, _spriteObj);
                        m_bone[(int)eBone.Stain1] = createBone("stain_btmleft7", stain1_keys, _spriteObj);
                    }
                    break;
            }
            
            // ブーストした場合
            if(!_isDervation && _isBootDerivation) {
                // Converts the stay time from seconds to frames (0.5 s becomes 0.5 × FPS) and
                // moves keys 2 and 3 of both stain bones later by that amount, so the stain holds
                // between them. Key 3 also turns by _stainStayRot less, which means each stain key
                // table needs at least four keys. Derived stains skip this block.
                float stainStayFrame = _stainStayTime * FPS;
                m_bone[(int)eBone.Stain0].m_key[2].m_val[(int)eValType.Frame].fVal += stainStayFrame;
                m_bone[(int)eBone.Stain0].m_key[3].m_val[(int)eValType.Frame].fVal += stainStayFrame;
                m_bone[(int)eBone.Stain0].m_key[3].m_val[(int)eValType.LRot].fVal -= _stainStayRot;
                m_bone[(int)eBone.Stain1].m_key[2].m_val[(int)eValType.Frame].fVal += stainStayFrame;
                m_bone[(int)eBone.Stain1].m_key[3].m_val[(int)eValType.Frame].fVal += stainStayFrame;
                m_bone[(int)eBone.Stain1].m_key[3].m_val[(int)eValType.LRot].fVal -= _stainStayRot;
            } 

            // The anchor is parented first and both stains go under its transform, so moving,
            // rotating or scaling the anchor carries them along.
            m_bone[(int)eBone.Anchor].SetParent(_parent);
            m_bone[(int)eBone.Stain0].SetParent(m_bone[(int)eBone.Anchor].m_obj.transform);
            m_bone[(int)eBone.Stain1].SetParent(m_bone[(int)eBone.Anchor].m_obj.transform);

            // Positions are set after parenting, so they are read as local to the new parent. The
            // stains sit on the anchor's origin with small, different z offsets that keep their
            // draw depths apart.
            m_bone[(int)eBone.Anchor].SetLocalPos(m_pos);
            m_bone[(int)eBone.Stain0].SetLocalPos(new Vector3(0.0f, 0.0f, -0.1f));
            m_bone[(int)eBone.Stain1].SetLocalPos(new Vector3(0.0f, 0.0f, -0.2f));

            // This sets the world rotation, not the local one, so _rot is an absolute Z angle
            // however _parent is turned.
            m_bone[(int)eBone.Anchor].m_obj.transform.rotation = Quaternion.Euler(0.0f, 0.0f, _rot);

            m_bone[(int)eBone.Anchor].SetScale(_scl);

            m_animTimer = 0.0f;
            m_delayTime = _delayTime;
            m_hitFunc = _hitFunc;
            m_isDervation = _isDervation;
            // The delay phase is always entered, even with a zero delay, so the hit callback fires
            // on the first Update.
            m_delayFlg = true;
        }
        /// <summary>
        /// With a delay of 0.1 and 0.06 s frames, the first frame leaves 0.04 and returns, and the
        /// second leaves -0.02 and returns. The third frame fires m_hitFunc and starts the
        /// animation in that same call, so the bones start moving only after the hit.
        /// </summary>
        public void Update() {
            if (m_delayFlg) {
                if (m_delayTime > 0.0f) {
                    m_delayTime -= Time.deltaTime;
                    return;
                } else {
                    if(m_hitFunc != null) {
                        m_hitFunc();
                    }
                    m_delayFlg = false;
                }
            }
            m_animTimer += Time.deltaTime;
            updateBone(m_bone, m_animTimer);
        }
        /// <summary>
        /// Bones that were never created are skipped, so the stain counts as finished once every
        /// existing bone reports IsEnd.
        /// </summary>
        public bool IsAnimEnd() {

            for (int i=0; i<(int)eBone.Num; ++i) {
                if(m_bone[i] != null) {
                    if (m_bone[i].IsEnd() == false) {
                        return false;
                    }
                }
            }
            return true;
        }
    }
    /// <summary>
    /// Bone slots for the wing animation; MAX is the count, 13.
    /// </summary>
    private enum eBone {
        WING_ANCHOR=0,
        WING_L_ALL,
        WING_L01,
        WING_L01A,
        WING_L01B,
        WING_L01C,
        WING_R_ALL,
        WING_R01,
        WING_R01A,
        WING_R01B,
        WING_R01C,
        WING_EFF1,
        WING_EFF2,
        MAX,
    }

    //--------------------------------------------------------
    public enum eState {
        None = -1,

        Wait = 0,
        Moya,
        Wing,
        End,

        Num,
    }
}
