/*
 * Highlights the grid cell under the pointer and records it as the move target in MoveCell's
 * static fields.
 */
using UnityEngine;

public class CellTerrain : MonoBehaviour
{
    public Manager manager;
    public GameObject[] objCell;
    public int vertical;
    public int horizontal;

    private MeshRenderer meshRenderer;

    private Texture2D tex2D;
    private Material material;
    
    void Start()
    {
        this.meshRenderer = this.GetComponent<MeshRenderer>();
        this.meshRenderer.material = manager.resident.materialCellOff;
    }

    void Update()
    {
        
    }
    
    public void PointerEnter()
    {
		// A repeated enter on the current target does nothing. Otherwise the cells in objCell are
		// set to the off material before this one is set on, so this cell ends lit.
		if(MoveCell.targetVertical == vertical && MoveCell.targetHorizontal == horizontal) return;
		MoveCell.targetVertical = vertical;
		MoveCell.targetHorizontal = horizontal;
		
    	for (int i = 0; i < objCell.Length; i++)
    	{
    		if(objCell[i] != this)
    		{
    			objCell[i].GetComponent<CellTerrain>().PointerExit();
    		}
    	}
    	this.meshRenderer.material = manager.resident.materialCellOn;
    }
    
    public void PointerExit()
    {
        this.meshRenderer.material = manager.resident.materialCellOff;
    }
    
}
