/*
 * Connects socket traffic and HTTP requests to Lua scripts. Socket messages can arrive on any
 * thread through the static AddEvent. They wait in a locked queue until Update drains it on the
 * main thread and hands each one to the facade as a "DispatchMessage" command. The SocketClient is
 * created lazily, registered in Awake and removed in OnDestroy. Each HTTP helper starts a
 * coroutine that waits for a WWW request, fetches LuaManager on first need, and passes the
 * response text or error to a Lua function.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using Debug = UnityEngine.Debug;
using System.Collections.Generic;
using System;

namespace LuaFramework {
    public class NetworkManager : Manager {
        /// <summary>
        /// Stays null until the SocketClient property is first read; CheckNetConnected reads this
        /// field directly, so it never creates a client.
        /// </summary>
        SocketClient socket; 
        private static readonly object m_lockObject = new object();
        /// <summary>
        /// Static queue that receives server messages through AddEvent. AddEvent and Update take
        /// m_lockObject, so callers on other threads can add to it.
        /// </summary>
        static Queue<KeyValuePair<int, ByteBuffer>> mEvents = new Queue<KeyValuePair<int, ByteBuffer>>();

        LuaManager luaMgr;

        /// <summary>
        /// 初始化游戏管理器
        /// </summary>
        void Awake() {
            Init();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        void Init() {
            this.SocketClient.OnRegister();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void OnInit() {
            // Calls "Start" on the Lua "Network" module through CallMethod; Unload below does the
            // same with "Unload".
            CallMethod("Start");
        }
        /// <summary>
        /// 卸载网络监听
        /// </summary>
        public  void Unload() {
            CallMethod("Unload");
        }
        /// <summary>
        /// 执行Lua方法
        /// </summary>
        public object[] CallMethod(string func, params object[] args) {
            return Util.CallMethod("Network", func, args);
        }

        /// <summary>
        /// Lazily creates the client on first access, so Awake's Init normally creates it and every
        /// later call reuses that one instance.
        /// </summary>
        SocketClient SocketClient 
        {
            get {
                if (socket == null) socket = new SocketClient();
                return socket;
            }
        }

         /// <summary>
        /// 添加一个事件
        /// </summary>
        public static void AddEvent(int _event, ByteBuffer data) {
            // Pairs with the lock in Update so an enqueue from a socket thread cannot interleave
            // with a dequeue on the main thread.
            lock (m_lockObject) {
                mEvents.Enqueue(new KeyValuePair<int, ByteBuffer>(_event, data));
            }
        }

        void Update() {
            if (mEvents.Count > 0) {
                // Drains every queued event in one frame; the lock is held only for each Dequeue,
                // not during dispatch, so producers are not blocked while the facade handles a
                // message.
                while (mEvents.Count > 0) {
                    KeyValuePair<int, ByteBuffer> _event;
                    lock (m_lockObject) _event = mEvents.Dequeue();
                   facade.SendMessageCommand("DispatchMessage", _event);            
                }
            }
           
        }

        public void SendConnect() {
            this.SocketClient.SendConnect();
             
        }

        /// <summary>
        /// 断开服务器
        /// </summary>
        public void EndConnect() {
            this.SocketClient.Close();
             
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        public void SendMessage(ByteBuffer buffer) {
            this.SocketClient.SendMessage(buffer);
        }

        /// <summary>
      /// 析构函数
      /// </summary>
        void OnDestroy() {
            // Reads through the property, so if no client existed yet, one is created just to be
            // removed.
            this.SocketClient.OnRemove();
            Debug.Log("~NetworkManager was destroy");
        }
        /**Http请求处理*/
        public IEnumerator SendGet(string _url) {
            WWW getData = new WWW(_url);
            // Yielding the WWW object suspends the coroutine until the request finishes; the
            // isDone loop after it is an extra wait.
            yield return getData;
            while (!getData.isDone) {
                yield return null;
            }
           
            // luaMgr is cached in a field shared by all request coroutines, so only the first
            // completed request performs the lookup.
            if (luaMgr == null) luaMgr = AppFacade.Instance.GetManager<LuaManager>("LuaManager");


            if (string.IsNullOrEmpty(getData.error)) {
                // Both outcomes call the Lua function "eventfromCS3", with "onHttpMsg" plus the
                // body on success and "HttpError" plus the message on failure.
                luaMgr.CallFunction("eventfromCS3", "onHttpMsg", getData.text);

            }
            else {
                luaMgr.CallFunction("eventfromCS3", "HttpError", getData.error);
            }
        }

        /**接口服务器请求*/
        public void getHttp(string _url) {
            StartCoroutine(SendGet(_url));
        }

        /**接口服务器请求（php）*/
        public void sendPHPData(WWWForm data, string url) {
            StartCoroutine(SendGetPHP(data, url));
        }

        /**邦邦喊战斗日志 */
        public IEnumerator SendGetZhanBao(string _url, WWWForm data) {
            WWW getData = new WWW(_url, data);
            yield return getData;
            while (!getData.isDone) {
                yield return null;
            }
            if (luaMgr == null) luaMgr = AppFacade.Instance.GetManager<LuaManager>("LuaManager");
            if (string.IsNullOrEmpty(getData.error)) {
                byte[] content = getData.bytes;
                int contentLength = content.Length;
                // Builds a length-prefixed frame. For example, a 10-byte body gives a 14-byte
                // buffer whose first 4 bytes hold 10 in the machine's byte order, followed by the
                // body.
                byte[] buffer = new byte[contentLength + 4];
                byte[] contentLengthBytes = BitConverter.GetBytes(contentLength);
                Buffer.BlockCopy(contentLengthBytes, 0, buffer, 0, 4);
                Buffer.BlockCopy(content, 0, buffer, 4, contentLength);
                ByteBuffer bbuffer = new ByteBuffer(buffer);

                luaMgr.CallFunction("OnGetHttpZhanbao", bbuffer);
            } else {
                // On failure nothing reaches Lua; the error is only logged.
                Debug.LogError("zhanbao ERROR!" + getData.error);
            }
        }

        /**邦邦喊战斗日志 */
        public void getZhanBaoHttp(string _url, string sIID, int nServerId) {

            // Supplying a form makes WWW send a POST with the fields iid and serverid.
            WWWForm loginData = new WWWForm();

            loginData.AddField("iid", sIID);
            loginData.AddField("serverid", nServerId);
            StartCoroutine(SendGetZhanBao(_url, loginData));
        }

        /**接口服务器请求（php）*/
        public IEnumerator SendGetPHP(WWWForm data, string url) {
            WWW getData = new WWW(url, data);
            yield return getData;
            while (!getData.isDone) {
                yield return null;
            }
            if (luaMgr == null) luaMgr = AppFacade.Instance.GetManager<LuaManager>("LuaManager");
            if (string.IsNullOrEmpty(getData.error)) {
                // Mirrors SendGet but reports through the event names "onPHPMsg" and
                // "PHPDataError".
                luaMgr.CallFunction("eventfromCS3", "onPHPMsg", getData.text);
            } else {
                luaMgr.CallFunction("eventfromCS3", "PHPDataError", getData.error);
            }

        }

        /**支付请求*/
        public void sendHttpData(WWWForm data, string url, string eventStrSuc,string eventStrError) {
            // The caller picks which Lua event names receive the success text and the error.
            StartCoroutine(GetHttpData(data, url, eventStrSuc, eventStrError));
        }


        public IEnumerator GetHttpData(WWWForm data, string url, string eventStrSuc, string eventStrError) {
            WWW getData = new WWW(url, data);
            yield return getData;
            while (!getData.isDone) {
                yield return null;
            }
            if (luaMgr == null) luaMgr = AppFacade.Instance.GetManager<LuaManager>("LuaManager");
            if (string.IsNullOrEmpty(getData.error)) { 
                // Passing false omits a byte-order mark. The response text is encoded to UTF-8 and
                // decoded again before it is handed to Lua.
                UTF8Encoding utf8 = new UTF8Encoding(false);
                Byte[] textBytes = utf8.GetBytes(getData.text);

               luaMgr.CallFunction("eventfromCS3", eventStrSuc, utf8.GetString(textBytes));
            } else {

                luaMgr.CallFunction("eventfromCS3", eventStrError,  getData.error);

            }
        }

        /**支付测试*/
        public void PayTest() {
            StartCoroutine(Test2());
        }

        /**支付测试*/
        public IEnumerator Test2() {
            // Posts fixed form fields to AppConst.PayUrl and only logs the reply; no Lua callback
            // is made, though luaMgr is still fetched.
            string url = AppConst.PayUrl;

            string strPayload = "RECEIPT_PLACEHOLDER";
             
            WWWForm data = new WWWForm();
            data.AddField("type", "apple");
            data.AddField("receipt", strPayload);
            data.AddField("userid", "0001");
            WWW getData = new WWW(url, data);
            yield return getData;
            while (!getData.isDone) {
                yield return null;
            }
            if (luaMgr == null) luaMgr = AppFacade.Instance.GetManager<LuaManager>("LuaManager");
            if (string.IsNullOrEmpty(getData.error)) {
                Debug.Log("44444:" + getData.text);
            } else {

                Debug.Log("3333:" + getData.error);

            }
        }

        /// <summary>
        /// 检测是否连接网络
        /// true  已经连接
        /// false 没有连接
        /// </summary>
        /// <returns></returns>
		public bool CheckNetConnected() { 
            // Returns false when no client has been created yet, and also when the client reports
            // no TCP connection.
            if (socket != null) {
                if (socket.IsTcpClientConnected())
                    return true;
            }
            return false;
        }
    }
}
