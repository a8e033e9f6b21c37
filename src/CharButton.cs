/*
 * Drives one letter tile on the board. Init applies a style's sprites, sizes and text and takes
 * its tween settings from the CoreController above it. Press and cancel shrink the tile and fade
 * in a cover, then restore it. The fall and answer-box moves reparent the tile, start from mPos
 * and set WaitForReset. ResetAfterTween then returns the tile to mPos and its unpressed look, so
 * SetPos must record the layout position before any move.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharButton : MonoBehaviour {

    public GameObject Content;
    public Image BottomImage;
    public Image CoverImage;
    public Image triggerImage;
    public Text Character;

    public P_BasicEventTrigger ClickArea;
    public P_BasicEventTrigger HoverArea;

    public TweenScale AnimScale;
    public TweenPosition AnimPos;
    public TweenAlpha AnimAlp;

    public bool WaitForReset = false;

    public Vector3 mPos;

    private CoreController.CharStyle style;

    private CoreController.TweenParam tweenParam;

    private Vector2 size = Vector2.zero;

    public void Init(int mapSize, string character, CoreController.CharStyle style, Vector2 sizeDelta)
    {
        this.style = style;
        size = sizeDelta;
        // Needs a CoreController on this object or an ancestor; without one this line throws when
        // the field is read.
        tweenParam = GetComponentInParent<CoreController>().tweenParam;
        AnimScale.enabled = false;
        AnimAlp.enabled = false;
        AnimPos.enabled = false;
        CharacterButtonEnable();
        WaitForReset = false;
        // Starts at zero scale, so the tile stays invisible until TweenOnInit grows it from zero
        // to one.
        AnimScale.transform.localScale = Vector2.zero;

        BottomImage.sprite = style.background;
        BottomImage.GetComponent<RectTransform>().sizeDelta = sizeDelta;
        CoverImage.sprite = style.pressedBackground;
        CoverImage.GetComponent<RectTransform>().sizeDelta = sizeDelta;
        // Cover starts as transparent white; a press fades it in through AnimAlp, and a cancel
        // fades it back out.
        CoverImage.color = new Color(1, 1, 1, 0);
        ClickArea.GetComponent<RectTransform>().sizeDelta = sizeDelta;
        HoverArea.GetComponent<RectTransform>().sizeDelta = sizeDelta;
        Character.text = character;
        Character.fontSize = style.fontSize;
        Character.color = style.textColor;
    }

    /// <summary>
    /// Both values are the sizeDelta given to Init and stay zero if Init never ran.
    /// </summary>
    public float preferredWidth { get { return size.x; } }
    public float preferredHeight { get { return size.y; } }

    /// <summary>
    /// Reuses an already styled tile for a new letter; sprites, sizes and font size keep the values
    /// set by Init.
    /// </summary>
    public void Reset(string character)
    {
        CharacterButtonEnable();
        WaitForReset = false;
        CoverImage.color = new Color(1, 1, 1, 0);
        Character.text = character;
        Character.color = style.textColor;
    }

    public void SetPos()
    {
        // Fall and answer-box tweens start from this position, and ResetAfterTween puts the tile
        // back here, so call it after the tile is laid out.
        mPos = transform.localPosition;
    }

    public void TweenOnInit()
    {
        AnimScale.style = UITweener.Style.Once;
        AnimScale.animationCurve = tweenParam.charInitCurve;
        AnimScale.from = Vector3.zero;
        AnimScale.to = Vector3.one;
        AnimScale.duration = tweenParam.charInitTime;
        AnimScale.ResetToBeginning();
        AnimScale.PlayForward();
    }

    public void TweenOnCancelPress()
    {
        AnimScale.style = UITweener.Style.Once;
        AnimScale.delay = 0.0f;
        AnimScale.duration = tweenParam.charReleaseTime;
        AnimScale.animationCurve = tweenParam.charReleaseCurve;
        // Starting from the live scale lets a release mid-press, for example at 0.97, grow
        // smoothly back to 1 with no jump.
        AnimScale.SetStartToCurrentValue();
        AnimScale.to = Vector3.one;
        AnimScale.ResetToBeginning();
        AnimScale.PlayForward();
    }

    public void OnCancelPressGradually()
    {
        TweenOnCancelPress();
    }

    public void TweenOnFall(Vector3 toPos, float durationTime, Transform newParent)
    {
        // Marks the tile as moved away, so a later ResetAfterTween brings it back.
        WaitForReset = true;
        this.transform.SetParent(newParent);
        AnimPos.style = UITweener.Style.Once;
        AnimPos.animationCurve = tweenParam.charFallCurve;
        AnimPos.delay = 0.0f;
        AnimPos.duration = durationTime;
        AnimPos.from = mPos;
        AnimPos.to = toPos;
        AnimPos.ResetToBeginning();
        AnimPos.PlayForward();
    }

    public void TweenOnToAnswerBox(Vector3 toPos, Vector3 toScale, float durationTime, Transform newParent)
    {
        WaitForReset = true;
        this.transform.SetParent(newParent);

        AnimPos.style = UITweener.Style.Once;
        AnimPos.animationCurve = tweenParam.charRevealPosCurve;
        AnimPos.delay = 0.0f;
        AnimPos.duration = durationTime;
        AnimPos.from = mPos;
        AnimPos.to = toPos;
        AnimPos.ResetToBeginning();
        AnimPos.PlayForward();

        // Stops any press or release scale tween and snaps to full size, so the reveal always
        // scales from exactly one to toScale.
        AnimScale.enabled = false;
        AnimScale.style = UITweener.Style.Once;
        AnimScale.animationCurve = tweenParam.charRevealScaCurve;
        AnimScale.delay = 0.0f;
        AnimScale.duration = durationTime;
        AnimScale.transform.localScale = Vector3.one;
        AnimScale.from = Vector3.one;
        AnimScale.to = toScale;
        AnimScale.ResetToBeginning();
        AnimScale.PlayForward();
    }

    public void ResetAfterTween(Transform newParent)
    {
        // Does nothing unless a fall or answer-box move set the flag, so repeated calls are
        // harmless.
        if (WaitForReset)
        {
            WaitForReset = false;
            this.transform.SetParent(newParent);
            AnimPos.enabled = false;
            this.transform.localPosition = mPos;
            // Passes true, so the cover and scale snap instantly to their unpressed state with no
            // fade.
            OnCancelPress(true);
        }
    }

    #region BasicEvent

    public void CharacterButtonDisable()
    {
        Content.SetActive(false);
    }

    public void CharacterButtonEnable()
    {
        Content.SetActive(true);
    }

    public void OnEffectivePress(bool inSolution = false)
    {

        // Turns the cover on first so the fade from AnimAlp can be seen.
        if (!CoverImage.IsActive())
        {
            CoverImage.gameObject.SetActive(true);
        }
        AnimScale.style = UITweener.Style.Once;
        // A linear 0.1 second shrink to 95 percent in x and y; z stays 1.
        AnimScale.animationCurve = AnimationCurve.Linear(0, 0, 1, 1);
        AnimScale.delay = 0.0f;
        AnimScale.duration = 0.1f;
        AnimScale.from = Vector3.one;
        AnimScale.to = new Vector3(0.95f, 0.95f, 1);
        AnimScale.ResetToBeginning();
        AnimScale.PlayForward();

        AnimAlp.PlayForward();

        Character.color = style.pressedTextColor;
    }

    public void OnCancelPress(bool noAlp = false, bool inSolution = false)
    {
        // True resets the cover alpha and the scale at once; false plays the release scale tween
        // and fades the cover out in reverse.
        if (noAlp)
        {
            AnimAlp.enabled = false;
            AnimAlp.ResetToBeginning();
            CoverImage.color = new Color(1, 1, 1, 0);
            AnimScale.enabled = false;
            AnimScale.ResetToBeginning();
            AnimScale.transform.localScale = Vector3.one;
        }
        else
        {
            TweenOnCancelPress();
            AnimAlp.PlayReverse();
        }
        Character.color = style.textColor;
    }

    public void SetSoltionColor()
    {
        CharacterButtonEnable();
    }

    public void SetTriggerDisable()
    {
        // triggerImage may be left unassigned; with raycastTarget off, the image no longer
        // receives pointer events.
        if (triggerImage != null)
        {
            triggerImage.raycastTarget = false;
        }
    }

    public void SetTriggerEnable()
    {
        if (triggerImage != null)
        {
            triggerImage.raycastTarget = true;
        }
    }


    #endregion
}
