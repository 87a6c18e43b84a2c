/*
 * Shows one indicator button per page as children of this transform, tinting the current page with
 * its normal color and every other one with its disabled color. The scroll rect calls
 * UpdatePageCount each frame to add or remove indicators so they match its cell count. It calls
 * SetPageIndex when its cell changes. Clicking an indicator raises PageIndexChanged with that
 * indicator's sibling index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class V3ScrollPager : MonoBehaviour
{
    [SerializeField]
    protected PELVENIX.V3Button pageIndicatorPrefab;

    /// <summary>
    /// The index sent is a sibling index, so it equals a page number only while the indicators stay
    /// in page order.
    /// </summary>
    public event Action<int> PageIndexChanged;

    private int currentPageIndex;

    private void Start()
    {
        // Hooks up the indicators already placed under this object. The first keeps its color and
        // the rest are tinted disabled, so SetPageIndex(0) leaves page zero as the only
        // highlighted one.
        for(int i = 0; i < transform.childCount; i++)
        {
            PELVENIX.V3Button button = transform.GetChild(i).GetComponent<PELVENIX.V3Button>();
            button.ButtonClick += PageButton_ButtonClick;

            // Disable all indicators besides the first.
            if (i == 0) continue;
            if (button != null)
            {
                DisableIndicator(button);
            }
        }

        SetPageIndex(0);
    }

    public virtual void UpdatePageCount(int pageCount)
    {
        int oldPageCount = transform.childCount;

        // No page count change.
        if (pageCount == oldPageCount) return;

        // Increase to page count.
        if(pageCount > oldPageCount)
        {
            // Example: going from 3 to 5 pages appends 2 indicators as the last siblings, at
            // indices 3 and 4. Each is tinted disabled at once, with no tween.
            int newIndicatorCount = pageCount - oldPageCount;
            for (int i = 0; i < newIndicatorCount; i++)
            {
                PELVENIX.V3Button indicator = Instantiate(pageIndicatorPrefab);
                indicator.transform.SetParent(transform, false);
                DisableIndicator(indicator, true);

                PELVENIX.V3Button button = indicator.GetComponent<PELVENIX.V3Button>();
                button.ButtonClick += PageButton_ButtonClick;
            }
            SetPageIndex(currentPageIndex);
        }

        // Decrease to page count.
        else if(pageCount < oldPageCount)
        {
            int indicatorsToDelete = oldPageCount - pageCount;
            // Removes indicators from the end, so shrinking from 5 to 3 pages unhooks and destroys
            // indices 4 and then 3.
            for(int i = oldPageCount - 1; i >= oldPageCount - indicatorsToDelete; i--)
            {
                Transform child = transform.GetChild(i);
                PELVENIX.V3Button indicator = child.GetComponent<PELVENIX.V3Button>();
                indicator.ButtonClick -= PageButton_ButtonClick;
                Destroy(child.gameObject);
            }
            // A removed current page passes the highlight to the last remaining one.
            if (currentPageIndex >= pageCount) currentPageIndex = Mathf.Max(pageCount - 1, 0);
        }

        // Don't display indicators for 1 page.
        Transform firstIndicator = transform.GetChild(0);
        // A single page hides its lone indicator rather than showing a pager with one dot.
        if(pageCount == 1)
        {
            firstIndicator.gameObject.SetActive(false);
        }
        else
        {
            firstIndicator.gameObject.SetActive(true);
        }

        SetPageIndex(currentPageIndex);
    }

    public virtual void SetPageIndex(int newIndex)
    {
        if (transform.childCount == 0)
            return;

        // The old indicator is untinted only when the page actually changes, so setting the same
        // page again leaves it highlighted.
        if(newIndex != currentPageIndex)
        {
            PELVENIX.V3Button oldIndicator = transform.GetChild(currentPageIndex).GetComponent<PELVENIX.V3Button>();
            DisableIndicator(oldIndicator);
        }

        // newIndex goes straight to GetChild, so callers must pass a value below childCount.
        PELVENIX.V3Button newIndicator = transform.GetChild(newIndex).GetComponent<PELVENIX.V3Button>();
        EnableIndicator(newIndicator);

        currentPageIndex = newIndex;
    }

    // Assign an indicator to be the disabled (not selected) state.
    private void DisableIndicator(PELVENIX.V3Button indicator, bool immediate = false)
    {
        indicator.MultiplyButtonColor(indicator.colors.disabledColor, immediate);
    }

    // Assign an indicator to be the normal state.
    private void EnableIndicator(PELVENIX.V3Button indicator, bool immediate = false)
    {
        indicator.MultiplyButtonColor(indicator.colors.normalColor, immediate);
    }

    private void PageButton_ButtonClick(PELVENIX.V3Button sender)
    {
        if (PageIndexChanged != null)
        {
            PageIndexChanged(sender.transform.GetSiblingIndex());
        }
    }
}
