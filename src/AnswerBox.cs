/*
 * Drives one letter cell through closed, hinted, revealed, empty and inactive looks by switching
 * three background images and the letter text, and reports a fixed size to Unity UI layout. Init
 * must run first: it stores the style, sizes every image, takes tween settings from a parent
 * CoreController and closes the cell.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AnswerBox : MonoBehaviour, ILayoutElement , ILayoutIgnorer
{

	public Image BottomImage;

	public Image HintedImage;

    public Image AnsweredImage;

	public Text Character;

	public TweenAlpha HintTween;

	public TweenAlpha AnswerTween;

    public TweenAlpha AnimAlphaText;

	/// <summary>
	/// Look code: 0 closed, 1 hinted, 2 revealed, 3 empty, 4 inactive. ToOpen reads it to choose
	/// its animation.
	/// </summary>
	public int state;
	/// <summary>
	/// Used for layout until Init stores the real box size.
	/// </summary>
	private Vector2 size = new Vector2 (20, 20);

	private CoreController.AnswerCharStyle style;
	private CoreController.TweenParam tweenParam;

	public int WordIndex = -1;
	public int CharIndexOfAll = -1;
	public int CharIndex = -1;


	void SetBottomImageFalse(){
		BottomImage.gameObject.SetActive( false );
	}

	void SetBottomHintedImageFalse(){
		BottomImage.gameObject.SetActive( false );
		HintedImage.gameObject.SetActive (false);
	}

	public void Init(string character, int mapSize,
		CoreController.AnswerCharStyle style,
		Vector2 boxSize )
	{
		// Stops a pending SetHintedImageEnabled from an earlier ToOpen so it cannot hide the
		// hinted image after the cell is reused.
		StopAllCoroutines ();

		this.style = style;
		this.size = boxSize;
		(this.transform as RectTransform).sizeDelta = boxSize;
		// Throws if no CoreController is among the parents.
		this.tweenParam = GetComponentInParent<CoreController> ().tweenParam;

		BottomImage.sprite = style.background;
		BottomImage.GetComponent<RectTransform> ().sizeDelta = boxSize;

		HintedImage.sprite = style.hintedBackground;
		HintedImage.GetComponent<RectTransform> ().sizeDelta = boxSize;

		AnsweredImage.sprite = style.revealedBackground;
		AnsweredImage.GetComponent<RectTransform> ().sizeDelta = boxSize;

		Character.fontSize = style.fontSize;
		Character.text = character;
		Character.color = style.textColor;

		ToClose ();
	}

	/// <summary>
	/// Leaves BottomImage as it is, so a cell hidden by SetEmptyDisplay or SetInactiveDisplay stays
	/// hidden; ToCloseInReset shows it again.
	/// </summary>
	public void ToClose()
	{
		state = 0;
		HintedImage.gameObject.SetActive (false);
        AnsweredImage.gameObject.SetActive(false);
		Character.enabled = false;
	}

	public void ToCloseInReset(){
		state = 0;

		BottomImage.gameObject.SetActive( true );

        HintedImage.gameObject.SetActive(false);
        AnsweredImage.gameObject.SetActive(false);
		Character.enabled = false;
	}

	public void ToHinted()
	{
		state = 1;
		HintedImage.gameObject.SetActive (true);
		HintedImage.enabled = true;

		Character.enabled = true;
		Character.color = style.hintedTextColor;
		HintTween.PlayForward ();

		// Restarts the fade from transparent even if an earlier fade had finished.
		AnimAlphaText.from = 0;
		AnimAlphaText.to = 1;
		AnimAlphaText.ResetToBeginning ();
		AnimAlphaText.PlayForward ();
	}

	private IEnumerator SetHintedImageEnabled( bool enabled,  float delay ){
		yield return new WaitForSeconds (delay);
		HintedImage.enabled = enabled;
	}

	public void ToOpen( bool useAnim = true)
	{
        AnsweredImage.gameObject.SetActive (true);

		Character.enabled = true;
		Character.color = style.revealedTextColor;

		// A hinted cell already shows its letter, so only the revealed background fades in;
		// otherwise the letter fades in too.
		if (state == 1)
		{
			if (useAnim) 
			{
				AnswerTween.enabled = true;
				AnswerTween.PlayForward ();
			}
            else 
            {                
                // Without animation the tween is off and the colour is set fully opaque, so the
                // image appears at once.
                AnswerTween.enabled = false;
                AnsweredImage.color = new Color( 1, 1, 1, 1 );
            }
		}
		else
		{
			if (useAnim) 
			{				
				AnswerTween.enabled = true;
				AnswerTween.PlayForward ();

				AnimAlphaText.from = 0;
				AnimAlphaText.to = 1;
				AnimAlphaText.ResetToBeginning ();
				AnimAlphaText.PlayForward ();
			} 
            else 
            {
                AnswerTween.enabled = false;
                AnsweredImage.color = new Color( 1, 1, 1, 1 );
            }
		}

		// Set after the branch, because the branch reads the previous state.
		state = 2;

		// After 0.6 seconds turns off the hinted Image component, while its GameObject stays
		// active.
		StartCoroutine (SetHintedImageEnabled (false, 0.6f));
	}

	public void SetEmptyDisplay()
	{
		state = 3;

		BottomImage.gameObject.SetActive( false );

		HintedImage.gameObject.SetActive (false);
        AnsweredImage.gameObject.SetActive(false);
		Character.enabled = false;
	}

	public void SetInactiveDisplay()
	{
		state = 4;

		BottomImage.gameObject.SetActive( false );

		HintedImage.gameObject.SetActive (false);
        AnsweredImage.gameObject.SetActive(false);

		Character.enabled = true;
		Character.color = style.inactiveTextColor;
	}

	[System.NonSerialized]
	private bool _ignoreLayout;

	public virtual bool ignoreLayout { get { return _ignoreLayout; } set { if (_ignoreLayout != value) { _ignoreLayout = value; SetDirty(); } } }

	private void SetDirty()
	{
		// Skips the rebuild for a disabled or inactive box.
		if (!(enabled && isActiveAndEnabled && gameObject.activeInHierarchy))
			return;
		LayoutRebuilder.MarkLayoutForRebuild(this.transform as RectTransform);
	}

	#region ILayoutElement
	/// <summary>
	/// The size comes straight from Init, so there is nothing to compute here.
	/// </summary>
	public void CalculateLayoutInputHorizontal()
	{
	}

	public void CalculateLayoutInputVertical()
	{
	}

	/// <summary>
	/// -1 means the box never takes extra space.
	/// </summary>
	public float flexibleHeight { get { return -1; } }

	public float flexibleWidth { get { return -1; } }

	/// <summary>
	/// Priority 1 makes these values win over layout elements with lower priority on the same
	/// object.
	/// </summary>
	public int layoutPriority { get { return 1; } }

	/// <summary>
	/// For a boxSize of (40, 30) the box reports width 40 and height 30, both as minimum and
	/// preferred.
	/// </summary>
	public float minHeight { get { return size.y; } }

	public float minWidth { get { return size.x; } }

	public float preferredHeight { get { return minHeight; } }

	public float preferredWidth { get { return minWidth; } }
	#endregion

}
