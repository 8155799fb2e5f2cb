#!/usr/bin/env python3
# Stand-in for the game server and its download host (game.example:8080 and cdn.example), which are not
# rebuilt here. It listens on 127.0.0.1 only and takes the project's requests sent to it as an HTTP proxy.
# Usage: server.py PORT SERVED_FOLDER VERSION  (PORT 0 takes a free one); prints the port first.
import http.server
import json
import os
import sys
import urllib.parse

port, served, version = int(sys.argv[1]), sys.argv[2], sys.argv[3]
users = {}


class Handler(http.server.BaseHTTPRequestHandler):
    def answer(self, status, body, kind="application/json"):
        self.send_response(status)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_POST(self):
        path = urllib.parse.urlsplit(self.path).path
        request = json.loads(self.rfile.read(int(self.headers.get("Content-Length", 0))) or "{}")
        if path.endswith("/interfaces/gameUserRegister.do"):
            imei = request.get("imei")
            if not imei:
                reply = {"returnResult": "FAIL"}
            else:
                uid = users.setdefault(imei, str(len(users) + 1))
                reply = {"returnResult": "SUCCESS", "userInfo": {"uid": uid, "userName": "player" + uid}}
        elif path.endswith("/interfaces/getVersion.do"):
            if not request.get("channelId"):
                reply = {"returnCode": "1", "returnResult": "FAIL"}
            else:
                reply = {"returnCode": "0", "returnResult": "SUCCESS", "newVersion": version,
                         "newPath": "http://cdn.example/game_system/upload/channel/global/add/"}
        else:
            return self.answer(404, b"")
        self.answer(200, json.dumps(reply).encode())

    def do_GET(self):
        prefix = "/game_system/upload/channel/global/add/"
        path = urllib.parse.unquote(urllib.parse.urlsplit(self.path).path)
        name = os.path.basename(path)
        file = os.path.join(served, name)
        if not path.startswith(prefix) or not os.path.isfile(file):
            return self.answer(404, b"", "text/plain")
        with open(file, "rb") as f:
            self.answer(200, f.read(), "application/octet-stream")


server = http.server.HTTPServer(("127.0.0.1", port), Handler)
print(server.server_port, flush=True)
server.serve_forever()
