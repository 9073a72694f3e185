# Stand-in for the ad-list server (the game maker's, not to be had here). Run as an HTTP proxy on
# 127.0.0.1:PORT, it serves the files in files/ (or in DIR) by the path of the absolute URL asked for.
import functools, http.server, os, sys, urllib.parse


class Handler(http.server.SimpleHTTPRequestHandler):
    def translate_path(self, path):
        return super().translate_path(urllib.parse.urlsplit(path).path)


files = sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(os.path.abspath(__file__)), "files")
http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), functools.partial(Handler, directory=files)).serve_forever()
