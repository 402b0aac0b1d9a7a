#!/usr/bin/env python3
"""Stand-in for the data upload web service that DataFileUpload (part 002) posts to.

A small HTTP service on 127.0.0.1. It takes the multipart upload that WebClient.UploadFile sends to
/any/path?key=...[&CleanupAction=...], refuses a key other than its own with 403, keeps the file in
its folder, and answers with what it received: the file's name, its bytes and lines, and the
CleanupAction.

    python3 upload_service.py --port 8085 --key demo-key --dir /tmp/uploads
"""
import argparse
import os
from email.parser import BytesParser
from email.policy import HTTP
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlparse


class UploadHandler(BaseHTTPRequestHandler):
    def answer(self, code, text):
        body = text.encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_POST(self):
        query = parse_qs(urlparse(self.path).query)
        data = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        if query.get("key", [""])[0] != self.server.key:
            return self.answer(403, "Invalid key")
        message = BytesParser(policy=HTTP).parsebytes(
            b"Content-Type: " + self.headers["Content-Type"].encode() + b"\r\n\r\n" + data)
        for part in message.iter_parts() if message.is_multipart() else []:
            name = part.get_filename()
            if name:
                content = part.get_payload(decode=True)
                name = os.path.basename(name.replace("\\", "/"))
                with open(os.path.join(self.server.folder, name), "wb") as f:
                    f.write(content)
                lines = content.count(b"\n") + (1 if content and not content.endswith(b"\n") else 0)
                cleanup = query.get("CleanupAction", [""])[0]
                return self.answer(200, "Received %s: %d bytes, %d lines, CleanupAction=%s"
                                   % (name, len(content), lines, cleanup or "(none)"))
        self.answer(400, "No file in the request")


def main():
    ap = argparse.ArgumentParser()
    ap.add_argument("--port", type=int, default=8085)
    ap.add_argument("--key", default="demo-key")
    ap.add_argument("--dir", default="uploads")
    args = ap.parse_args()
    os.makedirs(args.dir, exist_ok=True)
    server = HTTPServer(("127.0.0.1", args.port), UploadHandler)
    server.key, server.folder = args.key, args.dir
    server.serve_forever()


if __name__ == "__main__":
    main()
