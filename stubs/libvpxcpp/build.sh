#!/bin/sh
# Builds the replacement for the maker's libvpxcpp.dylib (see libvpxcpp.cpp) over Debian's libvpx and
# libwebm (apt-get install -y g++ libvpx-dev libwebm-dev). The shared library is named as VpxNative's
# DllImport names it, "libvpxcpp.dylib", which .NET loads as it is on Linux too; it lands in bin/ beside
# this script unless a folder is given, and the Mac test project copies it into its output folder.
set -e
here=$(cd "$(dirname "$0")" && pwd)
out=${1:-$here/bin}
mkdir -p "$out"
g++ -std=c++17 -O2 -fPIC -shared -fvisibility=hidden -Wall -o "$out/libvpxcpp.dylib" "$here/libvpxcpp.cpp" -lvpx -lwebm
