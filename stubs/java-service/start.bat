# Stand-in for the start.bat that the upgrade package ships: starts the Java WebSocket service
# stand-in (wss.py beside it) with the arguments port=N, proxy.host=H and proxy.port=P.
# The stand-in for cmd.exe runs it with sh.
dir=$(dirname "$0")
for arg in "$@"; do
  case "$arg" in
    port=*) set -- "$@" --port "${arg#port=}" ;;
    proxy.host=*) set -- "$@" --proxy-host "${arg#proxy.host=}" ;;
    proxy.port=*) set -- "$@" --proxy-port "${arg#proxy.port=}" ;;
  esac
  shift
done
mkdir -p "$dir/logs"
exec python3 "$dir/wss.py" "$@" >> "$dir/logs/wss.log" 2>&1
