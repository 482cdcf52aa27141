/*
 * Shows the Tuto2_12 tutorial window after a short delay and removes it on the next mouse or touch
 * release. Start fills a table of delegates indexed by Scene2_12State, and Update calls the entry
 * for the current state each frame. DamageViewWait counts up past 0.3 seconds, spawns the window
 * under manager.uiCanvas2 and switches to TapWait. TapWait calls Term, which destroys the window
 * and then this component.
 */
using System;
using UnityEngine;

public class BattleTutorialScene2_12 : MonoBehaviour
{
    public enum Scene2_12State
    {
        DamageViewWait,
        TapWait,
        MaxLength,
    }

    public delegate void taskFunction();
    public struct funcArray
    {
        public taskFunction funcTable;
    };

    public PlayableBattle manager = null;

    private GameObject objWindow = null;
    private float timer = 0.0f;

    private funcArray[] taskTable;
    Scene2_12State scene2_12State;


    // Use this for initialization
    void Start()
    {
        taskTable = new funcArray[(int)Scene2_12State.MaxLength];
        taskTable[(int)Scene2_12State.DamageViewWait].funcTable = DamageViewWait;
        taskTable[(int)Scene2_12State.TapWait].funcTable = TapWait;
    }

    // Update is called once per frame
    void Update()
    {
        // scene2_12State starts at its default value, DamageViewWait, so the table must be filled
        // in Start before the first Update.
        taskTable[(int)scene2_12State].funcTable();
    }

    void DamageViewWait()
    {
        timer += Time.deltaTime;
        if (0.3f < timer)
        {
            GameObject prefab = manager.ResourceLoad("prefab/BattleUI/Tuto2_12");
            objWindow = UnityEngine.Object.Instantiate(prefab);
            objWindow.transform.SetParent(manager.uiCanvas2.transform, false);
            scene2_12State = Scene2_12State.TapWait;
        }
    }

    void TapWait()
    {
        if (Input.GetMouseButtonUp(0))
        {
            Term();
        }
    }

    void Term()
    {
        Destroy(objWindow);
        Destroy(this);
    }
}
