/*
 * Builds two mirrored 3×3 grids of highlight tiles, the first nine slots for the player formation
 * and the last nine for the enemy. Each grid position whose effective value is above zero gets a
 * cell plane with a material and a tinted glow point. Start fills two parallel 18-slot arrays and
 * leaves unused positions null, so every later pass checks for null first. Update compares each
 * side's isActive flag with the previous frame. While a side is active its tiles pulse in scale
 * and its glow points pulse in alpha; when it goes inactive, the alpha is zeroed and the base
 * scales are restored.
 */
using UnityEngine;

public class DrawTerrainCellExtend : MonoBehaviour
{
	/** マネージャー */
	public	Manager		manager;	/** マネージャ */

	/** フォーメーションクラス */
	public	FormationBase	formationBasePlayer;
	public	FormationBase	formationBaseEnemy;
	/// <summary>
	/// Last seen isActive state for each side; Update compares it with the live flag to find when a
	/// formation starts and ends.
	/// </summary>
	private	bool		isFormationPlayer;
	private bool		isFormationEnemy;

	/// <summary>
	/// Cell planes, indexed 0-8 for the player and 9-17 for the enemy; a slot stays null where no
	/// cell was created.
	/// </summary>
	private GameObject[]		objCell;
	private MeshRenderer[]	meshRenderer;

	/// <summary>
	/// Glow points use the same indexing and are created under the same effective check, so
	/// objPoint[i] is set exactly when objCell[i] is; Update relies on this when it null-checks
	/// only objCell.
	/// </summary>
	private GameObject[]		objPoint;
	private MeshRenderer[]	meshRenderer2;

	/// <summary>
	/// Phase accumulators for each side are never reset, so a new formation resumes its pulse from
	/// the phase where the last one stopped.
	/// </summary>
	private float alphaTimerPlayer;
	private float alphaPlayer;

	private float alphaTimerEnemy;
	private float alphaEnemy;

	private float scaleTimePlayer;
	private float scalePlayer;

	private float scaleTimeEnemy;
	private float scaleEnemy;

