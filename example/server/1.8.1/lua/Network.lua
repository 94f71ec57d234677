-- Socket hooks that NetworkManager and AppFacade call.
Network = {}

function Network.Start()
    print("Network.Start()")
end

function Network.Unload()
    print("Network.Unload()")
end

-- id: message id (101 connect, 102 error, 103 disconnect); buffer: the message (a ByteBuffer)
function Network.OnSocket(id, buffer)
    print("Network.OnSocket(" .. tostring(id) .. ", " .. tostring(buffer) .. ")")
end
