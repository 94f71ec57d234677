/*
 * Lets Lua register a callback and its self object through CallBack; Call prints the Dropdown's
 * caption text and passes it, with the stored self object, to that callback.
 */
using UnityEngine;
using LuaInterface;
using System;
using UnityEngine.UI;

public class SettingManager : MonoBehaviour
{
    private LuaFunction lua;
    private System.Object luaSelf;
    public Dropdown Drop;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void CallBack(System.Object lua_self, LuaFunction luafuncCallBack)
    {

        luaSelf = lua_self;
        lua = luafuncCallBack;
    }

    public void Call()
    {
        print("SettingManager:Languager--" + Drop.captionText.text);

        // Before CallBack has been called the text is only printed.
        if (lua != null)
            lua.Call(luaSelf, Drop.captionText.text);
    }
}
