-- Game entry: LuaManager.InitStart runs this file, then calls Main().
require "Network"
require "Game"

function Main()
    print("Main.lua: Main() is running (resources 1.8.1, downloaded)")
    Game.Start()
end

-- Escape key released
function OnEscap()
    print("Main.lua: OnEscap()")
end

-- HTTP answers from NetworkManager: eventfromCS3(handler, text)
function eventfromCS3(handler, text)
    print("Main.lua: eventfromCS3(" .. tostring(handler) .. ", " .. tostring(text) .. ")")
end

function eventfromCS(name, param, obj)
    print("Main.lua: eventfromCS(" .. tostring(name) .. ", " .. tostring(param) .. ")")
end

function OnGetHttpZhanbao(buffer)
    print("Main.lua: OnGetHttpZhanbao(" .. tostring(buffer) .. ")")
end

function OnSDKLoginOK(channel, json)
    print("Main.lua: OnSDKLoginOK(" .. tostring(channel) .. ", " .. tostring(json) .. ")")
end

function OnSDKLoginFailed(channel, err)
    print("Main.lua: OnSDKLoginFailed(" .. tostring(channel) .. ", " .. tostring(err) .. ")")
end

function OnSDKLoginOut(channel)
    print("Main.lua: OnSDKLoginOut(" .. tostring(channel) .. ")")
end
