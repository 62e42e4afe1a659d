#!/bin/bash
# Builds and runs the tests on a fresh stand-in database (appetbj_test).
set -e
cd "$(dirname "$0")"
scripts/db.sh appetbj_test --fresh
export TZ=Asia/Shanghai
dotnet test tests/AppEtbj.Tests -nologo -- RunConfiguration.DisableAppDomain=true
