/*
 * Drives a looping horizontal chapter picker: a ScrollRect whose content holds groups of chapter
 * points, with an earth model that rotates as the content scrolls. Init or InitPveRes must run
 * first to cache the scroll view parts and the point list; each then glides the chosen chapter to
 * the center through InitCenter. While dragging, DoFollow runs every call, and DoLoop moves groups
 * that drift too far to the opposite side. After release, FollowOnEndDrag waits for inertia to
 * fade, then DoCenter settles on the nearest point. When a glide ends, the matching earth child is
 * shown and the Lua callback receives the chapter id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;


namespace LuaFramework
{
    public class earth : MonoBehaviour
    {

        /// <summary>
        /// 地球
        /// </summary>
        public Transform trEarth;
        /// <summary>
        /// Scroll view that holds the chapter groups; its RectTransform width sets fDis.
        /// </summary>
        public GameObject goScrollView;
        /// <summary>
        /// 中间物体下降速度
        /// </summary>
        public float fCenterSpeed;
        /// <summary>
        /// 居中时调用的lua脚本
        /// </summary>
        public string strLuaModule;
        /// <summary>
        /// Lua function in strLuaModule that gets the chapter id after each glide; the call is
        /// skipped if either name is empty. strLuaModule also gets the per-point label setup calls.
        /// </summary>
        public string strLuaFunc;
        /// <summary>
        /// 测试章节，用于没有初始化的情况
        /// </summary>
        public int testChapterId;

        /// <summary>
        /// 滚动容器
        /// </summary>
        private Transform transSr;
        /// <summary>
        /// 滚动框在居中过程中不可拖动
        /// </summary>
        private ScrollRect sr;
        /// <summary>
        /// 内容总节点
        /// </summary>
        private Transform trContent;
        /// <summary>
        /// 内容总节点的RectTransform
        /// </summary>
        private RectTransform rtContent;
        /// <summary>
        /// 组节点的RectTransform集合
        /// </summary>
        private RectTransform[] arrRtGroup;
        /// <summary>
        /// 所有子节点的集合
        /// </summary>
        private Transform[] arrTrPos;
        /// <summary>
        /// 滚动区域宽度
        /// </summary>
        private float fDis;
        /// <summary>
        /// 当前章节
        /// </summary>
        private int iCurChapterId = 1;
        /// <summary>
        /// 正在居中
        /// </summary>
        private bool bIsCentering;
        /// <summary>
        /// 循环性质，当前位置
        /// </summary>
        private Vector2 v2LoopPos = Vector2.zero;

        void Awake()
        {
            // Outside a running game the component sets itself up with testChapterId; otherwise it
            // waits for Init or InitPveRes to be called.
            if (!GameManager.GAME_RUN)
                this.Init(this.testChapterId);
        }

        /// <summary>
        /// Caches the scroll parts, has Lua set up each point's label, then glides chapter iIdx to
        /// the center.
        /// </summary>
        public void Init(int iIdx)
        {
            this.iCurChapterId = iIdx;
            this.transSr = this.goScrollView.transform;
            this.sr = this.goScrollView.GetComponent<ScrollRect>();
            // Content is the scroll view's first grandchild; each of its children is a group of
            // chapter points, and every group is read with the first group's point count.
            this.trContent = this.goScrollView.transform.GetChild(0).GetChild(0);
            this.rtContent = this.trContent.gameObject.GetComponent<RectTransform>();
            // One scroll-view width in local units; DoLoop, DoFollow and GetMiddleGroup all scale
            // from it.
            this.fDis = this.goScrollView.GetComponent<RectTransform>().sizeDelta.x;

            int iGroupCount = trContent.childCount;
            int iPosCount = trContent.GetChild(0).childCount;
            int iTotalPosCount = iGroupCount * iPosCount;
            Transform trGt = null;
            Transform trPt = null;
            this.arrRtGroup = new RectTransform[iGroupCount];
            this.arrTrPos = new Transform[iTotalPosCount];
            for (int iGroup = 0; iGroup < iGroupCount; iGroup++)
            {
                trGt = trContent.GetChild(iGroup);
                this.arrRtGroup[iGroup] = trGt.gameObject.GetComponent<RectTransform>();
                for (int iPos = 0; iPos < iPosCount; iPos++)
                {
                    trPt = trGt.GetChild(iPos);
                    // The flat list is filled from its last slot backwards, so the last group's
                    // points come first; CalcDelX scans the whole list.
                    this.arrTrPos[--iTotalPosCount] = trPt;
                    Util.CallMethod(strLuaModule, "setChapterName", trPt);
                }
            }

            // The second group is taken as the centered one at start, so at least two groups are
            // needed. The point is found by name, so chapter 3 must be a child named "3".
            Transform trMiddleGroup = this.arrRtGroup[1].transform;
            Transform trCurPt = trMiddleGroup.Find(this.iCurChapterId.ToString());
            // World-space x offset that InitCenter adds to the content so the point lands on the
            // scroll view's center.
            float fInitDistance = this.transSr.position.x - trCurPt.position.x;

            // Coroutines are started and stopped by name, so a drag or a new centering stops the
            // InitCenter started below.
            StopCoroutine("FollowOnEndDrag");
            StopCoroutine("DoCenter");
            StopCoroutine("InitCenter");

            // Zeroing velocity keeps leftover ScrollRect inertia from fighting the glide.
            this.sr.velocity = Vector2.zero;
            StartCoroutine("InitCenter", fInitDistance);
        }

        /// <summary>
        /// Like Init, but keeps only points whose numeric names are at most iTotalChapterCnt, and
        /// always starts at chapter 1.
        /// </summary>
        public void InitPveRes(int iTotalChapterCnt)
        {
            this.iCurChapterId = 1;
            this.transSr = this.goScrollView.transform;
            this.sr = this.goScrollView.GetComponent<ScrollRect>();
            this.trContent = this.goScrollView.transform.GetChild(0).GetChild(0);
            this.rtContent = this.trContent.gameObject.GetComponent<RectTransform>();
            this.fDis = this.goScrollView.GetComponent<RectTransform>().sizeDelta.x;

            int iGroupCount = trContent.childCount;
            int iPosCount = trContent.GetChild(0).childCount;
            // Sized only for the chapters that will be kept in each group.
            int iTotalPosCount = iGroupCount * iTotalChapterCnt;
            Transform trGt = null;
            Transform trPt = null;
            this.arrRtGroup = new RectTransform[iGroupCount];
            this.arrTrPos = new Transform[iTotalPosCount];
            for (int iGroup = 0; iGroup < iGroupCount; iGroup++)
            {
                trGt = trContent.GetChild(iGroup);
                this.arrRtGroup[iGroup] = trGt.gameObject.GetComponent<RectTransform>();
                for (int iPos = 0; iPos < iPosCount; iPos++)
                {
                    trPt = trGt.GetChild(iPos);
                    // Point names must be integers, since int.Parse throws on anything else. With
                    // iTotalChapterCnt 4, points named 5 and up are hidden and left out of the
                    // list.
                    int iChapterIdIdx = int.Parse(trPt.name);
                    if (iChapterIdIdx <= iTotalChapterCnt)
                    {
                        this.arrTrPos[--iTotalPosCount] = trPt;
                        Util.CallMethod(strLuaModule, "setPveResChapterName", trPt);
                    }
                    else
                        trPt.gameObject.SetActive(false);
                }
            }

            Transform trMiddleGroup = this.arrRtGroup[1].transform;
            Transform trCurPt = trMiddleGroup.Find(this.iCurChapterId.ToString());
            float fInitDistance = this.transSr.position.x - trCurPt.position.x;

            StopCoroutine("FollowOnEndDrag");
            StopCoroutine("DoCenter");
            StopCoroutine("InitCenter");

            this.sr.velocity = Vector2.zero;
            StartCoroutine("InitCenter", fInitDistance);
        }

        /// <summary>
        /// 开始拖动
        /// </summary>
        public void OnBeginDrag()
        {
            // Stops any inertia follow or glide so the user's drag is not overridden.
            StopCoroutine("FollowOnEndDrag");
            StopCoroutine("DoCenter");
            StopCoroutine("InitCenter");
        }
        /// <summary>
        /// 拖动过程
        /// </summary>
        public void OnDrag()
        {
            this.DoFollow();
        }
        /// <summary>
        /// 结束拖动
        /// </summary>
        public void OnEndDrag()
        {
            // Started by name so OnBeginDrag and the chapter setups can stop it.
            StartCoroutine("FollowOnEndDrag");
        }

        /// <summary>
        /// 开始上一章或下一章
        /// </summary>
        /// <param name="bNext">Whether to the next chapter</param>
        public void OnClickLastNextChapter(bool bNext)
        {
            // Ignored while a glide runs, so rapid clicks cannot stack.
            if (this.bIsCentering)
                return;

            int iMaxCount = 0;
            int iPosCount1 = this.arrRtGroup[0].childCount;
            for (int iPos = 0; iPos < iPosCount1; iPos++)
            {
                // Active points in the first group give the chapter count, so hidden PvE points
                // are excluded.
                if (this.arrRtGroup[0].GetChild(iPos).gameObject.activeSelf)
                    ++iMaxCount;
            }

            // Wraps at both ends: with 5 chapters, next from 5 gives 1 and previous from 1 gives
            // 5.
            int iChapterId = bNext ? this.iCurChapterId + 1 : this.iCurChapterId - 1;
            if (iChapterId > iMaxCount)
                iChapterId = 1;
            else if (iChapterId < 1)
                iChapterId = iMaxCount;
            // The group nearest the center is looked up because DoLoop moves groups around, so
            // index 1 may no longer be the middle one.
            Transform trMiddleGroup = this.GetMiddleGroup();
            Transform trCurPt = trMiddleGroup.Find(iChapterId.ToString());
            this.iCurChapterId = iChapterId;
            float fInitDistance = this.transSr.position.x - trCurPt.position.x;

            StopCoroutine("FollowOnEndDrag");
            StopCoroutine("DoCenter");
            StopCoroutine("InitCenter");

            this.sr.velocity = Vector2.zero;
            StartCoroutine("InitCenter", fInitDistance);
        }

        /// <summary>
        /// 模型跟着滑动
        /// </summary>
        private void DoFollow()
        {
            DoLoop();

            float fX = rtContent.anchoredPosition.x;//获取当前滚动的位置
            // One scroll-view width of travel turns the earth 180 degrees around Y. With fDis 800
            // and content x 400, the angle is -90.
            trEarth.localRotation = Quaternion.Euler(0, -(fX * 360f / fDis / 2), 0); 
        }

        /// <summary>
        /// 循环显示
        /// </summary>
        private void DoLoop()
        {
            int iCount = this.arrRtGroup.Length;
            float fCurX = 0;
            float fCanScrollX = 0;
            float fTotalX = this.rtContent.anchoredPosition.x;
            // Zero velocity counts as leftward, so at rest only groups past the left bound are
            // moved.
            bool bIsLeft = this.sr.velocity.x > 0 ? false : true;
            RectTransform rtTmp;
            for (int iIter = 0; iIter < iCount; iIter++)
            {
                rtTmp = this.arrRtGroup[iIter];
                fCurX = rtTmp.anchoredPosition.x;
                // The group's offset plus the content's scroll gives where the group sits relative
                // to the content's zero point.
                fCanScrollX = fTotalX + fCurX;
                if (bIsLeft)
                {
                    if (fCanScrollX < -this.fDis * 2.5f)
                    {
                        // A group beyond 2.5 widths on the left jumps six widths to the right.
                        // With fDis 1000, an offset of -2600 becomes 3400.
                        fCurX = fCurX + 6 * this.fDis;
                        this.v2LoopPos.x = fCurX;
                        // v2LoopPos.y is never changed from zero, so a moved group also gets
                        // anchored y 0.
                        rtTmp.anchoredPosition = this.v2LoopPos;
                    }
                }
                else
                {
                    if (fCanScrollX > this.fDis * 2.5f)
                    {
                        fCurX = fCurX - 6 * this.fDis;
                        v2LoopPos.x = fCurX;
                        rtTmp.anchoredPosition = v2LoopPos;
                    }
                }
            }
        }

        private void UpdateUIPos()
        {
        }

        /// <summary>
        /// 根据iIdx激活地球
        /// </summary>
        private void ActiveEarth(int iIdx)
        {
            // Shows only the child at iIdx; an out-of-range index hides every child.
            for (int iPos = 0; iPos < this.trEarth.childCount; iPos++)
            {
                if (iPos == iIdx)
                    this.trEarth.GetChild(iPos).gameObject.SetActive(true);
                else
                    this.trEarth.GetChild(iPos).gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 计算最近的X轴距离
        /// </summary>
        private float CalcDelX()
        {
            int iCount = this.arrTrPos.Length;

            float fLeastDelX = float.MaxValue;
            float fCurDelX = 0;
            float fCurAbsDelX = 0;
            float fFinalDelX = 0;
            for (int iIter = 0; iIter < iCount; iIter++)
            {
                // Signed distance that would move this point onto the scroll view's center.
                fCurDelX = this.transSr.position.x - arrTrPos[iIter].position.x;
                fCurAbsDelX = Mathf.Abs(fCurDelX);
                // Strict less-than keeps the earlier list entry on a tie. As a side effect,
                // iCurChapterId becomes the nearest point's name. With the center at 0 and points
                // at 3 and -1, the method returns 1.
                if (fCurAbsDelX < fLeastDelX)
                {
                    fLeastDelX = fCurAbsDelX;
                    fFinalDelX = fCurDelX;
                    //赋值当前的向
                    this.iCurChapterId = int.Parse(this.arrTrPos[iIter].gameObject.name);
                }
            }
            return fFinalDelX;
        }

        /// <summary>
        /// 获取中间的Group
        /// </summary>
        private Transform GetMiddleGroup()
        {
            int iGroupCount = trContent.childCount;
            Transform trMiddleGroup = null;
            float fTmpX = 0;
            // The tolerance is one hundredth of the scroll-view width, compared against
            // world-space x.
            float fTmpDis = fDis / 100;
            for (int iGroup = 0; iGroup < iGroupCount; iGroup++)
            {
                trMiddleGroup = this.arrRtGroup[iGroup].transform;
                fTmpX = trMiddleGroup.position.x - transSr.position.x;
                if (fTmpX > -fTmpDis && fTmpX < fTmpDis)
                {
                    return trMiddleGroup;
                }
            }
            // If no group is within tolerance, the last group checked is returned.
            return trMiddleGroup;
        }

        /// <summary>
        /// 惯性跟随地球
        /// </summary>
        private IEnumerator FollowOnEndDrag()
        {
            // Keeps the earth and group looping in step with ScrollRect inertia until speed falls
            // to 1 or below, then centers on the nearest point.
            while (this.sr.velocity.magnitude > 1f)
            {
                this.DoFollow();
                // Yielding 0 resumes the loop on the next frame.
                yield return 0;
            }
            this.sr.velocity = Vector2.zero;
            StartCoroutine("DoCenter");
        }

        /// <summary>
        /// 居中
        /// </summary>
        private IEnumerator DoCenter()
        {
            // Blocks OnClickLastNextChapter until the glide completes.
            this.bIsCentering = true;
            // Also sets iCurChapterId to the nearest point, which the earth and the Lua callback
            // use afterwards.
            float fClosestDis = this.CalcDelX();
            Vector3 v3CurPos = this.trContent.position;
            float fTargetPosX = v3CurPos.x + fClosestDis;
            bool bCentering = true;
            while (bCentering)
            {
                // Each frame covers the fraction fCenterSpeed * deltaTime of the remaining
                // distance, giving an ease-out. With speed 5 at 50 fps, 10 units left moves 1
                // unit. Mathf.Lerp clamps that fraction at 1.
                v3CurPos.x = Mathf.Lerp(this.trContent.position.x, fTargetPosX, fCenterSpeed * Time.deltaTime);
                this.trContent.position = v3CurPos;
                // This approach never lands exactly on the target, so the content snaps once it is
                // within 0.001.
                if (Mathf.Abs(this.trContent.position.x - fTargetPosX) < 0.001f)
                {
                    v3CurPos.x = fTargetPosX;
                    this.trContent.position = v3CurPos;
                    bCentering = false;
                }
                // Keeps the earth rotation and group looping in step with the glide.
                this.DoFollow();
                yield return 0;
            }
            // Chapter ids start at 1 while earth children start at 0.
            this.ActiveEarth(this.iCurChapterId - 1);
            //调用Lua方法，对外提供接口
            if (!string.IsNullOrEmpty(this.strLuaModule) && !string.IsNullOrEmpty(this.strLuaFunc))
                Util.CallMethod(this.strLuaModule, this.strLuaFunc, this.iCurChapterId);
            this.bIsCentering = false;
        }

        /// <summary>
        /// Same glide as DoCenter but to a given offset. It keeps the iCurChapterId set by the
        /// caller instead of recomputing it.
        /// </summary>
        private IEnumerator InitCenter(float fDistance)
        {
            this.bIsCentering = true;
            Vector3 v3CurPos = this.trContent.position;
            float fTargetPosX = v3CurPos.x + fDistance;
            bool bCentering = true;
            while (bCentering)
            {
                v3CurPos.x = Mathf.Lerp(this.trContent.position.x, fTargetPosX, fCenterSpeed * Time.deltaTime);
                this.trContent.position = v3CurPos;
                if (Mathf.Abs(this.trContent.position.x - fTargetPosX) < 0.001f)
                {
                    v3CurPos.x = fTargetPosX;
                    this.trContent.position = v3CurPos;
                    bCentering = false;
                }
                this.DoFollow();
                yield return 0;
            }
            this.ActiveEarth(this.iCurChapterId - 1);
            //调用Lua方法，对外提供接口
            if (!string.IsNullOrEmpty(this.strLuaModule) && !string.IsNullOrEmpty(this.strLuaFunc))
                Util.CallMethod(this.strLuaModule, this.strLuaFunc, this.iCurChapterId);
            this.bIsCentering = false;
        }
    }
}
