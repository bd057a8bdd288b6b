#!/usr/bin/env python3
"""Stand-in for the crash-report mail server: a tiny SMTP server (STARTTLS +
AUTH) that accepts any credentials and stores every message it receives as a
file. It is for tests only -- not a real mail server; it never relays mail.

Usage:
    python3 stubs/smtp_stub.py [--host 127.0.0.1] [--port 587]
                               [--out DIR] [--cert-out FILE]

At start it makes a self-signed certificate (CN=localhost, SAN DNS:localhost,
IP:127.0.0.1) with the `openssl` command and writes the PEM to --cert-out, so
a client can trust it (e.g. SSL_CERT_FILE=FILE for .NET on Linux). It prints
"ready <host> <port>" once listening, then one line per stored message
("mail <file> from=<addr> to=<addr,...>"). Runs until killed.
"""
import argparse, base64, os, socketserver, ssl, subprocess, tempfile, threading

def make_cert(cert_out):
    ctx = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    with tempfile.TemporaryDirectory(prefix="smtp_stub_") as tmp:
        key, cert = os.path.join(tmp, "key.pem"), os.path.join(tmp, "cert.pem")
        subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "1",
                        "-subj", "/CN=localhost", "-addext", "subjectAltName=DNS:localhost,IP:127.0.0.1",
                        "-keyout", key, "-out", cert], check=True, capture_output=True)
        if cert_out:
            with open(cert, "rb") as src, open(cert_out, "wb") as dst:
                dst.write(src.read())
        ctx.load_cert_chain(cert, key)
    return ctx

def b64(text):
    try:
        return base64.b64decode(text + "==")   # tolerate missing padding
    except ValueError:
        return b""

def address(arg):   # "FROM:<a@b> SIZE=12" -> "<a@b>" (drops ESMTP parameters)
    return (arg.partition(":")[2].split() or [""])[0]

class Handler(socketserver.StreamRequestHandler):
    def send(self, line):
        self.wfile.write(line.encode() + b"\r\n"); self.wfile.flush()

    def readline(self):
        line = self.rfile.readline(65536)
        if not line:
            raise EOFError
        return line.rstrip(b"\r\n").decode("utf-8", "replace")

    def ehlo(self):
        caps = ["8BITMIME", "SIZE 10485760"] + (["AUTH LOGIN PLAIN"] if self.tls else ["STARTTLS"])
        self.send("250-localhost greets you")
        for cap in caps[:-1]:
            self.send("250-" + cap)
        self.send("250 " + caps[-1])

    def handle(self):
        self.tls, self.user, self.mail_from, self.rcpts = False, None, None, []
        try:
            self.send("220 localhost ESMTP smtp_stub (not a real mail server)")
            while True:
                line = self.readline()
                verb, _, arg = line.partition(" ")
                verb = verb.upper()
                if verb == "EHLO": self.ehlo()
                elif verb == "HELO": self.send("250 localhost")
                elif verb == "STARTTLS" and not self.tls:
                    self.send("220 Ready to start TLS")
                    self.request = self.server.ssl_ctx.wrap_socket(self.request, server_side=True)
                    self.rfile, self.wfile = self.request.makefile("rb"), self.request.makefile("wb")
                    self.tls, self.mail_from, self.rcpts = True, None, []
                elif verb == "AUTH": self.auth(arg.split())
                elif verb == "MAIL":
                    self.mail_from, self.rcpts = address(arg), []
                    self.send("250 OK")
                elif verb == "RCPT":
                    self.rcpts.append(address(arg)); self.send("250 OK")
                elif verb == "DATA": self.data()
                elif verb == "RSET":
                    self.mail_from, self.rcpts = None, []; self.send("250 OK")
                elif verb == "NOOP": self.send("250 OK")
                elif verb == "QUIT":
                    self.send("221 Bye"); return
                else: self.send("502 Command not implemented")
        except (EOFError, ConnectionError, ssl.SSLError, OSError):
            return

    def auth(self, args):
        mech = args[0].upper() if args else ""
        if mech == "LOGIN":
            user = args[1] if len(args) > 1 else None
            if user is None:
                self.send("334 VXNlcm5hbWU6"); user = self.readline()   # "Username:"
            self.send("334 UGFzc3dvcmQ6"); self.readline()              # "Password:"
            self.user = b64(user).decode("utf-8", "replace")
        elif mech == "PLAIN":
            blob = args[1] if len(args) > 1 else None
            if blob is None:
                self.send("334 "); blob = self.readline()
            parts = b64(blob).split(b"\0")
            self.user = parts[1].decode("utf-8", "replace") if len(parts) > 1 else ""
        else:
            self.send("504 Unrecognized authentication type"); return
        self.send("235 Authentication successful")

    def data(self):
        if not self.mail_from or not self.rcpts:
            self.send("503 Need MAIL and RCPT first"); return
        self.send("354 End data with <CR><LF>.<CR><LF>")
        lines = []
        while True:
            raw = self.rfile.readline()
            if not raw:
                raise EOFError
            if raw.rstrip(b"\r\n") == b".":
                break
            lines.append(raw[1:] if raw.startswith(b".") else raw)
        path = self.server.store(self.mail_from, self.rcpts, self.user, self.tls, b"".join(lines))
        self.send("250 OK queued as " + os.path.basename(path))
        self.mail_from, self.rcpts = None, []

class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True

    def __init__(self, addr, out_dir, ssl_ctx):
        super().__init__(addr, Handler)
        self.out_dir, self.ssl_ctx, self.count, self.lock = out_dir, ssl_ctx, 0, threading.Lock()

    def store(self, mail_from, rcpts, user, tls, data):
        with self.lock:
            self.count += 1
            path = os.path.join(self.out_dir, "mail-%04d.eml" % self.count)
            head = "X-Envelope-From: %s\r\n" % mail_from
            head += "".join("X-Envelope-To: %s\r\n" % r for r in rcpts)
            head += "X-Auth-User: %s\r\nX-TLS: %s\r\n" % (user or "", "yes" if tls else "no")
            with open(path, "wb") as f:
                f.write(head.encode() + data)
            print("mail %s from=%s to=%s" % (path, mail_from, ",".join(rcpts)), flush=True)
        return path

def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--host", default="127.0.0.1")
    parser.add_argument("--port", type=int, default=587)
    parser.add_argument("--out", default=".", help="directory for received mail-NNNN.eml files")
    parser.add_argument("--cert-out", help="where to write the self-signed certificate (PEM)")
    args = parser.parse_args()
    os.makedirs(args.out, exist_ok=True)
    server = Server((args.host, args.port), args.out, make_cert(args.cert_out))
    print("ready %s %d" % server.server_address[:2], flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass

if __name__ == "__main__":
    main()
