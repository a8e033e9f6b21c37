/*
 * A paged tutorial scroller that snaps to one page at a time. Awake reads each child page's
 * centre, jumps to page 0, and lights its page icon and texts. Pressing turns off the content's
 * spring and starts a drag. Releasing picks the page whose centre is nearest, with the current
 * page's distance inflated so that a small drag still turns the page. The spring then carries the
 * content there, and the icons and localized title and body text are updated.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class P_ScrollCenterOnItem : ScrollRect, IPointerDownHandler, IPointerUpHandler
{
    private float[] CenterPosition;
    private float Modify;
    private SpringPosition ContentSpring;
    private int CurIndex;
    private PageIconsAndText Icons;
    private Sprite pageIconOff;
    private Sprite pageIconOn;

    protected override void Awake()
    {
        base.Awake();
        Init();
    }

    public void Init()
    {
        // Clamped movement with no deceleration makes the content stop where the finger lifts.
        // Only the spring moves it after that.
        this.movementType = ScrollRect.MovementType.Clamped;
		Modify = 0.03f;
        this.decelerationRate = 0f;
        ContentSpring = this.content.GetComponent<SpringPosition>();
        Icons = this.GetComponent<PageIconsAndText>();
        pageIconOff = Icons.PageIconOff;
        pageIconOn = Icons.PageIconOn;
        GetCenterInfo();
        ScrollReset();
    }
    public void ScrollReset()
    {
        this.content.localPosition = new Vector3(CenterPosition[0],
                                                this.content.localPosition.y);
        CurIndex = 0;
        Icons.PageIcon[0].sprite = pageIconOn;
        for (int i = 1; i < Icons.PageIcon.Length; i++)
        {
            Icons.PageIcon[i].sprite = pageIconOff;
        }

        Icons.Title.text = AY_Localization.GetText(Icons.TextTpye + "A1");// Init Info
        Icons.Contenet.text = AY_Localization.GetText(Icons.TextTpye + "B1");// Init Info
    }

    public void GetCenterInfo()
    {
        P_ScrollCenterItemInfo[] items = GetComponentsInChildren<P_ScrollCenterItemInfo>();
        // The array is sized by the page count, so page names must run from 0 to n-1. A duplicate
        // name leaves another slot at 0.
        CenterPosition = new float[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            CenterPosition[items[i].Index] = items[i].CenterX;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        this.ContentSpring.enabled = false;
        OnBeginDrag(eventData);
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        OnEndDrag(eventData);

        // With Modify 0.03, suppose the content sits 10 from the current page and 200 from the
        // next. The current page scores 10 / 0.03 ≈ 333 against 200, so the next page wins.
        int to = -1;
        float min = -1;
        for (int i = 0; i < CenterPosition.Length; i++)
        {
            if (min < 0)
            {
                min = Mathf.Abs(CenterPosition[i] - this.content.localPosition.x);
                if (i == CurIndex)
                {
                    min = min / Modify;
                }
                // Only index 0 can reach this branch, so to starts at the first page.
                to = 0;
            }
            else
            {
                float temp = Mathf.Abs(CenterPosition[i] - this.content.localPosition.x);
                if (i == CurIndex)
                {
                    temp = temp / Modify;
                }
                if (min > temp)
                {
                    min = temp;
                    to = i;
                }
            }
        }
        DoChange(to);
    }

    public void DoChange(int index)
    {
        ChangePagePointAndInfo(CurIndex, index);
        CurIndex = index;
        // Only x changes. The spring keeps its current target y.
        ContentSpring.target = new Vector3(CenterPosition[index],
                                                ContentSpring.target.y);
        ContentSpring.enabled = true;
    }

    public int GetCurrIndex()
    {
        return CurIndex;
    }

    public int GetItemCount()
    {
        return Icons.PageIcon.Length;
    }

    private void ChangePagePointAndInfo(int curP, int newP)
    {
        // Equal pages skip the update. Keys are one-based, so page index 2 reads TextTpye + "A3"
        // and "B3".
        if (curP != newP)
        {
            Icons.PageIcon[curP].sprite = pageIconOff;
            Icons.PageIcon[newP].sprite = pageIconOn;

            Icons.Title.text = AY_Localization.GetText(Icons.TextTpye + "A" + (newP + 1));
            Icons.Contenet.text = AY_Localization.GetText(Icons.TextTpye + "B" + (newP + 1));
        }
    }
}
