/*
 * Lays out the nine formation cells of one side of the battlefield as instantiated planes, with a
 * pulsing light plane on each cell that the formation marks as effective. Start places a 3x3 grid,
 * mirrored on x for the enemy side, picks each cell's material from formationBase.effective and
 * colours the lights. Update then watches formationBase.isActive: it pulses light alpha while the
 * formation is active and zeroes it once when it turns inactive. Term destroys every created
 * object and then the component.
 */
using UnityEngine;

public class DrawTerrainCell : MonoBehaviour {

    public Manager manager;
    public bool isEnemy;
    public FormationBase formationBase;
    /// <summary>
    /// Parallel arrays of nine, indexed by grid slot: cell planes, their renderers, light planes
    /// and the light renderers.
    /// </summary>
    private GameObject[] objCell1;
    private GameObject[] objPoint;
    private MeshRenderer[] meshRenderer;
    private MeshRenderer[] meshRenderer2;
    /// <summary>
    /// The last observed formationBase.isActive value, so Update reacts only when it changes.
    /// </summary>
    private bool isFormation;
    private float alphaTimer;
    private float alpha;

    // Use this for initialization
    void Start () {
        // Slot i sits in column i % 3 and row i / 3. For example, slot 5 lands at x = -2.2 and z =
        // 2 + 2 = 4 before mirroring.
        float[] posX = new float[] {
			-6.2f,
			-4.2f,
			-2.2f,
			-6.2f,
			-4.2f,
			-2.2f,
			-6.2f,
			-4.2f,
			-2.2f,
		};

        float[] posY = new float[] {
			8f,
			8f,
			8f,
			2f,
			2f,
			2f,
			-4f,
			-4f,
			-4f,
		};

        objCell1 = new GameObject[9];
        meshRenderer = new MeshRenderer[9];
        objPoint = new GameObject[9];
        meshRenderer2 = new MeshRenderer[9];

        // The enemy side mirrors the grid across x = 0, so slot 0 sits at x = 6.2 instead of -6.2.
        int reverse = 1;
        if (isEnemy)
        {
            reverse = -1;
        }

        for (int i = 0; i < objCell1.Length; i++)
        {
            objCell1[i] = (GameObject)Instantiate(manager.resident.planeCell2);
            objCell1[i].transform.SetPos(posX[i] * reverse, -0.7f, posY[i] + 2);
            objCell1[i].name = "TerrainCell";
            meshRenderer[i] = objCell1[i].GetComponent<MeshRenderer>();
        }

        for (int i = 0; i < objPoint.Length; i++)
        {
            objPoint[i] = (GameObject)Instantiate(manager.resident.pointLightEffect);
            objPoint[i].transform.SetPos(posX[i] * reverse, -0.98f, posY[i] + 2);
            objPoint[i].transform.SetScale(3f, 3.5f, 4f);
            // Copies the main camera's rotation so that each light plane faces the same way as the
            // camera.
            objPoint[i].transform.localRotation = Camera.main.transform.localRotation;
            objPoint[i].name = "TerrainPoint";
            meshRenderer2[i] = objPoint[i].GetComponent<MeshRenderer>();
            // Lights start inactive; only slots with a positive effective value are switched on
            // later.
            objPoint[i].SetActive(false);
        }

        if (formationBase != null)
        {
            isFormation = true;
            SetTerrain(formationBase);
            // Slot i reads effective[2 - i / 3, 2 - i % 3], so slot 0 takes [2, 2] and slot 8
            // takes [0, 0]; SetTerrain uses the same mapping.
            SetPointLight(0, formationBase.effective[2, 2]);
            SetPointLight(1, formationBase.effective[2, 1]);
            SetPointLight(2, formationBase.effective[2, 0]);
            SetPointLight(3, formationBase.effective[1, 2]);
            SetPointLight(4, formationBase.effective[1, 1]);
            SetPointLight(5, formationBase.effective[1, 0]);
            SetPointLight(6, formationBase.effective[0, 2]);
            SetPointLight(7, formationBase.effective[0, 1]);
            SetPointLight(8, formationBase.effective[0, 0]);
        }
        else
        {
            // Without a formation no lights are kept; Term and the alpha loops skip the destroyed
            // entries.
            for (int i = 0; i < objPoint.Length; i++)
            {
                Destroy(objPoint[i]);
            }
        }
    }

    
	
	// Update is called once per frame
	void Update () {
        // While the formation is active, the pulse runs every frame. On the frame it turns
        // inactive, alpha drops to zero once. When it turns active again, the pulse resumes on the
        // next frame from the current alphaTimer.
        if(formationBase != null)
        {
            if (isFormation)
            {
                if (!formationBase.isActive)
                {
                    isFormation = false;
                    ExecAlphaAnimetionStop();
                }
                else
                {
                    ExecAlphaAnimetion();
                }
            }
            else
            {
                if(formationBase.isActive)
                {
                    isFormation = true;
                }
            }
        }
	}

    public void Term() {
        for (int i = 0; i < objCell1.Length; i++)
        {
            Destroy(objCell1[i]);
        }
        for (int i = 0; i < objPoint.Length; i++)
        {
            // Some light entries were already destroyed in Start or SetPointLight; Unity's null
            // comparison reports destroyed objects as null.
            if(objPoint[i] != null)
            {
                Destroy(objPoint[i]);
            }
        }

        Destroy(this);
    }

