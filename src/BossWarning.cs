/*
 * Shows the boss warning effect on the manager's object with a ducking jingle, fading the BGM out
 * first unless isBgmThrough is set.
 */
using UnityEngine;

public class BossWarning : MonoBehaviour
{
    public Manager manager;
    public bool isBgmThrough = false;
	
	private BaseLoadEffect baseLoadEffect;
	private float timer = 0f;
    
    void Start()
    {
	    if(!this.isBgmThrough)
		{
			SoundManager.GetInstance().StopBGM(1f);
		}
		
    	this.baseLoadEffect = manager.gameObject.AddComponent<AssetEffect>();
    	this.baseLoadEffect.prefabName = "SPFXlc_warning.prefab";
    	
	    SoundManager.GetInstance().PlaySeDucking("032_jingle_boss_appear", true);
	    
    	this.baseLoadEffect.gui = true;
    	this.baseLoadEffect.Play();
    }

    void Update()
    {
    	this.timer += Time.deltaTime;
    	// Ends after five seconds even if the effect is still alive, or earlier once it is gone.
    	if(this.timer > 5.0f)
		{
			Term();
			return;
		}
		
    	if(this.baseLoadEffect != null)
		{
			return;
		}
		
		Term();
    }
    
    private void Term()
    {
        Destroy(this);
    }
}
