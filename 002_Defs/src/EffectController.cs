/*
 * Runs a one-shot visual effect built from the ParticleSystem, AnimationController and
 * tk2dSpriteAnimator components on this object and its children, which Awake collects once. Play
 * starts whichever parts are idle and can schedule a sound effect after a delay. Stop halts the
 * particles and sprite animators. With autoRemove on, Update calls Stop once no part is playing,
 * Stop raises a removal flag, and LateUpdate removes the object after its last particle has died,
 * through the current scene's factory or by destroying it. playAutomatically is copied into a
 * one-shot flag on enable and on Start, so Play runs on the next Update.
 */
using System;
using UnityEngine;

// エフェクトの基底クラス
public class EffectController : MonoBehaviour
{
  // 汎用エフェクトプレハブロード
  public static GameObject GetOneTimeEffect(string pfbName)
  {
    // The prefab is looked up by name under Prefabs/OneTimeEffect/ in a Resources folder, and each
    // call returns a new instance that the caller then owns.
    GameObject pfb = Resources.Load("Prefabs/OneTimeEffect/"+pfbName) as GameObject;
    return GameObject.Instantiate(pfb);
  }

  public bool playAutomatically; // 自動再生
  public bool autoRemove = true; // 自動破棄  
  public bool useFactory = true; // 破棄するときにFactoryを使う

  // ======================================
  // 変数定義
  // ======================================
  private int id;
  private int type;
  public int Id { get{ return id; } set { id = value;} }
  public int Type { get { return type;} set { type = value; } }
  protected virtual void Awake()
  {
    // GetComponentsInChildren without arguments includes this object and only its active children,
    // so parts added or activated later are never tracked.
    particles = GetComponentsInChildren<ParticleSystem>();
    animControllers = GetComponentsInChildren<AnimationController>();
    animSprites = GetComponentsInChildren<tk2dSpriteAnimator>();
  }
  
  /// <summary>
  /// Starts true so that Update's auto-remove check does nothing until Play has run at least once.
  /// </summary>
  private bool isStoped = true;
  /// <summary>
  /// True as soon as any particle system (children included) still has live particles or any sprite
  /// animator or animation controller is playing; false when all three lists are empty.
  /// </summary>
  public bool IsAlive
  {
    get
    {
      if (particles != null)
      {
        for (int i = 0; i < particles.Length; i++)
        {
          var p = particles[i];
          if (p.IsAlive(true)) return true;
        }
      }
  
      if (animSprites != null)
      {
        for (int i = 0; i < animSprites.Length; i++)
        {
          var s = animSprites[i];
          if (s.Playing) return true;
        }
      }
  
      if (animControllers != null)
      {
        for (int c = 0; c < animControllers.Length; c++)
        {
          var a = animControllers[c];
          if (a.Playing) return true;
        }
      }
      return false;
    }
  }
  
  /// <summary>
  /// Only stops particle systems that are playing; the flags and the removal state are left as they
  /// are.
  /// </summary>
  public virtual void Dispose()
  {
    // 再生してたら終了させる
    if (particles != null)
    {
      for(int i = 0; i < particles.Length; i++)
      {
        var p = particles[i];
        if (p.isPlaying)
        {
          p.Stop(true);
        }
      }
    }
  }
  

  private void OnEnable()
  {
    // Re-arms auto play each time the object is enabled, so a reused effect plays again.
    autoPlay = playAutomatically;
  }
  
  private bool autoPlay;
  private bool isRemove;

  // Use this for initialization
  protected virtual void Start () 
  {
    autoPlay = playAutomatically;
  }
  
  

  // Update
  protected virtual void Update ()
  {
    // The flag is cleared after a single Play, so auto play happens once per enable.
    if(autoPlay) { Play(); autoPlay = false;}
    if (autoRemove)
    { 
      // After Stop sets isStoped, this check keeps Stop from being called again every frame.
      if(isStoped) return;
      // Here a particle system counts only while it is emitting (isPlaying), whereas LateUpdate
      // waits on IsAlive. Stop therefore fires when emission ends, and removal waits until the
      // remaining particles have faded.
      bool isPlaying = false;
      // 再生中か調べる
      if (particles != null)
      {
        for(int i = 0; i < particles.Length; i++)
        {
          var p = particles[i];
          if (p.isPlaying)
          {
            isPlaying = true;
          }
        }
      }

      // 再生中か調べる
      if(animControllers != null)
      {
        for (int c = 0; c < animControllers.Length; c++)
        {
          var a = animControllers[c];
          if (a.Playing)
          {
            isPlaying = true;
          }
        }
      }

      // 再生中か調べる
      if (animSprites != null)
      {
        for(int i = 0; i < animSprites.Length; i++)
        {
          var s = animSprites[i];
          if (s.Playing)
          {
            isPlaying = true;
          }
        }
      }
      
      if (isPlaying == false)
      {
        // Because this branch runs only when autoRemove is on, Stop always raises the removal flag
        // from here.
        Stop();
      }
      
    }
  }

