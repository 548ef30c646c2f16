#!/usr/bin/env python3
"""Stand-in for the match upload server that NetTranslator posts to, on 127.0.0.1.

usage: upload_server.py PORT DIR

POST /command.php  command=match  registers the match and answers its ID;
                   command=move   keeps the move and answers LAST_MOVE with its key;
                                  move_key 00 asks for the last key held for the match.
POST /upload.php   FORMAT[..]GUID[..]LOGIN[..]HASH[..]DATA:... keeps the file.
What it receives goes to DIR: received.log (one JSON line a request) and GUID.FORMAT files.
"""
import json, os, re, sys, urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

PORT, DIR = int(sys.argv[1]), sys.argv[2]
matches = {}      # id -> {"guid":.., "last_key": int}


def log(entry):
    with open(os.path.join(DIR, "received.log"), "a") as f:
        f.write(json.dumps(entry) + "\n")


def response(key, value, status="OK"):
    return '<?xml version="1.0"?><RESPONSE><%s status="%s" value="%s"/></RESPONSE>' % (key, status, value)


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        if self.path.endswith("/command.php"):
            form = {k: v[0] for k, v in urllib.parse.parse_qs(body, keep_blank_values=True).items()}
            log(form)
            if form.get("command") == "match":
                ids = [i for i, m in matches.items() if m["guid"] == form.get("GUID")]
                mid = ids[0] if ids else len(matches) + 1
                matches.setdefault(mid, {"guid": form.get("GUID"), "last_key": 0})
                answer = response("ID", mid)
            elif form.get("command") == "move" and int(form.get("match_id", "0")) in matches:
                match = matches[int(form["match_id"])]
                key = int(form.get("move_key", "0"), 16)
                if key != 0:
                    match["last_key"] = key
                answer = response("LAST_MOVE", "%x" % match["last_key"])
            else:
                answer = response("ERROR", "", "UNKNOWN")
        elif self.path.endswith("/upload.php"):
            head = re.match(r"FORMAT\[(.*?)\]GUID\[(.*?)\]LOGIN\[(.*?)\]HASH\[(.*?)\]DATA:", body, re.S)
            if head:
                with open(os.path.join(DIR, "%s.%s" % (head.group(2), head.group(1))), "w") as f:
                    f.write(body[head.end():])
                log({"upload": head.group(1), "GUID": head.group(2), "login": head.group(3)})
            answer = "OK"
        else:
            self.send_error(404)
            return
        data = answer.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/xml")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, *args):
        pass


os.makedirs(DIR, exist_ok=True)
ThreadingHTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
