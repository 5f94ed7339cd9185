#!/usr/bin/env bash
# Starts FirmwareUpdate under Mono against the boot-loader stand-in:
#   ./start-firmwareupdate.sh en|zh [image-file]
# socat makes a pseudo-terminal pair; the host end is listed as a serial port in Mono's registry
# (HKLM\HARDWARE\DEVICEMAP\SERIALCOMM) and stubs/BootDevice answers on the other end, writing the
# image it receives to image-file (default: received.bin). The helpers stop when the program exits.
set -e
root="$(cd "$(dirname "$0")" && pwd)"
lang="${1:-en}"
image="$(realpath -m "${2:-received.bin}")"
run="$(mktemp -d)"
export MONO_REGISTRY_PATH="$run/registry"
export MONO_IOMAP=all
mkdir -p "$MONO_REGISTRY_PATH/LocalMachine/hardware/devicemap/serialcomm"

socat pty,raw,echo=0,link="$run/host" pty,raw,echo=0,link="$run/device" &
helpers=$!
trap 'kill $helpers $device 2>/dev/null; rm -rf "$run"' EXIT
for i in $(seq 50); do [ -e "$run/device" ] && [ -e "$run/host" ] && break; sleep 0.1; done
cat > "$MONO_REGISTRY_PATH/LocalMachine/hardware/devicemap/serialcomm/values.xml" <<XML
<values>
<value name="\\Device\\Serial0" type="string">$run/host</value>
</values>
XML

mono "$root/stubs/BootDevice/bin/Debug/net48/BootDevice.exe" "$run/device" "$image" &
device=$!
cd "$root/FirmwareUpdate/bin/Debug/net48"
LD_PRELOAD="$root/stubs/native/libwinstub.so" mono FirmwareUpdate.exe "$lang"