	/// <summary>
	/// 最初の一回
	/// </summary>
	void Start()
	{
		// The four tables are read together by slot; for example, slot 4 maps to row 1, column 1
		// at x -4.25, z 4, and the enemy slots mirror the player x values on the positive side.
		float[] posx =	{
									-6.2f,-4.25f,-2.28f,
									-6.2f,-4.25f,-2.28f,
									-6.2f,-4.25f,-2.28f,

									 6.2f, 4.25f, 2.28f,
									 6.2f, 4.25f, 2.28f,
									 6.2f, 4.3f  , 2.28f,
								};

		float[] posz =	{
									10.0f,10.0f,10.0f,
										4f, 4f, 4f,
									-2f,-2f ,-2.0f,

									10.0f,10.0f,10.0f,
										4f,  4f, 4.0f,
									-2f , -2f, -2.0f,
								};

		int[] col = 	{
									 2,1,0,
									 2,1,0,
									 2,1,0,
									 2,1,0,
									 2,1,0,
									 2,1,0,
								};

		int[] row = 	{
									2,2,2,
									1,1,1,
									0,0,0,

									2,2,2,
									1,1,1,
									0,0,0,
								};


		objCell		= new GameObject[18];
		meshRenderer	= new MeshRenderer[18];

		for(int i = 0; i < objCell.Length; i++)
		{
			// Slots 0-8 read the player formation and 9-17 the enemy one; a missing formation
			// leaves its nine slots empty.
			FormationBase formationBase = (i < 9 ) ? formationBasePlayer : formationBaseEnemy;

			if(formationBase != null )
			{
				// 1 セルを作ろう
				if(formationBase.effective[row[i],col[i]] > 0 )
				{
					objCell[i]		= (GameObject)(GameObject.Instantiate(manager.resident.planeCell2));
					objCell[i].transform.SetPos(posx[i],-0.7f,posz[i]);
					objCell[i].name = "TerrainCellExtend";
					meshRenderer[i]	= objCell[i].GetComponent<MeshRenderer>();
				}

				// 2 素材
				switch(formationBase.effective[row[i],col[i]])
				{
				case FormationBase.Effective.ATK1:
				case FormationBase.Effective.ATK2:
					if (i < 9)
					{
						meshRenderer[i].material = manager.resident.materialCellAtk;
					}
					else
					{
						meshRenderer[i].material = manager.resident.materialCellAtk2;
					}
					break;
				case FormationBase.Effective.DEF1:
				case FormationBase.Effective.DEF2:
					if (i < 9)
					{
						meshRenderer[i].material = manager.resident.materialCellDef;
					}
					else
					{
						meshRenderer[i].material = manager.resident.materialCellDef2;
					}
					break;
				case FormationBase.Effective.AGI1:
				case FormationBase.Effective.AGI2:
					if (i < 9)
					{
						meshRenderer[i].material = manager.resident.materialCellAgi;
					}
					else
					{
						meshRenderer[i].material = manager.resident.materialCellAgi2;
					}
					break;
				case FormationBase.Effective.INT1:
				case FormationBase.Effective.INT2:
					if (i < 9)
					{
						meshRenderer[i].material = manager.resident.materialCellInt;
					}
					else
					{
						meshRenderer[i].material = manager.resident.materialCellInt2;
					}
					break;
				default:
					break;
				}
			}
		}



		objPoint	= new GameObject[18];
		meshRenderer2	= new MeshRenderer[18];

		for(int j = 0; j < objPoint.Length; j++)
		{
			FormationBase formationBase = (j < 9 ) ? formationBasePlayer : formationBaseEnemy;

			if(formationBase != null )
			{
				// 1 セルを作ろう
				if(formationBase.effective[row[j],col[j]] > 0 )
				{
					objPoint[j]		= (GameObject)(GameObject.Instantiate(manager.resident.pointLightEffect));
					objPoint[j].transform.SetPos(posx[j],-0.98f,posz[j]);
					objPoint[j].transform.SetScale(3f,3.5f,3.8f);
					// The camera rotation is copied once at creation, so the point keeps facing
					// the camera only as the camera was here.
					objPoint[j].transform.localRotation = Camera.main.transform.localRotation;

					objPoint[j].name = "TerrainPoint";
					meshRenderer2[j]	= objPoint[j].GetComponent<MeshRenderer>();

					// The tint starts from the prefab's _TintColor with RGB set to a common grey,
					// and the effect type then raises channels; for example, ATK gives (1, 0.58,
					// 0.58) and INT gives (0.78, 0.58, 0.78).
					Color color = meshRenderer2[j].material.GetColor("_TintColor");
					color.r = 0.58f;
					color.g = 0.58f;
					color.b = 0.58f;

					// 2 色
					switch(formationBase.effective[row[j],col[j]])
					{
					case FormationBase.Effective.ATK1:
					case FormationBase.Effective.ATK2:
						color.r = 1f;
						break;
					case FormationBase.Effective.DEF1:
					case FormationBase.Effective.DEF2:
						color.g = 1f;
						break;
					case FormationBase.Effective.AGI1:
					case FormationBase.Effective.AGI2:
						color.b = 1f;
						break;
					case FormationBase.Effective.INT1:
					case FormationBase.Effective.INT2:
						color.r = 0.78f;
						color.b = 0.78f;
						break;
					default:
						break;
					}

					color.a = 1f;

					meshRenderer2[j].material.SetColor("_TintColor",color);
				}
			}
		}

	}


	/// <summary>
	/// Destroys the cells and points made in Start and then this component; Start must have run
	/// first, because both arrays are read.
	/// </summary>
	public void Term()
	{
		for(int i = 0; i < objCell.Length; i++)
		{
			Destroy(objCell[i]);
		}

		for(int j = 0; j < objPoint.Length; j++)
		{
			if(objPoint[j] != null )
			{
				Destroy(objPoint[j]);
			}
		}

		Destroy(this);
	}

