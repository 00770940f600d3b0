#!/bin/sh
# Builds the generated files of the sample repository (stand-in download server, see make.py):
# compiles the sample signer with Mono's mcs, then runs make.py.
set -e
cd "$(dirname "$0")"
mkdir -p obj
[ obj/SampleSign.exe -nt tools/SampleSign.cs ] || mcs -nologo -out:obj/SampleSign.exe -r:System.Security.dll tools/SampleSign.cs
python3 make.py
