#!/bin/sh
# Builds the example's data from server/1.8.1: the server's files.txt, and the packaged
# resources in StreamingAssets (an older Main.lua, so the first run has something to update).
set -e
cd "$(dirname "$0")"
srv=server/1.8.1
out=StreamingAssets
tmp=$(mktemp -d)
trap 'rm -rf "$tmp"' EXIT

# files.txt: "ver:..." then "path|md5" lines for the files under $1
list() {
    echo "ver:$2"
    (cd "$1" && find . -type f ! -name files.txt | sed 's|^\./||' | LC_ALL=C sort |
        while read -r f; do echo "$f|$(md5sum "$f" | cut -d' ' -f1)"; done)
}
list "$srv" 1.8.1 > "$srv/files.txt"

# StreamingAssetsZip.upk unpacks into persistentDataPath, so its entries start with luaframework/;
# lua_zip.upk unpacks into persistentDataPath/luaframework/.
mkdir -p "$tmp/all/lua" "$tmp/pack/luaframework" "$tmp/lua/lua"
cp "$srv/StreamingAssets" "$srv"/*.unity3d "$tmp/pack/luaframework/"
cp "$srv/lua/Network.lua" "$tmp/lua/lua/"
cat > "$tmp/lua/lua/Main.lua" <<'EOF'
-- Game entry as packaged with the app (1.8.0); the update replaces it.
require "Network"

function Main()
    print("Main.lua: Main() is running (packaged resources 1.8.0)")
end
EOF
cp -r "$tmp/pack/luaframework/." "$tmp/lua/." "$tmp/all/"
list "$tmp/all" 1.8.0 > "$tmp/pack/luaframework/files.txt"

mkdir -p "$out"
rm -f "$out"/*.upk
cp "$tmp/pack/luaframework/files.txt" "$out/files.txt"
find "$tmp/pack" "$tmp/lua" -exec touch -d 2020-01-01T00:00:00Z {} +
(cd "$tmp/pack" && zip -qrX - luaframework) > "$out/StreamingAssetsZip.upk"
(cd "$tmp/lua" && zip -qrX - lua) > "$out/lua_zip.upk"
