/*
 * Horizontal pager that moves its content by whole pages. A drag moves the content with the
 * pointer; when it ends, the pager snaps to the next or previous page in the drag's direction,
 * within the pages, and reports that page once it has settled.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollSnap : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField] Transform content;
    [SerializeField] float pageWidth = 600;
    [SerializeField] float snapTime = 0.3f;

    int pageCount;
    int page;
    float dragged;

    public event Action OnStartDrag;
    public event Action<int> OnFinishSnap;

    public void InitPages(int count, int start)
    {
        pageCount = count;
        page = start;
    }

    public void SetPagePosition(int index, float duration)
    {
        page = index;
        var pos = content.localPosition;
        content.DOLocalMove(new Vector3(-index * pageWidth, pos.y, pos.z), duration);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragged = 0;
        OnStartDrag?.Invoke();
    }

    public void OnDrag(PointerEventData eventData)
    {
        dragged += eventData.delta.x;
        content.localPosition += Vector3.right * eventData.delta.x;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Dragging to the left brings the next page in.
        var next = Mathf.Clamp(page - Math.Sign(dragged), 0, pageCount - 1);
        SetPagePosition(next, snapTime);
        DOVirtual.DelayedCall(snapTime, () => OnFinishSnap?.Invoke(next));
    }
}
