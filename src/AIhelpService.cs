/*
 * Forwards customer-support calls from Lua to the AIHelp SDK's static AIHelpSupport methods
 * through one shared Instance, which Lua reaches by LuaHelper.GetAiHelperManager. The class holds
 * no state beyond two app-id constants. Each call passes its arguments on, adding an app id or the
 * SDK's current user id where the SDK call needs one.
 */
using System.Collections.Generic;
using AIHelp;

// The game's customer-support service: forwards Lua's calls to the AIHelp SDK.
public class AIhelpService
{
    /// <summary>
    /// Init passes this id on every platform; ShowVIPChat passes appid_web instead.
    /// </summary>
    public const string appid_android = "YOUR_AIHELP_ANDROID_APP_ID";
    public const string appid_web = "YOUR_AIHELP_WEB_APP_ID";

    /// <summary>
    /// Created once, on first use of the class; every Lua call goes to this object.
    /// </summary>
    public static AIhelpService Instance { get; } = new AIhelpService();

    public void Init(string apiKey, string domain)
    {
        AIHelpSupport.Init(apiKey, domain, appid_android);
    }

    public void ShowFAQs()
    {
        AIHelpSupport.ShowFAQs();
    }

    public void ShowElva(string domain, string appID, string platformID, Dictionary<string, object> customMetaData = null)
    {
        AIHelpSupport.ShowElva(domain, appID, platformID, customMetaData);
    }

    public void ShowElvaOP(string domain, string appID, string platformID, Dictionary<string, object> customMetaData = null, int port = 0)
    {
        // port defaults to 0 and customMetaData to null, and both are passed on unchanged.
        AIHelpSupport.ShowElvaOP(domain, appID, platformID, customMetaData, port);
    }

    public void SetName(string name)
    {
        AIHelpSupport.SetName(name);
    }

    public void SetUserId(string id)
    {
        AIHelpSupport.SetUserId(id);
    }

    public void SetUserName(string name)
    {
        AIHelpSupport.SetUserName(name);
    }

    // The conversation is opened for the user id set before.
    public void ShowConversation(string customMetaData)
    {
        AIHelpSupport.ShowConversation(AIHelpSupport.UserId, customMetaData);
    }

    public void SetSDKLanguage(string sdkLanguageString)
    {
        AIHelpSupport.SetSDKLanguage(sdkLanguageString);
    }

    public void ShowURL(string url)
    {
        AIHelpSupport.ShowURL(url);
    }

    public void ShowVIPChat(string customMetaData)
    {
        AIHelpSupport.ShowVIPChat(appid_web, customMetaData);
    }

    public void SetFcmToken(string token, bool isTeam)
    {
        AIHelpSupport.SetFcmToken(token, isTeam);
    }

    public void ShowStoreReview()
    {
        AIHelpSupport.ShowStoreReview();
    }
}
