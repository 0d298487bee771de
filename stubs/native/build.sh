#!/bin/sh
# Builds the stand-in for the handset's coredll (coredll.c) into OUTDIR, beside Max.exe:
# OUTDIR/libcoredll.so for DllImport("coredll"/"coredll.dll") and a symlink
# OUTDIR/libCoredll.so for DllImport("Coredll.dll") (Mono's names are case-sensitive).
# Usage: sh stubs/native/build.sh OUTDIR
set -e
out="${1:?usage: build.sh OUTDIR}"
here="$(cd "$(dirname "$0")" && pwd)"
mkdir -p "$out"
${CC:-gcc} -shared -fPIC -O2 -Wall -fvisibility=hidden -o "$out/libcoredll.so" "$here/coredll.c"
ln -sf libcoredll.so "$out/libCoredll.so"  # same file, so one volume for both names
