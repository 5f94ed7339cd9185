#!/usr/bin/env bash
# Builds everything in Tools.sln and the native stand-in, then runs all tests (under Xvfb).
set -e
cd "$(dirname "$0")"
gcc -shared -fPIC -O2 -o stubs/native/libwinstub.so stubs/native/winstub.c -ldl
dotnet build Tools.sln
LD_PRELOAD="$PWD/stubs/native/libwinstub.so" MONO_IOMAP=all xvfb-run -a dotnet test Tools.sln --no-build