    /// <summary>
    /// Public so cell materials can be refreshed from another formation; it leaves the lights
    /// untouched.
    /// </summary>
    public void SetTerrain(FormationBase fbase) {
        if (fbase == null)
        {
            return;
        }

        SetTerrainMaterial(0, fbase.effective[2, 2]);
        SetTerrainMaterial(1, fbase.effective[2, 1]);
        SetTerrainMaterial(2, fbase.effective[2, 0]);
        SetTerrainMaterial(3, fbase.effective[1, 2]);
        SetTerrainMaterial(4, fbase.effective[1, 1]);
        SetTerrainMaterial(5, fbase.effective[1, 0]);
        SetTerrainMaterial(6, fbase.effective[0, 2]);
        SetTerrainMaterial(7, fbase.effective[0, 1]);
        SetTerrainMaterial(8, fbase.effective[0, 0]);
    }

    /// <summary>
    /// A positive value shows the light, ping-pong scales it between 3 x 3.5 x 4 and 4 x 4.5 x 5
    /// every 0.4 s, and tints it from a 0.58 grey base. Values 1-2 give full red, 3-4 full green,
    /// 5-6 full blue, and 7-8 red and blue at 0.78; values above 8 stay grey. Zero or below
    /// destroys the light.
    /// </summary>
    private void SetPointLight(int meshIndex, int effective) {
        if (effective > 0)
        {
            objPoint[meshIndex].SetActive(true);
            iTween.ScaleTo(objPoint[meshIndex], iTween.Hash("x", 4f, "y", 4.5f, "z", 5f, "time", 0.4f, "looptype", iTween.LoopType.pingPong));
            // Reading Renderer.material gives this renderer its own material instance, so each
            // light keeps a separate tint.
            Color color = meshRenderer2[meshIndex].material.GetColor("_TintColor");
            color.r = 0.58f;
            color.g = 0.58f;
            color.b = 0.58f;

            switch (effective)
            {
                case 1:
                case 2:
                    color.r = 1f;
                    break;
                case 3:
                case 4:
                    color.g = 1f;
                    break;
                case 5:
                case 6:
                    color.b = 1f;
                    break;
                case 7:
                case 8:
                    color.r = 0.78f;
                    color.b = 0.78f;
                    break;
            }
            color.a = 1f;
            meshRenderer2[meshIndex].material.SetColor("_TintColor", color);
        }
        else
        {
            if (objPoint[meshIndex] != null)
            {
                Destroy(objPoint[meshIndex]);
            }
        }
    }

    /// <summary>
    /// Values 1-2, 3-4, 5-6 and 7-8 choose materialCellAtk, materialCellDef, materialCellAgi and
    /// materialCellInt, and each also flips the plane 180 degrees on x. Any other value keeps the
    /// prefab's material and rotation.
    /// </summary>
    private void SetTerrainMaterial(int meshIndex, int effective) {
        switch (effective) {
            case 1:
            case 2:
                meshRenderer[meshIndex].material = manager.resident.materialCellAtk;
                objCell1[meshIndex].transform.localRotation = Quaternion.Euler(new Vector3(180f, 0f, 0f));
                break;
            case 3:
            case 4:
                meshRenderer[meshIndex].material = manager.resident.materialCellDef;
                objCell1[meshIndex].transform.localRotation = Quaternion.Euler(new Vector3(180f, 0f, 0f));
                break;
            case 5:
            case 6:
                meshRenderer[meshIndex].material = manager.resident.materialCellAgi;
                objCell1[meshIndex].transform.localRotation = Quaternion.Euler(new Vector3(180f, 0f, 0f));
                break;
            case 7:
            case 8:
                meshRenderer[meshIndex].material = manager.resident.materialCellInt;
                objCell1[meshIndex].transform.localRotation = Quaternion.Euler(new Vector3(180f, 0f, 0f));
                break;
        }
    }

    private void ExecAlphaAnimetion()
    {
        // alphaTimer advances 2 per second, so one sine cycle takes about 3.14 s. (sin + 1) * 0.25
        // + 0.25 maps -1..1 onto 0.25..0.75: sin 0 gives 0.5 and sin 1 gives 0.75.
        alphaTimer += Time.deltaTime * 2;
        alpha = Mathf.Sin(alphaTimer);
        alpha += 1;
        alpha *= 0.25f;
        alpha += 0.25f;
        for (int i = 0; i < meshRenderer2.Length; i++)
        {
            // Skips lights destroyed for having no effect.
            if (meshRenderer2[i] != null)
            {
                Color color = meshRenderer2[i].material.GetColor("_TintColor");
                color.a = alpha;
                meshRenderer2[i].material.SetColor("_TintColor", color);
            }
        }
    }

    private void ExecAlphaAnimetionStop()
    {
        // Makes every remaining light fully transparent; alphaTimer keeps its value, so a later
        // pulse continues its phase.
        for (int i = 0; i < meshRenderer2.Length; i++)
        {
            if (meshRenderer2[i] != null)
            {
                Color color = meshRenderer2[i].material.GetColor("_TintColor");
                color.a = 0;
                meshRenderer2[i].material.SetColor("_TintColor", color);
            }
        }
    }
}
