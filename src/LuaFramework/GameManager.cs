/*
 * Runs the game client's start-up inside Unity. It keeps itself alive across scenes and checks
 * whether the resources bundled in the app package are newer than those already unpacked on the
 * device. It then asks a remote endpoint for the target resource version and, from that answer,
 * forces an app reinstall, unpacks the bundled upk archives into the data folder, or goes straight
 * to the incremental update. The incremental update compares the server's files.txt with the local
 * one by MD5, downloads changed files one at a time and appends each finished entry to the local
 * files.txt. Control passes down a chain of coroutines, each starting the next, with shared fields
 * carrying state between them: the remote version, the parallel download lists and the unpack
 * counters that ExtractProgress writes and Update and UnpackZip poll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LuaFramework;
using UnityEngine;
using UnityEngine.UI;
using YZL.Compress.Info;
using YZL.Compress.UPK;

namespace LuaFramework
{
    public class GameManager : Manager {
        /// <summary>
        /// Static, so every GameManager instance shares it; OnInitialize sets it true once Lua has
        /// started, and GAME_RUN exposes it read-only.
        /// </summary>
        protected static bool initialize = false;
        /// <summary>
        /// First line of files.txt. OnUpdateResource first loads it from the local list and then
        /// overwrites it with the server's first line, and RewriteFilesTxt writes it back as the
        /// header line.
        /// </summary>
        private string Version;
        // 准备解压资源
        private GameObject m_goPrepareRes;
        /// <summary>
        /// Loading bar widgets found under PrepareRes; SetExtractLoading sets the width of
        /// m_rtImgLoading to 1000 times the progress ratio.
        /// </summary>
        private Image m_imgLoading;
        private Text m_txtLoading;
        private RectTransform m_rtImgLoading;
        // 网络更新
        private GameObject m_goUpdateObj;
        //app更新
        private UpProgress m_progressClass;
        private UpdateNotice m_UpdateNotice;
        private byte[] serverByte;
        private AppsFlyerHelper appsFlyerHelper;

        /// <summary>
        /// Filled by OnThreadCompleted when a threaded download finishes and queried by IsDownOK.
        /// </summary>
        List<string> downloadFiles = new List<string>();
        /// <summary>
        /// UpDataFiles, LocalDataFiles and listUpdate are parallel: index i of each refers to the
        /// same file (remote URL, local path, server files.txt line), and StartDownLoadData depends
        /// on them staying aligned.
        /// </summary>
        List<string> UpDataFiles = new List<string>();
        List<string> LocalDataFiles = new List<string>();
        /// <summary>
        /// Relative path to MD5, parsed from the local files.txt and rewritten to disk after the
        /// entries being replaced are removed.
        /// </summary>
        Dictionary<string, string> LocalMd5 = new Dictionary<string, string>();
        List<string> listUpdate = new List<string>();

        /// <summary>
        /// Dotted version string from the server. DoCompareVer compares its second component with
        /// AppConst.nAppVer, and OnUpdateResource appends the whole string to AppConst.WebUrl to
        /// form the update folder URL.
        /// </summary>
        private string m_strRemoteVer = string.Empty;
        private string m_strAppUrl = string.Empty;
        /// <summary>
        /// True while archives are being extracted. Update, UnpackZip and OnExtractResourceEx poll
        /// it, and only ExtractProgress clears it.
        /// </summary>
        private bool m_bUnpack = false;
        /// <summary>
        /// Latest done and total byte counts reported by the extraction progress callback.
        /// </summary>
        private long m_lNow;
        private long m_lAll;
        /// <summary>
        /// -1 while StreamingAssetsZip.upk is being unpacked, then the index into AppConst.arrZip
        /// of the archive in progress; reaching arrZip.Length ends unpacking, and SetExtractLoading
        /// also uses it for the unpack bar.
        /// </summary>
        private int m_nArrIdx = -1;

        public static bool GAME_RUN
        {
            get { return initialize; }
        }

        /// <summary>
        /// Runs before Start, so the loading bar references exist before any progress call; the
        /// panel is shown here.
        /// </summary>
        void Awake()
        {
            if(m_goPrepareRes == null)
            {
                m_goPrepareRes = GameObject.Find("UIRoot/CanvasTop/PrepareRes");
                m_goPrepareRes.SetActive(true);
                m_imgLoading = m_goPrepareRes.transform.Find("imgLoading").gameObject.GetComponent<Image>();
                m_txtLoading = m_goPrepareRes.transform.Find("txtLoading").gameObject.GetComponent<Text>();
                m_rtImgLoading = m_imgLoading.GetComponent<RectTransform>();
            }
        }

        void Start()
        {
            Init();
        }

        void Update()
        {
            // Escape is forwarded to the Lua function OnEscap only once a LuaManager is registered
            // with the facade.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                LuaManager luaMgr = AppFacade.Instance.GetManager<LuaManager>("LuaManager");
                if (luaMgr)
                {
                    luaMgr.CallFunction("OnEscap");
                }
            }

            if(m_bUnpack)
            {
                // m_lAll stays zero until the first progress callback, so nothing is redrawn
                // before extraction reports a size.
                if(0 == m_lAll)
                {
                    //没有可用空间
                    return;
                }

                // A finished archive is passed as (100,100) rather than its real counts, which
                // could be (1,1), the pair that SetExtractLoading reserves for the
                // extraction-complete text.
                if(m_lAll == m_lNow)
                {
                    SetExtractLoading(100.0f, 100.0f, string.Empty, false);
                }
                else
                {
                    SetExtractLoading(m_lAll, m_lNow, string.Empty, false);
                }
            }
        }

        void Init()
        {
            // Keeps this object and the main camera alive across scene loads, so the coroutines
            // started here keep running.
            DontDestroyOnLoad(gameObject);  //防止销毁自己

            GameObject objCamera = GameObject.Find("Main Camera");
            DontDestroyOnLoad(objCamera);

            // The screen is kept awake during long unpacks and downloads, and the frame rate is
            // capped at 60.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Application.targetFrameRate = 60;

            // UI parts are found by hierarchy path; if any path is missing, GetComponent is called
            // on null and throws before the update chain starts.
            m_goUpdateObj = GameObject.Find("UIRoot/CanvasTop/UpdateRes");
            m_progressClass = m_goUpdateObj.GetComponent<UpProgress>();
            m_UpdateNotice = GameObject.Find("UIRoot/CanvasTop/NoticePanel").GetComponent<UpdateNotice>();

            appsFlyerHelper = GameObject.Find("GameManager/AppsFlyerTrackerCallbacks").GetComponent<AppsFlyerHelper>();

            StartCoroutine(DeleteOldPackRes());
        }

        /// <summary>
        /// Compares the resource code version in the bundled files.txt with the one in the unpacked
        /// data. If the app package carries newer resources that match the app's own version, it
        /// deletes the cached archive and the extracted data, so CheckExtractResource later finds
        /// no data and extracts again.
        /// </summary>
        IEnumerator DeleteOldPackRes()
        {
            string inPath = Util.AppContentPath();
            // The upk archives live one folder above the data path. For example,
            // ".../luaframework/" becomes ".../", which matches the dataPath + "../" used when
            // unpacking.
            string outPath = Util.DataPath.Replace("LuaFramework".ToLower() + "/", string.Empty);
            string projOutPath = Util.DataPath;

            string inFile = inPath + "files.txt";
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WindowsEditor)
            {
                inFile = "file:///" + inFile;
            }

            string outFile = outPath + "files.txt";
            string outProjFile = projOutPath + "files.txt";
            bool bInFileOk = false;
            bool bOutFileOk = System.IO.File.Exists(outProjFile);
            Debug.Log("____________________________________________________");
            Debug.Log("sInPath " + inPath);
            Debug.Log("____________________________________________________");
            Debug.Log("sOutPath " + outPath);
            Debug.Log("____________________________________________________");
            Debug.Log("sProjOutPath " + projOutPath);
            Debug.Log("____________________________________________________");
            Debug.Log("sInFile " + inFile);

            WWW wwwFile = new WWW(inFile);
            yield return wwwFile;
            if (wwwFile.isDone)
            {
                if (string.IsNullOrEmpty(wwwFile.error))
                {
                    bInFileOk = true;
                    // The bundled list is written to disk so that File.ReadAllLines can read both
                    // lists the same way.
                    System.IO.File.WriteAllBytes(outFile, wwwFile.bytes);
                }
                else
                {
                    Debug.Log("www error msg:" + wwwFile.error);
                    // If the bundled list can't be read, the coroutine ends here and the version
                    // request is never made.
                    yield break;
                }
            }

            yield return new WaitForEndOfFrame();

            Debug.Log("in:" + bInFileOk + ", out:" + bOutFileOk);
            // On a first install there is no extracted files.txt, so no comparison is made and
            // extraction happens later anyway.
            if (bInFileOk && bOutFileOk)
            {
                string[] inLines = System.IO.File.ReadAllLines(outFile);
                // GetClientCodeVer takes the second dotted number after the colon in the header
                // line, so "x:1.5.3" gives 5.
                int nInVer = GetClientCodeVer(inLines[0]);
                string[] outLines = System.IO.File.ReadAllLines(outProjFile);
                int nOutVer = GetClientCodeVer(outLines[0]);

                Debug.Log("AppConst.nAppVer:" + AppConst.nAppVer + ", inVer:" + nInVer + ", outVer:" + nOutVer);
                // Wipes only when the app's own version equals the bundled one and the bundled one
                // is newer than the unpacked one; with app 5, bundled 5 and unpacked 4 it wipes,
                // and with unpacked 5 it doesn't.
                if (AppConst.nAppVer == nInVer && nInVer > nOutVer)
                {
                    LuaHelper.AF_TrackEvent("af_step_00", "af_step_00");
                    // 安装包中包含的资源版本更新了
                    // 此时首先删除外部包中的 StreamingAssetsZip.upk
                    if (System.IO.File.Exists(outPath + "StreamingAssetsZip.upk"))
                    {
                        Debug.Log("Exists File:" + outPath + "StreamingAssetsZip.upk");
                        System.IO.File.Delete(outPath + "StreamingAssetsZip.upk");
                    }

                    // 删除已经解压出来的资源文件
                     if (System.IO.Directory.Exists(Util.DataPath))
                    {
                        Debug.Log("Exists Directory:" + Util.DataPath);
                        System.IO.Directory.Delete(Util.DataPath, true);
                    }
                }
            }

            if (Application.platform != RuntimePlatform.WindowsEditor)
            {
                // The temporary copy of the bundled list is removed on every platform except the
                // Windows editor.
                System.IO.File.Delete(outFile);
            }

            yield return new WaitForEndOfFrame();

           // 获取远端目标客户端版本
           StartCoroutine(GetClientTargetVer());
            yield break;
        }

        /// <summary>
        /// POSTs the channel, package name and a fixed version field to AppConst.PhpUrl. The random
        /// v parameter makes each request URL different, so a cached response isn't reused. Each
        /// failure shows a notice whose retry action restarts this coroutine.
        /// </summary>
        IEnumerator GetClientTargetVer()
        {
            Action actionNoticeRetry = delegate()
            {
                StartCoroutine(GetClientTargetVer());
            };

            WWWForm form = new WWWForm();
            form.AddField("plat", SDK.SDKManager.Instance.getChannel());
            form.AddField("subchannel", SDK.SDKManager.Instance.getPackageName());
            form.AddField("version", "8");

            int iRandom = UnityEngine.Random.Range(0, 9999);
            string sUrl = AppConst.PhpUrl + "?" + "v=" + iRandom;

            Debug.Log("start to fetch client target ver:" + sUrl + " ||| " + SDK.SDKManager.Instance.getChannel() + " ||| " + "8");
            WWW wwwPhp = new WWW(sUrl, form);
            yield return wwwPhp;

            while (null == wwwPhp || !wwwPhp.isDone)
            {
                yield return null;
            }

            if (string.IsNullOrEmpty(wwwPhp.error))
            {
                LuaHelper.AF_TrackEvent("af_step_01", "af_step_01");
                string retVal = wwwPhp.text;
                // The response must be a JSON array whose first element has name, res_version and
                // appurl fields.
                JsonData jd = JsonMapper.ToObject(retVal);
                JsonData jd2 = jd[0];
                if (jd2 != null)
                {
                    string clientName = (string)jd2["name"];
                    m_strRemoteVer = (string)jd2["res_version"];
                    m_strAppUrl = (string)jd2["appurl"];

                    Debug.Log("GameManager::GetClientTargetVer() srv name:" + clientName + ", client target ver:" + m_strRemoteVer);
                    // An empty res_version shows notice 1 instead of comparing versions.
                    if (!string.IsNullOrEmpty(m_strRemoteVer))
                    {
                        DoCompareVer();
                    }
                    else
                    {
                        m_UpdateNotice.ShowNotice(1, string.Empty, actionNoticeRetry);
                    }
                }
                else
                {
                    m_UpdateNotice.ShowNotice(2, string.Empty, actionNoticeRetry);
                }
            }
            else
            {
                Debug.Log("客户端目标版本号获取失败：" + wwwPhp.error);
                // A transport error shows notice 3, and a null first element shows notice 2; all
                // three failures offer the same retry.
                m_UpdateNotice.ShowNotice(3, string.Empty, actionNoticeRetry);
            }

            yield break;
        }

        /// <summary>
        /// Returns an empty string until GetClientTargetVer has stored a server answer.
        /// </summary>
        public string getStrRemoteVer()
        {
            return m_strRemoteVer;
        }

        /// <summary>
        /// Only the second dotted number of the remote version is compared. With "1.7.20" and
        /// AppConst.nAppVer 7, resources are checked; with nAppVer 6, notice 4 appears and its
        /// action opens appurl, if given, and quits. A version with fewer than two parts or a
        /// non-numeric part makes this throw.
        /// </summary>
        void DoCompareVer()
        {
            Action actionForceUpdate = delegate() {
                if (!string.IsNullOrEmpty(m_strAppUrl))
                {
                    Debug.Log("appurl:" + m_strAppUrl);
                    Application.OpenURL(m_strAppUrl);
                }

                Application.Quit();
            };

            Debug.Log("php srv ret client target version:" + m_strRemoteVer);

            string[] inVers = m_strRemoteVer.Split('.');
            int inSubVer = int.Parse(inVers[1]);

            if (inSubVer != AppConst.nAppVer)
            {
                LuaHelper.AF_TrackEvent("af_step_02", "af_step_02");
                m_UpdateNotice.ShowNotice(4, string.Empty, actionForceUpdate);
            }
            else
            {
                CheckExtractResource();
            }
        }

        //释放资源
        public void CheckExtractResource()
        {
            // Extracted data counts as present only if the data folder, its lua subfolder and
            // files.txt all exist; DebugMode skips extraction either way.
            bool isExists = Directory.Exists(Util.DataPath) &&
                Directory.Exists(Util.DataPath + "lua/") && File.Exists(Util.DataPath + "files.txt");

            if (isExists || AppConst.DebugMode)
            {
                // (1,1) in unpack mode shows the extraction-complete text before the update
                // starts.
                SetExtractLoading(1.0f, 1.0f, string.Empty);
                StartCoroutine(OnUpdateResource());    //开始更新资源
            }
            else
            {
              StartCoroutine(OnExtractResourceEx()); //sd卡资源复制到手机存储卡里
            }
        }

        /// <summary>
        /// Takes the text after the first colon and returns its second dotted number as an int, so
        /// "v:2.14.0" gives 14; input without a colon or a dot throws.
        /// </summary>
        int GetClientCodeVer(string sVer)
        {
            string[] arrLine = sVer.Split(':');
            string sVersion = arrLine[1];
            string[] arrVersion = sVersion.Split('.');
            int nVer = int.Parse(arrVersion[1]);

            return nVer;
        }

        /// <summary>
        /// Compares the first dotted number after the colon in each string; "a:3.1" and "b:3.9"
        /// give true, and "a:3.1" and "b:4.1" give false.
        /// </summary>
        bool VersionContrast(string sVer, string cVer)
        {
            string[] arrVer1 = sVer.Split(':');
            string[] arrVer2 = cVer.Split(':');
            arrVer1 = arrVer1[1].Split('.');
            arrVer2 = arrVer2[1].Split('.');

            int val = int.Parse(arrVer1[0]);
            // 客户端的主版本
            int nClientMainVer = int.Parse(arrVer2[0]);
            if (val != nClientMainVer)
            {
                return false;
            }

            return true;
        }

        // 释放资源
        IEnumerator OnExtractResourceEx()
        {
            LuaHelper.AF_TrackEvent("af_step_03", "af_step_03");

            Debug.Log("开始解压");

            // Set before copying, so Update draws the unpack bar and UnpackZip's loop runs once it
            // starts.
            m_bUnpack = true;
            float fTS1 = Time.time;
            string dataPath = Util.DataPath;    //数据目录
            string resPath = Util.AppContentPath(); //游戏包资源目录

            // Deleting the folder first leaves no stale files from an earlier extraction among the
            // new ones.
            if (Directory.Exists(dataPath))
            {
                Directory.Delete(dataPath, true);
            }
            Directory.CreateDirectory(dataPath);

            // Android reads package content through WWW, and any failed copy ends the coroutine
            // with only a log entry. Other platforms use File.Copy with overwrite.
            if (Application.platform == RuntimePlatform.Android)
            {
                WWW www = new WWW(resPath + "StreamingAssetsZip.upk");
                yield return www;
                if (www.isDone && string.IsNullOrEmpty(www.error))
                {
                    File.WriteAllBytes(dataPath + "../" + "StreamingAssetsZip.upk", www.bytes);
                }
                else
                {
                    Debug.Log("copy " + "StreamingAssetsZip.upk" + " to persistentDataPath falied, error:" + www.error);
                    yield break;
                }

                for (int i = 0; i < AppConst.arrZip.Length; ++i)
                {
                    string sZip = AppConst.arrZip[i] + "_zip.upk";

                    WWW wwwZip = new WWW(resPath + sZip);
                    yield return wwwZip;
                    if (wwwZip.isDone && string.IsNullOrEmpty(wwwZip.error))
                    {
                        File.WriteAllBytes(dataPath + "../" + sZip, wwwZip.bytes);
                    }
                    else
                    {
                        Debug.Log("copy " + sZip + " to persistentDataPath falied, error:" + wwwZip.error);
                        yield break;
                    }
                }
            }
            else
            {
                File.Copy(resPath + "StreamingAssetsZip.upk", dataPath + "../" + "StreamingAssetsZip.upk", true);
                for (int j = 0; j < AppConst.arrZip.Length; ++j)
                {
                    File.Copy(resPath + AppConst.arrZip[j] + "_zip.upk", dataPath + "../" + AppConst.arrZip[j] + "_zip.upk", true);
                }
            }

            Debug.Log("aaa -------------------------");

            yield return new WaitForEndOfFrame();

            StartCoroutine(UnpackZip());

            // Waits frame by frame until ExtractProgress reports the last archive done.
            while (m_bUnpack)
            {
                yield return 0;
            }

            LuaHelper.ADJ_TrackEvent(4, SDK.SDKManager.UDID());
            float fTS2 = Time.time;
            Debug.LogWarning("完成解压，用时：" + (fTS2-fTS1).ToString());

            yield return new WaitForEndOfFrame();

            //释放完成，开始启动更新资源
            StartCoroutine(OnUpdateResource());
        }

        /// <summary>
        /// Unpacks the main archive into the parent folder, then each arrZip archive into the data
        /// path, one after another. nCurIdx remembers the index last started, so when
        /// ExtractProgress advances m_nArrIdx the next archive starts. With three entries the order
        /// is -1 (main), 0, 1, 2, and reaching 3 clears m_bUnpack.
        /// </summary>
        IEnumerator UnpackZip()
        {
            // Reset to -1 so that the first advance, to 0, starts arrZip[0]; the bound check keeps
            // arrZip from being indexed at Length.
            m_nArrIdx = -1;
            int nCurIdx = m_nArrIdx;
            string dataPath = Util.DataPath;
            UPKFolder.UnPackFolderAsync(dataPath + "../" + "StreamingAssetsZip.upk", dataPath + "../", new ProgressDelegate(ExtractProgress));
            while (m_bUnpack)
            {
                // 上一个包解压完成后，解压下一个 AppConst.arrZip[m_nArrIdx] + "_zip.upk"
                if (nCurIdx != m_nArrIdx && m_nArrIdx < AppConst.arrZip.Length)
                {
                    nCurIdx = m_nArrIdx;
                    UPKFolder.UnPackFolderAsync(dataPath + "../" + AppConst.arrZip[m_nArrIdx] + "_zip.upk", dataPath, new ProgressDelegate(ExtractProgress));
                }
                yield return 0;
            }
        }

        /// <summary>
        /// Progress callback for the archive in progress. An archive counts as finished when done
        /// equals a nonzero total, and then the index moves on. If arrZip is empty, the main
        /// archive finishing moves the index to 0, which equals Length and ends unpacking.
        /// </summary>
        void ExtractProgress(long all, long now)
        {
            m_lAll = all;
            m_lNow = now;

            //设置文件大小，数据大小
            if(m_lAll != 0 && m_lAll == m_lNow)
            {
                Debug.LogWarning("[ExtractProgress] " + m_nArrIdx + " is done.");
                m_nArrIdx++;

                if (m_nArrIdx == AppConst.arrZip.Length)
                {
                    m_bUnpack = false;
                }
            }
        }

        /// <summary>
        /// 启动更新下载
        /// </summary>
        IEnumerator OnUpdateResource()
        {
            LuaHelper.AF_TrackEvent("af_step_04", "af_step_04");

            //访片update时清空数据，防止有残留数据
            LocalMd5.Clear();
            listUpdate.Clear();
            UpDataFiles.Clear();    //更新资源文件
            LocalDataFiles.Clear(); //本地资源文件

            //parse local files.txt to memory
            string dataPath = Util.DataPath;    //数据目录
            string fileOut = dataPath + "files.txt"; //本地资源列表
            if (File.Exists(fileOut))
            {
                string[] selffiles = File.ReadAllLines(fileOut);
                Version = selffiles[0];
                Debug.Log("version----" + Version);

                for (int i = 1; i < selffiles.Length; i++)
                {
                    // Lines without '|' are skipped; a path listed twice in the local file makes
                    // Add throw.
                    if (selffiles[i].Contains("|"))
                    {
                        string[] values = selffiles[i].Split('|');
                        LocalMd5.Add(values[0], values[1]);
                    }
                }
            }

            //file.txt check update
            Debug.Log("----check update");
            // For example, WebUrl plus "1.7.20" forms the folder that holds the server's files.txt
            // and the files themselves.
            string url = AppConst.WebUrl + m_strRemoteVer;
            string listUrl = url + "/files.txt";
            Debug.Log("dataPath :" + dataPath);
            Debug.Log("LoadUpdate---->>>" + listUrl);

            SetExtractLoading(1.0f, 0.0f, string.Empty, true);

            WWW www = new WWW(listUrl);
            yield return www;

            // A failed list download posts an UpdateMessage and shows notice 5, whose retry reruns
            // this whole coroutine.
            if (www.error != null)
            {
                Action actionNoticeRetry = delegate () {
                    StartCoroutine(OnUpdateResource());
                };

                OnUpdateFailed(listUrl);
                Debug.Log("----update file.txt failed." + www.error);
                m_UpdateNotice.ShowNotice(5, string.Empty, actionNoticeRetry);
                yield break;
            }

            if (!Directory.Exists(dataPath))
            {
                Directory.CreateDirectory(dataPath);
            }

            string filesText = www.text;
            // Split on '\n' only; empty lines are skipped, and the path and MD5 are trimmed.
            string[] files = filesText.Split('\n');
            Version = files[0]; //new version
            Debug.Log("new version----" + Version);

            LuaHelper.AF_TrackEvent("af_step_05", "af_step_05");

            List<string> listDelLocalKey = new List<string>();
            for (int i = 1; i < files.Length; i++)
            {
                if (string.IsNullOrEmpty(files[i])) continue;

                string[] keyValue = files[i].Split('|');
                string f = keyValue[0];
                string localfile = (dataPath + f).Trim();
                string path = Path.GetDirectoryName(localfile);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                string fileUrl = url + "/" + f;
                // A missing local file is always queued. An existing one is queued only when its
                // server MD5 differs from LocalMd5; a path with no local entry gives null, which
                // never matches, so it is queued too.
                bool canUpdate = !File.Exists(localfile);
                if (!canUpdate)
                {
                    string remoteMd5 = keyValue[1].Trim();
                    string keyStr = keyValue[0].Trim();
                    string localMd5 = LocalMd5.ContainsKey(keyStr) ? LocalMd5[keyStr] : null;
                    canUpdate = !remoteMd5.Equals(localMd5);
                    if (canUpdate)  //重新覆盖list.txt，md5值
                    {
                        UpDataFiles.Add(fileUrl);
                        LocalDataFiles.Add(localfile);

                        //删除旧文件
                        File.Delete(localfile);
                        // Removed from LocalMd5 so the rewritten files.txt lists the file only
                        // after its new copy has been written.
                        listDelLocalKey.Add(keyStr);    // 待删除的本地 files.txt 里的 key 值 


                        //files.txt--更新记录
                        listUpdate.Add(files[i]);
                    }
                }
                else
                {
                    UpDataFiles.Add(fileUrl);
                    LocalDataFiles.Add(localfile);
                    listDelLocalKey.Add(keyValue[0].Trim());

                    //files.txt--更新记录
                    listUpdate.Add(files[i]);
                }
            }

            serverByte = www.bytes;
            // files.txt is rewritten with the new header and only the unchanged entries, and each
            // finished download appends its server line. So the list on disk matches the files on
            // disk even after an interruption; local entries the server no longer lists are kept.
            for (int i = 0; i < listDelLocalKey.Count; i++)
            {
                LocalMd5.Remove(listDelLocalKey[i]);
            }

            RewriteFilesTxt(LocalMd5);

            StartCoroutine(StartDownLoadData());

            yield return new WaitForEndOfFrame();
        }

        ///下载失败
        void OnUpdateFailed(string file)
        {
            string message = "Update failed!>" + file;
            facade.SendMessageCommand("UpdateMessage", message);
        }

        /// <summary>
        /// Downloads the queued files one after another. On any error it shows notice 6, whose
        /// retry reruns OnUpdateResource; that new MD5 comparison skips the files already written
        /// and appended.
        /// </summary>
        IEnumerator StartDownLoadData()
        {
            LuaHelper.AF_TrackEvent("af_step_06", "af_step_06");

            Action actionNoticeRetry = delegate () {
                StartCoroutine(OnUpdateResource());
            };

            int Count = UpDataFiles.Count;  //更新文件的数量
            string message = string.Empty;
            for (int i = 0; i < Count; i++)
            {
                m_progressClass.SetAllProgress(Count, i);// 设置加载总数量，当前加载值
                string fileUrl = UpDataFiles[i];
                string path = Path.GetDirectoryName(LocalDataFiles[i]);
                message = "downloading>>" + fileUrl;
                facade.SendMessageCommand("UpdateMessage", message);

                // converting Chinese characters into URL-encoded string
                byte[] requestUrlBytes = System.Text.Encoding.UTF8.GetBytes(fileUrl);
                string utf8_url = System.Text.Encoding.UTF8.GetString(requestUrlBytes, 0, requestUrlBytes.Length);
                WWW www = new WWW(utf8_url);
                SetDownloading(www);
                // The bar is 0.45 plus half of 0.9 times the share done: Count 4 at i 1 gives 0.45
                // + 2/4 × 0.45 = 0.675, a width of 675 and "67.50%". A single file (1,1) shows the
                // update-complete text instead.
                SetExtractLoading(Count, i+1, fileUrl, true);
                yield return www;

                if (www.error != null)
                {
                    OnUpdateFailed(path);
                    Debug.Log("---下载更新资源失败:" + www.error);
                    m_UpdateNotice.ShowNotice(6, string.Empty, actionNoticeRetry);
                    yield break;
                }

                // The file is written before its entry is appended, so the list never names a file
                // that isn't on disk.
                File.WriteAllBytes(LocalDataFiles[i], www.bytes);
                //写主目录下files.txt，记录更新文件
                RewriteFilesTxtAppend(listUpdate[i]);

            }//for

            // With nothing queued, the loop is skipped and the code goes straight to completion.
            message = "Update finish!!";
            facade.SendMessageCommand("UpdateMessage", message);

            SetDownloadDone();
            SetExtractLoading(1.0f, 1.0f, string.Empty, true);

            LuaHelper.AF_TrackEvent("af_step_07", "af_step_07");
        
            LocalMd5.Clear();
            listUpdate.Clear();
            OnResourceInited();
            Debug.Log("----Update finish!!");
        }

        bool IsDownOK(string file)
        {
            return downloadFiles.Contains(file);
        }

        /// <summary>
        /// Queues a threaded download whose completion adds the file name to downloadFiles through
        /// OnThreadCompleted.
        /// </summary>
        void BeginDownload(string url, string file)
        {
            object[] param = new object[] { url, file };
            ThreadEvent ev = new ThreadEvent();
            ev.Key = "UpdateDownload";
            ev.evParams.AddRange(param);
            ThreadManager.AddEvent(ev, OnThreadCompleted);
        }

        void OnThreadCompleted(NotiData data)
        {
            switch (data.evName)
            {
                case "UpdateExtract":
                    break;
                // Only UpdateDownload completions are recorded; UpdateExtract is accepted and
                // ignored.
                case "UpdateDownload":      //下载完成
                    {
                        downloadFiles.Add(data.evParam.ToString());
                    }
                    break;
            }
        }

        ///资源初始化结束
        public void OnResourceInited()
        {
            // Once ResManager has loaded its StreamingAssets manifest, the bar goes full with
            // (1,2,true) and the game is initialized.
            ResManager.Initialize("StreamingAssets", delegate() 
            {
                Main.strDebug += "Initialize OK!!!";
                Debug.Log("Initialize OK!!!");
                SetExtractLoading(1.0f, 2.0f, string.Empty, true);
                OnInitialize();
            });
        }

        /// <summary>
        /// Clears the shared debug string after three seconds.
        /// </summary>
        IEnumerator ResetStrDebug()
        {
            yield return new WaitForSeconds(3f);
            Main.strDebug = string.Empty;
        }

        /// <summary>
        /// 初始化游戏管理器
        /// </summary>
        void OnInitialize()
        {
            LuaHelper.AF_TrackEvent("af_step_08", "af_step_08");
            // The SDK is initialized before Lua starts, and GAME_RUN turns true only after both.
            SDK.SDKManager.Instance.Init();

            LuaManager.InitStart();
            initialize = true;
        }

        void OnPoolGetElement(TestObjectClass obj)
        {
            Debug.Log("OnPoolGetElement--->>>" + obj);
        }

        void OnPoolPushElement(TestObjectClass obj)
        {
            Debug.Log("OnPoolPushElement--->>>" + obj);
        }

        void OnDestroy()
        {
            // Releases the network and Lua managers, when present, as this object is destroyed.
            if (NetManager != null)
            {
                NetManager.Unload();
            }
            if (LuaManager != null)
            {
                LuaManager.Close();
            }
            Debug.Log("~GameManager was destroyed");
        }

        /// <summary>
        /// Draws the loading bar and its text, choosing the case by bUpdate and the count pair. In
        /// unpack mode the ratio comes from m_nArrIdx rather than the counts: -1 gives 1/22 × 0.45
        /// ≈ 0.0205 (2.05%), and 3 gives 5/22 × 0.45 ≈ 0.1023. In update mode the ratio is 0.45
        /// plus 0.45 times nCurCnt/nTotalCnt, so (1,0) gives 0.45 and (1,1) gives 0.9, while the
        /// pair (1,2) sets it to 1.0.
        /// </summary>
        public void SetExtractLoading(float nTotalCnt, float nCurCnt, string sFileName, bool bUpdate = false)
        {
            // Looks up the widgets again if it is called before Awake has set them.
            if (m_goPrepareRes == null)
            {
                m_goPrepareRes = GameObject.Find("UIRoot/CanvasTop/PrepareRes");
                m_goPrepareRes.SetActive(true);
                m_imgLoading = m_goPrepareRes.transform.Find("imgLoading").gameObject.GetComponent<Image>();
                m_txtLoading = m_goPrepareRes.transform.Find("txtLoading").gameObject.GetComponent<Text>();
                m_rtImgLoading = m_imgLoading.GetComponent<RectTransform>();
            }

            // A zero total makes this division infinite or NaN; unpack mode replaces the result,
            // and Update never passes a zero total.
            float fRatio = nCurCnt / nTotalCnt;
            float resPackRatio = ((float)m_nArrIdx + 2) / 22.0f;
            if (false == bUpdate)
            {
                fRatio = resPackRatio * 0.45f;
            }
            else if (1.0f == nTotalCnt && 2.0f == nCurCnt)
            {
                fRatio = 1.0f;
            }
            else
            {
                fRatio = 0.45f + fRatio * 0.45f;
            }

            Vector2 vSizeDelta = m_rtImgLoading.sizeDelta;
            vSizeDelta.x = 1000.0f * fRatio;
            m_rtImgLoading.sizeDelta = vSizeDelta;

            float fExtractPercent = fRatio * 100.0f;
            // The pairs (1,1), (1,0) and (1,2) select fixed text entries; any other pair shows a
            // percentage with two decimals.
            if (false == bUpdate)
            {
                if (1.0f == nTotalCnt && 1.0f == nCurCnt)
                {
                    m_txtLoading.text = AppConst.arrTEXT[7];
                }
                else
                {
                    m_txtLoading.text = AppConst.arrTEXT[8] + fExtractPercent.ToString("f2") + "%";
                }
            }
            else
            {
                if (1.0f == nTotalCnt && 0.0f == nCurCnt)
                {
                    m_txtLoading.text = AppConst.arrTEXT[9];
                }
                else if (1.0f == nTotalCnt && 1.0f == nCurCnt)
                {
                    m_txtLoading.text = AppConst.arrTEXT[10];
                }
                else if (1.0f == nTotalCnt && 2.0f == nCurCnt)
                {
                    m_txtLoading.text = AppConst.arrTEXT[11];
                }
                else
                {
                    m_txtLoading.text = AppConst.arrTEXT[12] + fExtractPercent.ToString("f2") + "%";
                }
            }
        }

        #region 网络更新文件代码

        /// <summary>
        /// 下载文件
        /// </summary>
        void SetDownloading(WWW w)
        {
            //设置下载数字
            m_progressClass.www = w;
            // Gives the progress component the live WWW request so it can show that file's
            // progress.
            m_progressClass.SetUpDateLoading(true);
        }

        //文件下载结束
        void SetDownloadDone()
        {
           m_progressClass.UpdateDone();
        }

        /// <summary>
        /// 写入新资源的映射表
        /// </summary>
        void RewriteFilesTxt(Dictionary<string, string> dictMd5)
        {
            // Overwrites files.txt: the Version header first, then one path|md5 line per
            // dictionary entry in enumeration order.
            string newFilesTxt = Util.DataPath + "files.txt";
            StreamWriter sw = new StreamWriter(newFilesTxt, false);
            sw.WriteLine(Version);
            string sValue = string.Empty;
            string sMD5 = string.Empty;
            string sKeyValue = string.Empty;
            foreach (KeyValuePair<string, string> item in dictMd5)
            {
                sValue = item.Key;
                sMD5 = item.Value;
                sKeyValue = sValue + "|" + sMD5;
                sw.WriteLine(sKeyValue);
            }
            sw.Close();
        }

        void RewriteFilesTxtAppend(string strKeyValue)
        {
            string newFilesTxt = Util.DataPath + "files.txt";
            // Append mode creates files.txt if it doesn't exist yet.
            StreamWriter sw = new StreamWriter(newFilesTxt, true);//没有文件创建
            sw.WriteLine(strKeyValue);
            sw.Close();
        }
        #endregion

        public void PlayMovie()
        {
            // Plays the bundled movie full-screen on a black background; any input cancels it.
            Handheld.PlayFullScreenMovie("newplayer.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);

        }
    }

}
