/*
 * Instantiates UI prefabs under the canvases found at UIRoot/Canvas and UIRoot/CanvasTop, fits
 * each to its parent, attaches a LuaBehaviour and hands the new object to an optional Lua
 * callback. CreatePanel puts requests in waitlist so ResManager.LoadPrefab loads run one at a
 * time. Only a call that finds the queue empty starts loading. Every end of a load calls
 * NextPanel, whether it built a panel, found one already present or got no prefab; NextPanel
 * dequeues that request and starts the next through CreatePanelNoPush. CreateUI builds an already
 * loaded prefab at once on either canvas, and ClosePanel and CloseUI destroy a child by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LuaFramework {
    public class PanelManager : Manager {

        private Transform parent;
        private Transform parent_top;     // 父对象

        private Transform Parent
        {
            get
            {
                // Unity overloads == so a cached transform whose object was destroyed compares
                // equal to null, and the canvas is looked up again; GameObject.Find returns null
                // when no active object matches the path.
                if (parent == null)
                {
                    GameObject go = GameObject.Find("UIRoot/Canvas");
                    if (go != null)
                        parent = go.transform;
                }

                return parent;
            }
        }

        /// <summary>
        /// Same lazy, cached lookup as Parent, but for the UIRoot/CanvasTop canvas used by CreateUI
        /// and CloseUI when bTop is true and as ClosePanel's fallback.
        /// </summary>
        private Transform Parent_Top
        {
            get
            {
                if (parent_top == null)
                {
                    GameObject go = GameObject.Find("UIRoot/CanvasTop");
                    if (go != null)
                        parent_top = go.transform;
                }

                return parent_top;
            }
        }

        /// <summary>
        /// Pending CreatePanel requests. The head entry is the one being loaded; later entries wait
        /// until the running load ends and NextPanel starts them.
        /// </summary>
        Queue<PanelSSL> waitlist = new Queue<PanelSSL>();

        void Awake() {
            // Keeping UIRoot across scene loads keeps both canvases and every panel under them
            // alive, so the cached transforms stay valid after a scene change.
            GameObject go = GameObject.Find("UIRoot");
            GameObject.DontDestroyOnLoad(go);
        }

        /// <summary>
        /// 创建面板(没有调用push)
        /// </summary>
        public void CreatePanelNoPush(string strAbName, string strAssetName, LuaInterface.LuaFunction func,string scenename) {
            // Loads the request at the head of waitlist, so it does not enqueue. When it ends it
            // starts the next queued request, which keeps loads one at a time.
            string strABName                = strAbName.ToLower() + ".unity3d";
            string assetName                = strAssetName;
            // Panels are named asset name plus scene name, for example asset Shop and scene Main
            // gives ShopMain; if such a child exists no second copy is built and the queue moves
            // on.
            if (Parent.Find(assetName + scenename) != null) {
                NextPanel();
                return;
            }

            // The bundle name is lowercased and suffixed, so Bag becomes bag.unity3d; the lookup
            // for an existing child uses the asset name as passed.
            ResManager.LoadPrefab(strABName, assetName, delegate(UnityEngine.Object[] objs) {
                // Every exit from this callback calls NextPanel; if one did not, the request would
                // stay at the head and no later request would ever start.
                if (objs.Length == 0) { NextPanel(); return; }
                GameObject prefab           = objs[0] as GameObject;
                if (prefab == null)         { NextPanel(); return; }

                GameObject go               = GameObject.Instantiate(prefab) as GameObject;
                go.name                     = assetName + scenename;
                go.layer                    = LayerMask.NameToLayer("UI");
                go.transform.SetParent(Parent);

                // With both offsets zero the rect matches its anchors exactly, so a prefab
                // anchored to stretch fills the canvas whatever offsets it was saved with.
                RectTransform rt              = go.GetComponent<RectTransform>();
                rt.anchoredPosition           = new Vector2(0, 0);
                rt.anchoredPosition3D         = new Vector3(0, 0, 0);
                rt.localRotation              = Quaternion.identity;
                rt.localScale                 = Vector3.one;

                rt.offsetMin                  = new Vector2(0, 0);
                rt.offsetMax                  = new Vector2(0, 0);

                LuaBehaviour lb                                 = go.AddComponent<LuaBehaviour>();
                // abname keeps the bundle name as the caller passed it, not the lowercased
                // .unity3d form used for loading.
                lb.abname = strAbName;
                // The callback runs before NextPanel, so the next queued load starts only after
                // the Lua side has seen this panel.
                if (func != null)
                    func.Call<GameObject>(go);
                NextPanel();

            });
        }

        /// <summary>
        /// 创建面板
        /// </summary>
        public void CreatePanel(string strAbName, string strAssetName, LuaInterface.LuaFunction func,string sceneName) {

            PanelSSL pssl = new PanelSSL(strAbName, strAssetName, func, sceneName);
            waitlist.Enqueue(pssl);
            // Example: calls for A, B and C in quick succession enqueue all three, but only A
            // loads; when A ends NextPanel dequeues A and starts B, which stays at the head until
            // it ends and starts C.
            if (waitlist.Count > 1)
                return;

            string strABName                = strAbName.ToLower() + ".unity3d";
            string assetName                = strAssetName;
            if (Parent.Find(assetName + sceneName) != null) {
                NextPanel();
                return;
            }

            ResManager.LoadPrefab(strABName, assetName, delegate(UnityEngine.Object[] objs) {
                if (objs.Length == 0) { NextPanel(); return; }
                GameObject prefab           = objs[0] as GameObject;
                if (prefab == null)         { NextPanel(); return; }

                GameObject go               = GameObject.Instantiate(prefab) as GameObject;
                go.name                     = assetName + sceneName;
                go.layer                    = LayerMask.NameToLayer("UI");
                go.transform.SetParent(Parent);

                RectTransform rt              = go.GetComponent<RectTransform>();
                rt.anchoredPosition           = new Vector2(0, 0);
                rt.anchoredPosition3D         = new Vector3(0, 0, 0);
                rt.localRotation              = Quaternion.identity;
                rt.localScale                 = Vector3.one;

                rt.offsetMin                  = new Vector2(0, 0);
                rt.offsetMax                  = new Vector2(0, 0);

                LuaBehaviour lb                                 = go.AddComponent<LuaBehaviour>();
                lb.abname = strAbName;
                if (func != null)
                    func.Call<GameObject>(go);

                //创建完当前面板删除，并检测队列中下一个
                NextPanel();
            });
        }

        /// <summary>
        /// Takes the ended request off waitlist and loads the next one through CreatePanelNoPush;
        /// that one stays at the head until it ends, so a new CreatePanel waits behind it.
        /// </summary>
        void NextPanel() {
            // The head is always the request that just ended, so it is dequeued first; Peek then
            // leaves the next request at the head while it loads, which makes a new CreatePanel
            // wait behind it.
            waitlist.Dequeue();
            if (waitlist.Count != 0) //创建下一个面板
            {
                PanelSSL w = waitlist.Peek();
                this.CreatePanelNoPush(w.abName, w.assetName, w.fun, w.objname);
            }
        }

        /// <summary>
        /// 关闭面板
        /// </summary>
        public void ClosePanel(string name) {
            // Searches the main canvas first, then the top canvas; only the first match is
            // destroyed, and Destroy takes effect at the end of the frame.
            var panel                   = Parent.Find(name);
            if (panel == null)
                panel                   = Parent_Top.Find(name);
            if (panel == null)
                return;

            Destroy(panel.gameObject);
        }

        /// <summary>
        /// 创建UI界面
        /// </summary>
        public void CreateUI(string strUIName, UnityEngine.Object objUIPrefab, LuaInterface.LuaFunction luaFunc, bool bTop = false)
        {
            // 如果为空直接返回
            if (objUIPrefab == null)
                return;

            Transform parent            = bTop ? Parent_Top : Parent;
            // 如果已经存在
            if (parent.Find(strUIName) != null)
                return;

            GameObject go               = Instantiate(objUIPrefab) as GameObject;
            go.name						= strUIName;
            go.layer                    = LayerMask.NameToLayer("UI");
            go.transform.SetParent(parent);

            RectTransform rt            = go.GetComponent<RectTransform>();
            rt.anchoredPosition           = new Vector2(0, 0);
            rt.anchoredPosition3D         = new Vector3(0, 0, 0);
            rt.localRotation              = Quaternion.identity;
            rt.localScale                 = Vector3.one;

            rt.offsetMin                  = new Vector2(0, 0);
            rt.offsetMax                  = new Vector2(0, 0);

            LuaBehaviour lb             = go.AddComponent<LuaBehaviour>();
            // Here bSeltaZa is set on the LuaBehaviour and abname is left unset, unlike panels
            // built through CreatePanel.
            lb.bSeltaZa = true;

            if (luaFunc != null)
                luaFunc.Call<GameObject>(go);
        }

        /// <summary>
        /// 关闭UI界面
        /// </summary>
        public void CloseUI(string strUIName, bool bTop = false)
        {
            // Unlike ClosePanel, only the canvas chosen by bTop is searched.
            Transform parent            = bTop ? Parent_Top : Parent;

            Transform trans             = parent.Find(strUIName);
            if (trans == null)
                return;

            Destroy(trans.gameObject);
        }

        /// <summary>
        /// Holds one queued CreatePanel request; objname carries the scene name, which NextPanel
        /// passes back as CreatePanelNoPush's scenename.
        /// </summary>
        public class PanelSSL
        {
            public string abName;
            public string assetName;
            public LuaInterface.LuaFunction fun;
            public string objname;
            public PanelSSL(string abName, string assetName, LuaInterface.LuaFunction fun, string objname)
            {
                this.abName = abName;
                this.assetName = assetName;
                this.fun = fun;
                this.objname = objname;
            }
        };
    }
}
