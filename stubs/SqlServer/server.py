#!/usr/bin/env python3
"""Stand-in for Microsoft SQL Server (part of the SQL Server replacement in stubs/SqlServer): SQL Server's wire protocol
(TDS 7.4, with MARS) on 127.0.0.1:1433 in front of PostgreSQL 15. Each SQL Server database is a PostgreSQL database of
the same name; T-SQL is turned into PostgreSQL by tsql.py and run here, results go back as SQL Server types.

  server.py --serve                   the front (build/sqlserver.sh starts it)
  server.py --create-db NAME [--fresh] create database NAME (dropped first with --fresh) and run prelude.sql into it;
                                      exit 0 when created now, 10 when it existed already
  server.py --run-script DB FILE      run a T-SQL file (batches split by lines GO) into DB with the front's executor
  server.py --build-db NAME DIR [--fresh]  create NAME when missing, then run DIR's *.sql files it has not run yet
"""
import datetime
import decimal
import importlib.util
import os
import re
import socket
import socketserver
import struct
import subprocess
import sys
import threading
import time
import traceback
import uuid

import psycopg
from psycopg import ClientCursor
from psycopg.pq import TransactionStatus
from psycopg.types.numeric import FloatDumper
from psycopg.types.string import TextLoader

HERE = os.path.dirname(os.path.abspath(__file__))
sys.path.insert(0, HERE)
sys.dont_write_bytecode = True
import tsql  # noqa: E402

_tsql = {'module': tsql, 'mtime': os.path.getmtime(tsql.__file__), 'checked': time.time()}
_tsql_lock = threading.Lock()


def translate(text):
    """tsql.translate, with tsql.py loaded again when it has changed (the translator is mended while the front runs)."""
    with _tsql_lock:
        if time.time() - _tsql['checked'] > 1:
            _tsql['checked'] = time.time()
            try:
                mtime = os.path.getmtime(tsql.__file__)
                if mtime != _tsql['mtime']:
                    spec = importlib.util.spec_from_file_location('tsql', tsql.__file__)
                    module = importlib.util.module_from_spec(spec)
                    spec.loader.exec_module(module)
                    _tsql['module'], _tsql['mtime'] = module, mtime
                    log('tsql.py loaded again')
            except Exception as e:      # noqa: BLE001 - a file being written: keep the one loaded
                log('tsql.py not loaded again: %s' % one_line(e, 300))
        module = _tsql['module']
    return module.translate(text)

DATA = os.environ.get('HRSUITE_SQLDATA') or os.path.join(os.environ.get('TMPDIR') or '/tmp', 'hrsuite-sqlserver')
PG_PORT = 5433
LISTEN = ('127.0.0.1', 1433)
SERVER_NAME = 'HRSUITE'
COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])  # SQL_Latin1_General_CP1_CI_AS

# ---------------------------------------------------------------------------------------------------------------- log
_log_lock = threading.Lock()


def one_line(s, cap=None):
    s = ' '.join(str(s).split())
    return s if cap is None or len(s) <= cap else s[:cap] + '...'


def log(line):
    with _log_lock:
        try:
            with open(os.path.join(DATA, 'front.log'), 'a', encoding='utf-8') as f:
                f.write(time.strftime('%Y-%m-%d %H:%M:%S ') + line + '\n')
        except OSError:
            pass


# --------------------------------------------------------------------------------------------------------- PostgreSQL
class _FloatLiteral(FloatDumper):
    """A float parameter stays float8 in PostgreSQL (a bare 1.5 would be numeric)."""

    def quote(self, obj):
        value = self.dump(obj)
        return value if value.startswith(b"'") else b"'" + value + b"'::float8"


def pg_connect(dbname):
    conn = psycopg.connect(host=DATA, port=PG_PORT, user='postgres', dbname=dbname, autocommit=True,
                           cursor_factory=ClientCursor, application_name='tds-front')
    conn.adapters.register_dumper(float, _FloatLiteral)
    for t in ('json', 'jsonb', 'interval', 'xml'):
        try:
            conn.adapters.register_loader(t, TextLoader)
        except Exception:
            pass
    return conn


_dbs = [0.0, []]


def pg_databases(fresh=False):
    if fresh or time.time() - _dbs[0] > 5:
        with pg_connect('postgres') as c:
            _dbs[1] = [r[0] for r in c.execute('SELECT datname FROM pg_database WHERE NOT datistemplate')]
        _dbs[0] = time.time()
    return _dbs[1]


def resolve_db(name):
    """SQL Server database name -> (PostgreSQL database, name as reported), or None when there is none."""
    if not name or name.lower() == 'master':
        return 'postgres', 'master'
    for fresh in (False, True):
        names = pg_databases(fresh)
        if name in names:
            return name, name
        for n in names:
            if n.lower() == name.lower():
                return n, n
    return None


def qident(name):
    return '"' + name.replace('"', '""') + '"'


# Per database: the spellings of identifiers written in its DDL (PostgreSQL folds bare names to lower case).
_names_lock = threading.Lock()
_names = {}        # pg db -> (loaded at, {lower: spelling})
_names_ready = set()


def names_table(conn, db):
    with _names_lock:
        if db in _names_ready:
            return
        try:
            conn.execute('CREATE SCHEMA IF NOT EXISTS __tds')
            conn.execute('CREATE TABLE IF NOT EXISTS __tds.names (lower text PRIMARY KEY, name text NOT NULL)')
        except psycopg.Error:
            pass
        _names_ready.add(db)


def names_load(conn, db, force=False):
    with _names_lock:
        at, _ = _names.get(db, (0, None))
        if not force and time.time() - at < 2:
            return
    try:
        rows = conn.execute('SELECT lower, name FROM __tds.names').fetchall()
    except psycopg.Error:
        rows = []
    with _names_lock:
        _names[db] = (time.time(), dict(rows))


def names_get(db):
    with _names_lock:
        return _names.get(db, (0, {}))[1]


# ------------------------------------------------------------------------------------------------------- TDS encoding
def ucs2(s):
    return s.encode('utf-16-le', 'surrogatepass')


