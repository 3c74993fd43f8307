# Stand-in for the EasyNoteWeb report services that the window posts to when a report has been
# sent (updateReportAccountDate.php from updateReportAccountDateForManager, LogReportAccount.php
# from SaveReportLog): the real services are outside this project. This one serves both on
# 127.0.0.1 and records what each receives, one JSON line a request, in the file named by the
# first argument: the path, the query string's values and the posted form's values. It binds the
# port given as the second argument (default 0: a free one) and prints the port it took, as
# python3 -m http.server does.
import json
import sys
import urllib.parse
from http.server import BaseHTTPRequestHandler, HTTPServer

ENDPOINTS = ("updateReportAccountDate.php", "LogReportAccount.php")


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        path, _, query = self.path.partition("?")
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode("utf-8")
        if not path.endswith(ENDPOINTS):
            self.send_error(404)
            return
        record = {
            "path": path,
            "query": dict(urllib.parse.parse_qsl(query)),
            "form": dict(urllib.parse.parse_qsl(body)),
        }
        with open(sys.argv[1], "a", encoding="utf-8") as log:
            log.write(json.dumps(record, ensure_ascii=False) + "\n")
        self.send_response(200)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.end_headers()
        self.wfile.write(b"OK")

    def log_message(self, format, *args):
        pass


server = HTTPServer(("127.0.0.1", int(sys.argv[2]) if len(sys.argv) > 2 else 0), Handler)
print("Serving EasyNoteWeb on 127.0.0.1 port %d" % server.server_port, flush=True)
server.serve_forever()