  // 破棄だけフォローしてあげる
  void LateUpdate()
  {
    // Only particle systems decide removal; sprite animators and animation controllers are not
    // checked in this step.
    if (isRemove)
    {
      bool isAlive = false;
      // パーティクルが再生終了したら破棄
      if (particles != null)
      {
        for(int i = 0; i < particles.Length; i++)
        {
          var p = particles[i];
          if (p.IsAlive(true))
          {
            isAlive = true;
            break;
          }
        }
      }
      if(isAlive == false)
      {
        // Remove clears isRemove first, so removal is requested only once.
        Remove();
      }
    }
  }

  // 再生
  public virtual void Play()
  {
    // Components on an inactive object do not play or update, so the object is activated before
    // anything starts.
    if(gameObject.activeSelf == false)
    {
      gameObject.SetActive(true);
    }
    // 再生
    if (particles != null)
    {
      for (int i = 0; i < particles.Length; i++)
      {
        var p = particles[i];
        // Only idle systems are started, so calling Play again does not restart parts that are
        // already running.
        if (p.isPlaying == false)
        {
          p.Play(true);
        }
      }
    }


    // 再生
    if(animControllers != null)
    {
      for (int c = 0; c < animControllers.Length; c++)
      {
        var a = animControllers[c];
        if (a.Playing == false)
        {
          a.Play(null, null);
        }
      }
    }

    if (animSprites != null)
    {
      for (int i = 0; i < animSprites.Length; i++)
      {
        var s = animSprites[i];
        if (s.Playing == false) // 再生してなかったら
        {
          s.Play(); // 再生
        }
      }
    }

    // SEの再生
    if(SE!=null)
    {
      // The sound is scheduled through Invoke by method name, with a delay of SePlayDelayTime
      // seconds.
      Invoke("PlaySE",SePlayDelayTime);
    }

    // This lets Update begin polling for the end of playback.
    isStoped = false;
  }
  
  [SerializeField] protected AudioClip SE;
  [SerializeField] float SePlayDelayTime;
  
  protected virtual void PlaySE()
  {
    SoundManager.Instance.PlayOneShot(SE);
  }

  // 終了
  public virtual void Stop()
  {
    // Set first so that Update stops polling from this frame on.
    isStoped = true;
    if (particles != null)
    {
      for(int i = 0; i < particles.Length; i++)
      {
        var p = particles[i];
        if (p.isPlaying)
        {
          p.Stop(true);
        }
      }
    }

    if (animSprites != null)
    {
      for(int i = 0; i < animSprites.Length; i++)
      {
        var s = animSprites[i];
        if (s.Playing)
        {
          s.Stop();
        }
      }
    }
    
    // Destruction is deferred to LateUpdate, which waits for the particles to die.
    if (autoRemove)
    {
      isRemove = true;
    }
  }

  // 破棄
  public virtual void Remove()
  {
    isRemove = false;
    // The factory is chosen by the current scene; in any scene other than Game or Menu this call
    // leaves the object in place.
    if (useFactory)
    {
      switch (SceneManager.Instance.Scene)
      {
      case SceneName.Game:
        GameFactory.Instance.DestroyEffect(gameObject);
        break;
      case SceneName.Menu:
        MenuFactory.Instance.DestroyEffect(gameObject);
        break;
      }
    }
    else
    {
      GameObject.Destroy(gameObject);
    }
  }


  private ParticleSystem[] particles; // エフェクトのパーティクルリスト
  private tk2dSpriteAnimator[] animSprites; // アニメートするスプライトリスト
  private AnimationController[] animControllers; // アニメーションリスト
}
