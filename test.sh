#!/usr/bin/env bash
# Builds the app, its stand-ins and the tests, starts the stand-in OCR server, runs the tests and
# stops the server. Installs Debian's tesseract first when it is missing.
set -euo pipefail
cd "$(dirname "$0")"
if ! tesseract --list-langs 2>/dev/null | grep -qx ben; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y tesseract-ocr tesseract-ocr-eng tesseract-ocr-ben
fi
dotnet build XCrossCropImage.slnx
dotnet stubs/OcrServer/bin/Debug/net10.0/OcrServer.dll --urls http://127.0.0.1:4343 --Logging:LogLevel:Default=Warning &
server=$!
trap 'kill $server' EXIT
for i in $(seq 60); do (echo > /dev/tcp/127.0.0.1/4343) 2>/dev/null && break; sleep 1; done
OCR_SERVER=http://127.0.0.1:4343 dotnet test --no-build tests
