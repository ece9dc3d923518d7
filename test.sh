#!/usr/bin/env bash
# Builds every project of the solution and runs all tests under Mono (with Xvfb where there is no display).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build VeldaVia.sln -c Debug -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
tests=tests/VeldaVia.Tests/bin/Debug/net48/VeldaVia.Tests.dll
if [ -n "${DISPLAY:-}" ]; then
  mono "$runner" "$tests" -noshadow -parallel none "$@"
else
  xvfb-run -a mono "$runner" "$tests" -noshadow -parallel none "$@"
fi
