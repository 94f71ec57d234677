/*
 * Shows update progress as "done/total" in the first child that has a Text. SetAllProgress sets
 * the counts, SetUpDateLoading shows the object and turns on a per-frame refresh, and UpdateDone
 * fills the count and hides it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LuaFramework {
    /// <summary>
    /// Download progress on the UpdateRes object: "done/total" in its first Text child.
    /// </summary>
    public class UpProgress : MonoBehaviour {
        public WWW www;             // the file downloading now
        private int m_nTotal;
        private int m_nCurrent;
        private bool m_bLoading;

        public string ProgressText { get; private set; }

        public void SetAllProgress(int total, int current) {
            m_nTotal = total;
            m_nCurrent = current;
            ShowProgress();
        }

        public void SetUpDateLoading(bool bLoading) {
            m_bLoading = bLoading;
            gameObject.SetActive(bLoading);
        }

        public void UpdateDone() {
            m_bLoading = false;
            www = null;
            // Makes the final text read total/total, e.g. 5/5, before the object is hidden.
            m_nCurrent = m_nTotal;
            ShowProgress();
            gameObject.SetActive(false);
        }

        void Update() {
            if (m_bLoading) ShowProgress();
        }

        void ShowProgress() {
            int done = m_nCurrent;
            // While loading, a finished www counts as one more: with total 5, current 2 and www
            // done, the text reads 3/5.
            if (m_bLoading && www != null && www.isDone) done++;
            ProgressText = done + "/" + m_nTotal;
            for (int i = 0; i < transform.childCount; i++) {
                Text txt = transform.GetChild(i).GetComponent<Text>();
                if (txt != null) {
                    txt.text = ProgressText;
                    break;
                }
            }
        }
    }
}