def b_varchar(s):
    b = ucs2(s or '')[:510]
    return bytes([len(b) // 2]) + b


def us_varchar(s):
    b = ucs2(s or '')[:131070]
    return struct.pack('<H', len(b) // 2) + b


def token(tok, body):
    return bytes([tok]) + struct.pack('<H', len(body)) + body


def env_string(kind, new, old):
    return token(0xE3, bytes([kind]) + b_varchar(new) + b_varchar(old))


def env_tx(kind, new, old):
    body = bytes([kind])
    body += (b'\x08' + struct.pack('<q', new)) if new else b'\x00'
    body += (b'\x08' + struct.pack('<q', old)) if old else b'\x00'
    return token(0xE3, body)


def msg_token(tok, number, message, state=1, cls=16, line=1):
    body = struct.pack('<iBB', number, state, cls) + us_varchar(message[:4000]) + b_varchar(SERVER_NAME) \
        + b_varchar('') + struct.pack('<i', line)
    return token(tok, body)


DONE, DONEPROC, DONEINPROC = 0xFD, 0xFE, 0xFF
DONE_MORE, DONE_ERROR, DONE_COUNT, DONE_ATTN = 0x01, 0x02, 0x10, 0x20
CMD_SELECT, CMD_INSERT, CMD_DELETE, CMD_UPDATE, CMD_MERGE = 0xC1, 0xC3, 0xC4, 0xC5, 0x117


def done_token(tok, status, cmd, count):
    return struct.pack('<BHHQ', tok, status, cmd, count)


DEC_BYTES = [(9, 5), (19, 9), (28, 13), (38, 17)]


def decimal_len(p):
    for maxp, n in DEC_BYTES:
        if p <= maxp:
            return n
    return 17


class Col:
    """One result column: its SQL Server type (TYPE_INFO) and how a value is written in a ROW."""

    def __init__(self, name, kind, size=0, prec=0, scale=0, plp=False):
        self.name, self.kind, self.size, self.prec, self.scale, self.plp = name, kind, size, prec, scale, plp

    def meta(self):
        k = self.kind
        if k == 'int':
            return bytes([0x26, self.size])
        if k == 'bit':
            return b'\x68\x01'
        if k == 'float':
            return bytes([0x6D, self.size])
        if k == 'decimal':
            return bytes([0x6A, decimal_len(self.prec), self.prec, self.scale])
        if k == 'datetime2':
            return b'\x2A\x07'
        if k == 'date':
            return b'\x28'
        if k == 'time':
            return b'\x29\x07'
        if k == 'guid':
            return b'\x24\x10'
        if k == 'binary':
            return b'\xA5\xFF\xFF'
        return b'\xE7' + (b'\xFF\xFF' if self.plp else struct.pack('<H', 8000)) + COLLATION

    def value(self, v):
        k = self.kind
        if k == 'str':
            if v is None:
                return b'\xFF' * 8 if self.plp else b'\xFF\xFF'
            b = ucs2(v if isinstance(v, str) else str(v))
            if not self.plp:
                return struct.pack('<H', len(b)) + b
            return struct.pack('<Q', len(b)) + (struct.pack('<I', len(b)) + b if b else b'') + b'\x00\x00\x00\x00'
        if k == 'binary':
            if v is None:
                return b'\xFF' * 8
            b = bytes(v)
            return struct.pack('<Q', len(b)) + (struct.pack('<I', len(b)) + b if b else b'') + b'\x00\x00\x00\x00'
        if v is None:
            return b'\x00'
        if k == 'int':
            v = int(v)
            return bytes([self.size]) + v.to_bytes(self.size, 'little', signed=self.size > 1)
        if k == 'bit':
            return b'\x01' + (b'\x01' if v else b'\x00')
        if k == 'float':
            return (b'\x08' + struct.pack('<d', float(v))) if self.size == 8 else (b'\x04' + struct.pack('<f', float(v)))
        if k == 'decimal':
            if not isinstance(v, decimal.Decimal):
                v = decimal.Decimal(v)
            if not v.is_finite():
                return b'\x00'
            n = decimal_len(self.prec)
            mag = int(abs(v).scaleb(self.scale).to_integral_value(decimal.ROUND_HALF_EVEN))
            return bytes([n, 0 if v < 0 else 1]) + mag.to_bytes(n - 1, 'little')
        if k == 'datetime2':
            if v.tzinfo is not None:
                v = v.astimezone().replace(tzinfo=None)
            t = ((v.hour * 3600 + v.minute * 60 + v.second) * 1000000 + v.microsecond) * 10
            return b'\x08' + t.to_bytes(5, 'little') + (v.toordinal() - 1).to_bytes(3, 'little')
        if k == 'date':
            return b'\x03' + (v.toordinal() - 1).to_bytes(3, 'little')
        if k == 'time':
            t = ((v.hour * 3600 + v.minute * 60 + v.second) * 1000000 + v.microsecond) * 10
            return b'\x05' + t.to_bytes(5, 'little')
        if k == 'guid':
            return b'\x10' + (v if isinstance(v, uuid.UUID) else uuid.UUID(str(v))).bytes_le
        raise ValueError(k)


INT4_MIN, INT4_MAX = -2 ** 31, 2 ** 31 - 1
TINYINT_COLUMNS = {}  # database -> {(table oid, column number): is tinyint}


def make_col(name, oid, fmod, ftable, values, tinyint=False):
    """The SQL Server type for a PostgreSQL result column (values: that column's values, to size some types;
    tinyint: the column is a table column of the domain tinyint, which PostgreSQL reports as smallint)."""
    if oid == 16:
        return Col(name, 'bit')
    if oid == 21:
        return Col(name, 'int', 1 if tinyint else 2)
    if oid == 23:
        return Col(name, 'int', 4)
    if oid == 20:
        # COUNT(*), SUM(int) ... are bigint in PostgreSQL and int in SQL Server: computed values that fit go as INT.
        if not ftable and all(v is None or INT4_MIN <= v <= INT4_MAX for v in values):
            return Col(name, 'int', 4)
        return Col(name, 'int', 8)
    if oid in (26, 28, 29):
        return Col(name, 'int', 8)
    if oid == 700:
        return Col(name, 'float', 4)
    if oid == 701:
        return Col(name, 'float', 8)
    if oid == 790:
        return Col(name, 'decimal', prec=19, scale=4)
    if oid == 1700:
        if fmod >= 4 and ((fmod - 4) >> 16) <= 38:
            return Col(name, 'decimal', prec=max(1, (fmod - 4) >> 16), scale=(fmod - 4) & 0xFFFF)
        scale, whole = 0, 1
        for v in values:
            if v is None or not v.is_finite():
                continue
            t = v.as_tuple()
            scale = max(scale, -t.exponent)
            whole = max(whole, len(t.digits) + t.exponent)
        return Col(name, 'decimal', prec=38, scale=max(0, min(scale, 38 - whole)))
    if oid in (1114, 1184):
        return Col(name, 'datetime2')
    if oid == 1082:
        return Col(name, 'date')
    if oid in (1083, 1266):
        return Col(name, 'time')
    if oid == 2950:
        return Col(name, 'guid')
    if oid == 17:
        return Col(name, 'binary')
    plp = any(v is not None and len(v if isinstance(v, str) else str(v)) > 4000 for v in values)
    return Col(name, 'str', plp=plp)


# ------------------------------------------------------------------------------------------------------- TDS decoding
class Reader:
    def __init__(self, data, pos=0):
        self.d, self.p = data, pos

    def eof(self):
        return self.p >= len(self.d)

    def take(self, n):
        if self.p + n > len(self.d):
            raise ValueError('message too short')
        b = self.d[self.p:self.p + n]
        self.p += n
        return b

    def u8(self):
        return self.take(1)[0]

    def u16(self):
        return struct.unpack('<H', self.take(2))[0]

    def u32(self):
        return struct.unpack('<I', self.take(4))[0]

    def u64(self):
        return struct.unpack('<Q', self.take(8))[0]

    def ucs2(self, nchars):
        return self.take(nchars * 2).decode('utf-16-le', 'surrogatepass')

    def b_varchar(self):
        return self.ucs2(self.u8())

    def us_varchar(self):
        return self.ucs2(self.u16())

    def skip_all_headers(self):
        total = struct.unpack('<I', self.d[self.p:self.p + 4])[0]
        self.p += total

    def plp(self):
        total = self.u64()
        if total == 0xFFFFFFFFFFFFFFFF:
            return None
        parts = []
        while True:
            n = self.u32()
            if n == 0:
                break
            parts.append(self.take(n))
        return b''.join(parts)


BASE_1900 = datetime.datetime(1900, 1, 1)


def _time_units(b, scale):
    units = int.from_bytes(b, 'little')
    return datetime.timedelta(microseconds=units * 10 ** 6 // 10 ** scale) if scale <= 6 \
        else datetime.timedelta(microseconds=units // 10 ** (scale - 6))


def _text(b, ttype):
    if b is None:
        return None
    if ttype in (0xE7, 0xEF, 0x63, 0xF1):
        text = b.decode('utf-16-le', 'surrogatepass')
        return text[1:] if ttype == 0xF1 and text.startswith('\ufeff') else text
    return b.decode('cp1252', 'replace')


def read_value(r):
    """One RPC parameter value (TYPE_INFO then the value) as a Python value."""
    t = r.u8()
    fixed = {0x30: 1, 0x32: 1, 0x34: 2, 0x38: 4, 0x7F: 8, 0x3B: 4, 0x3E: 8, 0x3D: 8, 0x3A: 4, 0x3C: 8, 0x7A: 4, 0x1F: 0}
    if t in fixed:
        n = fixed[t]
        return decode_fixed({0x30: 0x26, 0x34: 0x26, 0x38: 0x26, 0x7F: 0x26, 0x32: 0x68, 0x3B: 0x6D, 0x3E: 0x6D,
                             0x3D: 0x6F, 0x3A: 0x6F, 0x3C: 0x6E, 0x7A: 0x6E, 0x1F: 0x1F}[t], r.take(n))
    if t in (0x26, 0x68, 0x6D, 0x6F, 0x6E, 0x24):
        r.u8()
        n = r.u8()
        return None if n == 0 else decode_fixed(t, r.take(n))
    if t in (0x6A, 0x6C, 0x37, 0x3F):
        r.u8()
        r.u8()
        scale = r.u8()
        n = r.u8()
        if n == 0:
            return None
        b = r.take(n)
        v = decimal.Decimal(int.from_bytes(b[1:], 'little')).scaleb(-scale)
        return v if b[0] == 1 else -v
    if t == 0x28:
        n = r.u8()
        return None if n == 0 else datetime.date.fromordinal(int.from_bytes(r.take(3), 'little') + 1)
    if t in (0x29, 0x2A, 0x2B):
        scale = r.u8()
        n = r.u8()
        if n == 0:
            return None
        b = r.take(n)
        if t == 0x29:
            return (datetime.datetime.min + _time_units(b, scale)).time()
        tl = n - 3 - (2 if t == 0x2B else 0)
        day = datetime.datetime.fromordinal(int.from_bytes(b[tl:tl + 3], 'little') + 1)
        v = day + _time_units(b[:tl], scale)
        if t == 0x2B:
            off = datetime.timezone(datetime.timedelta(minutes=struct.unpack('<h', b[tl + 3:])[0]))
            v = v.replace(tzinfo=datetime.timezone.utc).astimezone(off)
        return v
    if t in (0xE7, 0xA7, 0xEF, 0xAF, 0xA5, 0xAD):
        maxlen = r.u16()
        if t in (0xE7, 0xA7, 0xEF, 0xAF):
            r.take(5)
        if maxlen == 0xFFFF:
            b = r.plp()
        else:
            n = r.u16()
            b = None if n == 0xFFFF else r.take(n)
        return b if t in (0xA5, 0xAD) else _text(b, t)
    if t in (0x25, 0x2D, 0x27, 0x2F):
        r.u8()
        n = r.u8()
        b = None if n == 0xFF else r.take(n)
        return b if t in (0x25, 0x2D) else _text(b, t)
    if t in (0x63, 0x23, 0x22):
        r.u32()
        if t != 0x22:
            r.take(5)
        n = r.u32()
        b = None if n == 0xFFFFFFFF else r.take(n)
        return b if t == 0x22 else _text(b, t)
    if t == 0xF1:
        if r.u8():
            r.b_varchar()
            r.b_varchar()
            r.us_varchar()
        return _text(r.plp(), t)
    raise NotImplementedError('parameter type 0x%02X is not supported' % t)


def decode_fixed(t, b):
    n = len(b)
    if t == 0x1F:
        return None
    if t == 0x26:
        return b[0] if n == 1 else int.from_bytes(b, 'little', signed=True)
    if t == 0x68:
        return b[0] != 0
    if t == 0x6D:
        return struct.unpack('<f' if n == 4 else '<d', b)[0]
    if t == 0x6F:
        if n == 4:
            days, minutes = struct.unpack('<HH', b)
            return BASE_1900 + datetime.timedelta(days=days, minutes=minutes)
        days, ticks = struct.unpack('<iI', b)   # 1/300 s, read back to whole milliseconds as SqlDateTime does
        return BASE_1900 + datetime.timedelta(days=days, milliseconds=int(ticks / 0.3 + 0.5))
    if t == 0x6E:
        if n == 4:
            v = struct.unpack('<i', b)[0]
        else:
            hi, lo = struct.unpack('<iI', b)
            v = (hi << 32) | lo
        return decimal.Decimal(v).scaleb(-4)
    if t == 0x24:
        return uuid.UUID(bytes_le=bytes(b))
    raise NotImplementedError('type 0x%02X' % t)


# ---------------------------------------------------------------------------------------------------------- executor
class SqlError(Exception):
    """An error as SQL Server reports it. abort: the rest of the batch is not run (SQL Server's batch-aborting errors)."""

    def __init__(self, number, message, abort=True, pg_sql=None, cls=16):
        super().__init__(message)
        self.number, self.message, self.abort, self.pg_sql, self.cls = number, message, abort, pg_sql, cls


class Broken(Exception):
    """The PostgreSQL connection is gone: the TDS connection is closed."""


_quoted = re.compile(r'"((?:[^"]|"")*)"')


def _spelled(name, names):
    name = name.split('.')[-1]
    return names.get(name.lower(), name) if name == name.lower() else name


def map_pg_error(e, names, db):
    """psycopg error -> SqlError with SQL Server's number and message."""
    st = getattr(e, 'sqlstate', None) or ''
    diag = getattr(e, 'diag', None)
    msg = (diag.message_primary if diag is not None and diag.message_primary else str(e)).strip()
    table = (diag.table_name if diag is not None else None) or ''
    column = (diag.column_name if diag is not None else None) or ''
    constraint = (diag.constraint_name if diag is not None else None) or ''
    q = _quoted.findall(msg)
    spelled_table = _spelled(table, names) if table else ''
    if st == '42P01':
        return SqlError(208, "Invalid object name '%s'." % _spelled(q[0] if q else '', names))
    if st == '42703':
        m = re.search(r'column (\S+) does not exist', msg)
        return SqlError(207, "Invalid column name '%s'." % _spelled((m.group(1).strip('"') if m else ''), names))
    if st == '23505':
        detail = (diag.message_detail or '') if diag is not None else ''
        m = re.search(r'=\((.*)\) already exists', detail)
        low, value = constraint.lower(), m.group(1) if m else ''
        if low.endswith('_pkey') or low.startswith('pk'):
            what = 'PRIMARY KEY'
        elif low.endswith('_key') or low.startswith(('uq', 'ak')):
            what = 'UNIQUE KEY'
        else:
            return SqlError(2601, "Cannot insert duplicate key row in object 'dbo.%s' with unique index '%s'. The "
                                  "duplicate key value is (%s)." % (spelled_table, constraint, value), abort=False)
        return SqlError(2627, "Violation of %s constraint '%s'. Cannot insert duplicate key in object 'dbo.%s'. The "
                              "duplicate key value is (%s)." % (what, constraint, spelled_table, value), abort=False)
    if st == '23503':
        verb = 'DELETE' if 'is still referenced' in ((diag.message_detail or '') if diag else '') else 'INSERT'
        if 'update or delete' in msg:
            verb = 'DELETE'
        return SqlError(547, 'The %s statement conflicted with the %s constraint "%s". The conflict occurred in '
                             'database "%s", table "dbo.%s".'
                        % (verb, 'REFERENCE' if verb == 'DELETE' else 'FOREIGN KEY', constraint, db, spelled_table),
                        abort=False)
    if st == '23514':
        return SqlError(547, 'The statement conflicted with the CHECK constraint "%s". The conflict occurred in '
                             'database "%s", table "dbo.%s".' % (constraint, db, spelled_table), abort=False)
    if st == '23502':
        return SqlError(515, "Cannot insert the value NULL into column '%s', table '%s.dbo.%s'; column does not "
                             "allow nulls. INSERT fails." % (_spelled(column, names), db, spelled_table), abort=False)
    if st == '22012':
        return SqlError(8134, 'Divide by zero error encountered.', abort=False)
    if st == '22001':
        return SqlError(8152, 'String or binary data would be truncated.', abort=False)
    if st == '22003':
        return SqlError(8115, 'Arithmetic overflow error converting expression to data type. (%s)' % msg, abort=False)
    if st in ('22007', '22008'):
        return SqlError(241, 'Conversion failed when converting date and/or time from character string. (%s)' % msg)
    if st in ('22P02', '22018'):
        return SqlError(245, 'Conversion failed: %s' % msg)
    if st == '42P07':
        return SqlError(2714, "There is already an object named '%s' in the database." % _spelled(q[0] if q else '', names))
    if st == '42701':
        return SqlError(2705, 'Column names in each table must be unique. (%s)' % msg)
    if st == '40P01':
        return SqlError(1205, 'Transaction was deadlocked on lock resources with another process and has been chosen '
                              'as the deadlock victim. Rerun the transaction.')
    if st == '42601':
        return SqlError(102, 'Incorrect syntax: %s' % msg)
    m = re.match(r'query parameter missing: (\w+)', str(e))
    if m:
        return SqlError(137, 'Must declare the scalar variable "@%s".' % m.group(1))
    return SqlError(50000, msg)


RE_USE = re.compile(r'^\s*USE\s+(?:\[([^\]]+)\]|"([^"]+)"|(\w+))\s*;?\s*$', re.I)
RE_TX = re.compile(r'^\s*(BEGIN|COMMIT|ROLLBACK)(?:\s+(?:TRAN|TRANSACTION|WORK))?(?:\s+\w+)?\s*;?\s*$', re.I)
RE_BACKUP = re.compile(r'''^\s*BACKUP\s+DATABASE\s+(?:\[([^\]]+)\]|"?(\w+)"?)\s+TO\s+DISK\s*=\s*N?'?(.+?)'?\s*;?\s*$''', re.I)
RE_NOCOUNT = re.compile(r'^\s*SET\s+NOCOUNT\s+(ON|OFF)\s*;?\s*$', re.I)
RE_SETOPT = re.compile(r'^\s*SET\s+(ANSI_\w+|QUOTED_IDENTIFIER|ARITHABORT|ARITHIGNORE|CONCAT_NULL_YIELDS_NULL|'
                       r'NUMERIC_ROUNDABORT|XACT_ABORT|IMPLICIT_TRANSACTIONS|DATEFIRST|DATEFORMAT|LANGUAGE|LOCK_TIMEOUT|'
                       r'DEADLOCK_PRIORITY|TEXTSIZE|STATISTICS\s+\w+|FMTONLY|NOEXEC|CURSOR_CLOSE_ON_COMMIT|'
                       r'TRANSACTION\s+ISOLATION\s+LEVEL)\b[^;]*;?\s*$', re.I)
STATUS_CMD = {'SELECT': CMD_SELECT, 'INSERT': CMD_INSERT, 'UPDATE': CMD_UPDATE, 'DELETE': CMD_DELETE,
              'MERGE': CMD_MERGE}
KIND_CMD = {'select': CMD_SELECT, 'insert': CMD_INSERT, 'update': CMD_UPDATE, 'delete': CMD_DELETE}


class Sink:
    """Collects what a request answers: TDS tokens (the DONE tokens' flags are settled at the end)."""

    def __init__(self, rpc=False):
        self.rpc = rpc
        self.items = []
        self.errors = []

    def raw(self, b):
        self.items.append(b)

    def result(self, cols, rows):
        parts = [b'\x81' + struct.pack('<H', len(cols))]
        for c in cols:
            parts.append(struct.pack('<IH', 0, 0x0001) + c.meta() + b_varchar(c.name))
        for row in rows:
            parts.append(b'\xD1')
            for c, v in zip(cols, row):
                parts.append(c.value(v))
        self.items.append(b''.join(parts))

    def done(self, cmd=0, count=None, error=False):
        self.items.append(['done', (DONE_COUNT if count is not None else 0) | (DONE_ERROR if error else 0),
                           cmd, count or 0])

    def error(self, err, line=1):
        self.errors.append(err)
        self.items.append(msg_token(0xAA, err.number, err.message, cls=err.cls, line=line))

    def finish(self):
        dones = [i for i in self.items if isinstance(i, list)]
        if not self.rpc and not dones:
            self.done(error=bool(self.errors))
            dones = [self.items[-1]]
        out = []
        for i in self.items:
            if isinstance(i, list):
                last = i is dones[-1] and not self.rpc
                status = i[1] | (0 if last else DONE_MORE)
                out.append(done_token(DONEINPROC if self.rpc else DONE, status, i[2], i[3]))
            else:
                out.append(i)
        if self.rpc:
            out.append(done_token(DONEPROC, DONE_ERROR if self.errors else 0, 0xE0, 0))
        return b''.join(out)


class Executor:
    """One SQL Server session over one PostgreSQL connection: runs translated batches, keeps transaction and
    session state (variables are per batch; @@ROWCOUNT, SCOPE_IDENTITY(), NOCOUNT per session)."""

    def __init__(self, spid, dbname, label=''):
        self.spid, self.label = spid, label
        self.pg = None
        self.db = self.pgdb = None
        self.trancount = 0
        self.tx_id = 0
        self.tx_seq = 0
        self.nocount = False
        self.identity = None
        self.rowcount = 0
        self.lastval_known = False
        self.login_db = dbname
        self.use(dbname)

    # ---- connection and session
    def use(self, dbname):
        found = resolve_db(dbname)
        if found is None:
            raise SqlError(911, 'Database \'%s\' does not exist. Make sure that the name is entered correctly.' % dbname)
        pgdb, shown = found
        if self.pg is not None and pgdb == self.pgdb:
            self.db = shown
            return
        if self.trancount:
            raise SqlError(3902, 'USE is not allowed inside a transaction here.')
        try:
            conn = pg_connect(pgdb)
        except psycopg.OperationalError:
            pg_databases(True)
            raise SqlError(911, 'Database \'%s\' does not exist. Make sure that the name is entered correctly.' % dbname)
        if self.pg is not None:
            try:
                self.pg.close()
            except Exception:
                pass
        self.pg, self.pgdb, self.db = conn, pgdb, shown
        self.lastval_known = False
        if pgdb != 'postgres':
            names_table(conn, pgdb)
            names_load(conn, pgdb)

    def reset(self, keep_tx=False):
        """The pool's reset (sp_reset_connection): roll back, forget session state, back to the login database."""
        if not keep_tx and self.pg_in_tx():
            try:
                self.pg.execute('ROLLBACK')
            except psycopg.Error:
                pass
        if not keep_tx:
            self.trancount, self.tx_id = 0, 0
        self.nocount, self.identity, self.rowcount = False, None, 0
        if self.db != self.login_db:
            self.use(self.login_db)
        elif self.pgdb != 'postgres':
            names_load(self.pg, self.pgdb)
        if not self.pg_in_tx():
            try:
                self.pg.execute('DISCARD TEMP')
            except psycopg.Error:
                pass

    def close(self):
        try:
            if self.pg is not None:
                self.pg.close()
        except Exception:
            pass

    def pg_in_tx(self):
        return self.pg is not None and self.pg.info.transaction_status != TransactionStatus.IDLE

    # ---- transactions
    def begin(self, sink):
        if self.trancount == 0:
            self.pg.execute('BEGIN')
            self.tx_seq += 1
            self.tx_id = (self.spid << 32) | self.tx_seq
            sink.raw(env_tx(8, self.tx_id, 0))
        self.trancount += 1

    def commit(self, sink):
        if self.trancount == 0:
            raise SqlError(3902, 'The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.')
        self.trancount -= 1
        if self.trancount == 0:
            old, self.tx_id = self.tx_id, 0
            try:
                self.pg.execute('COMMIT')
            except psycopg.Error as e:
                if self.pg_in_tx():
                    self.pg.execute('ROLLBACK')
                sink.raw(env_tx(10, 0, old))
                raise map_pg_error(e, {}, self.db)
            sink.raw(env_tx(9, 0, old))

    def rollback(self, sink):
        if self.trancount == 0:
            raise SqlError(3903, 'The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.')
        old, self.tx_id, self.trancount = self.tx_id, 0, 0
        if self.pg_in_tx():
            self.pg.execute('ROLLBACK')
        sink.raw(env_tx(10, 0, old))

    # ---- running SQL
    def params(self, variables):
        p = dict(variables)
        p['__rowcount'] = self.rowcount
        p['__identity'] = self.identity
        p['__trancount'] = self.trancount
        return p

    def is_tinyint(self, table, column):
        """Whether the table's column is of the domain tinyint (kept per database)."""
        if not table:
            return False
        cache = TINYINT_COLUMNS.setdefault(self.pgdb, {})
        if (table, column) not in cache:
            row = self.pg.execute("SELECT t.typname FROM pg_attribute a JOIN pg_type t ON t.oid = a.atttypid "
                                  "WHERE a.attrelid = %s AND a.attnum = %s", (table, column)).fetchone()
            cache[(table, column)] = bool(row) and row[0] == 'tinyint'
        return cache[(table, column)]

    def pg_run(self, sql, params, names):
        """Run PostgreSQL text (in a savepoint inside a transaction); returns [(status, rowcount, cols, rows)]."""
        savepoint = self.pg_in_tx()
        cur = self.pg.cursor()
        try:
            if savepoint:
                cur.execute('SAVEPOINT __tds')
            cur.execute(sql, params)
            sets = []
            while True:
                res = cur.pgresult
                if cur.description is not None:
                    rows = cur.fetchall()
                    cols = []
                    for i, d in enumerate(cur.description):
                        values = [r[i] for r in rows]
                        cols.append(make_col(self.colname(d.name, names), d.type_code, res.fmod(i), res.ftable(i),
                                             values, d.type_code == 21 and self.is_tinyint(res.ftable(i), res.ftablecol(i))))
                    sets.append((cur.statusmessage or '', cur.rowcount, cols, rows))
                else:
                    sets.append((cur.statusmessage or '', cur.rowcount, None, None))
                if not cur.nextset():
                    break
            if savepoint:
                cur.execute('RELEASE SAVEPOINT __tds')
            return sets
        except psycopg.Error as e:
            if self.pg.broken or self.pg.closed:
                raise Broken(str(e))
            if savepoint:
                try:
                    cur.execute('ROLLBACK TO SAVEPOINT __tds')
                    cur.execute('RELEASE SAVEPOINT __tds')
                except psycopg.Error:
                    pass
            raise map_pg_error(e, {**names_get(self.pgdb), **names}, self.db) from e

    def colname(self, name, names):
        if name == '?column?':
            return ''
        if name != name.lower():
            return name
        return names.get(name) or names_get(self.pgdb).get(name) or name

    def scalar(self, sql, variables, names):
        sets = self.pg_run(sql, self.params(variables), names)
        rows = sets[-1][3] if sets else None
        return rows[0][0] if rows else None

    def guarded_lastval(self):
        if self.lastval_known:
            return self.pg.execute('SELECT lastval()').fetchone()[0]
        try:
            v = self.pg_run('SELECT lastval()', None, {})[0][3][0][0]
            self.lastval_known = True
            return v
        except SqlError:
            return None

    def remember_names(self, names):
        if self.pgdb == 'postgres':
            return
        spelled = {k: v for k, v in names.items() if k != v}
        if not spelled:
            return
        values = ', '.join(['(%s, %s)'] * len(spelled))
        args = [x for kv in spelled.items() for x in kv]
        try:
            self.pg_run('INSERT INTO __tds.names(lower, name) VALUES ' + values +
                        ' ON CONFLICT (lower) DO UPDATE SET name = EXCLUDED.name', args, {})
        except SqlError:
            pass
        with _names_lock:
            at, cache = _names.get(self.pgdb, (time.time(), {}))
            cache = dict(cache)
            cache.update(spelled)
            _names[self.pgdb] = (at, cache)

    def run_batch(self, text, variables, sink):
        """Translate and run one T-SQL batch; answers go into sink. Returns the failing statements' logs."""
        failures = []
        try:
            nodes = translate(text)
        except Exception as e:
            err = SqlError(102, 'Incorrect syntax: %s' % e)
            sink.error(err)
            sink.done(error=True)
            failures.append((err, None))
            return failures
        try:
            self.run_nodes(nodes, dict(variables), sink, failures)
        except _Abort:
            pass
        return failures

    def run_nodes(self, nodes, variables, sink, failures):
        for node in nodes:
            try:
                self.run_node(node, variables, sink, failures)
            except SqlError as err:
                sink.error(err)
                sink.done(error=True)
                failures.append((err, err.pg_sql or getattr(node, 'sql', None) or getattr(node, 'cond_sql', None)))
                if err.abort:
                    raise _Abort()

    def run_node(self, node, variables, sink, failures):
        kind = type(node).__name__
        if kind == 'Declare':
            variables[node.name] = None if node.default_sql is None else \
                self.scalar('SELECT ' + node.default_sql, variables, {})
        elif kind == 'If':
            yes = self.scalar('SELECT CASE WHEN (%s) THEN 1 ELSE 0 END' % node.cond_sql, variables, {})
            self.run_nodes(node.then if yes == 1 else node.else_, variables, sink, failures)
        elif kind == 'Tx':
            self.run_tx(node.action, sink)
        elif kind == 'Stmt':
            self.run_stmt(node, variables, sink)
        elif kind == 'Exec':
            # EXEC (<string expression>): dynamic SQL, run as a batch of its own (it sees no outer variable)
            text = self.scalar('SELECT ' + node.expr_sql, variables, {})
            try:
                nodes = translate(text or '')
            except Exception as e:
                raise SqlError(102, 'Incorrect syntax: %s' % e, pg_sql=text)
            self.run_nodes(nodes, {}, sink, failures)
        else:
            raise SqlError(50000, 'unknown node %r' % (node,))

    def backup(self, dbname, disk):
        """BACKUP DATABASE ... TO DISK: the database's dump (pg_dump) written to the file; a relative path (one starting with
        a backslash too) is taken under the server's own folder backup/, as SQL Server takes it under its backup directory."""
        found = resolve_db(dbname)
        if found is None:
            raise SqlError(911, 'Database \'%s\' does not exist. Make sure that the name is entered correctly.' % dbname)
        path = disk.replace('\\', '/')
        if not os.path.isabs(path) or disk.startswith('\\'):
            path = os.path.join(DATA, 'backup', path.lstrip('/'))
        os.makedirs(os.path.dirname(path), exist_ok=True)
        p = subprocess.run(['/usr/lib/postgresql/15/bin/pg_dump', '-h', DATA, '-p', str(PG_PORT), '-U', 'postgres', '-d', found[0], '-f', path],
                           stdout=subprocess.PIPE, stderr=subprocess.STDOUT, text=True)
        if p.returncode != 0:
            raise SqlError(3201, 'Cannot open backup device \'%s\'. %s' % (disk, p.stdout.strip()))

    def run_tx(self, action, sink):
        action = action.lower()
        if action.startswith('begin'):
            self.begin(sink)
        elif action.startswith('commit'):
            self.commit(sink)
        elif action.startswith('rollback'):
            self.rollback(sink)
        elif not action.startswith('save'):
            raise SqlError(50000, 'Unknown transaction statement %s' % action)

    def run_stmt(self, st, variables, sink):
        sql = st.sql.strip()
        if not sql or sql == ';':
            return
        m = RE_USE.match(sql)
        if m:
            old = self.db
            self.use(m.group(1) or m.group(2) or m.group(3))
            if old != self.db:
                sink.raw(env_string(1, self.db, old))
            return
        m = RE_TX.match(sql)
        if m and (m.group(1).upper() != 'BEGIN' or re.search(r'TRAN', sql, re.I)):
            self.run_tx(m.group(1), sink)
            return
        m = RE_BACKUP.match(sql)
        if m:
            self.backup(m.group(1) or m.group(2), m.group(3).replace("''", "'"))
            sink.done(0)
            return
        m = RE_NOCOUNT.match(sql)
        if m:
            self.nocount = m.group(1).upper() == 'ON'
            return
        if RE_SETOPT.match(sql):
            return
        try:
            sets = self.pg_run(sql, self.params(variables), st.names or {})
        except SqlError as err:
            err.pg_sql = sql
            raise
        for status, count, cols, rows in sets:
            word = status.split(' ')[0].upper() if status else ''
            cmd = STATUS_CMD.get(word) or KIND_CMD.get(st.kind, 0)
            if cols is not None:
                self.rowcount = len(rows)
                if st.into_vars:
                    if rows:
                        for name, v in zip(st.into_vars, rows[0]):
                            variables[name] = v
                    continue
                sink.result(cols, rows)
                sink.done(cmd, None if self.nocount else len(rows))
            else:
                self.rowcount = count if count is not None and count >= 0 else 0
                if cmd in (CMD_INSERT, CMD_UPDATE, CMD_DELETE, CMD_MERGE) and not self.nocount:
                    sink.done(cmd, self.rowcount)
                else:
                    sink.done(cmd if cmd != CMD_SELECT else 0)
            if cmd == CMD_INSERT and self.rowcount > 0:
                self.identity = self.guarded_lastval()
        if st.kind == 'ddl' and st.names:
            self.remember_names(st.names)


class _Abort(Exception):
    pass


# ---------------------------------------------------------------------------------------------------------- transport
class Transport:
    """TDS packets over the socket, or inside MARS (SMP) sessions once the client starts them."""

    def __init__(self, sock):
        self.sock = sock
        self.buf = bytearray()
        self.packet_size = 4096
        self.sessions = {}      # SMP session id -> state
        self.pending = []       # complete messages (sid, type, status, data)

    def _fill(self, n):
        while len(self.buf) < n:
            chunk = self.sock.recv(65536)
            if not chunk:
                raise EOFError()
            self.buf.extend(chunk)

    def _take(self, n):
        self._fill(n)
        b = bytes(self.buf[:n])
        del self.buf[:n]
        return b

    def read_message(self):
        """Next complete TDS message: (session id or None, packet type, first packet's status, payload)."""
        raw = {'type': None, 'status': 0, 'data': bytearray()}
        while not self.pending:
            self._fill(1)
            if self.buf[0] == 0x53:
                self._read_smp()
                continue
            head = self._take(8)
            ptype, status, length = head[0], head[1], struct.unpack('>H', head[2:4])[0]
            data = self._take(length - 8)
            if raw['type'] is None:
                raw['type'], raw['status'] = ptype, status
            raw['data'].extend(data)
            if status & 0x01:
                return None, raw['type'], raw['status'], bytes(raw['data'])
        return self.pending.pop(0)

    def _read_smp(self):
        head = self._take(16)
        _, flags, sid, length, seq, wnd = struct.unpack('<BBHIII', head)
        payload = self._take(length - 16)
        s = self.sessions.get(sid)
        if flags & 0x01:      # SYN
            s = self.sessions[sid] = {'seq': 0, 'hw': 4, 'buf': bytearray(), 'msg': None}
            return
        if s is None:
            return
        if flags & 0x04:      # FIN
            self.sessions.pop(sid, None)
            return
        if not flags & 0x08:  # ACK
            return
        if seq + 3 >= s['hw']:
            s['hw'] = seq + 1 + 64
            self._send_raw(struct.pack('<BBHIII', 0x53, 0x02, sid, 16, s['seq'], s['hw']))
        s['buf'].extend(payload)
        while len(s['buf']) >= 8:
            length = struct.unpack('>H', s['buf'][2:4])[0]
            if len(s['buf']) < length:
                break
            pkt = bytes(s['buf'][:length])
            del s['buf'][:length]
            if s['msg'] is None:
                s['msg'] = [pkt[0], pkt[1], bytearray()]
            s['msg'][2].extend(pkt[8:])
            if pkt[1] & 0x01:
                ptype, status, data = s['msg']
                s['msg'] = None
                self.pending.append((sid, ptype, status, bytes(data)))

    def _send_raw(self, b):
        self.sock.sendall(b)

    def send(self, sid, ptype, payload, spid=0):
        size = self.packet_size - 8
        chunks = [payload[i:i + size] for i in range(0, len(payload), size)] or [b'']
        out = []
        for n, chunk in enumerate(chunks):
            last = n == len(chunks) - 1
            pkt = struct.pack('>BBHHBB', ptype, 1 if last else 0, len(chunk) + 8, spid, (n + 1) % 256, 0) + chunk
            if sid is not None:
                s = self.sessions.setdefault(sid, {'seq': 0, 'hw': 4, 'buf': bytearray(), 'msg': None})
                s['seq'] += 1
                pkt = struct.pack('<BBHIII', 0x53, 0x08, sid, len(pkt) + 16, s['seq'], s['hw']) + pkt
            out.append(pkt)
        self._send_raw(b''.join(out))


# ---------------------------------------------------------------------------------------------------------- the front
_spid_lock = threading.Lock()
_spid = [50]


def next_spid():
    with _spid_lock:
        _spid[0] += 1
        return _spid[0]


def prelogin_answer(data):
    """PRELOGIN answer: version 13.0, no encryption (ENCRYPT_NOT_SUP), MARS as the client asked."""
    mars = 0
    r = 0
    while r < len(data) and data[r] != 0xFF:
        tok, off, ln = data[r], struct.unpack('>H', data[r + 1:r + 3])[0], struct.unpack('>H', data[r + 3:r + 5])[0]
        if tok == 0x04 and ln >= 1:
            mars = data[off]
        r += 5
    opts = [(0x00, bytes([13, 0, 0x0F, 0xA1, 0, 0])), (0x01, b'\x02'), (0x02, b'\x00'), (0x03, b''),
            (0x04, bytes([mars]))]
    head_len = 5 * len(opts) + 1
    head, body = b'', b''
    for tok, val in opts:
        head += struct.pack('>BHH', tok, head_len + len(body), len(val))
        body += val
    return head + b'\xFF' + body, mars == 1


def parse_login7(data):
    packet_size = struct.unpack('<I', data[8:12])[0]

    def field(off):
        ib, cch = struct.unpack('<HH', data[off:off + 4])
        return data[ib:ib + cch * 2].decode('utf-16-le', 'replace')
    return {'packet_size': packet_size, 'host': field(36), 'user': field(40), 'app': field(48),
            'database': field(68)}


class Handler(socketserver.BaseRequestHandler):
    def handle(self):
        sock = self.request
        sock.setsockopt(socket.IPPROTO_TCP, socket.TCP_NODELAY, 1)
        self.t = Transport(sock)
        self.spid = next_spid()
        self.ex = None
        try:
            self.serve()
        except (EOFError, ConnectionError, OSError):
            pass
        except Exception:
            log('[%d] connection failed: %s' % (self.spid, one_line(traceback.format_exc())))
        finally:
            if self.ex is not None:
                self.ex.close()

    def serve(self):
        t = self.t
        sid, ptype, status, data = t.read_message()
        if ptype != 0x12:
            return
        answer, _ = prelogin_answer(data)
        t.send(None, 0x04, answer)
        sid, ptype, status, data = t.read_message()
        if ptype != 0x10:
            return
        login = parse_login7(data)
        dbname = login['database'] or 'master'
        self.app = login['app']
        try:
            self.ex = Executor(self.spid, dbname, login['app'])
        except SqlError:
            msg = 'Cannot open database "%s" requested by the login. The login failed.' % dbname
            failed = "Login failed for user '%s'." % login['user']   # with it the client does not retry the login
            t.send(None, 0x04, msg_token(0xAA, 4060, msg, cls=11) + msg_token(0xAA, 18456, failed, cls=14)
                   + done_token(DONE, DONE_ERROR, 0, 0))
            log('[%d] login to %s (%s): error 4060' % (self.spid, dbname, self.app))
            return
        t.packet_size = max(512, min(32767, login['packet_size'] or 4096))
        resp = env_string(1, self.ex.db, 'master') + token(0xE3, bytes([7, 5]) + COLLATION + b'\x00') \
            + env_string(2, 'us_english', '') \
            + token(0xAD, b'\x01' + bytes([0x74, 0, 0, 4]) + b_varchar('Microsoft SQL Server') + bytes([13, 0, 0x0F, 0xA1])) \
            + env_string(4, str(t.packet_size), '4096') + done_token(DONE, 0, 0, 0)
        t.send(None, 0x04, resp)
        while True:
            sid, ptype, status, data = t.read_message()
            if ptype == 0x06:               # attention: everything asked is answered already
                t.send(sid, 0x04, done_token(DONE, DONE_ATTN, 0, 0))
                continue
            try:
                if status & 0x08:
                    self.ex.reset()
                elif status & 0x10:
                    self.ex.reset(keep_tx=True)
                if ptype == 0x01:
                    out = self.batch(data)
                elif ptype == 0x03:
                    out = self.rpc(data)
                elif ptype == 0x0E:
                    out = self.tm(data)
                else:
                    sink = Sink()
                    sink.error(SqlError(50000, 'Unsupported request type 0x%02X' % ptype))
                    out = sink.finish()
            except Broken as e:
                t.send(sid, 0x04, msg_token(0xAA, 50000, 'The PostgreSQL connection was lost: %s' % e, cls=20)
                       + done_token(DONE, DONE_ERROR, 0, 0))
                log('[%d] PostgreSQL connection lost: %s' % (self.spid, one_line(e)))
                return
            t.send(sid, 0x04, out)

    def report(self, what, text, failures, started, params=None):
        ms = (time.time() - started) * 1000
        head = '[%d %s] %s %.0fms' % (self.spid, self.ex.db, what, ms)
        if not failures:
            log('%s ok: %s' % (head, one_line(text, 300)))
            return
        for err, pg in failures:
            log('%s ERROR %d %s | T-SQL: %s | PG: %s%s' % (
                head, err.number, one_line(err.message), one_line(text, 4000), one_line(pg or '', 4000),
                (' | params: ' + one_line(repr(params), 1000)) if params else ''))

    def batch(self, data):
        r = Reader(data)
        r.skip_all_headers()
        text = data[r.p:].decode('utf-16-le', 'surrogatepass')
        started = time.time()
        sink = Sink()
        failures = self.ex.run_batch(text, {}, sink)
        self.report('batch', text, failures, started)
        return sink.finish()

    def rpc(self, data):
        r = Reader(data)
        r.skip_all_headers()
        out = []
        while not r.eof():
            namelen = r.u16()
            if namelen == 0xFFFF:
                proc = r.u16()
            else:
                proc = r.ucs2(namelen).lower()
            r.u16()
            params = []
            try:
                while not r.eof():
                    if r.d[r.p] == 0xFF:
                        r.p += 1
                        break
                    name = r.b_varchar()
                    r.u8()
                    params.append((name, read_value(r)))
            except (NotImplementedError, ValueError) as e:
                sink = Sink(rpc=True)
                sink.error(SqlError(8016, 'The incoming RPC request could not be read: %s' % e))
                sink.done(error=True)
                log('[%d %s] rpc ERROR 8016 %s' % (self.spid, self.ex.db, e))
                out.append(sink.finish())
                break
            out.append(self.run_rpc(proc, params))
        return b''.join(out)

    def run_rpc(self, proc, params):
        sink = Sink(rpc=True)
        started = time.time()
        name = proc if isinstance(proc, str) else {10: 'sp_executesql'}.get(proc, 'procedure %d' % proc)
        if name.split('.')[-1] != 'sp_executesql' or not params:
            err = SqlError(2812, "Could not find stored procedure '%s'." % name)
            sink.error(err)
            sink.done(error=True)
            self.report('rpc', name, [(err, None)], started)
            return sink.finish()
        text = params[0][1] or ''
        variables = {}
        for pname, value in params[2:]:
            variables[pname.lstrip('@').lower()] = value
        failures = self.ex.run_batch(text, variables, sink)
        self.report('rpc', text, failures, started, variables)
        return sink.finish()

    def tm(self, data):
        r = Reader(data)
        r.skip_all_headers()
        req = r.u16()
        sink = Sink()
        what = TM_REQUESTS.get(req, str(req))
        try:
            if req == 5:
                # Isolation level (1-5, 4 = SERIALIZABLE, TransactionScope's default) is read and not applied, as
                # SET TRANSACTION ISOLATION LEVEL is not: PostgreSQL runs every transaction READ COMMITTED.
                what += ', isolation %d' % (0 if r.eof() else r.u8())
                self.ex.begin(sink)
            elif req in (7, 8):
                if req == 7:
                    self.ex.commit(sink)
                else:
                    self.ex.rollback(sink)
                try:
                    r.b_varchar()
                    if r.u8() & 0x01:
                        self.ex.begin(sink)
                except ValueError:
                    pass
            elif req == 9:
                pass
            else:
                # No DTC: a second connection open at once in one TransactionScope asks for its address (0) to
                # promote the transaction, and is refused as SQL Server refuses it with MSDTC stopped.
                raise SqlError(8501, "MSDTC on server '%s' is unavailable." % SERVER_NAME)
        except SqlError as err:
            sink.error(err)
            sink.done(error=True)
        except psycopg.Error as e:
            sink.error(map_pg_error(e, {}, self.ex.db))
            sink.done(error=True)
        log('[%d %s] transaction request %s' % (self.spid, self.ex.db, what))
        return sink.finish()


TM_REQUESTS = {0: 'get DTC address', 1: 'propagate', 5: 'begin', 6: 'promote', 7: 'commit', 8: 'rollback', 9: 'save'}


class Server(socketserver.ThreadingTCPServer):
    daemon_threads = True
    allow_reuse_address = True
    request_queue_size = 128


# ------------------------------------------------------------------------------------------- scripts and databases
def split_batches(text):
    """T-SQL file -> [(first line number, batch text)], split at lines GO (GO n repeats the batch n times)."""
    out, cur, start = [], [], 1
    for i, line in enumerate(text.splitlines(), 1):
        m = re.match(r'^\s*GO(?:\s+(\d+))?\s*(?:--.*)?$', line, re.I)
        if m:
            if ''.join(cur).strip():
                out.extend([(start, '\n'.join(cur))] * int(m.group(1) or 1))
            cur, start = [], i + 1
        else:
            cur.append(line)
    if ''.join(cur).strip():
        out.append((start, '\n'.join(cur)))
    return out


def run_script(db, path, ex=None):
    """Run one T-SQL file into db: batches split at GO, each failing batch reported with file and line."""
    with open(path, encoding='utf-8-sig') as f:
        text = f.read()
    own = ex is None
    if own:
        ex = Executor(0, db, 'script')
    failed = 0
    batches = split_batches(text)
    for line, batch in batches:
        sink = Sink()
        try:
            failures = ex.run_batch(batch, {}, sink)
        except Exception as e:      # noqa: BLE001 - a broken batch must not stop the others
            failures = [(SqlError(50000, 'front failure: %s' % e), None)]
        for err, pg in failures:
            failed += 1
            msg = '%s:%d: error %d: %s' % (path, line, err.number, err.message)
            print(msg, file=sys.stderr)
            print('    T-SQL: %s' % one_line(batch, 600), file=sys.stderr)
            if pg:
                print('    PG:    %s' % one_line(pg, 600), file=sys.stderr)
            log('[script %s] %s | T-SQL: %s | PG: %s' % (db, msg, one_line(batch, 4000), one_line(pg or '', 4000)))
    if ex.trancount:
        ex.pg.execute('COMMIT')
        ex.trancount = 0
    if own:     # run by hand: the start counts it as run (build_db records it itself)
        try:
            ex.pg.execute('CREATE SCHEMA IF NOT EXISTS __tds')
            ex.pg.execute('CREATE TABLE IF NOT EXISTS __tds.scripts (file text PRIMARY KEY, ran_at timestamp DEFAULT now())')
            ex.pg.execute('INSERT INTO __tds.scripts(file) VALUES (%s) ON CONFLICT DO NOTHING', [os.path.basename(path)])
        except psycopg.Error:
            pass
        ex.close()
    summary = '%s: %d batches, %d failed' % (os.path.basename(path), len(batches), failed)
    print('  ' + summary)
    log('[script %s] %s' % (db, summary))
    return 1 if failed else 0


def run_prelude(name):
    """prelude.sql into the database (every statement of it can run again, so a change reaches existing databases too)."""
    prelude = os.path.join(HERE, 'prelude.sql')
    if os.path.exists(prelude):
        p = subprocess.run(['/usr/lib/postgresql/15/bin/psql', '-X', '-q', '-h', DATA, '-p', str(PG_PORT), '-U',
                            'postgres', '-d', name, '-v', 'ON_ERROR_STOP=0', '-f', prelude],
                           stdout=subprocess.PIPE, stderr=subprocess.STDOUT, text=True)
        for ln in p.stdout.splitlines():
            if 'ERROR' in ln:
                print('prelude.sql: %s' % ln, file=sys.stderr)


def create_db(name, fresh):
    with pg_connect('postgres') as c:
        exists = c.execute('SELECT 1 FROM pg_database WHERE datname = %s', [name]).fetchone() is not None
        if exists and not fresh:
            run_prelude(name)
            return 10
        if exists:
            c.execute('DROP DATABASE %s WITH (FORCE)' % qident(name))
        c.execute('CREATE DATABASE %s' % qident(name))
    with pg_connect(name) as c:
        names_table(c, name)
        c.execute('CREATE TABLE IF NOT EXISTS __tds.scripts (file text PRIMARY KEY, ran_at timestamp DEFAULT now())')
    run_prelude(name)
    print('database %s created' % name)
    log('database %s created' % name)
    return 0


def build_db(name, folder, fresh):
    """Create the database when missing (always with fresh), then run the folder's *.sql files it has not run yet,
    in name order (a file added later is run on the next start; a changed one only with fresh)."""
    created = create_db(name, fresh) == 0
    ex = Executor(0, name, 'script')
    # a database made another way (by hand, or before this list was kept) counts as built from the files there now
    unlisted = ex.pg.execute("SELECT to_regclass('__tds.scripts') IS NULL").fetchone()[0]
    ex.pg.execute('CREATE SCHEMA IF NOT EXISTS __tds')
    ex.pg.execute('CREATE TABLE IF NOT EXISTS __tds.scripts (file text PRIMARY KEY, ran_at timestamp DEFAULT now())')
    done = {r[0] for r in ex.pg.execute('SELECT file FROM __tds.scripts')}
    failed = 0
    ran = 0
    for fn in sorted(f for f in os.listdir(folder) if f.lower().endswith('.sql')):
        if unlisted:
            ex.pg.execute('INSERT INTO __tds.scripts(file) VALUES (%s) ON CONFLICT DO NOTHING', [fn])
            continue
        if fn in done:
            continue
        ran += 1
        failed += run_script(name, os.path.join(folder, fn), ex)
        ex.pg.execute('INSERT INTO __tds.scripts(file) VALUES (%s) ON CONFLICT DO NOTHING', [fn])
    ex.close()
    if failed:
        print('database %s: %d script(s) with failing batches (see above and %s); once mended, rebuild with '
              'HRSUITE_FRESH=1' % (name, failed, os.path.join(DATA, 'front.log')), file=sys.stderr)
    elif not created and not ran:
        print('database %s exists' % name)
    return 1 if failed else 0


def main(argv):
    if len(argv) >= 2 and argv[1] == '--serve':
        os.makedirs(DATA, exist_ok=True)
        srv = Server(LISTEN, Handler)
        log('front listening on %s:%d (PostgreSQL on port %d)' % (LISTEN[0], LISTEN[1], PG_PORT))
        try:
            srv.serve_forever()
        except KeyboardInterrupt:
            pass
        return 0
    if len(argv) >= 3 and argv[1] == '--create-db':
        rc = create_db(argv[2], '--fresh' in argv[3:])
        if rc == 10:
            print('database %s exists' % argv[2])
        return rc
    if len(argv) == 4 and argv[1] == '--run-script':
        return run_script(argv[2], argv[3])
    if len(argv) >= 4 and argv[1] == '--build-db':
        return build_db(argv[2], argv[3], '--fresh' in argv[4:])
    print(__doc__, file=sys.stderr)
    return 2


if __name__ == '__main__':
    sys.exit(main(sys.argv))
