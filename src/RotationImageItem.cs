/*
 * Drives one carousel card: it sums horizontal drag distance, passes it to a callback on release,
 * keeps its slot index wrapping within a total, and moves to a slot with DOTween position and
 * scale tweens while setting the image, overlay and label alpha together.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Target for one slot: horizontal anchored position, uniform scale, and sibling index for draw
/// order.
/// </summary>
public class ItemPosData
{
    public float x;
    public float scale;
    public int order;
}

public class RotationImageItem : MonoBehaviour, IDragHandler, IEndDragHandler
{
    public int PosId;  
    /// <summary>
    /// Summed pointer x deltas of the current drag; cleared when it ends.
    /// </summary>
    private float offset = 0f;
    private float aniTime = 0.5f;
    private Action<float> actionMove; 

    private Image _image;
    private Image Image {
        get {
            if (_image == null) { 
                _image = GetComponent<Image>();
            }
            return _image;
        }
    }
    private RectTransform _rect; 
    private RectTransform rect { 
        get {
            if (_rect == null) {
                _rect = GetComponent<RectTransform>();
            }
            return _rect;
        }
    }

    public void SetParent(Transform transform)
    {
        gameObject.transform.SetParent(transform);
    }
     
    public void SetSprite(Sprite sprite)
    {
        Image.sprite = sprite;
    }

    public void SetText(string str)
    {
        gameObject.transform.GetChild(1).GetComponent<Text>().text = str;
    }

    public void SetItemPos(ItemPosData data)
    {
        rect.DOAnchorPos(Vector2.right * data.x, aniTime);
        rect.DOScale(Vector3.one * data.scale, aniTime);
        // Cards at scale 0.8 or below turn fully transparent with their overlay and label; the
        // alpha snaps instead of tweening.
        transform.GetComponent<Image>().color = new Vector4(1, 1, 1, data.scale > 0.8 ? 1 : 0);
        transform.GetChild(0).GetComponent<Image>().color = new Vector4(0, 0, 0, data.scale > 0.8 ? 0.67f : 0);
        transform.GetChild(1).GetComponent<Text>().color = new Vector4(220/255.0f, 220 / 255.0f, 220 / 255.0f, data.scale > 0.8 ? 1 : 0);

        // Sibling index changes after half the animation, 0.25 s with aniTime 0.5, so stacking
        // flips mid-move.
        StartCoroutine(Wait(data.order));  
    }

    public void SetInitPos(ItemPosData data)
    {
        var v2 = Vector2.right * data.x;
        transform.localPosition = new Vector2(v2.x, v2.y - 292.5f);
        transform.localScale = Vector3.one * data.scale;
        transform.SetSiblingIndex(data.order);
    }

    private IEnumerator Wait(int order)
    {
        yield return new WaitForSeconds(0.5f * aniTime);
        transform.SetSiblingIndex(order);
    }

    public void OnDrag(PointerEventData eventData)
    { 
        offset += eventData.delta.x;
    }


    /// <summary>
    /// 结束拖拽操作
    /// </summary>
    /// <param name="eventData"></param>
    public void OnEndDrag(PointerEventData eventData)
    {
        // SetAction must have supplied a callback before any drag ends; a zero offset is reported
        // too, and counts with rightward drags below.
        actionMove.Invoke(offset);

        if (offset >= 0)
        {
            transform.parent.GetComponent<RotationImage2D>().lastDragRight = false;
        }
        else
        {
            transform.parent.GetComponent<RotationImage2D>().lastDragRight = true;
        }
        offset = 0;
    }

    public void SetAction(Action<float> action)
    {
        // Null is ignored, keeping any earlier callback.
        if(action != null)
        {
            this.actionMove = action;
        }
    }

    /// <summary>
    /// symbol :代表移动方向,total为总数
    /// </summary>
    /// <param name="symbol"></param>
    /// <param name="total"></param>
    public void ChangeID(int symbol, int total)
    {
        // Example: PosId 0, symbol -1, total 5 gives -1, lifted to 4; PosId 4, symbol 1 gives 5 %
        // 5 = 0. total must be non-zero.
        int posId = PosId + symbol;
        if(posId < 0)
        {
            posId += total;
        }
        PosId = posId % total;
    }

    public void SetRect(Vector2 itemSize)
    {
        rect.sizeDelta = itemSize;
    }
     
    public void SetInitPos()
    {
        gameObject.transform.localPosition = new Vector3(0, -292.5f, 0);
    }
}
