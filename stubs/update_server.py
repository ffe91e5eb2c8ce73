#!/usr/bin/env python3
"""A stand-in for the ZennoVik update service (WCF, basicHttpBinding, SOAP 1.1), on 127.0.0.1.

It offers one release: python3 stubs/update_server.py VERSION FILE [--port 8731]
It answers GetData and GetCurrentApplicationInformation, and serves FILE for the download.
"""
import argparse
import html
import http.server
import os
import re

ENVELOPE = ('<s:Envelope xmlns:s="http://schemas.xmlsoap.org/soap/envelope/"><s:Body>'
            '<{0}Response xmlns="http://tempuri.org/"><{0}Result{1}>{2}</{0}Result></{0}Response>'
            '</s:Body></s:Envelope>')
DATA = ' xmlns:a="http://schemas.datacontract.org/2004/07/ZennoVikUpdater"'


class Handler(http.server.BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        operation = self.headers.get("SOAPAction", "").strip('"').rsplit("/", 1)[-1]
        if operation == "GetData":
            value = re.search(r"<value>(-?\d+)</value>", body)
            answer = ENVELOPE.format(operation, "", "You entered: " + (value.group(1) if value else ""))
        elif operation == "GetCurrentApplicationInformation":
            info = {"LocationFile": os.path.basename(args.file),
                    "LocationPath": "http://127.0.0.1:%d/" % args.port, "Version": args.version}
            answer = ENVELOPE.format(operation, DATA, "".join(
                "<a:%s>%s</a:%s>" % (k, html.escape(v), k) for k, v in sorted(info.items())))
        else:
            self.send_error(400, "unknown operation")
            return
        self.reply(200, "text/xml; charset=utf-8", answer.encode("utf-8"))

    def do_GET(self):
        if self.path.lstrip("/") != os.path.basename(args.file):
            self.send_error(404)
            return
        with open(args.file, "rb") as f:
            self.reply(200, "application/octet-stream", f.read())

    def reply(self, status, content_type, data):
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


if __name__ == "__main__":
    parser = argparse.ArgumentParser()
    parser.add_argument("version")
    parser.add_argument("file")
    parser.add_argument("--port", type=int, default=8731)
    args = parser.parse_args()
    print("update stand-in: version %s, file %s, on 127.0.0.1:%d" % (args.version, args.file, args.port), flush=True)
    http.server.ThreadingHTTPServer(("127.0.0.1", args.port), Handler).serve_forever()
