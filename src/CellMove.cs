/*
 * Moves one player character to the cell given by vertical and horizontal, swapping with any other
 * player standing there. A delegate steps from CellMoveInit, which waits for a free turn, to
 * CellMoveLoop, which waits one second before Term commits the new grid coordinates. isCellMove
 * marks both characters as moving for that time.
 */
using UnityEngine;

public class CellMove : MonoBehaviour
{
    public Manager manager;
    public SpineChara spineChara;
    public int vertical;
    public int horizontal;
    
    private delegate void CellMoveFunc();
    
    private SpineChara crossChara;
    public float timer;
    private CellMoveFunc cellMoveFunc;
    
    void Start()
    {
        this.spineChara.isCellMove = true;
    	this.cellMoveFunc = CellMoveInit;
    }

    void Update()
    {
    	cellMoveFunc();
    }
    
    private void CellMoveInit()
    {
    	// Retried every frame until no attack, skill or resurrection is running and no one holds
    	// someoneAction, which this move then claims.
    	if(manager.isAttackPlay()) return;
    	if(manager.isSkillPlay()) return;
    	
        if(manager.isResurrection()) return;
    	if(manager.someoneAction) return;
    	manager.someoneAction = true;

    	for (int i = 0; i < manager.playerSpine.Length; i++)
    	{
    		// There is no break, so if several players share the target cell, crossChara ends as
    		// the last one found.
    		if(manager.playerSpine[i] != this.spineChara && manager.playerSpine[i].vertical == this.vertical && manager.playerSpine[i].horizontal == this.horizontal)
    		{
    			crossChara = manager.playerSpine[i];
    			
    			// A paralysed occupant cancels the whole move.
    			if(crossChara.isParalysis)
    			{
    				spineChara.isCellMove = false;
    				Destroy(this);
    				return;
    			}
    			
    			// The occupant walks to the mover's current cell, and cells whose vertical is not
    			// 1 are shifted by 1 on z.
    			Vector3 targetPos = new Vector3(FormationBase.x_pos[spineChara.vertical], 0, FormationBase.z_pos[spineChara.horizontal]);
				if(spineChara.vertical != 1) targetPos.z += 1;
    			MoveControll moveCross = crossChara.GetComponent<MoveControll>();
    			moveCross.setMove(crossChara.transform.position, targetPos, 1.2f, true, 0.2f, false);
    			crossChara.isCellMove = true;
    		}
    	}

		Vector3 targetPos2 = new Vector3(FormationBase.x_pos[vertical], 0, FormationBase.z_pos[horizontal]);
		if(vertical != 1) targetPos2.z += 1;
    	MoveControll move = spineChara.GetComponent<MoveControll>();
    	move.setMove(spineChara.transform.position, targetPos2, 1.2f, true, 0f, false);
    	
    	cellMoveFunc = CellMoveLoop;
    }
    
    private void CellMoveLoop()
    {
    	timer += Time.deltaTime;
    	if(timer > 1.0f)
    	{
    		Term();
    	}
    }
    
    private void Term()
    {
        if(crossChara)
        {
            // The occupant takes the mover's old coordinates before those are overwritten. For
            // example, a mover at (0,2) targeting (1,1) held by B leaves B at (0,2) and the mover
            // at (1,1).
            crossChara.vertical = spineChara.vertical;
            crossChara.horizontal = spineChara.horizontal;
            
            crossChara.isCellMove = false;
            crossChara.SetBasePosition();
        }
        
        spineChara.vertical = vertical;
    	spineChara.horizontal = horizontal;
        
        spineChara.isCellMove = false;
    	spineChara.SetBasePosition();
    	Destroy(this);
    }
    
    private bool isExistence()
    {
    	for (int i = 0; i < manager.playerSpine.Length; i++)
    	{
    		if(manager.playerSpine[i] != this.spineChara && manager.playerSpine[i].vertical == this.vertical && manager.playerSpine[i].horizontal == this.horizontal)
    		{
    			return true;
    		}
    	}
    	return false;
    }
}
