#!/bin/sh
# Builds every native stand-in here (stubs/native/<name>.c) into bin/lib<name>.so at the root,
# where Mono finds them beside the assemblies. A library is rebuilt only when its source is newer.
set -e
here=$(cd "$(dirname "$0")" && pwd)
out="$here/../../bin"
mkdir -p "$out"
for src in "$here"/*.c; do
    [ -e "$src" ] || continue
    name=$(basename "$src" .c)
    lib="$out/lib$name.so"
    if [ ! -e "$lib" ] || [ "$src" -nt "$lib" ]; then
        cc -shared -fPIC -O2 -o "$lib.tmp.$$" "$src" -lm
        mv -f "$lib.tmp.$$" "$lib"
    fi
done
