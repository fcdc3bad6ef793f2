#!/usr/bin/env python3
"""Stand-in for BrimeVio's two servers (licence host and downloads host), for runs and tests on this machine.

Not the real servers: it listens on 127.0.0.1 only.
  POST /v1/activate               licence server stand-in: ALWAYS refuses (403 and a Polish message)
  GET  /v1/miner-release          release JSON from DIR/miner-release.json (missing file: 404)
  GET  /assets/miner-version.json release JSON from DIR/miner-version.json (missing file: 404)
  GET  /assets/BrimeVio-Setup.exe the installer stand-in, built by: dotnet build stubs/BrimeVio-Setup.csproj
"{host}" in a JSON file becomes the host:port that the request was sent to.

Usage: python3 stubs/server.py PORT [DIR]   (DIR defaults to this folder)
"""
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

HERE = os.path.dirname(os.path.abspath(__file__))
JSON_DIR = sys.argv[2] if len(sys.argv) > 2 else HERE
FILES = {
    "/v1/miner-release": (os.path.join(JSON_DIR, "miner-release.json"), "application/json"),
    "/assets/miner-version.json": (os.path.join(JSON_DIR, "miner-version.json"), "application/json"),
    "/assets/BrimeVio-Setup.exe": (os.path.join(HERE, "bin", "BrimeVio-Setup.exe"), "application/octet-stream"),
}
REFUSAL = "Serwer licencji odrzucił klucz: ten serwer zastępczy nie aktywuje żadnej licencji."


class Handler(BaseHTTPRequestHandler):
    def send(self, code, body, content_type):
        self.send_response(code)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_POST(self):
        self.rfile.read(int(self.headers.get("Content-Length") or 0))
        if self.path.split("?")[0] == "/v1/activate":
            self.send(403, REFUSAL.encode("utf-8"), "text/plain; charset=utf-8")
        else:
            self.send(404, b"", "text/plain")

    def do_GET(self):
        path, content_type = FILES.get(self.path.split("?")[0], (None, None))
        if path is None or not os.path.isfile(path):
            self.send(404, b"", "text/plain")
            return
        with open(path, "rb") as f:
            body = f.read()
        if content_type == "application/json":
            body = body.replace(b"{host}", self.headers.get("Host", "").encode("ascii"))
        self.send(200, body, content_type)


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