	/// <summary>
	/// 毎フレーム
	/// </summary>
	void Update()
	{
		if(formationBasePlayer != null )
		{
			// false から Trueになったように
			if(isFormationPlayer == true)
			{
				// 反対に回る
				if(formationBasePlayer.isActive == false )
				{
					// On the active-to-inactive edge, the glow points become fully transparent and
					// each cell and point goes back to the base scale that the pulse below adds
					// onto.
					isFormationPlayer = false;

					// ここで透過回りを戻す
					ExecAlphaAnimetionStop(false);

					for(int i = 0; i < 9; i++)
					{
						if(objCell[i] != null )
						{
							objCell[i].transform.localScale = new Vector3(1.7f,5,1f);
							objPoint[i].transform.localScale = new Vector3(3f,3.5f,3.8f);
						}
					}
				}
				else
				{
					// 回転中

						ExecAlphaAnimetionPlayer();

				}
			}
			else
			{
				// これから始まるよん
				if(formationBasePlayer.isActive )
				{
					// Only the flag is set on the rising edge; the scale pulse below starts in
					// this same frame, and the alpha pulse starts from the next one.
					isFormationPlayer = true;
				}
			}
		}

		if(formationBaseEnemy != null )
		{
			// false から Trueになったように
			if(isFormationEnemy == true)
			{
				// 反対に回る
				if(formationBaseEnemy.isActive == false )
				{
					isFormationEnemy = false;

					// ここで透過回りを戻す
					ExecAlphaAnimetionStop(true);

					for(int i = 9; i < 18; i++)
					{
						if(objCell[i] != null )
						{
							objCell[i].transform.localScale = new Vector3(1.7f,5,1f);
							objPoint[i].transform.localScale = new Vector3(3f,3.5f,3.8f);
						}
					}
				}
				else
				{
					// 回転中
						ExecAlphaAnimetionEnemy();
				}
			}
			else
			{
				// これから始まるよん
				if(formationBaseEnemy.isActive )
				{
					isFormationEnemy = true;
				}
			}
		}

		// コマンドフォーメーションのアニメーション

		// Playerの場合
		if(isFormationPlayer == true )
		{
			scaleTimePlayer += Time.deltaTime * 3;
			// (sin+1)/3 keeps the extra scale between 0 and 2/3; the timer advances 3 radians per
			// second, so one pulse lasts about 2.1 s, and points grow 1.2 times as much, up to
			// 0.8.
			scalePlayer = (Mathf.Sin(scaleTimePlayer) + 1) / 3;

			for(int i = 0; i < 9; i++)
			{
				if(objCell[i] != null )
				{
					objCell[i].transform.localScale = new Vector3(scalePlayer + 1.7f,scalePlayer + 5,1f);
					objPoint[i].transform.localScale = new Vector3(scalePlayer * 1.2f + 3f,scalePlayer * 1.2f + 3.5f,scalePlayer * 1.2f + 3.8f);
				}
			}
		}

		// Enemyの場合
		if(isFormationEnemy == true )
		{
			scaleTimeEnemy += Time.deltaTime * 3;
			// Same pulse as the player side, but with its own phase.
			scaleEnemy = (Mathf.Sin(scaleTimeEnemy) + 1) / 3;

			for(int i = 9; i < 18; i++)
			{
				if(objCell[i] != null )
				{
					objCell[i].transform.localScale = new Vector3(scaleEnemy + 1.7f,scaleEnemy + 5,1f);
					objPoint[i].transform.localScale = new Vector3(scaleEnemy * 1.2f + 3f,scaleEnemy * 1.2f + 3.5f,scaleEnemy * 1.2f + 3.8f);
				}
			}
		}
	}

	// 以下は透過のアニメーション

	/// <summary>
	/// アルファアニメーション
	/// </summary>
	void ExecAlphaAnimetionPlayer()
	{
		// Alpha follows (sin+1)*0.25+0.25, which ranges from 0.25 to 0.75 around 0.5; at 2 radians
		// per second, one cycle takes about 3.1 s.
		alphaTimerPlayer	+= Time.deltaTime * 2;
		alphaPlayer	= Mathf.Sin(alphaTimerPlayer);
		alphaPlayer++;	// プラス１
		alphaPlayer *= 0.25f;		// 最大値は 1/2 の 1/2
		alphaPlayer += 0.25f;		// 最低値も 1/2 の 1/2

		for(int i = 0; i < 9; i++)
		{
			if(meshRenderer2[i] != null )
			{
				Color color = meshRenderer2[i].material.GetColor("_TintColor");
				color.a = alphaPlayer;
				meshRenderer2[i].material.SetColor("_TintColor",color);
			}
		}
	}

	/// <summary>
	/// アルファアニメーション
	/// </summary>
	void ExecAlphaAnimetionEnemy()
	{
		alphaTimerEnemy	+= Time.deltaTime * 2;
		alphaEnemy	= Mathf.Sin(alphaTimerEnemy);
		alphaEnemy++;	// プラス１
		alphaEnemy *= 0.25f;		// 最大値は 1/2 の 1/2
		alphaEnemy += 0.25f;		// 最低値も 1/2 の 1/2

		for(int i = 9; i < 18; i++)
		{
			if(meshRenderer2[i] != null )
			{
				Color color = meshRenderer2[i].material.GetColor("_TintColor");
				color.a = alphaEnemy;
				meshRenderer2[i].material.SetColor("_TintColor",color);
			}
		}
	}

	/// <summary>
	/// アルファアニメーション停止して戻す
	/// </summary>
	void ExecAlphaAnimetionStop(bool isEnemy)
	{
		// top selects the slot range: 0-8 for the player and 9-17 for the enemy.
		int top = 0;
		if(isEnemy == true)
		{
			top = 9;
		}

		for(int i = top; i < (top+9); i++)
		{
			if(meshRenderer2[i] != null )
			{
				Color color = meshRenderer2[i].material.GetColor("_TintColor");
				// Alpha 0 hides the glow point but keeps its tint colour, so the next pulse only
				// has to rewrite alpha.
				color.a = 0f;
				meshRenderer2[i].material.SetColor("_TintColor",color);
			}
		}
	}
}
