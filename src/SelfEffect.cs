/*
 * Wraps an SPFX effect loaded from an asset bundle so a caller can place it and fire it once per
 * Play call. Start builds the BaseLoadEffect state table and starts the bundle load. The load
 * callback instantiates the prefab at the origin and sets isLoad when SPFX reports loading
 * finished. Play moves the instance and enters PlayWait, which fires the effect after the delay
 * and then parks in Nothing until Play is called again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SPFX;

public class SelfEffect : BaseLoadEffect
{
    public Manager manager;
    public long skillId;
    public float offsetY;
    private float timer = 0.0f;
    void Start()
    {
        if (Manager.isNoSpark) {
            Destroy(this);
            return;
        }

        taskTable = new funcArray[(int)AssetEffectState.MaxLength];

        taskTable[(int)AssetEffectState.LoadWait].funcTable = LoadWait;
        taskTable[(int)AssetEffectState.PlayWait].funcTable = PlayWait;
        taskTable[(int)AssetEffectState.PlayLoop].funcTable = PlayLoop;
        taskTable[(int)AssetEffectState.Nothing].funcTable = Nothing;

        // The bundle name is prefabName with .prefab appended. Play dereferences objEff, which
        // stays null until the callback runs; IsLoad returning true means the instance already
        // exists.
        StartCoroutine(effectLoadCoroutine(string.Format("{0}.prefab", prefabName)));
    }

    void Update()
    {
        taskTable[(int)assetEffectState].funcTable();
    }

    public bool IsLoad()
    {
        if (!isLoad)
            return false;
        
        return true;
    }

    public void PlayWait()
    {
        timer += Time.deltaTime;
        // The comparison is strict. With delayTime 0.1 and 0.04-second frames, the timer reads
        // 0.04, 0.08, 0.12, so the effect fires on the third frame. The timer is reset so the next
        // Play counts from zero.
        if (timer > delayTime)
        {
            if (seName != null)
            {
                SoundManager.GetInstance().PlaySE(seName, true);
            }
            spfxEff.Play();
            timer = 0.0f;
            //再生しない
            assetEffectState = AssetEffectState.Nothing;
        }
    }

    public void Play(Vector3 vec, float delay = 0.0f)
    {


        delayTime = delay;
                
        // vec is a struct copy, so adding the offset leaves the caller's vector unchanged.
        vec.y += offsetY;
        
        objEff.transform.position = vec;
        assetEffectState = AssetEffectState.PlayWait;

       
    }

    private IEnumerator effectLoadCoroutine(string fileName)
    {
        yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(fileName, typeof(GameObject)
            , true, (asset_name, asset) =>
            {
                if (asset == null)
                {
                    Debug.LogError(string.Format("ASSET:{0}が見つかりません", fileName), gameObject);

                    Manager.assetErrorMessage = string.Format("ASSET:{0}が見つかりません", fileName);
                    Destroy(this);
                    return;
                }
                // The instance starts at the origin and only gets its real position when Play is
                // called.
                objEff = (GameObject)GameObject.Instantiate(asset as GameObject, Vector3.zero, Quaternion.identity);
                objEff.transform.SetScale(scale.x, scale.y, scale.z);
                objEff.transform.localRotation = Quaternion.Euler(rotate);
                spfxEff = objEff.GetComponent<SPFXInstance>();
                spfxEff.IsAutoRun = false;
                spfxEff.IsLoop = loop;
                
                
                spfxEff.LoadedEvent = delegate (object spfxObj)
                {
                    isLoad = true;
                };
                spfxEff.StoppedEvent = delegate (object spfxObj)
                {
                };


            });
    }

    /// <summary>
    /// Resources-based alternative to the bundle coroutine. Unlike the coroutine, it also applies
    /// the UI draw layer when gui is set.
    /// </summary>
    private void EffectLoad(string fileName)
    {

        UnityEngine.Object obj = Resources.Load(fileName);
        if (obj == null)
        {
            Debug.LogError(string.Format("{0}がみつかりません", fileName));
            Debug.Break();
        }
        objEff = (GameObject)GameObject.Instantiate(obj, Vector3.zero, Quaternion.identity);
        objEff.transform.SetScale(scale.x, scale.y, scale.z);
        objEff.transform.localRotation = Quaternion.Euler(rotate);
        spfxEff = objEff.GetComponent<SPFXInstance>();
        spfxEff.IsAutoRun = false;
        spfxEff.IsLoop = loop;
        if (gui)
            spfxEff.DrawLayer = eDrawLayer.DrawLayer_UI;
        spfxEff.LoadedEvent = delegate(object spfxObj)
        {
            isLoad = true;
        };
        spfxEff.StoppedEvent = delegate(object spfxObj)
        {
        };
    }
}
