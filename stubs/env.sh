# Sourced by stubs/start.sh and tests/run.sh: builds the native stand-ins (librpcrt4.so, libuser32.so), fills the stand-in
# machine registry from this machine, installs the stand-in server, and points Mono at all of them.
stubs=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
gcc -shared -fPIC -o "$stubs/native/librpcrt4.so" "$stubs/native/rpcrt4.c" -luuid
gcc -shared -fPIC -o "$stubs/native/libuser32.so" "$stubs/native/user32.c"
export LD_LIBRARY_PATH="$stubs/native${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export STUB_CURSOR_FILE=${STUB_CURSOR_FILE:-$stubs/native/cursor}

# The keys that CPUDetails.cs and Fingerprint.cs read, in Mono's layout: a folder a key, names in lower case
export MONO_REGISTRY_PATH="$stubs/registry"
reg_key() { # folder, then name type value for each value; a value this machine does not report is left out
    local dir="$MONO_REGISTRY_PATH/LocalMachine/$1"
    shift
    mkdir -p "$dir"
    { echo '<values>'
      for ((; $# >= 3; )); do
          [ -z "$3" ] || printf '<value name="%s" type="%s">%s</value>\n' "$1" "$2" "$3"
          shift 3
      done
      echo '</values>'; } > "$dir/values.xml"
}
cpuinfo() { sed -n "s/^$1\s*: //p" /proc/cpuinfo | head -n 1; }
rm -rf "$MONO_REGISTRY_PATH"
reg_key hardware/description/system/centralprocessor/0 \
    ProcessorNameString string "$(cpuinfo 'model name')" '~MHz' int "$(cpuinfo 'cpu MHz' | cut -d. -f1)"
reg_key software/microsoft/cryptography MachineGuid string "$(cat /etc/machine-id 2>/dev/null)"

(cd "$stubs/server" && npm ci --silent)
server_answers() { (exec 3<>/dev/tcp/127.0.0.1/${STUB_SERVER_PORT:-3900}) 2>/dev/null; }
