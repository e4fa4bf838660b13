#!/usr/bin/env bash
# Builds every part (004_LilypadChat aside) and runs the tests under mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build LilypadChat.slnx
mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/bin/Debug/net48/LilypadChat.Tests.dll -parallel none
