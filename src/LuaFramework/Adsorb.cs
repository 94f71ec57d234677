/*
 * Makes a horizontal ScrollRect snap so that one child of its content sits at this object's x
 * position. Awake routes the viewport's drag events through an EventTrigger to the drag handlers.
 * On release, OnEndDrag picks the next, previous or same child from how far the pointer moved.
 * SetCenterChild stores that index in iCenterChildIndex, which all methods share, and restarts
 * DoCenter. DoCenter slides the content into place and then reports the centered child and its
 * index to Lua.
 */
using System.Collections;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LuaFramework
{
    /// <summary>
    /// 吸附效果
    /// </summary>
    public class Adsorb : MonoBehaviour {

        /// <summary>
        /// Each frame closes fCenterSpeed * deltaTime of the remaining gap, for example 20 * 0.016
        /// = 0.32 of it.
        /// </summary>
        public float fCenterSpeed   = 20f;
        public string strLuaModule;
        public string strLuaFunc;
        private object objLuaSelf;
        private LuaInterface.LuaFunction luafunc;

        private Transform trAnchorPos;
        private ScrollRect sr;
        private Transform trContent;
        private int iCenterChildIndex;
        private float fBeginDragX;

        private void Awake()
        {
            trAnchorPos             = this.transform;
            sr                      = this.gameObject.GetComponent<ScrollRect>();
            // The ScrollRect's first child must itself have a child. That transform is the one
            // that moves, and its children are the snap targets.
            trContent               = sr.transform.GetChild(0).GetChild(0);

            iCenterChildIndex       = 0;

            //添加拖动事件
            GameObject dragGo       = sr.viewport.gameObject;
            EventTrigger trigger    = dragGo.GetComponent<EventTrigger>();
            // If the viewport already has an EventTrigger, Awake stops here and adds no entries,
            // so drags on it are not routed to these handlers.
            if (null != trigger)
            {
                return;
            }
            trigger                 = dragGo.AddComponent<EventTrigger>();

            //开始拖动
            EventTrigger.Entry entryBeginDrag   = new EventTrigger.Entry();
            entryBeginDrag.eventID              = EventTriggerType.BeginDrag;
            entryBeginDrag.callback.AddListener((data) => { OnBeginDrag(data); });
            trigger.triggers.Add(entryBeginDrag);

            //拖动过程
            EventTrigger.Entry entryDrag        = new EventTrigger.Entry();
            entryDrag.eventID                   = EventTriggerType.Drag;
            entryDrag.callback.AddListener((data) => { OnDrag(data); });
            trigger.triggers.Add(entryDrag);

            //拖动结束
            EventTrigger.Entry entryEndDrag     = new EventTrigger.Entry();
            entryEndDrag.eventID                = EventTriggerType.EndDrag;
            entryEndDrag.callback.AddListener((data) => { OnEndDrag(data); });
            trigger.triggers.Add(entryEndDrag);

        }

        /// <summary>
        /// 开始拖动
        /// </summary>
        /// <param name="data"></param>
        public void OnBeginDrag(BaseEventData data)
        {
            // Stopping a running slide first keeps the content from being pulled against the drag.
            StopCoroutine("DoCenter");
            PointerEventData eventData  = data as PointerEventData;
            fBeginDragX = eventData.position.x;
            sr.OnBeginDrag(data as PointerEventData);
        }

        public void OnDrag(BaseEventData data)
        {
            PointerEventData eventData = data as PointerEventData;
            sr.OnDrag(eventData);
        }

        public void OnEndDrag(BaseEventData data)
        {
            PointerEventData eventData = data as PointerEventData;
            float fDelX = eventData.position.x - fBeginDragX;
            // A move of more than 100 pixels left chooses the next child. For example, a drag from
            // x 500 to x 350 gives -150.
            if (fDelX < -100 )
            {
                IncDecIndex(true);
            }
            else if(fDelX < 0 && fDelX >= -100 && iCenterChildIndex < (trContent.childCount -1))
            {
                SetCenterChild(iCenterChildIndex);
            }
            else if (fDelX > 100)
            {
                IncDecIndex(false);
            }
            else if(fDelX > 0 && fDelX <= 100 && 0 < iCenterChildIndex)
            {
                SetCenterChild(iCenterChildIndex);
            }

            sr.OnEndDrag(data as PointerEventData);
        }

        /// <summary>
        /// 设置回调方法
        /// </summary>
        /// <param name="_luafunc"></param>
        public void SetLuaCallBack(object _luaSelf, LuaFunction _luafunc)
        {
            objLuaSelf  = _luaSelf;
            luafunc     = _luafunc;
        }

        /// <summary>
        /// 向左或者向右移动
        /// </summary>
        /// <param name="bInc"></param>
        public void IncDecIndex(bool bInc)
        {
            bool b = true;
            // At either end b stays false, so no slide happens and the Lua method is called with
            // the current child straight away.
            if (bInc && iCenterChildIndex == (trContent.childCount -1))
            {//已经移动到最右侧
                b = false;
            }

            if (!bInc && 0 == iCenterChildIndex)
            {//已经移动到最左侧
                b = false;
            }

            if (b)
            {
                SetCenterChild(bInc ? iCenterChildIndex + 1 : iCenterChildIndex - 1);
            }
            else
            {
                Transform tr = trContent.GetChild(iCenterChildIndex);
                if (!string.IsNullOrEmpty(strLuaModule) && !string.IsNullOrEmpty(strLuaFunc))
                {
                    Util.CallMethod(strLuaModule, strLuaFunc, tr.gameObject, iCenterChildIndex);
                }
            }
        }

        public void SetCenterChild(int iIndex)
        {
            // Valid indices run from 0 to childCount - 1. Anything else is logged and ignored,
            // leaving the index and position unchanged.
            if (iIndex < 0 || iIndex > (trContent.childCount - 1))
            {
                Debug.Log("超出选择范围");
                return;
            }

            // The string form of StopCoroutine stops only coroutines started with the string form,
            // so both calls use "DoCenter".
            StopCoroutine("DoCenter");
            iCenterChildIndex = iIndex;
            StartCoroutine("DoCenter");
        }

        

        private IEnumerator DoCenter()
        {
            // Zeroing the velocity stops the ScrollRect's inertia from moving the content during
            // the slide.
            sr.velocity = Vector2.zero;
            Transform trChild = trContent.GetChild(iCenterChildIndex);

            // The target is computed once, in world space, by moving the content across the gap
            // between this object and the child. For example, anchor x 0, child x 120 and content
            // x 40 give a target of -80.
            float fCurDelX      = trAnchorPos.position.x - trChild.position.x;
            Vector3 v3CurPos    = trContent.position;
            float fTargetPosX   = v3CurPos.x + fCurDelX; 

            bool bCentering = true;
            while (bCentering)
            {
                v3CurPos.x      = Mathf.Lerp(trContent.position.x, fTargetPosX, (fCenterSpeed * Time.deltaTime));
                trContent.position = v3CurPos;
                // Lerp alone only approaches the target, so once within 0.01 the position snaps
                // exactly to it and the loop ends.
                if (Mathf.Abs(trContent.position.x - fTargetPosX) < 0.01f)
                {
                    v3CurPos.x = fTargetPosX;
                    trContent.position = v3CurPos;
                    bCentering = false;
                }

                yield return null;
            }

            if (!string.IsNullOrEmpty(strLuaModule) && !string.IsNullOrEmpty(strLuaFunc))
            {
                Util.CallMethod(strLuaModule, strLuaFunc, trChild.gameObject, iCenterChildIndex);
            }

            if (null != objLuaSelf && null != luafunc)
            {
                luafunc.Call(objLuaSelf, iCenterChildIndex);
            }
        }
    }
}
