#!/usr/bin/env bash
# CDN stand-in for the hot update: packs each top folder of src/Resources into a stand-in bundle
# (www/bundles/NAME.unity3d, a zip), writes www/versionfile.txt as HotUpdate reads it
# (`ver:...`, then `path|md5|size`, CRLF) and serves www on 127.0.0.1.   Usage: cdn.sh PORT
set -euo pipefail
port=${1:?usage: cdn.sh PORT}
here=$(cd "$(dirname "$0")" && pwd)
res="$here/../../src/Resources"
www="$here/www"
rm -rf "$www"
mkdir -p "$www/bundles"
for dir in "$res"/*/; do
    name=$(basename "$dir")
    (cd "$res" && python3 -m zipfile -c "$www/bundles/$name.unity3d" "$name")
done
{
    printf 'ver:1.00\r\n'
    for f in "$www"/bundles/*.unity3d; do
        printf 'bundles/%s|%s|%s\r\n' "${f##*/}" "$(md5sum < "$f" | cut -d' ' -f1)" "$(stat -c %s "$f")"
    done
} > "$www/versionfile.txt"
[ -x "$here/node_modules/.bin/http-server" ] || npm install --prefix "$here" --no-audit --no-fund --loglevel=error
exec "$here/node_modules/.bin/http-server" "$www" -a 127.0.0.1 -p "$port" -c-1 -s
