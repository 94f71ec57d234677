/*
 * Shows a Spine animation and a mask when the object is enabled, and hides both after fDelayHide
 * seconds or when OnClickMask runs. While bCanPlay is false, an enable only hides the animation
 * and sets bCanPlay to true half a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

namespace LuaFramework
{
    public class PlayClassicAIAnim : MonoBehaviour
    {
        //控制动画的播放，如果按键比较快，粒子效果有压盖情况，不管一个按键屏蔽一段时间
        public bool bCanPlay;
        public SkeletonAnimation spineAnim;
        public GameObject goAnimMask;
        //动画显示多长时间，修改动画配置之后，这个数值也需要修改
        public float fDelayHide;

        private IEnumerator coroutine;

        public void OnEnable()
        {
            if (!bCanPlay)
            {
                spineAnim.gameObject.SetActive(false);
                this.Invoke("ResetCanPlay", 0.5f);
                return;
            }
            ShowSpineAnim();
            // The coroutine is kept in a field so that OnClickMask can stop the pending hide.
            coroutine = DelayHide(fDelayHide);
            StartCoroutine(coroutine);
        }

        public IEnumerator DelayHide(float fDelayTime)
        {
            yield return new WaitForSeconds(fDelayTime);
            HideSpineAnim();
            StopCoroutine(coroutine);
            coroutine = null;
        }

        public void OnClickMask()
        {
            // coroutine is null before the first play and after the timed hide has run; in those
            // cases a click does nothing.
            if (null == coroutine) return;
            StopCoroutine(coroutine);
            HideSpineAnim();
        }

        public void ShowSpineAnim()
        {
            spineAnim.AnimationName = "animation";
            spineAnim.gameObject.SetActive(true);
            goAnimMask.SetActive(true);
        }

        public void HideSpineAnim()
        {
            goAnimMask.SetActive(false);
            spineAnim.gameObject.SetActive(false);
            spineAnim.AnimationName = string.Empty;
        }

        private void ResetCanPlay()
        {
            bCanPlay = true;
        }
    }
}
