/*
 * Lays out the child objects of a UI grid in fixed-size cells and keeps a separate id-tagged item
 * list alongside the transform hierarchy. AddItem reparents an object and appends it to that list;
 * the other list methods look up, insert, reorder or remove entries by id, index or reference.
 * Reposition places either every child transform (in hierarchy order or sorted by name) or the
 * listed items (in list order), depending on bDebug. A call made before Start is deferred through
 * repositionNow, which Update consumes. After layout, Reposition refreshes an enclosing
 * UIDraggablePanel's scrollbars and calls the single registered callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[AddComponentMenu("NGUI/Interaction/Grid")]
[ExecuteInEditMode]
public class UIGrid : UIWidgetContainer
{
    #region 添加入口
    /// <summary>
    /// Pairs a caller-chosen id with the grid's object; ids are not checked for uniqueness, so
    /// lookups by id return the first match in list order.
    /// </summary>
    public class ST_GridItem
    {
        public int id;
        public GameObject ele = null;
    };
    #endregion


    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public delegate void OnRepositionOver();

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    /// <summary>
    /// Zero or less means no wrapping: every item stays on one line.
    /// </summary>
    public int maxPerLine = 0;
    public bool repositionNow = false;
    public bool hideInactive = true;
    public bool sorted = false;
    /// <summary>
    /// When true, Reposition lays out the transform children and ignores m_listGrid; when false, it
    /// lays out only the listed items, in list order.
    /// </summary>
    public bool bDebug = true;
    public bool bEnabelReposition = true;

    protected System.Collections.Generic.List<ST_GridItem> m_listGrid = new System.Collections.Generic.List<ST_GridItem>();

    bool mStarted = false;
    public OnRepositionOver dlgReposOver = null;

    public void AddItem(int id, GameObject ele)
    {
        ST_GridItem item = new ST_GridItem();
        // Resets the local position and scale after reparenting; the item keeps this placement
        // until the next Reposition, because AddItem does not call it.
        ele.transform.parent = transform;
        ele.transform.localPosition = Vector3.zero;
        ele.transform.localScale = Vector3.one;
        item.id = id;
        item.ele = ele;

        this.InsertItem(m_listGrid.Count, item);
    }

    public ST_GridItem GetItem(int id)
    {
        ST_GridItem item = null;
        foreach (ST_GridItem pItem in m_listGrid)
        {
            if (id == pItem.id)
            {
                return pItem;
            }
        }
        // Still null here, so a missing id yields null.
        return item;
    }

    /***** [sdk-07-041]그리드에 한해여 한개의 아이템 정보얻기위한 아이템임 *****/
    public ST_GridItem GetItemByIdx(int nIdx)
    {
        if ((nIdx < 0) || (m_listGrid.Count <= nIdx))
            return null;
        return m_listGrid[nIdx];
    }

    public int GetIdxById(int id)
    {
        int nIdx = -1;
        for (int i = 0; i < m_listGrid.Count; i++)
        {
            if (m_listGrid[i].id == id)
            {
                nIdx = i;
                break;
            }
        }

        // Stays -1 when no entry has the id.
        return nIdx;
    }

    public void InsertItem(int nPos, ST_GridItem ele)
    {
        // List.Insert throws ArgumentOutOfRangeException unless nPos is between 0 and Count
        // inclusive.
        m_listGrid.Insert(nPos, ele);
    }

    public void Remove(int nID, bool bDes = false)
    {
        ST_GridItem Item = GetItem(nID);
        if (Item != null)
        {
            if (bDes && Item.ele != null)
                GameObject.Destroy(Item.ele);

            // Removes by reference, so only this first matching entry goes, even if other entries
            // share the id.
            m_listGrid.Remove(Item);
        }
    }

    public void Remove(ST_GridItem ele, bool bDes = false)
    {
        if (bDes && ele.ele != null)
            GameObject.Destroy(ele.ele);

        m_listGrid.Remove(ele);
    }

    public void RemoveByIdx(int nIdx, bool bDes = false)
    {
        if ((nIdx >= 0) && (nIdx < m_listGrid.Count))
        {
            ST_GridItem Item = m_listGrid[nIdx];
            if (bDes && Item.ele != null)
                GameObject.Destroy(Item.ele);

            m_listGrid.Remove(Item);
        }
    }

    public int GetItemCount()
    {
        return m_listGrid.Count;
    }

    void Start()
    {
        mStarted = true;
        // Clears the deferral that Reposition set before Start and does the first layout.
        Reposition();
    }

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    public void CleanUp()
    {
        List<Transform> ChildList = new System.Collections.Generic.List<Transform>();
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (t)
            {
                // Renaming and destroying are limited to active children when hideInactive is set;
                // the whole list is cleared below regardless, including entries whose objects
                // survive.
                if (!hideInactive || NGUITools.GetActive(t.gameObject))
                {
                    t.name = t.name + "_" + i;
                    ChildList.Add(t);
                }
            }
        }

        // Destruction happens after collection so the childCount loop above indexes a stable set
        // of children.
        foreach (Transform tChild in ChildList)
        {
            GameObject.Destroy(tChild.gameObject);
        }

        ChildList.Clear();

        m_listGrid.Clear();
    }

    public static int SortByName(Transform a, Transform b)
    {
        return string.Compare(a.name, b.name);
    }

    public void Reposition()
    {
        if (!bEnabelReposition)
        {
            return;
        }

        if (!mStarted)
        {
            // Reposition before Start sets this flag, and the next Update runs the layout once.
            repositionNow = true;
            return;
        }

        Transform myTrans = transform;
        int x = 0, y = 0;

        if (bDebug)
        {
            // Arrange all child objects
            if (sorted)
            {
                List<Transform> ChildList = new System.Collections.Generic.List<Transform>();
                for (int i = 0; i < myTrans.childCount; ++i)
                {
                    Transform t = myTrans.GetChild(i);
                    // Each sorted layout appends "_" and the child index to every child's name, so
                    // names grow with repeated calls and the sort uses the renamed strings.
                    t.name = t.name + "_" + i;
                    if (t)
                    {
                        if (!hideInactive || NGUITools.GetActive(t.gameObject))
                        {
                            ChildList.Add(t);
                        }
                    }
                }

                ChildList.Sort(UIGrid.SortByName);
                int ChildListCount = ChildList.Count;
                for (int i = 0, imax = ChildListCount; i < imax; ++i)
                {
                    Transform t = ChildList[i];
                    bool active = NGUITools.GetActive(t.gameObject);

                    // Skipped children take no cell, so the following children close the gap.
                    if (!active && hideInactive) continue;

                    float depth = t.localPosition.z;
                    // Worked case: Horizontal, maxPerLine 3 and 200 by 200 cells put the fourth
                    // placed child at x 0, y 1, giving (0, -200, z). Vertical swaps the roles,
                    // giving (200, 0, z). The z value is kept from before.
                    t.localPosition = (arrangement == Arrangement.Horizontal) ? new Vector3(cellWidth * x, -cellHeight * y, depth) :
                                                                      new Vector3(cellWidth * y, -cellHeight * x, depth);

                    // The counter x advances on every placed child; it wraps to a new line only
                    // when maxPerLine is positive.
                    if (++x >= maxPerLine && maxPerLine > 0)
                    {
                        x = 0;
                        ++y;
                    }
                }
            }
            else
            {
                for (int i = 0, imax = myTrans.childCount; i < imax; ++i)
                {
                    Transform t = myTrans.GetChild(i);
                    bool active = NGUITools.GetActive(t.gameObject);

                    if (!active && hideInactive) continue;

                    float depth = t.localPosition.z;
                    t.localPosition = (arrangement == Arrangement.Horizontal) ? new Vector3(cellWidth * x, -cellHeight * y, depth) :
                                                                      new Vector3(cellWidth * y, -cellHeight * x, depth);

                    if (++x >= maxPerLine && maxPerLine > 0)
                    {
                        x = 0;
                        ++y;
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < m_listGrid.Count; i++)
            {
                ST_GridItem Item = m_listGrid[i];

                // Each listed element must still exist, since its transform is read directly.
                Transform t = Item.ele.transform;
                bool active = NGUITools.GetActive(t.gameObject);

                if (!active && hideInactive) continue;

                float depth = t.localPosition.z;
                t.localPosition = (arrangement == Arrangement.Horizontal) ? new Vector3(cellWidth * x, -cellHeight * y, depth) :
                                                                  new Vector3(cellWidth * y, -cellHeight * x, depth);

                if (++x >= maxPerLine && maxPerLine > 0)
                {
                    x = 0;
                    ++y;
                }
            }
        }

        // Re-adjust the draggable panel's constraints
        UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        // Scrollbars are refreshed once the new positions are in place, so the panel's bounds
        // include them.
        if (drag != null) drag.UpdateScrollbars(true);

        if (dlgReposOver != null)
        {
            dlgReposOver();
        }
    }

    public void RegisterReposOver(OnRepositionOver dlg)
    {
        // Replaces any earlier callback rather than adding to it.
        dlgReposOver = dlg;
    }

    public void UnRegisterReposOver()
    {
        dlgReposOver = null;
    }

    public void SortList(IComparer<ST_GridItem> comparer)
    {
        // Changes the placement order only for list-driven layout, and only once Reposition runs
        // again.
        m_listGrid.Sort(comparer);
    }
}
