# A small replacement for the public-IP page that MLMenu reads: `python3 stubs/ip_service.py [port]`
# (default 8053) answers GET / with a page holding the caller's address in <span id="ip">, and any
# other path with the bare address.
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer

class Handler(BaseHTTPRequestHandler):
	def do_GET(self):
		ip = self.client_address[0]
		page = '<html><body>Your IP: <span id="ip">%s</span></body></html>' % ip if self.path == '/' else ip
		body = page.encode()
		self.send_response(200)
		self.send_header('Content-Type', 'text/html')
		self.send_header('Content-Length', str(len(body)))
		self.end_headers()
		self.wfile.write(body)

HTTPServer(('127.0.0.1', int(sys.argv[1]) if len(sys.argv) > 1 else 8053), Handler).serve_forever()
