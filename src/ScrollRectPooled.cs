/*
 * Virtualizes a vertical ScrollRect: each data item is matched by its runtime type to a prefab,
 * and only items near the viewport get pooled instances. AddData accumulates content height and
 * the keep-alive margin, PopulateScrollView lays out every item's centre and spawns the first
 * visible run, and OnScrollUpdate, hooked to the scroll event while enabled, despawns instances
 * that leave the margin and spawns those that enter it. The expected order is ClearData, then
 * AddData for each item, then PopulateScrollView; ScrollToItem relies on the positions that layout
 * computes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectPooled : MonoBehaviour
{
    [System.Serializable]
    private class ScrollRectPooledDictionary : SerializableTypeDictionary<GameObject> { }

    /// <summary>
    /// Keyed by data type; AddData silently drops items whose type has no entry.
    /// </summary>
    [NotNull]
    [SerializeField]
    private ScrollRectPooledDictionary lookupTable = new ScrollRectPooledDictionary();

    // DATA MEMBERS //
    protected ScrollRect scrollRect = null;
    protected List<ScrollRectPooledData> scrollList = new List<ScrollRectPooledData>();
    protected float heightSpacing = 5f;

    /// <summary>
    /// Distance beyond the viewport within which instances are kept alive; AddData raises it to the
    /// tallest prefab height, and PopulateScrollView adds heightSpacing.
    /// </summary>
    private float requiredBuffer = 0f;

    private Vector2 contentSize = Vector2.zero;
    private Vector2 viewSize = Vector2.zero;
    /// <summary>
    /// Positions are relative to the content centre, so the top edge sits at +halfHeight.
    /// </summary>
    private float halfHeight = 0f;
    /// <summary>
    /// Indices into scrollList bounding the run whose instances are in activeObjects, in order; -1
    /// before layout.
    /// </summary>
    private int firstScrollDataIndex = -1;
    private int lastScrollDataIndex = -1;

    private List<GameObject> activeObjects = new List<GameObject>();

    protected int nofElements
    {
        get { return this.scrollList.Count; }
    }

    protected void OnEnable()
    {
        if (this.scrollRect == null)
        {
            this.scrollRect = GetComponent<ScrollRect>();
        }

        // viewSize comes from this object's RectTransform sizeDelta and is read only here.
        this.viewSize = this.transform.rectTransform().sizeDelta;
        this.scrollRect.onValueChanged.AddListener(OnScrollUpdate);
    }

    /// <summary>
    /// Call if scrolling down (normalized position = 0f)
    /// </summary>
    public void PopulateScrollView()
    {
        this.requiredBuffer += this.heightSpacing;

        this.scrollRect.content.sizeDelta = this.contentSize;
        this.halfHeight = this.scrollRect.content.sizeDelta.y * 0.5f;

        // Each Position is an item centre. Example: two 100-high items with spacing 5 give content
        // 210 and halfHeight 105; item 0 lands at 105+50-100 = 55, and item 1 at 55-(5+50-50)-100
        // = -50.
        Vector2 positionBuffer = Vector2.zero;
        positionBuffer.y = this.contentSize.y - this.halfHeight;
        float previousHalfHeight = 0f;
        for (int i = 0; i < this.scrollList.Count; i++)
        {
            if (this.scrollList[i].Prefab == null)
            {
                continue;
            }
            Vector2 elementSize = this.scrollList[i].Prefab.transform.rectTransform().sizeDelta;

            if (i == 0)
            {
                positionBuffer.y += elementSize.y * 0.5f;
            }
            else
            {
                positionBuffer.y -= this.heightSpacing + previousHalfHeight - elementSize.y * 0.5f;
            }
            positionBuffer.y -= elementSize.y;
            this.scrollList[i].Position = positionBuffer;
            previousHalfHeight = elementSize.y * 0.5f;
        }

        // Spawns from the top down and stops after the first item whose centre lies more than
        // viewSize.y + requiredBuffer below the content top, so that item overshoots the limit.
        this.firstScrollDataIndex = 0;

        for (int i = 0; i < this.scrollList.Count; i++)
        {
            if (this.scrollList[i].Prefab == null)
            {
                continue;
            }
            Transform t = PoolManager.Spawn(this.scrollList[i].Prefab.transform, scrollRect.content.transform);
            this.scrollList[i].Init(t.gameObject);
            t.transform.rectTransform().anchoredPosition = this.scrollList[i].Position;
            this.activeObjects.Add(t.gameObject);
            this.lastScrollDataIndex = i;

            if (halfHeight - this.scrollList[i].Position.y > this.viewSize.y + this.requiredBuffer)
            {
                break;
            }
        }

        // A pass at the current scroll position adds or trims instances when the view is not at
        // the top.
        this.OnScrollUpdate(Vector2.zero);
    }

    /// <summary>
    /// Returns every spawned instance to the pool and forgets all items; call this before adding a
    /// new list.
    /// </summary>
    public void ClearData()
    {
        this.contentSize = Vector2.zero;
        this.halfHeight = 0f;
        this.firstScrollDataIndex = -1;
        this.lastScrollDataIndex = -1;

        for (int i = 0; i < this.activeObjects.Count; i++)
        {
            PoolManager.Despawn(this.activeObjects[i].transform);
        }

        this.activeObjects.Clear();
        this.scrollList.Clear();
    }

    public void AddData(ScrollRectPooledData data)
    {
        if (data == null)
        {
            return;
        }
        // Each accepted item adds its prefab height plus spacing, so the content height includes a
        // trailing gap.
        if (this.lookupTable.TryGetValue(data.GetType(), out GameObject prefab))
        {
            Vector2 prefabSize = prefab.transform.rectTransform().sizeDelta;
            this.contentSize.y += prefabSize.y + this.heightSpacing;
            if (this.requiredBuffer < prefabSize.y)
            {
                this.requiredBuffer = prefabSize.y;
            }
            data.Prefab = prefab;
            this.scrollList.Add(data);
        }
    }

    public void ScrollToItem(ScrollRectPooledData data)
    {
        if (data == null)
        {
            scrollRect.verticalNormalizedPosition = 1.0f;
            return;
        }

        // Null scrolls to the top, where 1 is top in ScrollRect. Example: content 210, view 100,
        // item centre -50, height 100: (-50+105-100+50)/110 = 5/110.
        scrollRect.verticalNormalizedPosition = Mathf.Clamp01((data.Position.y + this.halfHeight - this.viewSize.y +
            data.Prefab.transform.rectTransform().sizeDelta.y * 0.5f) / (this.contentSize.y - this.viewSize.y));
    }

    protected void OnDisable()
    {
        this.scrollRect.onValueChanged.RemoveListener(OnScrollUpdate);
    }

    private void OnScrollUpdate(Vector2 delta)
    {
        // topPosition and bottomPosition are the viewport edges in the same centre-relative space
        // as Position. Example: content 210, view 100, normalized 0.5 gives top 0.5*110-105+100 =
        // 50 and bottom -50; at 1 the top equals halfHeight.
        float normalizedPos = this.GetScrollRectNormalizedPosition();
        float topPosition = normalizedPos * (this.contentSize.y - this.viewSize.y) - this.halfHeight + this.viewSize.y;
        float bottomPosition = topPosition - this.viewSize.y;

        int numTopRemoval = 0;
        int numBottomRemoval = 0;

        // calculate number of top elements that can be removed;
        for (int i = 0; i < this.activeObjects.Count; i++)
        {
            // Counts leading instances whose centre lies more than requiredBuffer above the view
            // top.
            if (topPosition >= this.activeObjects[i].transform.rectTransform().anchoredPosition.y - this.requiredBuffer)
            {
                break;
            }
            ++numTopRemoval;
        }

        // calculate number of bottom elements that can be removed
        for (int i = this.activeObjects.Count - 1; i >= 0; i--)
        {
            // Counts trailing instances more than requiredBuffer below the view bottom; reaching
            // one still in range takes one off the count before stopping.
            if (bottomPosition <= this.activeObjects[i].transform.rectTransform().anchoredPosition.y + this.requiredBuffer)
            {
                --numBottomRemoval;
                break;
            }
            ++numBottomRemoval;
        }

        // remove objects from top
        while (numTopRemoval > 0 && this.activeObjects.Count > 0)
        {
            // Both removal loops also stop once the list is empty, so overlapping counts can't
            // overrun it, and the index bounds move with each removal.
            PoolManager.Despawn(this.activeObjects[0].transform);
            this.activeObjects.RemoveAt(0);
            ++this.firstScrollDataIndex;
            --numTopRemoval;
        }

        // remove objects from bottom
        while (numBottomRemoval > 0 && this.activeObjects.Count > 0)
        {
            PoolManager.Despawn(this.activeObjects[this.activeObjects.Count - 1].transform);
            this.activeObjects.RemoveAt(this.activeObjects.Count - 1);
            --this.lastScrollDataIndex;
            --numBottomRemoval;
        }

        // add objects from first data until first active data
        for (int i = this.firstScrollDataIndex - 1; i >= 0; i--)
        {
            // Walks upward from the first spawned item; each item whose centre is below the view
            // top plus requiredBuffer is spawned and inserted at the front, which keeps the list
            // order.
            if (topPosition > this.scrollList[i].Position.y - this.requiredBuffer)
            {
                Transform t = PoolManager.Spawn(this.scrollList[i].Prefab.transform, this.scrollRect.content.transform);
                t.rectTransform().anchoredPosition = this.scrollList[i].Position;
                this.scrollList[i].Init(t.gameObject);
                this.activeObjects.Insert(0, t.gameObject);
                this.firstScrollDataIndex = i;
            }
        }

        // add objects from last active data until last data
        for (int i = (this.lastScrollDataIndex + 1); i < this.scrollList.Count; i++)
        {
            // Walks downward from the last spawned item and appends each item whose centre is
            // above the view bottom minus requiredBuffer.
            if (bottomPosition < this.scrollList[i].Position.y + this.requiredBuffer)
            {
                Transform t = PoolManager.Spawn(this.scrollList[i].Prefab.transform, this.scrollRect.content.transform);
                t.rectTransform().anchoredPosition = this.scrollList[i].Position;
                this.scrollList[i].Init(t.gameObject);
                this.activeObjects.Add(t.gameObject);
                this.lastScrollDataIndex = i;
            }
        }
    }

    private float GetScrollRectNormalizedPosition()
    {
        // Clamped because elastic overscroll can report values outside 0 to 1.
        return Mathf.Clamp01(this.scrollRect.verticalNormalizedPosition);
    }
}
