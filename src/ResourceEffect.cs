/*
 * Plays an SPFX effect loaded synchronously from Resources, driven each frame by the state table
 * inherited from BaseLoadEffect. Start builds the table and loads the prefab. The effect's loaded
 * event moves the state to PlayWait, and PlayWait starts playback once playFlg is set and the
 * delay has run out. The stopped event then calls Term.
 */
using System;
using UnityEngine;
using SPFX;

public class ResourceEffect : BaseLoadEffect {
    void Start() {
        // When Manager.isNoSpark is set, the component removes itself before any table or instance
        // is created.
        if (Manager.isNoSpark) {
            Destroy(this);
            return;
        }
        taskTable = new funcArray[(int)AssetEffectState.MaxLength];

        taskTable[(int)AssetEffectState.LoadWait].funcTable = LoadWait;
        taskTable[(int)AssetEffectState.PlayWait].funcTable = PlayWait;
        taskTable[(int)AssetEffectState.PlayLoop].funcTable = PlayLoop;
        taskTable[(int)AssetEffectState.Nothing].funcTable = Nothing;

        EffectLoad(prefabName);
        assetEffectState = AssetEffectState.LoadWait;
    }

    void EffectLoad(string fileName) {
        // The effect spawns at position unless spineChara is set. In that case it uses that
        // object's position raised by y_padding.
        Vector3 vec = this.position;
        if (spineChara != null) {
            vec = spineChara.transform.position;
            vec.y += y_padding;
        }
        UnityEngine.Object obj = Resources.Load(fileName);
        if (obj == null) {
            Debug.LogError(string.Format("{0}がみつかりません", fileName));
            Debug.Break();
        }
        objEff = (GameObject)GameObject.Instantiate(obj, vec, Quaternion.identity);
        objEff.transform.SetScale(scale.x, scale.y, scale.z);
        objEff.transform.localRotation = Quaternion.Euler(rotate);
        spfxEff = objEff.GetComponent<SPFXInstance>();
        spfxEff.IsAutoRun = false;
        spfxEff.IsLoop = loop;
        if (gui)
            spfxEff.DrawLayer = eDrawLayer.DrawLayer_UI;
        spfxEff.LoadedEvent = delegate(object spfxObj) {
            isLoad = true;
            assetEffectState = AssetEffectState.PlayWait;
        };
        spfxEff.StoppedEvent = delegate(object spfxObj) {
            Term();
        };
    }

    // Update is called once per frame
    void Update() {
        // The state function runs before the delay is reduced. With delayTime 0.05 and
        // 0.033-second frames, PlayWait sees 0.05, then 0.017, then 0 after the clamp, and plays
        // on the third frame.
        taskTable[(int)assetEffectState].funcTable();
        if (playFlg) {
            delayTime -= Time.deltaTime;
            if (delayTime <= 0.0f) {
                delayTime = 0.0f;
            }
        }
    }

    void PlayWait() {
        if (playFlg) {
            if (delayTime <= 0.0f) {
                if (seName != null) {
                    SoundManager.GetInstance().PlaySE(seName, true);
                }
                spfxEff.Play();
                assetEffectState = AssetEffectState.PlayLoop;
            }
        }
    }
}
