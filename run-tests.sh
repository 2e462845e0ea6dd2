#!/usr/bin/env bash
# Compila toda a solução e roda os testes sob Mono (formulários numa tela virtual Xvfb).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build MonitorNFe.slnx -nologo -v q
export MONO_IOMAP=all LANG=pt_BR.UTF-8
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
    tests/bin/Debug/net48/APP.BraneTo.MonitorNFe.Tests.dll -noshadow "$@"
