/*
 * Recycles a small, fixed set of child transforms to show a longer vertical list inside an NGUI
 * scroll view. Start caches the panel and scroll view, sizes the drag widget to cover every row,
 * stacks the children one itemSize apart in vertical order, then runs a forced wrap. After that,
 * each clip move of the panel calls wrapContent. wrapContent moves children that left one end of
 * the strip to the other end, maps each child's position to a row index and passes it to
 * updateItem. getRowCount and updateItem, or the onUpdateItem callback, are where row data gets
 * bound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DCWrapContent : DCBase
{
    /// <summary>
    /// Height in local units of one row; positions, wrap distances and the drag widget height are
    /// all multiples of it.
    /// </summary>
    public int itemSize = 100;
    /// <summary>
    /// Number of data rows, returned by getRowCount unless a subclass overrides it; rows at or
    /// beyond it are hidden.
    /// </summary>
    public int rowCount = 0;
    /// <summary>
    /// When true, wrapContent deactivates in-range children outside the culling window; when false
    /// every in-range child stays active.
    /// </summary>
    public bool cullContent = true;
    /// <summary>
    /// Its widget is resized by initContainer to span all rows, and its scroll view is nudged at
    /// the end of Start.
    /// </summary>
    public UIDragScrollView dragScrollView = null;
    public OnUpdateItem onUpdateItem = null;
    public OnClear onClear = null;

    protected Transform      mTrans;
    protected UIPanel        mPanel;
    protected UIScrollView   mScroll;
    /// <summary>
    /// Children sorted by vertical position; the index i into this list is the slot index passed to
    /// updateItem.
    /// </summary>
    protected BetterList<Transform> mChildren = new BetterList<Transform>();


    #region public function
    public virtual void Start()
    {
        initContainer();
        sortBasedOnScrollMovement();
        wrapContent(true);

        if (mScroll != null)
        {
            // From now on every clip move rewraps without forcing, so only children that jumped
            // get updateItem.
            mScroll.GetComponent<UIPanel>().onClipMove = OnMove;

            // Spring-back is replaced by plain momentum.
            if (mScroll.dragEffect == UIScrollView.DragEffect.MomentumAndSpring)
                mScroll.dragEffect = UIScrollView.DragEffect.Momentum;
            
            // Nudges the drag scroll view by 0.001 once the layout is in place.
            dragScrollView.scrollView.Scroll(0.001f);
        }
    }

    public List<GameObject> getVisibleObjects()
    {
        List<GameObject> list = new List<GameObject>();

        for (int i = 0; i < mChildren.size; ++i)
        {
            // Only active children are returned, in sorted order; rows hidden by culling or out of
            // range are left out.
            if (NGUITools.GetActive(mChildren[i].gameObject))
                list.Add(mChildren[i].gameObject);
        }

        return list;
    }
    #endregion
    #region protected function
    protected virtual void OnMove(UIPanel panel)
    {
        wrapContent(false);
    }

    /// <summary>
    /// Subclasses can override this to supply the row count instead of the rowCount field.
    /// </summary>
    protected virtual int getRowCount()
    {
        return rowCount;
    }

    /// <summary>
    /// Receives the child, its slot index and the data row it now shows; rowIndex can be negative
    /// or past the row count when the child has just been hidden.
    /// </summary>
    protected virtual void updateItem(Transform item, int index, int rowIndex)
    {
        if (onUpdateItem != null)
            onUpdateItem(item.gameObject, index, rowIndex);
    }
    #endregion
    #region helper function
    /// <summary>
    /// Returns false when the parent panel has no UIScrollView, and sortBasedOnScrollMovement and
    /// initContainer then stop early.
    /// </summary>
    protected bool cacheScrollView ()
    {
        mTrans      = transform;
        mPanel      = NGUITools.FindInParents<UIPanel>(gameObject);
        mScroll     = mPanel.GetComponent<UIScrollView>();

        if (mScroll == null)
            return false;

        return true;
    }

    private void resetChildPositions ()
    {
        for (int i = 0, imax = mChildren.size; i < imax; ++i)
        {
            Transform t = mChildren[i];
            // Slot 0 sits at y 0 and each next slot one itemSize lower; with itemSize 100, slot 3
            // is at y -300, which maps to row 3.
            t.localPosition = new Vector3(0, -i * itemSize, 0);
        }
    }

    // Immediately sort the children
    public void sortBasedOnScrollMovement ()
    {
        if (!cacheScrollView())
            return;

        // First, we need to build a list of all children
        mChildren.Clear();

        for (int i = 0; i < mTrans.childCount; ++i)
            mChildren.Add(mTrans.GetChild(i));

        // Next sort the list by vertical position
        mChildren.Sort(UIGrid.SortVertical);
        // Positions are reset after sorting, so only the order survives, not the old spacing.
        resetChildPositions();
    }

    public void wrapContent(bool forceUpdate)
    {
        // The strip of children spans itemSize times the child count; with itemSize 100 and 6
        // children, itemHalfSize is 300 and itemSum 600.
        float itemHalfSize  = itemSize * mChildren.size * 0.5f;
        float itemSum       = itemHalfSize * 2;
        // Convert the panel corners into local space
        Vector3[] corners   = mPanel.worldCorners;

        for (int i = 0; i < 4; ++i)
        {
            Vector3 v = corners[i];
            v = mTrans.InverseTransformPoint(v);
            corners[i] = v;
        }

        // Midpoint of the bottom-left and top-right corners, in the container's local space.
        Vector3 center          = Vector3.Lerp(corners[0], corners[2], 0.5f);
        // corners[0] is bottom-left and corners[2] top-right, so these bounds are the bottom
        // corner's y lowered by itemSize and the top corner's y raised by itemSize; the culling
        // test compares the adjusted distance against them.
        float cleanTop          = corners[0].y - itemSize;
        float cleanBottom       = corners[2].y + itemSize;

        for (int i = 0, imax = mChildren.size; i < imax; ++i)
        {
            Transform t = mChildren[i];
            float distance = t.localPosition.y - center.y;
            int rowIndex;
            bool shouldUpdate = forceUpdate;
            
            // top
            if (distance < -itemHalfSize)
            {
                // A child more than itemHalfSize below the center moves up by the full strip
                // height; with the numbers above, a child 350 below the center jumps 600 up, to
                // 250 above it.
                t.localPosition += new Vector3(0, itemSum, 0);
                distance = t.localPosition.y - center.y;
                shouldUpdate = true;
            }
            // bottom
            else if (distance > itemHalfSize)
            {
                // Mirror case: a child more than itemHalfSize above the center moves down by
                // itemSum.
                t.localPosition -= new Vector3(0, itemSum, 0);
                distance = t.localPosition.y - center.y;
                shouldUpdate = true;
            }

            // Row index counts slots below y 0: y -300 with itemSize 100 gives row 3, and y 100
            // gives row -1.
            rowIndex = Mathf.RoundToInt(t.localPosition.y / itemSize) * -1;

            // handle item which is not in the usage
            if (rowIndex < 0 || rowIndex >= getRowCount())
            {
                // Rows before 0 or at or past getRowCount are hidden whatever cullContent says.
                NGUITools.SetActiveSelf(t.gameObject, false);
            }
            else if (cullContent)
            {
                // The distance is shifted by the panel's clip offset and the container's local y
                // before the window test; a child under an active press keeps its current active
                // state.
                distance += mPanel.clipOffset.y - mTrans.localPosition.y;
                // Hide or show this object
                if (!UICamera.IsPressed(t.gameObject))
                    NGUITools.SetActiveSelf(t.gameObject, distance > cleanTop && distance < cleanBottom);
            }
            else
            {
                NGUITools.SetActiveSelf(t.gameObject, true);
            }

            if (shouldUpdate)
            {
                // Runs only on a forced pass or after the child jumped, so a scroll that moves no
                // child across a boundary binds nothing.
                updateItem(t, i, rowIndex);
            }
        }
    }

    public void initContainer ()
    {
        if (!cacheScrollView())
            return;

        // This local shadows the rowCount field and holds getRowCount's result.
        int rowCount = getRowCount();
        UIWidget widget = dragScrollView.GetComponent<UIWidget>();
        widget.pivot  = UIWidget.Pivot.Top;
        // The drag widget covers all rows, e.g. 50 rows of 100 give a height of 5000, while only a
        // few children exist.
        widget.height = rowCount * itemSize;
        // Top-pivoted half an item above the container, so its top edge lines up with the top of
        // slot 0, whose center is at the container's y.
        widget.transform.localPosition = new Vector3(0, mTrans.localPosition.y + itemSize * 0.5f);

        // The collider is refreshed to match the new widget size.
        NGUITools.UpdateWidgetCollider(widget.gameObject);
    }
    #endregion
    public delegate void OnUpdateItem (GameObject go, int index, int rowIndex);
    public delegate void OnClear(List<GameObject> children);

    /// <summary>
    /// Does nothing unless onClear is set; the callback receives every child, active or not, in
    /// sorted order.
    /// </summary>
    public virtual void clear()
    {
        if (onClear != null)
        {
            List<GameObject> children = new List<GameObject>(mChildren.size);

            for (int i = 0; i < mChildren.size; ++i)
            {
                children.Add(mChildren[i].gameObject);
            }

            onClear(children);
        }
    }
}
