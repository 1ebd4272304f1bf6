#!/usr/bin/env python3
"""Stand-in for the update server that clsUpdates asks at Program.serverURL.
It answers from the files in FOLDER: firmware files *.bin and application packages AID-A.B.C.D.ext.
Usage: python3 stubs/update_server.py [FOLDER] [PORT]"""
import base64, glob, os, re, struct, sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, quote, unquote, urlparse
from xml.sax.saxutils import escape

folder = sys.argv[1] if len(sys.argv) > 1 else os.path.join(os.path.dirname(os.path.abspath(__file__)), 'updates')
port = int(sys.argv[2]) if len(sys.argv) > 2 else 8000


def firmware(vid, pid):
    found = []
    for path in glob.glob(os.path.join(folder, '*.bin')):
        with open(path, 'rb') as f:
            head = f.read(11)
        if len(head) == 11:
            magic, v0, v1, v2, fvid, fpid = struct.unpack('<I3BHH', head)
            if magic == 0xDEDC1007 and ('%04X' % fvid, '%04X' % fpid) == (vid.upper(), pid.upper()):
                found.append(((v0, v1, v2), path))
    return max(found, default=None)


def application(aid):
    found = [(tuple(map(int, m.groups())), name) for name in os.listdir(folder)
             for m in [re.match(re.escape(aid) + r'-(\d+)\.(\d+)\.(\d+)\.(\d+)\.[^.]+$', name)] if m]
    return max(found) if aid and found else None


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        q = {k: v[0] for k, v in parse_qs(url.query).items()}
        files = 'http://%s/files/' % self.headers['Host']
        body, kind = None, 'text/xml'
        if url.path == '/update/firmware':
            best = firmware(q.get('vid', ''), q.get('pid', ''))
            name = best and os.path.basename(best[1])
            body = ('<cUpdateData><version>%s</version><comment>%s</comment><filename>%s</filename></cUpdateData>'
                    % (base64.b64encode(bytes(best[0])).decode(), escape(name), files + quote(name)) if best
                    else '<cUpdateData><filename>NA</filename></cUpdateData>').encode()
        elif url.path == '/update/application':
            aid = q.get('aid', '')
            best = application(aid)
            body = ('<cAppVersion><title>%s</title><version>%s</version><file>%s</file></cAppVersion>'
                    % (escape(aid), '.'.join(map(str, best[0])), files + quote(best[1])) if best
                    else '<cAppVersion><file>NA</file></cAppVersion>').encode()
        elif url.path.startswith('/files/'):
            path = os.path.join(folder, os.path.basename(unquote(url.path[7:])))
            if os.path.isfile(path):
                with open(path, 'rb') as f:
                    body, kind = f.read(), 'application/octet-stream'
        if body is None:
            self.send_error(404)
            return
        self.send_response(200)
        self.send_header('Content-Type', kind)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer(('127.0.0.1', port), Handler).serve_forever()
