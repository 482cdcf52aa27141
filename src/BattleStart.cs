/*
 * Plays the battle-start effect with its sound and shows a wave label on the manager's UI canvas,
 * then removes both once the effect is gone.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleStart : MonoBehaviour
{
    public Manager manager;
    
    public int wave = 0;
    
    private GameObject startBattleLabel;
	
	private BaseLoadEffect baseLoadEffect;
    
    void Start()
    {
	    this.baseLoadEffect = gameObject.AddComponent<AssetEffect>();
        this.baseLoadEffect.prefabName = "SPFXlc_battlestart.prefab";
        this.baseLoadEffect.position = new Vector3(0, 5, 0);
        this.baseLoadEffect.scale = new Vector3(2, 2, 2);
        
	    this.baseLoadEffect.seName = "031_se_quest_start";
        this.baseLoadEffect.Play();
        
        this.startBattleLabel = Instantiate(Resources.Load("Prefab/BattleUI/BattleStartLabel"), Vector3.zero, Quaternion.identity) as GameObject;
        this.startBattleLabel.transform.SetParent(manager.uiCanvas2.transform, false);
        
        Image battle_wave = this.startBattleLabel.transform.FindChild("currentWave").gameObject.GetComponent<Image>();
        // Sprite names are one-based while wave is zero-based: wave 0 loads wave_1.
        battle_wave.sprite = Resources.Load("Battles/wave_" + (wave + 1), typeof(Sprite)) as Sprite;
    }

    void Update()
    {
    	// The effect component compares equal to null once Unity has destroyed it, and only then
    	// are the label and this component torn down.
    	if(this.baseLoadEffect == null) Term();
    }
    
    private void Term()
    {
    	Destroy(this.startBattleLabel);
        Destroy(this);
    }
}
