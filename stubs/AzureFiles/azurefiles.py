"""Stand-in for Azure Files (the File service of an Azure storage account; Azurite has none): a small working
replacement of the REST calls the project makes through Azure.Storage.Files.Shares, path-style like Azurite,
http://127.0.0.1:10004/<account>/<share>/<directory>/<file>. Shares, directories and files are real directories and
files under a data directory; every request must carry the account's Shared Key signature.

    python3 azurefiles.py DATA_DIR [PORT]        (settings: azurefiles.ini beside this file)

Calls: Create Share, Get Share Properties; Create Directory, Get Directory Properties, List Directories and Files,
Delete Directory; Create File, Put Range (update and clear), Get File (whole or a range), Get File Properties,
Delete File, Copy File (from a file of this account, done at once). Anything else answers 400."""
import base64
import configparser
import datetime
import email.utils
import hashlib
import hmac
import os
import re
import sys
import threading
import urllib.parse
import uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape, quoteattr

settings = configparser.ConfigParser()
settings.read(os.path.join(os.path.dirname(os.path.abspath(__file__)), "azurefiles.ini"))
ACCOUNT = settings["account"]["name"]
KEY = base64.b64decode(settings["account"]["key"])
SHARES = settings["account"]["shares"].split()
ROOT = ""  # DATA_DIR/<account>, set in main
LOCK = threading.Lock()
BAD_NAME = re.compile(r'[\\/:|<>*?"\x00-\x1f]')
SHARE_NAME = re.compile(r"^[a-z0-9](?:[a-z0-9]|-(?!-)){1,61}[a-z0-9]$")
RANGE = re.compile(r"^bytes=(\d+)-(\d*)$")


class Fail(Exception):
    def __init__(self, status, code, message):
        super().__init__(message)
        self.status, self.code, self.message = status, code, message


def not_found(path, parent):
    if not os.path.isdir(parent):
        return Fail(404, "ParentNotFound", "The specified parent path does not exist.")
    return Fail(404, "ResourceNotFound", "The specified resource does not exist.")


def iso(ts):
    return datetime.datetime.fromtimestamp(ts, datetime.timezone.utc).strftime("%Y-%m-%dT%H:%M:%S.%f") + "0Z"


