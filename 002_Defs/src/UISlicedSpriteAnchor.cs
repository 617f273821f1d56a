/*
 * Opens and closes a bubble-like frame by animating a sliced sprite's height by 45 up or down over
 * 0.1 seconds in a coroutine. Update watches that sprite's size every frame and carries followers
 * along: anchored objects move right by the width change and down by the height change, and
 * anchored sliced sprites grow by the same amount. The open and changing flags keep Open or Close
 * from starting while one runs or when the state is already reached. If the object is disabled
 * mid-animation, OnDisable stops the coroutine and runs the stored finisher so the size and flags
 * end as if it had completed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 
// 吹き出しコントローラ
// 吹き出しアンカー
//


public class UISlicedSpriteAnchor : MonoBehaviour
{
    // 展開した時にリサイズする角丸の四角
    public GameObject slicedSpriteObj;
    private tk2dSlicedSprite slicedSprite;

    // 展開した時に追従して動くUIたち
    public GameObject[] anchoredObjs; // 主にテキスト
    public GameObject[] anchoredSlicedSpriteObjs; // 尻尾パーツ

    private tk2dSlicedSprite[] anchoredSlicedSprites;

    private bool open = false;
    private bool changing = false;
    public bool IsOpen { get{return open;} set { open = value; } }
    public bool IsChanging { get { return changing; } }
    
    private Vector2 prevSize = Vector2.zero;
    
    // Completes the running animation at once when it cannot go on
    private Action finishChange;
    
    void OnDisable()
    {
        if(!changing || finishChange == null)
        {
            return;
        }
        StopAllCoroutines();
        // Cleared before the call so the finisher can run only once.
        var finish = finishChange;
        finishChange = null;
        finish();
    }
    
    void Awake()
    {
        anchoredSlicedSprites = new tk2dSlicedSprite[anchoredSlicedSpriteObjs.Length];
        for(int i = 0; i < anchoredSlicedSprites.Length; ++i)
        {
            anchoredSlicedSprites[i] = anchoredSlicedSpriteObjs[i].GetComponent<tk2dSlicedSprite>();
        }
    }
    
    void Start()
    {
        if(slicedSpriteObj == null)
        {
            slicedSprite = GetComponentInChildren<tk2dSlicedSprite>();
        }
        else
        {
            slicedSprite = slicedSpriteObj.GetComponent<tk2dSlicedSprite>();
        }
        
        if(slicedSprite == null)
        {
            return;
        }
        
        // Starting from the current size keeps the first Update from reading the initial size as a
        // resize.
        prevSize = slicedSprite.dimensions;
    }
    
    void Update()
    {
        if(slicedSprite == null)
        {
            return;
        }
        
        var size = slicedSprite.dimensions;
        
        if(size == prevSize)
        {
            return;
        }
        
        var amountResize = size - prevSize;
        
        foreach(var anchoredObj in anchoredObjs)
        {
            // Height growth moves followers down: with a 45 increase they drop by 45.
            anchoredObj.transform.localPosition += new Vector3(amountResize.x, -amountResize.y, 0f);
        }
        
        foreach(var anchoredSprite in anchoredSlicedSprites)
        {
            anchoredSprite.dimensions += amountResize;
        }
        
        prevSize = size;
    }
    
    // 吹き出しを開く
    public void Open(Action whenEnd)
    {
        if(open)return;// すでに開いていたらアニメーションは再生しない
        if(changing)return; // アニメーションが終わっていなかったらアニメーションは再生しない
        
        changing = true;
        StartCoroutine(StretchProduction(0.1f, new Vector2(0f, 45f), () =>
                           {
                               open = true;
                               changing = false;
                               if(whenEnd != null)
                               {
                                   whenEnd();
                               }
                           }));
    }
    
    // 吹き出しを閉じる
    public void Close()
    {
        if(!open)return;
        if(changing)return;
        
        changing = true;
        StartCoroutine(StretchProduction(0.1f, new Vector2(0f, -45f), () =>
                           {
                               open = false;
                               changing = false;
                           }));
    }
    
    private IEnumerator StretchProduction(float productionTime, Vector2 extendSize, Action whenEnd)
    {
        // The end size is this start size plus extendSize, both after the loop and in
        // finishChange.
        var orisinalSize = slicedSprite.dimensions;
        finishChange = () =>
        {
            slicedSprite.dimensions = orisinalSize + extendSize;
            if(whenEnd != null)
            {
                whenEnd();
            }
        };

        for(float time = 0f; time < productionTime; time += Time.deltaTime)
        {
            var addSize = extendSize * (time / productionTime);
            // Steps are truncated to even integers: 45 x 0.5 = 22.5 gives 22, and 45 x 0.7 = 31.5
            // gives 30; the exact 45 is set after the loop.
            addSize.x = (int)addSize.x / 2 * 2;
            addSize.y = (int)addSize.y / 2 * 2;
            slicedSprite.dimensions = orisinalSize + addSize;
            yield return null;
        }
        // Cleared so that OnDisable after a normal finish does nothing.
        finishChange = null;
        slicedSprite.dimensions = orisinalSize + extendSize;
        
        if(whenEnd != null)
        {
            whenEnd();
        }
    }
}
