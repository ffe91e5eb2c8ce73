#!/usr/bin/env python3
"""A stand-in for Twitter's status update service, on 127.0.0.1: python3 stubs/twitter_server.py [--port 8732]

POST /1/statuses/update.json with status=TEXT and an OAuth Authorization header.
It refuses a request without tokens (401) and an empty or over-long status (403),
and keeps and prints each status it takes.
"""
import argparse
import http.server
import json
import re
import urllib.parse

statuses = []


class Handler(http.server.BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        status = urllib.parse.parse_qs(body).get("status", [""])[0]
        oauth = dict(re.findall(r'(oauth_\w+)="([^"]*)"', self.headers.get("Authorization", "")))
        if self.path != "/1/statuses/update.json":
            self.reply(404, {"error": "Not found"})
        elif not oauth.get("oauth_consumer_key") or not oauth.get("oauth_token"):
            self.reply(401, {"error": "Could not authenticate you."})
        elif not status.strip() or len(status) > 140:
            self.reply(403, {"error": "Status is empty or over 140 characters."})
        else:
            statuses.append(status)
            print("status %d: %s" % (len(statuses), status), flush=True)
            self.reply(200, {"id": len(statuses), "text": status})

    def reply(self, code, answer):
        data = json.dumps(answer).encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


if __name__ == "__main__":
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8732)
    port = parser.parse_args().port
    print("Twitter stand-in on 127.0.0.1:%d" % port, flush=True)
    http.server.ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
