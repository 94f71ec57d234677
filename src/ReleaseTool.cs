/*
 * Prepares build settings when the scene starts: Start calls setParam. setParam copies the chosen
 * SDK and in-app purchase source files into the SDK folder under Application.dataPath, then
 * rewrites lines in two Lua files. The bool fields pick the source folders, and the string fields
 * hold the values written into the Lua lines.
 */
using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;

/// <summary>
/// 打包选项
/// </summary>
public class ReleaseTool : MonoBehaviour
{
    /// <summary>
    /// 海外版
    /// </summary>
    public bool sdkOverseas;

    /// <summary>
    /// 国内版
    /// </summary>
    public bool sdkChina;

    /// <summary>
    /// IOS用 Native的IAP
    /// </summary>
    public bool iapIos;

    /// <summary>
    /// Android用 Native的IAP
    /// </summary>
    public bool iapAndroid;

    /// <summary>
    /// Google版  Google的IAP
    /// </summary>
    public bool iapGoogle;

    /// <summary>
    /// lua中的GameConst.nAppType
    /// </summary>
    public string nAppType = "2";

    /// <summary>
    /// lua中的GameConst.bSkipNewbie
    /// </summary>
    public string bSkipNewbie = "true";

    /// <summary>
    /// lua中的nUrlIdx
    /// </summary>
    public string nUrlIdx = "3";

    /// <summary>
    /// lua中的Servertype
    /// </summary>
    public string Servertype = "0";


    private void Start()
    {
        setParam();
    }

    private void Update()
    {
    }

    /// <summary>
    /// 复制对应平台的CSharp文件到SDK目录
    /// </summary>
    public void CopyCsharp()
    {
        string SDK      = Application.dataPath + "/SDK";
        // The sources sit in folder "a" beside the data folder. Each set flag appends its
        // subfolder to the same path string; with none set, the copy reads from that root folder
        // itself.
        string strRoot  = Application.dataPath + "/../a/";
        string strSDK   = strRoot;
        string strIAP   = strRoot;
        if (sdkOverseas)
        {
            strSDK +=  "sdkmanager/overseas";
        }

        if (sdkChina)
        {
            strSDK +=  "sdkmanager/china";
        }

        if (iapAndroid)
        {
            strIAP += "iaphelper/android";
        }

        if (iapIos)
        {
            strIAP += "iaphelper/ios";
        }
        
        if (iapGoogle)
        {
            strIAP += "iaphelper/google";
        }

        // Overwrite is true, so existing copies are replaced. A missing source file makes
        // File.Copy throw, and then the SDKManager copy below does not run.
        File.Copy(strIAP + "/IAPHelper.cs", SDK + "/IAPHelper.cs", true);
        File.Copy(strSDK + "/SDKManager.cs", SDK + "/SDKManager.cs", true);
        Debug.Log(strIAP);
        Debug.Log(strSDK);
    }

    /// <summary>
    /// 设置参数
    /// </summary>
    public void setParam()
    {
        string dataPath = Application.dataPath;
        // CopyCsharp runs first, so if it throws, neither Lua file is rewritten.
        CopyCsharp();
        setGameconst(dataPath);
        setConfig(dataPath);
    }

    /// <summary>
    /// 设置GameConst.lua
    /// </summary>
    /// <param name="dataPath"></param>
    public void setGameconst(string dataPath)
    {
        string strAppType = "GameConst.nAppType=";
        string appTypeValue = nAppType;
        string strBSkipNewbie = "GameConst.bSkipNewbie=";
        string valueSkipNewbie = bSkipNewbie;
        string path = dataPath + "/LuaFramework/Lua/Const/GameConst.lua";
        // A missing file is skipped without any message.
        if (File.Exists(path))
        {
            string[] str = File.ReadAllLines(path);
            // Scanning starts at index 1, so the first line of the file is never rewritten.
            for (int i = 1; i < str.Length; i++)
            {
                // Any line containing the key is replaced whole. With nAppType "2" it becomes
                // GameConst.nAppType=2, and any other text on that line is dropped.
                if (str[i].Contains(strAppType))
                {
                    str[i] = strAppType + appTypeValue;
                    Debug.Log(str[i]);
                }

                if (str[i].Contains(strBSkipNewbie))
                {
                    str[i] = strBSkipNewbie + valueSkipNewbie;
                }
            }
            writeLua(path, str);
        }
    }

    /// <summary>
    /// 设置config.lua
    /// </summary>
    /// <param name="dataPath"></param>
    public void setConfig(string dataPath)
    {
        string strUrlIdx = "nUrlIdx=";
        string UrlIdxValue = nUrlIdx;
        string strServerType = "Servertype=";
        string ServertypeValue = Servertype;
        string path = dataPath + "/LuaFramework/Lua/config.lua";
        if (File.Exists(path))
        {
            string[] str = File.ReadAllLines(path);
            // This follows the same pattern as setGameconst: from the second line on, each line
            // containing a key is replaced by the key plus its value, for example nUrlIdx=3.
            for (int i = 1; i < str.Length; i++)
            {
                if (str[i].Contains(strUrlIdx))
                {
                    str[i] = strUrlIdx + UrlIdxValue;
                }

                if (str[i].Contains(strServerType))
                {
                    str[i] = strServerType + ServertypeValue;
                }
            }
            writeLua(path, str);
        }
    }

    /// <summary>
    /// 写lua
    /// </summary>
    /// <param name="path"></param>
    /// <param name="str"></param>
    public void writeLua(string path, string[] str)
    {
        // Passing false overwrites the file instead of appending. WriteLine uses the platform's
        // line ending, which may differ from the file's original endings.
        StreamWriter sw = new StreamWriter(path, false);
        for (int i = 0; i < str.Length; i++)
        {
            sw.WriteLine(str[i]);
        }

        sw.Close();
    }

    /// <summary>
    /// 删除GPGS
    /// </summary>
    private void DeleteGPGS()
    {
        Debug.Log("删除GpGS");
        string dataPath = Application.dataPath;
        string file1    = dataPath + "/GooglePlayGames";
        string file2    = dataPath + "/PlayServicesResolver";
        string file3    = dataPath + "/Plugins/iOS/GPGSAppController.mm";
        string file4    = dataPath + "/Plugins/iOS/GPGSAppController.h";
        // Each folder is deleted recursively and each file is deleted only if present, so missing
        // items are skipped.
        if (Directory.Exists(file1))
        {
            Directory.Delete(file1, true);
        }

        if (Directory.Exists(file2))
        {
            Directory.Delete(file2, true);
        }

        if (File.Exists(file3))
        {
            File.Delete(file3);
        }

        if (File.Exists(file4))
        {
            File.Delete(file4);
        }
    }
}
