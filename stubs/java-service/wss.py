#!/usr/bin/env python3
# Stand-in for the Java WebSocket service (the JAR that the upgrade package ships): listens with
# TLS on 127.0.0.1:PORT, answers the WebSocket handshake at /websocket (no client certificate is
# asked for), and exits when a text message whose "method" is "exit" arrives.
import argparse, base64, hashlib, json, os, socket, ssl, struct, sys, threading

GUID = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11"
here = os.path.dirname(os.path.abspath(__file__))
parser = argparse.ArgumentParser()
parser.add_argument("--port", type=int, required=True)
parser.add_argument("--proxy-host")
parser.add_argument("--proxy-port")
args = parser.parse_args()


def log(text):
    print("wss[%d] %s" % (os.getpid(), text), flush=True)


def read_exact(conn, n):
    data = b""
    while len(data) < n:
        chunk = conn.recv(n - len(data))
        if not chunk:
            raise EOFError
        data += chunk
    return data


def serve(conn):
    try:
        request = b""
        while b"\r\n\r\n" not in request:
            chunk = conn.recv(4096)
            if not chunk:
                return
            request += chunk
        lines = request.decode("latin-1").split("\r\n")
        headers = {k.strip().lower(): v.strip() for k, _, v in (l.partition(":") for l in lines[1:] if l)}
        if lines[0].split(" ")[1] != "/websocket" or "sec-websocket-key" not in headers:
            conn.sendall(b"HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\n\r\n")
            return
        accept = base64.b64encode(hashlib.sha1((headers["sec-websocket-key"] + GUID).encode()).digest()).decode()
        conn.sendall(("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\n"
                      "Sec-WebSocket-Accept: %s\r\n\r\n" % accept).encode())
        while True:
            first, second = read_exact(conn, 2)
            length = second & 0x7F
            if length == 126:
                length = struct.unpack(">H", read_exact(conn, 2))[0]
            elif length == 127:
                length = struct.unpack(">Q", read_exact(conn, 8))[0]
            mask = read_exact(conn, 4) if second & 0x80 else b"\0\0\0\0"
            payload = bytes(b ^ mask[i % 4] for i, b in enumerate(read_exact(conn, length)))
            opcode = first & 0x0F
            if opcode == 8:
                conn.sendall(b"\x88\x00")
                return
            if opcode == 1:
                log("message " + payload.decode("utf-8", "replace"))
                if json.loads(payload).get("method") == "exit":
                    log("exit")
                    os._exit(0)
    except (EOFError, OSError, ValueError, IndexError) as ex:
        log("connection ended: %r" % ex)
    finally:
        conn.close()


context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(os.path.join(here, "wss.crt"), os.path.join(here, "wss.key"))
server = socket.socket()
server.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
server.bind(("127.0.0.1", args.port))
server.listen(5)
log("listening on 127.0.0.1:%d, proxy %s:%s" % (args.port, args.proxy_host, args.proxy_port))
while True:
    raw, _ = server.accept()
    try:
        conn = context.wrap_socket(raw, server_side=True)
    except (ssl.SSLError, OSError) as ex:
        log("TLS handshake failed: %r" % ex)
        raw.close()
        continue
    threading.Thread(target=serve, args=(conn,), daemon=True).start()
