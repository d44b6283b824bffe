#!/usr/bin/env python3
"""Stand-in for the AUR's RPC (version 5) and the Galtadex release server, for tests and tries.

python3 stubs/aur_server.py <port> <data folder>   (port 0 takes a free one); it prints its port.
Every answer comes from the data folder, read anew at each request:
  /rpc/?v=5&type=info&arg[]=a&arg[]=b       the entries of aur.json named
  /rpc/?v=5&type=search&by=name-desc&arg=q  the entries whose Name or Description holds q
  /api/<name>/releases/latest               {"tag_name": the highest folder of releases/<name>/}
  /<name>/releases/download/<tag>/<file>    releases/<name>/<tag>/<file>
"""
import json
import os
import re
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

DATA = sys.argv[2]


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        parts = url.path.strip("/").split("/")
        if parts[0] == "rpc":
            self.rpc(parse_qs(url.query))
        elif len(parts) == 4 and parts[0] == "api" and parts[2:] == ["releases", "latest"]:
            folder = os.path.join(DATA, "releases", parts[1])
            tags = sorted(os.listdir(folder), key=lambda t: [int(n) for n in re.findall(r"\d+", t)]) if os.path.isdir(folder) else []
            self.send(200, json.dumps({"tag_name": tags[-1]}).encode()) if tags else self.send(404, b"Not Found")
        elif len(parts) == 5 and parts[1:3] == ["releases", "download"] and os.path.isfile(os.path.join(DATA, "releases", parts[0], *parts[3:])):
            with open(os.path.join(DATA, "releases", parts[0], *parts[3:]), "rb") as f:
                self.send(200, f.read())
        else:
            self.send(404, b"Not Found")

    def rpc(self, query):
        with open(os.path.join(DATA, "aur.json")) as f:
            packages = json.load(f)
        if query.get("type") == ["info"]:
            results = [p for p in packages if p["Name"] in query.get("arg[]", [])]
        else:
            word = query.get("arg", [""])[0].lower()
            results = [p for p in packages if word in p["Name"].lower() or word in (p["Description"] or "").lower()]
        self.send(200, json.dumps({"resultcount": len(results), "results": results}).encode())

    def send(self, status, body):
        self.send_response(status)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
print(server.server_address[1], flush=True)
server.serve_forever()