def properties(path, is_file):
    """The headers Get File/Directory Properties and the create calls answer with."""
    st, parent = os.stat(path), os.stat(os.path.dirname(path))
    headers = {
        "ETag": '"0x%X"' % st.st_mtime_ns,
        "Last-Modified": email.utils.formatdate(st.st_mtime, usegmt=True),
        "x-ms-server-encrypted": "false",
        "x-ms-request-server-encrypted": "false",
        "x-ms-file-attributes": "Archive" if is_file else "Directory",
        "x-ms-file-creation-time": iso(st.st_ctime),
        "x-ms-file-last-write-time": iso(st.st_mtime),
        "x-ms-file-change-time": iso(st.st_ctime),
        "x-ms-file-permission-key": "0",
        "x-ms-file-id": str(st.st_ino),
        "x-ms-file-parent-id": str(parent.st_ino),
    }
    if is_file:
        headers.update({"x-ms-type": "File", "Content-Type": "application/octet-stream", "Accept-Ranges": "bytes"})
    return headers, st


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_GET(self):
        self.serve("GET")

    def do_HEAD(self):
        self.serve("HEAD")

    def do_PUT(self):
        self.serve("PUT")

    def do_DELETE(self):
        self.serve("DELETE")

    def serve(self, method):
        raw_path, _, raw_query = self.path.partition("?")
        query = {}
        for name, value in urllib.parse.parse_qsl(raw_query, keep_blank_values=True):
            query.setdefault(name.lower(), []).append(value)
        length = int(self.headers.get("Content-Length") or 0)
        body = self.rfile.read(length) if length else b""
        try:
            self.authenticate(method, raw_path, query)
            segments = [urllib.parse.unquote(s) for s in raw_path.rstrip("/").split("/")[1:]]
            if len(segments) < 2 or segments[0] != ACCOUNT:
                raise Fail(400, "InvalidUri", "The requested URI does not represent any resource on the server.")
            if any(s in ("", ".", "..") or BAD_NAME.search(s) for s in segments[2:]):
                raise Fail(400, "InvalidResourceName", "The specified resource name contains invalid characters.")
            share, rel = segments[1], segments[2:]
            restype, comp = query.get("restype", [""])[0], query.get("comp", [""])[0]
            with LOCK:
                if restype == "share" and not rel:
                    self.share_call(method, share)
                    return
                share_dir = os.path.join(ROOT, share)
                if not os.path.isdir(share_dir) or not SHARE_NAME.match(share):
                    raise Fail(404, "ShareNotFound", "The specified share does not exist.")
                path = os.path.join(share_dir, *rel)
                if restype == "directory":
                    self.directory_call(method, comp, share, rel, path, query)
                elif rel and not restype:
                    self.file_call(method, comp, path, body)
                else:
                    raise Fail(400, "InvalidUri", "The requested URI does not represent any resource on the server.")
        except Fail as fail:
            self.fail(fail)
        except Exception as exc:  # a fault of the replacement: say so, as the service would
            self.log_message("error: %r", exc)
            self.fail(Fail(500, "InternalError", "The server encountered an internal error."))

    def authenticate(self, method, raw_path, query):
        """Shared Key: HMAC-SHA256, with the account's key, of the canonicalized request."""
        scheme, _, credential = (self.headers.get("Authorization") or "").partition(" ")
        account, _, signature = credential.partition(":")
        h = self.headers
        if scheme == "SharedKey" and account == ACCOUNT and (h.get("x-ms-date") or h.get("Date")):
            content_length = h.get("Content-Length", "")
            fields = [method, h.get("Content-Encoding", ""), h.get("Content-Language", ""),
                      "" if content_length == "0" else content_length, h.get("Content-MD5", ""),
                      h.get("Content-Type", ""), "" if h.get("x-ms-date") else h.get("Date", ""),
                      h.get("If-Modified-Since", ""), h.get("If-Match", ""), h.get("If-None-Match", ""),
                      h.get("If-Unmodified-Since", ""), h.get("Range", "")]
            ms_headers = sorted((k.lower(), v.strip()) for k, v in h.items() if k.lower().startswith("x-ms-"))
            resource = "/" + ACCOUNT + raw_path + "".join(
                "\n%s:%s" % (name, ",".join(sorted(values))) for name, values in sorted(query.items()))
            to_sign = "\n".join(fields) + "\n" + "".join("%s:%s\n" % kv for kv in ms_headers) + resource
            expected = base64.b64encode(hmac.new(KEY, to_sign.encode("utf-8"), hashlib.sha256).digest()).decode()
            if hmac.compare_digest(expected, signature):
                return
        raise Fail(403, "AuthenticationFailed", "Server failed to authenticate the request. Make sure the value of "
                   "Authorization header is formed correctly including the signature.")

    def share_call(self, method, share):
        path = os.path.join(ROOT, share)
        if method == "PUT":
            if not SHARE_NAME.match(share):
                raise Fail(400, "InvalidResourceName", "The specified resource name contains invalid characters.")
            if os.path.isdir(path):
                raise Fail(409, "ShareAlreadyExists", "The specified share already exists.")
            os.mkdir(path)
            headers, _ = properties(path, False)
            self.answer(201, {k: headers[k] for k in ("ETag", "Last-Modified")})
        elif method in ("GET", "HEAD"):
            if not SHARE_NAME.match(share) or not os.path.isdir(path):
                raise Fail(404, "ShareNotFound", "The specified share does not exist.")
            headers, _ = properties(path, False)
            self.answer(200, {"ETag": headers["ETag"], "Last-Modified": headers["Last-Modified"], "x-ms-share-quota": "5120"})
        else:
            raise Fail(400, "InvalidUri", "The requested URI does not represent any resource on the server.")

    def directory_call(self, method, comp, share, rel, path, query):
        parent = os.path.dirname(path)
        if method == "PUT" and not comp:
            if os.path.isfile(path):
                raise Fail(409, "ResourceTypeMismatch", "The specified resource type does not match the type of the existing resource.")
            if os.path.isdir(path):
                raise Fail(409, "ResourceAlreadyExists", "The specified resource already exists.")
            if not os.path.isdir(parent):
                raise not_found(path, parent)
            os.mkdir(path)
            self.answer(201, properties(path, False)[0])
            return
        if not os.path.isdir(path):
            raise not_found(path, parent)
        if method in ("GET", "HEAD") and not comp:
            self.answer(200, properties(path, False)[0])
        elif method == "GET" and comp == "list":
            self.answer(200, {"Content-Type": "application/xml"}, self.listing(share, rel, path, query))
        elif method == "DELETE" and not comp and rel:
            if os.listdir(path):
                raise Fail(409, "DirectoryNotEmpty", "The specified directory is not empty.")
            os.rmdir(path)
            self.answer(202, {})
        else:
            raise Fail(400, "InvalidQueryParameterValue", "Value for one of the query parameters specified in the request URI is invalid.")

    def listing(self, share, rel, path, query):
        """List Directories and Files: one level, sorted by name; prefix, marker and maxresults as the service takes them."""
        prefix = query.get("prefix", [""])[0]
        marker = query.get("marker", [""])[0]
        try:
            most = int(query.get("maxresults", ["5000"])[0])
        except ValueError:
            most = 0
        if most <= 0:
            raise Fail(400, "OutOfRangeQueryParameterValue", "One of the query parameters specified in the request URI is outside the permissible range.")
        names = sorted(n for n in os.listdir(path) if n.startswith(prefix) and n >= marker)
        shown, next_marker = names[:min(most, 5000)], (names[min(most, 5000)] if len(names) > min(most, 5000) else "")
        entries = []
        for name in shown:
            item = os.path.join(path, name)
            file_id = os.stat(item).st_ino
            if os.path.isdir(item):
                entries.append("<Directory><Name>%s</Name><FileId>%d</FileId><Properties /></Directory>" % (escape(name), file_id))
            else:
                entries.append("<File><Name>%s</Name><FileId>%d</FileId><Properties><Content-Length>%d</Content-Length></Properties></File>"
                               % (escape(name), file_id, os.path.getsize(item)))
        endpoint = "http://%s:%d/%s/" % (self.server.server_address[0], self.server.server_address[1], ACCOUNT)
        xml = ('<?xml version="1.0" encoding="utf-8"?><EnumerationResults ServiceEndpoint=%s ShareName=%s DirectoryPath=%s>'
               % (quoteattr(endpoint), quoteattr(share), quoteattr("/".join(rel))))
        xml += "<Prefix>%s</Prefix>" % escape(prefix) if prefix else ""
        xml += "<Marker>%s</Marker>" % escape(marker) if marker else ""
        xml += "<MaxResults>%d</MaxResults>" % most if "maxresults" in query else ""
        xml += "<Entries>%s</Entries><NextMarker>%s</NextMarker></EnumerationResults>" % ("".join(entries), escape(next_marker))
        return xml.encode("utf-8")

    def file_call(self, method, comp, path, body):
        parent = os.path.dirname(path)
        if method == "PUT" and not comp and self.headers.get("x-ms-copy-source"):
            self.copy_file(path, parent)
            return
        if method == "PUT" and not comp:
            if (self.headers.get("x-ms-type") or "").lower() != "file":
                raise Fail(400, "MissingRequiredHeader", "An HTTP header that's mandatory for this request is not specified.")
            try:
                size = int(self.headers.get("x-ms-content-length"))
            except (TypeError, ValueError):
                raise Fail(400, "MissingRequiredHeader", "An HTTP header that's mandatory for this request is not specified.")
            if not os.path.isdir(parent):
                raise not_found(path, parent)
            if os.path.isdir(path):
                raise Fail(409, "ResourceTypeMismatch", "The specified resource type does not match the type of the existing resource.")
            with open(path, "wb") as f:
                f.truncate(size)
            self.answer(201, properties(path, True)[0])
            return
        if not os.path.isfile(path):
            raise not_found(path, parent)
        size = os.path.getsize(path)
        wanted = self.headers.get("x-ms-range") or self.headers.get("Range")
        match = RANGE.match(wanted) if wanted else None
        if wanted and not match:
            raise Fail(400, "InvalidHeaderValue", "The value for one of the HTTP headers is not in the correct format.")
        if method == "PUT" and comp == "range":
            if not match or not match.group(2):
                raise Fail(400, "MissingRequiredHeader", "An HTTP header that's mandatory for this request is not specified.")
            start, end = int(match.group(1)), int(match.group(2))
            if end < start or end >= size:
                raise Fail(416, "InvalidRange", "The range specified is invalid for the current size of the resource.")
            clear = (self.headers.get("x-ms-write") or "").lower() == "clear"
            if not clear and len(body) != end - start + 1:
                raise Fail(400, "InvalidHeaderValue", "The value for one of the HTTP headers is not in the correct format.")
            with open(path, "r+b") as f:
                f.seek(start)
                f.write(bytes(end - start + 1) if clear else body)
            headers, _ = properties(path, True)
            headers = {k: headers[k] for k in ("ETag", "Last-Modified", "x-ms-request-server-encrypted")}
            if not clear:
                headers["Content-MD5"] = base64.b64encode(hashlib.md5(body).digest()).decode()
            self.answer(201, headers)
        elif method in ("GET", "HEAD") and not comp:
            headers, _ = properties(path, True)
            if method == "HEAD":
                headers["Content-Length"] = str(size)
                self.answer(200, headers)
                return
            start, end, status = 0, size - 1, 200
            if match:
                start, status = int(match.group(1)), 206
                end = min(int(match.group(2)), size - 1) if match.group(2) else size - 1
                if start >= size:
                    raise Fail(416, "InvalidRange", "The range specified is invalid for the current size of the resource.")
                headers["Content-Range"] = "bytes %d-%d/%d" % (start, end, size)
            with open(path, "rb") as f:
                f.seek(start)
                content = f.read(max(end - start + 1, 0))
            if match and (self.headers.get("x-ms-range-get-content-md5") or "").lower() == "true":
                headers["Content-MD5"] = base64.b64encode(hashlib.md5(content).digest()).decode()
            self.answer(status, headers, content)
        elif method == "DELETE" and not comp:
            os.remove(path)
            self.answer(202, {})
        else:
            raise Fail(400, "InvalidQueryParameterValue", "Value for one of the query parameters specified in the request URI is invalid.")

    def copy_file(self, path, parent):
        """Copy File from a file of this account (the request's own key authorizes it); done at once, status success."""
        source = urllib.parse.urlsplit(self.headers.get("x-ms-copy-source"))
        segments = [urllib.parse.unquote(s) for s in source.path.strip("/").split("/")]
        if len(segments) < 3 or segments[0] != ACCOUNT or any(s in ("", ".", "..") or BAD_NAME.search(s) for s in segments[1:]):
            raise Fail(400, "InvalidHeaderValue", "The value for one of the HTTP headers is not in the correct format.")
        source_path = os.path.join(ROOT, *segments[1:])
        if not os.path.isfile(source_path):
            raise Fail(404, "CannotVerifyCopySource", "The specified resource does not exist.")
        if not os.path.isdir(parent):
            raise not_found(path, parent)
        if os.path.isdir(path):
            raise Fail(409, "ResourceTypeMismatch", "The specified resource type does not match the type of the existing resource.")
        with open(source_path, "rb") as src, open(path, "wb") as dst:
            dst.write(src.read())
        headers, _ = properties(path, True)
        self.answer(202, {"ETag": headers["ETag"], "Last-Modified": headers["Last-Modified"],
                          "x-ms-copy-id": str(uuid.uuid4()), "x-ms-copy-status": "success"})

    def answer(self, status, headers, body=b"", request_id=None):
        self.send_response(status)
        for name, value in headers.items():
            self.send_header(name, value)
        self.send_header("x-ms-request-id", request_id or str(uuid.uuid4()))
        self.send_header("x-ms-version", self.headers.get("x-ms-version") or "2025-11-05")
        if "Content-Length" not in headers:
            self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        if self.command != "HEAD" and body:
            self.wfile.write(body)

    def fail(self, fail):
        request_id = str(uuid.uuid4())
        body = ('<?xml version="1.0" encoding="utf-8"?><Error><Code>%s</Code><Message>%s\nRequestId:%s\nTime:%s</Message></Error>'
                % (fail.code, escape(fail.message), request_id, iso(datetime.datetime.now().timestamp()))).encode("utf-8")
        if self.command == "HEAD":  # no body, so no type and no length: the code is in x-ms-error-code
            self.answer(fail.status, {"x-ms-error-code": fail.code}, b"", request_id)
        else:
            self.answer(fail.status, {"x-ms-error-code": fail.code, "Content-Type": "application/xml"}, body, request_id)


def main():
    global ROOT
    if len(sys.argv) < 2:
        sys.exit("usage: azurefiles.py DATA_DIR [PORT]")
    ROOT = os.path.join(os.path.abspath(sys.argv[1]), ACCOUNT)
    for share in SHARES:
        os.makedirs(os.path.join(ROOT, share), exist_ok=True)
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[2]) if len(sys.argv) > 2 else 10004), Handler)
    server.daemon_threads = True
    print("Azure Files replacement on http://127.0.0.1:%d/%s (data: %s)" % (server.server_address[1], ACCOUNT, ROOT), flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
