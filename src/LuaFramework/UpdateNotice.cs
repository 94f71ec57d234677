using System;
using UnityEngine;
using UnityEngine.UI;

namespace LuaFramework {
    /// <summary>
    /// The update notice on NoticePanel: a text (first Text child) and a button (first Button
    /// child) that hides the panel and runs the notice's action. The panel stays active in the
    /// scene (GameObject.Find sees only active objects); its children are hidden until shown.
    /// </summary>
    public class UpdateNotice : MonoBehaviour {
        private Action m_OnButton;
        private Button m_Button;

        public string NoticeText { get; private set; }

        void Awake() {
            SetChildrenActive(false);
        }

        /// <summary>
        /// Shows AppConst.arrTEXT[n], or text when given.
        /// </summary>
        public void ShowNotice(int n, string text, Action onButton) {
            NoticeText = string.IsNullOrEmpty(text) ? AppConst.arrTEXT[n] : text;
            m_OnButton = onButton;
            for (int i = 0; i < transform.childCount; i++) {
                GameObject child = transform.GetChild(i).gameObject;
                Text txt = child.GetComponent<Text>();
                if (txt != null) txt.text = NoticeText;
                if (m_Button == null) {
                    m_Button = child.GetComponent<Button>();
                    if (m_Button != null) m_Button.onClick.AddListener(OnButton);
                }
            }
            SetChildrenActive(true);
            gameObject.SetActive(true);
        }

        void OnButton() {
            gameObject.SetActive(false);
            Action action = m_OnButton;
            m_OnButton = null;
            if (action != null) action();
        }

        void SetChildrenActive(bool active) {
            for (int i = 0; i < transform.childCount; i++) {
                transform.GetChild(i).gameObject.SetActive(active);
            }
        }
    }
}
