/*
 * Shows a floating combat popup over one character. The popup is a damage number built from
 * per-digit sprites, drawn twice: a plain layer, with an additive-blend layer on top. Optional
 * label sprites mark a 1.5 attribute multiplier, a miss, an out-of-range hit or a block. The
 * public fields are set before Start runs; Start then builds every UI object on uiCanvas2 at the
 * character's screenPos and starts iTween scale, spin and rise tweens. Update steps through First,
 * Loop and Fade via a function table, and after roughly 1.2 s plus 0.48 s Term destroys everything
 * that was created, along with this component.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class DamageView : MonoBehaviour {
    public SpineChara spineChara;
    /// <summary>
    /// Drawn only when above zero, so the digit string never holds a minus sign that int.Parse
    /// would reject.
    /// </summary>
    public int damage;
    public bool isCritical;
    public bool isBlock;
    public bool isMiss;
    public bool isTooFar;
    public bool isHeal;
    /// <summary>
    /// Compared exactly against 1.5, 1.0 and 0.5. The value 1.5 picks the red palette and the
    /// spinning critical label, 1.0 picks grey and 0.5 picks blue; any other value leaves the digit
    /// Images with their default colour.
    /// </summary>
    public float attributeCompatibility;
    /// <summary>
    /// Extra vertical offset applied to the number only; the label sprites ignore it.
    /// </summary>
    public float offsetY;
    Color color1;
    Color color2;
    /// <summary>
    /// Holds one handler per DamageViewState, indexed by the enum's integer value; MaxLength sizes
    /// the array.
    /// </summary>
    private funcArray[] taskTable;
    public enum DamageViewState {
        First,
        Loop,
        Fade,
        //---
        MaxLength
    }

    /// <summary>
    /// Starts as First, the enum's zero value, so the first Update runs First.
    /// </summary>
    private DamageViewState damageViewState;
    /// <summary>
    /// damageObject1 holds the plain number layer and damageObject2 the additive copy; both are
    /// always destroyed by Term.
    /// </summary>
    private GameObject damageObject1;
    private GameObject damageObject2;
    /// <summary>
    /// Shared by Loop and Fade; Loop resets it so that Fade counts from zero.
    /// </summary>
    private float timer;
    /// <summary>
    /// Holds at most one label (critical, miss or too far); the block label lives separately in
    /// blockObject.
    /// </summary>
    private GameObject otherObject;
    private GameObject blockObject;

    // Use this for initialization
    void Start() {
        // Unity runs Start before the first Update, so the table is filled before Update indexes
        // it.
        taskTable = new funcArray[(int)DamageViewState.MaxLength];
        taskTable[(int)DamageViewState.First].funcTable = First;
        taskTable[(int)DamageViewState.Loop].funcTable = Loop;
        taskTable[(int)DamageViewState.Fade].funcTable = Fade;

        // とりあえず作っておく
        damageObject1 = new GameObject();
        // Both holders exist even when no number is built, which lets Term destroy them without
        // null checks.
        damageObject2 = new GameObject();
        
        createOther();
        
        if(damage > 0) {
            // The plain layer is parented first and the blend layer second, so the additive layer
            // is the later sibling and is drawn over the plain one.
            createNumber(false);
            createNumber(true);
        }
	}

    // Update is called once per frame
    void Update() {
        // Runs the current state's handler; a handler that changes damageViewState takes effect on
        // the next frame.
        taskTable[(int)damageViewState].funcTable();
	}

    void First() {
        // Does no work itself, so the hold timer in Loop starts one frame after the popup appears.
        damageViewState = DamageViewState.Loop;
    }

    void Loop() {
        timer += Time.deltaTime;
        // Hold phase: once more than 1.2 s has built up, the timer restarts at zero for Fade.
        if(timer > 1.2f) {
            timer = 0;
            damageViewState = DamageViewState.Fade;
        }
    }

    void Fade() {
        timer += Time.deltaTime;

        // This state only counts time and changes no colour or alpha; after 0.48 s Term removes
        // the popup.
        if(timer > 0.48f) {
            Term();
        }
    }

    /// <summary>
    /// Public, so a caller can end the popup early. The labels are null-checked because they exist
    /// only for some flag combinations. Destroy(this) removes only this component, not the
    /// GameObject it sits on, and Unity carries out each Destroy at the end of the frame.
    /// </summary>
    public void Term() {
        if(otherObject != null) {
            Destroy(otherObject);
        }

        if(blockObject != null) {
            Destroy(blockObject);
        }

        Destroy(damageObject1);
        Destroy(damageObject2);
        Destroy(this);
    }

    void createOther() {
        // Only one label is built, checked in this order: a 1.5 multiplier wins over a miss, and a
        // miss wins over too-far. The critical label starts at 5x scale, shrinks to 1 over 0.75 s
        // and spins to 720 degrees on z in the same time.
        if(attributeCompatibility == 1.5f) {
            otherObject = new GameObject();
            otherObject.transform.SetParent(spineChara.manager.uiCanvas2.transform, false);

            RectTransform rect = otherObject.AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(147, 63);
            otherObject.transform.SetScale(5.0f, 5.0f, 5.0f);

            Image image = otherObject.AddComponent<Image>();
            image.sprite = spineChara.manager.resident.spriteCritical;

            otherObject.transform.localPosition = spineChara.screenPos;

            iTween.ScaleTo(otherObject, iTween.Hash("x", 1.0f, "y", 1.0f, "time", 0.75f));
            iTween.RotateTo(otherObject, iTween.Hash("z", 720f, "time", 0.75f));
        }
        else if(isMiss) {
            // The miss and too-far labels start at 3x and shrink to 1 over 0.75 s, without
            // spinning.
            otherObject = new GameObject();
            otherObject.transform.SetParent(spineChara.manager.uiCanvas2.transform, false);

            RectTransform rect = otherObject.AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(104, 33);
            otherObject.transform.SetScale(3.0f, 3.0f, 3.0f);

            Image image = otherObject.AddComponent<Image>();
            image.sprite = spineChara.manager.resident.spriteMiss;

            otherObject.transform.localPosition = spineChara.screenPos;

            iTween.ScaleTo(otherObject, iTween.Hash("x", 1.0f, "y", 1.0f, "time", 0.75f));
        }
        else if(isTooFar) {
            otherObject = new GameObject();
            otherObject.transform.SetParent(spineChara.manager.uiCanvas2.transform, false);

            RectTransform rect = otherObject.AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(149, 38);
            otherObject.transform.SetScale(3.0f, 3.0f, 3.0f);

            Image image = otherObject.AddComponent<Image>();
            image.sprite = spineChara.manager.resident.spriteTooFar;

            otherObject.transform.localPosition = spineChara.screenPos;

            iTween.ScaleTo(otherObject, iTween.Hash("x", 1.0f, "y", 1.0f, "time", 0.75f));
        }

        // Independent of the chain above, so a block can appear together with the 1.5 label at the
        // same screenPos, but never with a miss or too-far.
        if(isBlock && !isMiss && !isTooFar) {
            blockObject = new GameObject();
            blockObject.transform.SetParent(spineChara.manager.uiCanvas2.transform, false);

            RectTransform rect = blockObject.AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(120, 33);
            blockObject.transform.SetScale(3.0f, 3.0f, 3.0f);

            Image image = blockObject.AddComponent<Image>();
            image.sprite = spineChara.manager.resident.spriteBlock;

            blockObject.transform.localPosition = spineChara.screenPos;

            iTween.ScaleTo(blockObject, iTween.Hash("x", 1.0f, "y", 1.0f, "time", 0.75f));
        }
    }

    /// <summary>
    /// Builds one layer of the number: damageObject1 when blend is false, damageObject2 when it is
    /// true. Each decimal digit becomes a child Image whose sprite is spriteNumbers indexed by that
    /// digit. For example, damage 135 gives three children using spriteNumbers[1], [3] and [5]. A
    /// HorizontalLayoutGroup with -6 spacing makes neighbouring digits overlap slightly.
    /// </summary>
    void createNumber(bool blend) {
        GameObject number = damageObject1;

        if(blend) {
            number = damageObject2;
        }

        number.transform.SetParent(spineChara.manager.uiCanvas2.transform, false);

        // Adding a RectTransform replaces the plain Transform, so the layout group can place the
        // digit children.
        RectTransform rect = number.AddComponent<RectTransform>();
        rect.sizeDelta = new Vector2(256, 40);

        // Critical numbers start at 5x and settle at 1.5x over 1.2 s; all others start at 3x and
        // settle at 1x over 0.75 s.
        if(isCritical) {
            number.transform.SetScale(5.0f, 5.0f, 5.0f); 
        }
        else {
            number.transform.SetScale(3.0f, 3.0f, 3.0f);
        }
        HorizontalLayoutGroup horizontalLayoutGroup = number.AddComponent<HorizontalLayoutGroup>();

        horizontalLayoutGroup.spacing = -6;
        horizontalLayoutGroup.childForceExpandHeight = true;
        horizontalLayoutGroup.childForceExpandWidth = false;
        horizontalLayoutGroup.childAlignment = TextAnchor.MiddleCenter;

        string damageString = damage.ToString();

        for(int i = 0; i < damageString.Length; i++) {
            GameObject digit = new GameObject();
            digit.transform.SetParent(number.transform, false);

            Image image = digit.AddComponent<Image>();
            if(blend) {
                // The blend layer uses the additive material with lighter, more transparent tints;
                // the plain layer keeps the default material with darker tints.
                image.material = spineChara.manager.resident.materialAdd;
            }

            image.sprite = spineChara.manager.resident.spriteNumbers[int.Parse(damageString.Substring(i, 1))];
            // Heal colours take priority over attributeCompatibility.
            if(isHeal) {
                if(blend) {
                    image.color = new Color(0.4f, 1f, 0.4f, 0.75f);
                }
                else {
                    image.color = new Color(0f, 0.5f, 0f, 0.8f);
                }
            }
            else {
                if(attributeCompatibility == 1.5f) {
                    if(blend) {
                        image.color = new Color(1f, 0.4f, 0.4f, 0.75f);
                    }
                    else {
                        image.color = new Color(0.5f, 0f, 0f, 0.8f);
                    }
                }
                else if(attributeCompatibility == 1.0f) {
                    if(blend) {
                        image.color = new Color(0.4f, 0.4f, 0.4f, 0.4f);
                    }
                    else {
                        image.color = new Color(0.6f, 0.6f, 0.6f, 0.5f);
                    }
                }
                else if(attributeCompatibility == 0.5f) {
                    if(blend) {
                        image.color = new Color(0.4f, 0.4f, 1f, 0.75f);
                    }
                    else {
                        image.color = new Color(0f, 0f, 0.5f, 0.8f);
                    }
                }
            }
        }

        // Example: with screenPos.y = 100 and offsetY = 20, the number starts at y = 112. After a
        // 0.5 s delay, MoveTo raises it to y = 152 in local coordinates over 3 s, keeping x at
        // screenPos.x.
        Vector3 pos = spineChara.screenPos;
        pos.y += offsetY - 8f;
        number.transform.localPosition = pos;
        
        if(isCritical) {
            iTween.ScaleTo(number, iTween.Hash("x", 1.5f, "y", 1.5f, "time", 1.2f));
        }
        else {
            iTween.ScaleTo(number, iTween.Hash("x", 1.0f, "y", 1.0f, "time", 0.75f));
        }
        iTween.MoveTo(number, iTween.Hash("x", spineChara.screenPos.x, "y", spineChara.screenPos.y + 40f + offsetY - 8f, "time", 3f, "delay", 0.5f, "islocal", true));
    }

    /// <summary>
    /// Builds the same layer as createNumber(false), except each chosen tint is also stored in
    /// color2, which keeps the last digit's colour.
    /// </summary>
    public void createNumber1() {
        GameObject number = damageObject1;
        
        number.transform.SetParent(spineChara.manager.uiCanvas2.transform, false);

        RectTransform rect = number.AddComponent<RectTransform>();
        rect.sizeDelta = new Vector2(256, 40);

        if(isCritical) {
            number.transform.SetScale(5.0f, 5.0f, 5.0f);
        }
        else {
            number.transform.SetScale(3.0f, 3.0f, 3.0f);
        }

        HorizontalLayoutGroup horizontalLayoutGroup = number.AddComponent<HorizontalLayoutGroup>();

        horizontalLayoutGroup.spacing = -6;
        horizontalLayoutGroup.childForceExpandHeight = true;
        horizontalLayoutGroup.childForceExpandWidth = false;
        horizontalLayoutGroup.childAlignment = TextAnchor.MiddleCenter;

        string damageString = damage.ToString();

        for(int i = 0; i < damageString.Length; i++) {
            GameObject digit = new GameObject();
            digit.transform.SetParent(number.transform, false);

            Image image = digit.AddComponent<Image>();
            
            image.sprite = spineChara.manager.resident.spriteNumbers[int.Parse(damageString.Substring(i, 1))];
            if(isHeal) {
                color2 = new Color(0f, 0.5f, 0f, 0.8f);
                image.color = color2;
            }
            else {
                if(attributeCompatibility == 1.5f) {
                    color2 = new Color(0.5f, 0f, 0f, 0.8f);
                    image.color = color2;
                }
                else if(attributeCompatibility == 1.0f) {
                    color2 = new Color(0.6f, 0.6f, 0.6f, 0.5f);
                    image.color = color2;
                }
                else if(attributeCompatibility == 0.5f) {
                    color2 = new Color(0f, 0f, 0.5f, 0.8f);
                    image.color = color2;
                }
            }
        }

        Vector3 pos = spineChara.screenPos;
        pos.y += offsetY - 8f;
        number.transform.localPosition = pos;

        if(isCritical) {
            iTween.ScaleTo(number, iTween.Hash("x", 1.5f, "y", 1.5f, "time", 1.2f));
        }
        else {
            iTween.ScaleTo(number, iTween.Hash("x", 1.0f, "y", 1.0f, "time", 0.75f));
        }
        iTween.MoveTo(number, iTween.Hash("x", spineChara.screenPos.x, "y", spineChara.screenPos.y + 40f + offsetY - 8f, "time", 3f, "delay", 0.5f, "islocal", true));
    }

    /// <summary>
    /// Builds the same layer as createNumber(true), with each additive tint also stored in color1.
    /// </summary>
    void createNumber2() {
        GameObject number = damageObject2;

        number.transform.SetParent(spineChara.manager.uiCanvas2.transform, false);

        RectTransform rect = number.AddComponent<RectTransform>();
        rect.sizeDelta = new Vector2(256, 40);

        if(isCritical) {
            number.transform.SetScale(5.0f, 5.0f, 5.0f);
        }
        else {
            number.transform.SetScale(3.0f, 3.0f, 3.0f);
        }

        HorizontalLayoutGroup horizontalLayoutGroup = number.AddComponent<HorizontalLayoutGroup>();

        horizontalLayoutGroup.spacing = -6;
        horizontalLayoutGroup.childForceExpandHeight = true;
        horizontalLayoutGroup.childForceExpandWidth = false;
        horizontalLayoutGroup.childAlignment = TextAnchor.MiddleCenter;

        string damageString = damage.ToString();

        for(int i = 0; i < damageString.Length; i++) {
            GameObject digit = new GameObject();
            digit.transform.SetParent(number.transform, false);

            Image image = digit.AddComponent<Image>();
            image.material = spineChara.manager.resident.materialAdd;
            image.sprite = spineChara.manager.resident.spriteNumbers[int.Parse(damageString.Substring(i, 1))];
            if(isHeal) {
                color1 = new Color(0.4f, 1f, 0.4f, 0.75f);
                image.color = color1;
            }
            else {
                if(attributeCompatibility == 1.5f) {
                    color1 = new Color(1f, 0.4f, 0.4f, 0.75f);
                    image.color = color1;
                }
                else if(attributeCompatibility == 1.0f) {
                    color1 = new Color(0.4f, 0.4f, 0.4f, 0.4f);
                    image.color = color1;
                }
                else if(attributeCompatibility == 0.5f) {
                    color1 = new Color(0.4f, 0.4f, 1f, 0.75f);
                    image.color = color1;
                }
            }
        }

        Vector3 pos = spineChara.screenPos;
        pos.y += offsetY - 8f;
        number.transform.localPosition = pos;

        if(isCritical) {
            iTween.ScaleTo(number, iTween.Hash("x", 1.5f, "y", 1.5f, "time", 1.2f));
        }
        else {
            iTween.ScaleTo(number, iTween.Hash("x", 1.0f, "y", 1.0f, "time", 0.75f));
        }
        iTween.MoveTo(number, iTween.Hash("x", spineChara.screenPos.x, "y", spineChara.screenPos.y + 40f + offsetY - 8f, "time", 3f, "delay", 0.5f, "islocal", true));
    }

    /// <summary>
    /// Signature of the state handlers stored in taskTable.
    /// </summary>
    public delegate void taskFunction();

    /// <summary>
    /// Wraps one handler so that each taskTable element can be assigned by index.
    /// </summary>
    public struct funcArray {
        public taskFunction funcTable;
    }
}
