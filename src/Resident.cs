/*
 * Holds battle UI assets that other code reads: effect prefabs, damage-number and status sprites,
 * attribute, range and rank icons, and cell materials. Start fires five asset bundle coroutines
 * whose callbacks fill the effect fields when loading finishes, and loads three more prefabs
 * synchronously from Resources. loadDamageNumber and loadResidentResource are invoked from outside
 * this class. Each instantiates a template prefab, copies sprite or material references off its
 * named children into the public fields, then destroys the instance. Readers of the bundle-loaded
 * fields must expect null until the matching callback has run. A failed bundle load records an
 * error message on Manager and destroys this component.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class Resident : MonoBehaviour
{
    public Manager manager;
    public UnityEngine.Object assetObjCutIn = null;                         //バトル内カットイン
    public UnityEngine.Object assetTapEffect = null;
    public UnityEngine.Object assetMedalTapEffect = null;
    public UnityEngine.Object assetAccumulateEffect = null;
    public UnityEngine.Object skillPerticleEffect = null;
    public UnityEngine.Object pointLightEffect = null;
    public UnityEngine.Object planeCell2 = null;
    /// <summary>
    /// Both lock-on target prefabs are filled asynchronously by the lockon coroutines started in
    /// Start, so they stay null until each callback succeeds.
    /// </summary>
    public UnityEngine.Object enemyLockonTarget01;
    public UnityEngine.Object enemyLockonTarget02;

    // sprite
    public Sprite spriteMiss;
    public Sprite spriteTooFar;
    public Sprite spriteCritical;
    public Sprite spriteBlock;
    public Sprite hpBg;
    public Sprite battleStatusGaugeBg;
    public Sprite hpBossBg;
    public Sprite hpFreamEnemy;
    public Sprite hpFreamPlayer;
    public Sprite hpGaugeBoss;
    public Sprite hpGaugeEnemy;
    public Sprite hpGaugePlayer;
    public Sprite skillBg;
    public Sprite skillFream;
    public Sprite skillGauge;
    public Sprite skillNameBg;
    public Sprite stAGIdown;
    public Sprite stAGIup;
    public Sprite stATKdown;
    public Sprite stATKup;
    public Sprite stConfuse;
    public Sprite stDEFdown;
    public Sprite stDEFup;
    public Sprite stINTdown;
    public Sprite stINTup;
    public Sprite stParalysis;
    public Sprite stPetrify;
    public Sprite stPoison;
    public Sprite stSleep;

    public Material materialAdd;
    public Material materialCellOff;
    public Material materialCellOn;
    public Material materialCellAgi;
    public Material materialCellAtk;
    public Material materialCellDef;
    public Material materialCellInt;
    public Material materialCellAgi2;
    public Material materialCellAtk2;
    public Material materialCellDef2;
    public Material materialCellInt2;

    /// <summary>
    /// Indexed by digit, so child Image0 to Image9 of the Damage prefab fill slots 0 to 9.
    /// loadDamageNumber always writes ten entries whatever the Length, so a serialized size below
    /// ten would throw.
    /// </summary>
    public Sprite[] spriteNumbers = new Sprite[10];
    /// <summary>
    /// Both property icon arrays use index = attribute ID minus 1. iconPropertyAttr is filled up to
    /// its own Length from icon_property_1 upward, so its serialized size decides how many children
    /// are looked up.
    /// </summary>
    public Sprite[] iconPropertyAttr = new Sprite[6];
    public Sprite[] iconPropertyAttrLarge = new Sprite[6];
    /// <summary>
    /// Range icons are stored short, middle, long at indices 0 to 2, and loadResidentResource
    /// writes exactly those three slots.
    /// </summary>
    public Sprite[] iconRenge = new Sprite[3];
    /// <summary>
    /// Filled from children Rank1 to RankN, where N is Length, so Rank1 lands in index 0.
    /// </summary>
    public Sprite[] rankFrame = new Sprite[8];

    /// <summary>
    /// The bundle coroutines run concurrently and finish in no fixed order, so the fields they set
    /// may still be null after Start returns. The Resources.Load calls below complete before Start
    /// returns and give null if the path is absent.
    /// </summary>
    void Start()
    {
        //必要なResourceを作成
        StartCoroutine(AssetObjTapEffectCoroutine("SPFXlc_enemytarget.prefab"));
        StartCoroutine(AssetObjMedalTapEffectCoroutine("SPFXlc_medaltap.prefab"));
        StartCoroutine(AssetObjAccumulateEffectCoroutine("SPFXlc_skillon.prefab"));
        StartCoroutine(AssetObjenemyLockonTarget01Coroutine("SPFXlc_enemy_lockon_target01.prefab"));
        StartCoroutine(AssetObjenemyLockonTarget02Coroutine("SPFXlc_enemy_lockon_target02.prefab"));
        skillPerticleEffect = Resources.Load("prefab/BattleUI/SkillPerticle");
        pointLightEffect = Resources.Load("prefab/BattleUI/Point");
        planeCell2 = Resources.Load("prefab/BattleUI/PlaneCell2");
    }

    void Update()
    {
    }

    /// <summary>
    /// 敵選択エフェクト
    /// </summary>
    private IEnumerator AssetObjTapEffectCoroutine(string fileName)
    {
        // The callback runs when the bundle request completes. A null asset logs the missing name
        // and stores the same message in the static Manager.assetErrorMessage for other code to
        // read. It then destroys only this component, not its GameObject.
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
                assetTapEffect = asset;
            });
    }

    /// <summary>
    /// Synchronous Resources variant for the tap effect. A missing resource only logs a warning and
    /// destroys this component, leaving Manager.assetErrorMessage untouched.
    /// </summary>
    private void AssetObjTapEffect(string fileName)
    {
        assetTapEffect = Resources.Load(fileName);
        if (assetTapEffect == null)
        {
            Debug.LogWarning(string.Format("RESOURCE:{0}が見つかりません", fileName), gameObject);
            Destroy(this);
            return;
        }
    }

    /// <summary>
    /// Same load-and-fail pattern as the tap effect coroutine, with the result stored in
    /// assetMedalTapEffect.
    /// </summary>
    private IEnumerator AssetObjMedalTapEffectCoroutine(string fileName)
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
                assetMedalTapEffect = asset;
            });
    }

    /// <summary>
    /// Resources variant for the medal tap effect, with the same warning-and-destroy handling as
    /// AssetObjTapEffect.
    /// </summary>
    private void AssetObjMedalTapEffect(string fileName)
    {
        assetMedalTapEffect = Resources.Load(fileName);
        if (assetMedalTapEffect == null)
        {
            Debug.LogWarning(string.Format("RESOURCE:{0}が見つかりません", fileName), gameObject);
            Destroy(this);
            return;
        }
    }

    /// <summary>
    /// Same bundle pattern, storing the accumulate effect.
    /// </summary>
    private IEnumerator AssetObjAccumulateEffectCoroutine(string fileName)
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
                assetAccumulateEffect = asset;
            });
    }

    /// <summary>
    /// Same bundle pattern, storing the first lock-on target prefab.
    /// </summary>
    private IEnumerator AssetObjenemyLockonTarget01Coroutine(string fileName)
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
                enemyLockonTarget01 = asset;
            });
    }

    /// <summary>
    /// Same bundle pattern, storing the second lock-on target prefab.
    /// </summary>
    private IEnumerator AssetObjenemyLockonTarget02Coroutine(string fileName)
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
                enemyLockonTarget02 = asset;
            });
    }

    /// <summary>
    /// Resources variant for the accumulate effect, with the same warning-and-destroy handling.
    /// </summary>
    private void AssetObjAccumulateEffect(string fileName)
    {
        assetAccumulateEffect = Resources.Load(fileName);
        if (assetAccumulateEffect == null)
        {
            Debug.LogWarning(string.Format("RESOURCE:{0}が見つかりません", fileName), gameObject);
            Destroy(this);
            return;
        }
    }

    /// <summary>
    /// ダメージのリソースを取得
    /// </summary>
    public void loadDamageNumber()
    {
        // The template is instantiated so its child Images can be read. Every FindChild below
        // assumes the named child exists, because a null result makes the following .gameObject
        // access throw.
        GameObject go = AppMain.GetInstance().ResourceLoad("prefab/BattleUI/Damage");
        GameObject obj = Instantiate(go);
        // The loop bound is fixed at ten, so child Image7, for example, supplies spriteNumbers[7].
        for (int i = 0; i < 10; i++)
        {
            GameObject child = obj.transform.FindChild(string.Format("Image{0}", i)).gameObject;
            UnityEngine.UI.Image image = child.GetComponent<UnityEngine.UI.Image>();
            spriteNumbers[i] = image.sprite;
        }
        {
            GameObject child = obj.transform.FindChild("ImageMiss").gameObject;
            UnityEngine.UI.Image image = child.GetComponent<UnityEngine.UI.Image>();
            spriteMiss = image.sprite;
        }
        {
            GameObject child = obj.transform.FindChild("ImageTooFar").gameObject;
            UnityEngine.UI.Image image = child.GetComponent<UnityEngine.UI.Image>();
            spriteTooFar = image.sprite;
        }
        {
            GameObject child = obj.transform.FindChild("ImageCritical").gameObject;
            UnityEngine.UI.Image image = child.GetComponent<UnityEngine.UI.Image>();
            spriteCritical = image.sprite;
        }
        {
            GameObject child = obj.transform.FindChild("ImageBlock").gameObject;
            UnityEngine.UI.Image image = child.GetComponent<UnityEngine.UI.Image>();
            spriteBlock = image.sprite;
        }
        {
            // Unlike the blocks above, this one keeps the Image's material rather than its sprite.
            GameObject child = obj.transform.FindChild("ImageAdd").gameObject;
            UnityEngine.UI.Image image = child.GetComponent<UnityEngine.UI.Image>();
            materialAdd = image.material;
        }
        // The temporary instance is destroyed only after every reference has been copied out of
        // it.
        Destroy(obj);
    }

    public void loadResidentResource()
    {
        // Works the same way as loadDamageNumber but reads the Resident prefab. If a named child
        // is absent, the call throws part way through. Fields assigned before that point keep
        // their new values and later ones stay as they were.
        GameObject go = AppMain.GetInstance().ResourceLoad("prefab/BattleUI/Resident");
        GameObject obj = Instantiate(go);

        {
            for (int i = 0; i < iconPropertyAttr.Length; i++)
            {
                // Names are 1-based while indices are 0-based. With Length 6 the loop reads
                // icon_property_1 to icon_property_6 into slots 0 to 5.
                GameObject child = obj.transform.FindChild(string.Format("icon_property_{0}", (i + 1))).gameObject;
                UnityEngine.UI.Image image = child.GetComponent<UnityEngine.UI.Image>();
                iconPropertyAttr[i] = image.sprite;
            }

            // icon_property_（火1),((水)2,風3,地4,光5,闇6
            // インデックス=属性ID-1
            GameObject child1 = obj.transform.FindChild("icon_property_fire").gameObject;
            UnityEngine.UI.Image image1 = child1.GetComponent<UnityEngine.UI.Image>();
            // These six slots are assigned by explicit name, so iconPropertyAttrLarge needs at
            // least six entries whatever size the loop above used.
            iconPropertyAttrLarge[0] = image1.sprite;

            GameObject child2 = obj.transform.FindChild("icon_property_water").gameObject;
            UnityEngine.UI.Image image2 = child2.GetComponent<UnityEngine.UI.Image>();
            iconPropertyAttrLarge[1] = image2.sprite;

            GameObject child3 = obj.transform.FindChild("icon_property_wind").gameObject;
            UnityEngine.UI.Image image3 = child3.GetComponent<UnityEngine.UI.Image>();
            iconPropertyAttrLarge[2] = image3.sprite;

            GameObject child_e = obj.transform.FindChild("icon_property_earth").gameObject;
            UnityEngine.UI.Image image_e = child_e.GetComponent<UnityEngine.UI.Image>();
            iconPropertyAttrLarge[3] = image_e.sprite;

            GameObject child4 = obj.transform.FindChild("icon_property_light").gameObject;
            UnityEngine.UI.Image image4 = child4.GetComponent<UnityEngine.UI.Image>();
            iconPropertyAttrLarge[4] = image4.sprite;

            GameObject child5 = obj.transform.FindChild("icon_property_dark").gameObject;
            UnityEngine.UI.Image image5 = child5.GetComponent<UnityEngine.UI.Image>();
            iconPropertyAttrLarge[5] = image5.sprite;


            // icon_range_（短1)、（中2)、（長3)
            // インデックス=射程箇所-1
            GameObject child_r1 = obj.transform.FindChild("icon_range_short").gameObject;
            UnityEngine.UI.Image image_r1 = child_r1.GetComponent<UnityEngine.UI.Image>();
            // These three slots are assigned by explicit name, so iconRenge needs at least three
            // entries.
            iconRenge[0] = image_r1.sprite;

            GameObject child_r2 = obj.transform.FindChild("icon_range_middle").gameObject;
            UnityEngine.UI.Image image_r2 = child_r2.GetComponent<UnityEngine.UI.Image>();
            iconRenge[1] = image_r2.sprite;

            GameObject child_r3 = obj.transform.FindChild("icon_range_long").gameObject;
            UnityEngine.UI.Image image_r3 = child_r3.GetComponent<UnityEngine.UI.Image>();
            iconRenge[2] = image_r3.sprite;
        }
        {
            for (int i = 0; i < rankFrame.Length; i++)
            {
                // Rank1 fills rankFrame[0]. With the default Length of 8, the prefab must contain
                // Rank1 through Rank8.
                GameObject child = obj.transform.FindChild(string.Format("Rank{0}", (i + 1))).gameObject;
                UnityEngine.UI.Image image = child.GetComponent<UnityEngine.UI.Image>();
                rankFrame[i] = image.sprite;
            }

        }
        {
            // Status icons come from one named child per buff, debuff or ailment field, and each
            // name must match exactly.
            GameObject child1 = obj.transform.FindChild("st_AGIdown").gameObject;
            UnityEngine.UI.Image image1 = child1.GetComponent<UnityEngine.UI.Image>();
            stAGIdown = image1.sprite;

            GameObject child2 = obj.transform.FindChild("st_AGIup").gameObject;
            UnityEngine.UI.Image image2 = child2.GetComponent<UnityEngine.UI.Image>();
            stAGIup = image2.sprite;

            GameObject child3 = obj.transform.FindChild("st_ATKdown").gameObject;
            UnityEngine.UI.Image image3 = child3.GetComponent<UnityEngine.UI.Image>();
            stATKdown = image3.sprite;

            GameObject child4 = obj.transform.FindChild("st_ATKup").gameObject;
            UnityEngine.UI.Image image4 = child4.GetComponent<UnityEngine.UI.Image>();
            stATKup = image4.sprite;

            GameObject child5 = obj.transform.FindChild("st_confuse").gameObject;
            UnityEngine.UI.Image image5 = child5.GetComponent<UnityEngine.UI.Image>();
            stConfuse = image5.sprite;

            GameObject child6 = obj.transform.FindChild("st_DEFdown").gameObject;
            UnityEngine.UI.Image image6 = child6.GetComponent<UnityEngine.UI.Image>();
            stDEFdown = image6.sprite;

            GameObject child7 = obj.transform.FindChild("st_DEFup").gameObject;
            UnityEngine.UI.Image image7 = child7.GetComponent<UnityEngine.UI.Image>();
            stDEFup = image7.sprite;

            GameObject child8 = obj.transform.FindChild("st_INTdown").gameObject;
            UnityEngine.UI.Image image8 = child8.GetComponent<UnityEngine.UI.Image>();
            stINTdown = image8.sprite;

            GameObject child9 = obj.transform.FindChild("st_INTup").gameObject;
            UnityEngine.UI.Image image9 = child9.GetComponent<UnityEngine.UI.Image>();
            stINTup = image9.sprite;

            GameObject child10 = obj.transform.FindChild("st_paralysis").gameObject;
            UnityEngine.UI.Image image10 = child10.GetComponent<UnityEngine.UI.Image>();
            stParalysis = image10.sprite;

            GameObject child11 = obj.transform.FindChild("st_petrify").gameObject;
            UnityEngine.UI.Image image11 = child11.GetComponent<UnityEngine.UI.Image>();
            stPetrify = image11.sprite;

            GameObject child12 = obj.transform.FindChild("st_poison").gameObject;
            UnityEngine.UI.Image image12 = child12.GetComponent<UnityEngine.UI.Image>();
            stPoison = image12.sprite;

            GameObject child13 = obj.transform.FindChild("st_sleep").gameObject;
            UnityEngine.UI.Image image13 = child13.GetComponent<UnityEngine.UI.Image>();
            stSleep = image13.sprite;
        }
        {
            // 停止状態、起動状態を取得
            GameObject child1 = obj.transform.FindChild("UseMaterial").gameObject;
            // Renderer.materials returns per-renderer material instances, so these fields hold
            // copies rather than the shared assets. The renderer needs at least ten material
            // slots, ordered off, on, then AGI, ATK, DEF, INT, then their second variants in the
            // same order.
            MeshRenderer image1 = child1.GetComponent<MeshRenderer>();
            materialCellOff = image1.materials[0];
            materialCellOn = image1.materials[1];
            materialCellAgi = image1.materials[2];
            materialCellAtk = image1.materials[3];
            materialCellDef = image1.materials[4];
            materialCellInt = image1.materials[5];
            materialCellAgi2 = image1.materials[6];
            materialCellAtk2 = image1.materials[7];
            materialCellDef2 = image1.materials[8];
            materialCellInt2 = image1.materials[9];
        }

        // Runs only after all fields above have been copied from the instance.
        Destroy(obj);
    }
}
