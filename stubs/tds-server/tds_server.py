#!/usr/bin/env python3
"""Stand-in for SQL Server: a small TDS 7.4 listener on 127.0.0.1 that hands each statement on to PostgreSQL.

It serves only what the project's SQL and ServerSidePaging classes send through System.Data.SqlClient:
login (no TLS), SQL batches (result sets, row counts, errors), sp_executesql with ExecuteInsert's
"SELECT @ID=SCOPE_IDENTITY()" output, stored-procedure RPC with input and INT output parameters (run as
PostgreSQL functions with OUT parameters), and SqlBulkCopy's sequence. It translates only what the
project's own code writes in T-SQL: N'...' literals, SELECT @ID=SCOPE_IDENTITY() and bulk copy's bracketed
names; every other statement goes on as written.

    /usr/bin/python3 tds_server.py --port 14330 --pg "host=127.0.0.1 port=55432 user=postgres dbname=eaapps"
"""
import argparse
import datetime
import decimal
import re
import socketserver
import struct

import psycopg2

COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])
NVARCHAR_MAX = bytes([0xE7, 0xFF, 0xFF]) + COLLATION
DONE_MORE, DONE_ERROR, DONE_COUNT, DONE_ATTN = 0x01, 0x02, 0x10, 0x20


def bvarchar(s):
    return bytes([len(s)]) + s.encode("utf-16le")


def usvarchar(s):
    return struct.pack("<H", len(s)) + s.encode("utf-16le")


def done(status=0, count=0, token=0xFD):
    return struct.pack("<BHHQ", token, status, 0, count)


# ---- T-SQL to PostgreSQL -------------------------------------------------------------------

def scan(sql):
    """Yields (index, char, in_quote) over sql, aware of '...' and "..." quoting."""
    quote = None
    for i, c in enumerate(sql):
        if quote:
            if c == quote:
                quote = None
            yield i, c, True
        else:
            if c in "'\"":
                quote = c
                yield i, c, True
            else:
                yield i, c, False


def translate(sql):
    out = []
    for i, c, quoted in scan(sql):
        if c in "Nn" and not quoted and sql[i + 1:i + 2] == "'" and (i == 0 or not (sql[i - 1].isalnum() or sql[i - 1] == "_")):
            continue
        out.append(c)
    return "".join(out)


def split_statements(sql):
    parts, start = [], 0
    for i, c, quoted in scan(sql):
        if c == ";" and not quoted:
            parts.append(sql[start:i])
            start = i + 1
    parts.append(sql[start:])
    return [p.strip() for p in parts if p.strip()]


# ---- values to and from the wire -----------------------------------------------------------

class Reader:
    def __init__(self, data, pos=0):
        self.data, self.pos = data, pos

    def take(self, n):
        b = self.data[self.pos:self.pos + n]
        self.pos += n
        return b

    def u8(self):
        return self.take(1)[0]

    def unpack(self, fmt):
        return struct.unpack("<" + fmt, self.take(struct.calcsize("<" + fmt)))[0]

    def bvarchar(self):
        return self.take(self.u8() * 2).decode("utf-16le")

    def typeinfo(self):
        t = self.u8()
        if t in (0x26, 0x68, 0x6D, 0x6F, 0x24, 0x6E):
            return t, self.u8()
        if t in (0x6A, 0x6C):
            size = self.u8()
            self.u8()
            return t, size, self.u8()
        if t in (0xE7, 0xA7, 0xEF, 0xAF):
            size = self.unpack("H")
            self.take(5)
            return t, size
        if t in (0xA5, 0xAD):
            return t, self.unpack("H")
        if t == 0x28:
            return t, 3
        if t in (0x2A, 0x29, 0x2B):
            return t, self.u8()
        fixed = {0x30: 1, 0x32: 1, 0x34: 2, 0x38: 4, 0x7F: 8, 0x3E: 8, 0x3B: 4, 0x3D: 8}
        return t, -fixed[t]

    def plp(self):
        total = self.unpack("Q")
        if total == 0xFFFFFFFFFFFFFFFF:
            return None
        chunks = []
        while True:
            n = self.unpack("I")
            if n == 0:
                return b"".join(chunks)
            chunks.append(self.take(n))

    def value(self, info):
        t, size = info[0], info[1]
        if size < 0:
            raw = self.take(-size)
        elif t in (0xE7, 0xA7, 0xEF, 0xAF, 0xA5, 0xAD):
            if size == 0xFFFF:
                raw = self.plp()
            else:
                n = self.unpack("H")
                raw = None if n == 0xFFFF else self.take(n)
            if raw is None:
                return None
            if t in (0xE7, 0xEF):
                return raw.decode("utf-16le")
            return raw.decode("cp1252") if t in (0xA7, 0xAF) else bytes(raw)
        else:
            n = self.u8()
            if n == 0:
                return None
            raw = self.take(n)
        if t in (0x26, 0x30, 0x34, 0x38, 0x7F):
            return int.from_bytes(raw, "little", signed=t != 0x30)
        if t in (0x68, 0x32):
            return bool(raw[0])
        if t in (0x6D, 0x3E, 0x3B):
            return struct.unpack("<d" if len(raw) == 8 else "<f", raw)[0]
        if t in (0x6A, 0x6C):
            return decimal.Decimal(int.from_bytes(raw[1:], "little") * (1 if raw[0] else -1)).scaleb(-info[2])
        if t in (0x6F, 0x3D):
            if len(raw) == 4:
                days, minutes = struct.unpack("<HH", raw)
                return datetime.datetime(1900, 1, 1) + datetime.timedelta(days=days, minutes=minutes)
            days, ticks = struct.unpack("<iI", raw)
            return datetime.datetime(1900, 1, 1) + datetime.timedelta(days=days, seconds=ticks / 300)
        if t == 0x28:
            return datetime.date(1, 1, 1) + datetime.timedelta(days=int.from_bytes(raw, "little"))
        if t == 0x24:
            return str(__import__("uuid").UUID(bytes_le=bytes(raw)))
        return bytes(raw)


INT_OIDS, BIG_OIDS, BOOL_OIDS = (21, 23), (20,), (16,)
FLOAT_OIDS, DATE_OIDS = (700, 701, 1700), (1082, 1114, 1184)


def column_type(oid):
    if oid in INT_OIDS:
        return bytes([0x26, 4])
    if oid in BIG_OIDS:
        return bytes([0x26, 8])
    if oid in BOOL_OIDS:
        return bytes([0x68, 1])
    if oid in FLOAT_OIDS:
        return bytes([0x6D, 8])
    if oid in DATE_OIDS:
        return bytes([0x6F, 8])
    return NVARCHAR_MAX


def encode_value(typeinfo, v):
    t = typeinfo[0]
    if t == 0xE7:
        if v is None:
            return b"\xff" * 8
        data = str(v).encode("utf-16le")
        return struct.pack("<QI", len(data), len(data)) + data + b"\0\0\0\0" if data else struct.pack("<QI", 0, 0)
    if t == 0xA5:
        return b"\xff\xff" if v is None else struct.pack("<H", len(v)) + bytes(v)
    if v is None:
        return b"\0"
    if t == 0x26:
        size = typeinfo[1]
        return bytes([size]) + int(v).to_bytes(size, "little", signed=True)
    if t == 0x68:
        return b"\x01" + bytes([1 if v else 0])
    if t == 0x6D:
        return b"\x08" + struct.pack("<d", float(v))
    if t == 0x6F:
        if not isinstance(v, datetime.datetime):
            v = datetime.datetime(v.year, v.month, v.day)
        v = v.replace(tzinfo=None)
        delta = v - datetime.datetime(1900, 1, 1)
        ticks = round((delta.seconds + delta.microseconds / 1e6) * 300)
        return b"\x08" + struct.pack("<iI", delta.days, ticks)
    raise ValueError("type %x" % t)


def result_set(columns, rows, more):
    """columns: [(name, typeinfo bytes)]"""
    out = [struct.pack("<BH", 0x81, len(columns))]
    for name, ti in columns:
        out.append(struct.pack("<IH", 0, 0x0001) + ti + bvarchar(name))
    for row in rows:
        out.append(b"\xD1" + b"".join(encode_value(ti, v) for (_, ti), v in zip(columns, row)))
    out.append(done(DONE_COUNT | (DONE_MORE if more else 0), len(rows)))
    return b"".join(out)


def error_token(message, number=50000):
    body = struct.pack("<iBB", number, 1, 16) + usvarchar(message[:2000]) + bvarchar("tds-stand-in") + bvarchar("") + struct.pack("<i", 1)
    return struct.pack("<BH", 0xAA, len(body)) + body


# ---- the connection ------------------------------------------------------------------------

class Session(socketserver.BaseRequestHandler):
    def setup(self):
        self.pg = None
        self.bulk_table = None
        self.packet_id = 0

    def read_exact(self, n):
        buf = b""
        while len(buf) < n:
            chunk = self.request.recv(n - len(buf))
            if not chunk:
                raise EOFError
            buf += chunk
        return buf

    def read_message(self):
        payload, kind = b"", None
        while True:
            kind, status, length = struct.unpack(">BBH", self.read_exact(4))
            self.read_exact(4)
            payload += self.read_exact(length - 8)
            if status & 0x01:
                return kind, payload

    def send(self, payload, kind=4):
        size = 4096 - 8
        chunks = [payload[i:i + size] for i in range(0, len(payload), size)] or [b""]
        for i, chunk in enumerate(chunks):
            self.packet_id = (self.packet_id + 1) % 256
            last = i == len(chunks) - 1
            self.request.sendall(struct.pack(">BBHHBB", kind, 1 if last else 0, len(chunk) + 8, 0, self.packet_id, 0) + chunk)

    def handle(self):
        try:
            while True:
                kind, payload = self.read_message()
                if kind == 18:
                    self.send(self.prelogin())
                elif kind == 16:
                    self.pg = psycopg2.connect(self.server.pg_dsn)
                    self.pg.autocommit = True
                    self.send(self.login_ack())
                elif kind == 1:
                    r = Reader(payload)
                    r.take(r.unpack("I") - 4)
                    self.send(self.batch(payload[r.pos:].decode("utf-16le")))
                elif kind == 3:
                    self.send(self.rpc(payload))
                elif kind == 7:
                    self.send(self.bulk_load(payload))
                elif kind == 6:
                    self.send(done(DONE_ATTN))
        except EOFError:
            pass
        finally:
            if self.pg:
                self.pg.close()

    def prelogin(self):
        version = bytes([0x0F, 0x00, 0x07, 0xD0, 0x00, 0x00])
        head = bytes([0x00]) + struct.pack(">HH", 11, 6) + bytes([0x01]) + struct.pack(">HH", 17, 1) + b"\xff"
        return head + version + b"\x02"

    def login_ack(self):
        env = bytes([7, 5]) + COLLATION + b"\x00"
        env_db = bytes([1]) + bvarchar("master") + bvarchar("master")
        ack = bytes([1]) + bytes([0x74, 0x00, 0x00, 0x04]) + bvarchar("Microsoft SQL Server") + bytes([15, 0, 0x07, 0xD0])
        return (struct.pack("<BH", 0xE3, len(env_db)) + env_db + struct.pack("<BH", 0xE3, len(env)) + env
                + struct.pack("<BH", 0xAD, len(ack)) + ack + done())

    def run(self, sql, params=None):
        cur = self.pg.cursor()
        cur.execute(sql, params)
        return cur

    def batch(self, text):
        fmt = re.search(r"SET FMTONLY ON\s+select \* from (.+?)\s+SET FMTONLY OFF", text, re.I | re.S)
        if fmt:
            return self.bulk_metadata(fmt.group(1))
        insert_bulk = re.match(r"\s*insert bulk (\S+)", text, re.I)
        if insert_bulk:
            self.bulk_table = insert_bulk.group(1).replace("[", "").replace("]", "")
            return done()
        statements = split_statements(translate(text))
        out = []
        for i, sql in enumerate(statements):
            more = i < len(statements) - 1
            try:
                cur = self.run(sql)
            except psycopg2.Error as e:
                out.append(error_token(str(e).strip()) + done(DONE_ERROR | (DONE_MORE if more else 0)))
                continue
            if cur.description:
                columns = [(d.name, column_type(d.type_code)) for d in cur.description]
                out.append(result_set(columns, cur.fetchall(), more))
            else:
                out.append(done(DONE_COUNT | (DONE_MORE if more else 0), max(cur.rowcount, 0)))
        return b"".join(out) or done()

    def rpc(self, payload):
        r = Reader(payload)
        r.take(r.unpack("I") - 4)
        n = r.unpack("H")
        proc = None if n == 0xFFFF else r.take(n * 2).decode("utf-16le")
        if proc is None:
            r.unpack("H")  # procedure id: sp_executesql
        r.unpack("H")
        params = []
        while r.pos < len(r.data):
            name = r.bvarchar()
            status = r.u8()
            info = r.typeinfo()
            params.append((name, status, info, r.value(info)))
        outputs = {}
        try:
            if proc is None:
                sql = translate(params[0][3])
                identity = re.search(r";\s*select\s+(@\w+)\s*=\s*scope_identity\(\)\s*$", sql, re.I)
                if identity:
                    sql = sql[:identity.start()]
                for statement in split_statements(sql):
                    self.run(statement)
                if identity:
                    # the value that this insert gave its own table's identity, not one that a trigger gave another table
                    table = re.match(r"\s*insert\s+into\s+([^\s(]+)", sql, re.I).group(1).replace("[", "").replace("]", "")
                    outputs[identity.group(1).lower()] = self.run(
                        "select currval(s) from (select pg_get_serial_sequence(%s, attname) s from pg_attribute"
                        " where attrelid = %s::regclass and attnum > 0) c where s is not null", [table, table]).fetchone()[0]
            else:
                inputs = [(p[0].lstrip("@"), p[3]) for p in params if not p[1] & 0x01]
                call = "select * from %s(%s)" % (proc.replace("[", "").replace("]", ""), ", ".join("%s => %%s" % n for n, _ in inputs))
                cur = self.run(call, [v for _, v in inputs])
                row = cur.fetchone() if cur.description else None
                if row:
                    outputs = {"@" + d.name.lower(): v for d, v in zip(cur.description, row)}
        except psycopg2.Error as e:
            return error_token(str(e).strip()) + done(DONE_ERROR, token=0xFE)
        out = [done(0, 0, token=0xFF)]
        for ordinal, (name, status, info, _) in enumerate(params):
            if status & 0x01:
                v = outputs.get(name.lower())
                ti = bytes([0x26, 4])
                out.append(struct.pack("<BH", 0xAC, ordinal) + bvarchar(name) + bytes([0x01]) + struct.pack("<IH", 0, 0x0001)
                           + ti + encode_value(ti, v))
        out.append(done(0, 0, token=0xFE))
        return b"".join(out)

    def bulk_metadata(self, table):
        table = table.replace("[", "").replace("]", "")
        try:
            cur = self.run("select * from %s limit 0" % table)
        except psycopg2.Error as e:
            return error_token(str(e).strip()) + done(DONE_ERROR)
        columns = [(d.name, column_type(d.type_code)) for d in cur.description]
        trancount = result_set([("", bytes([0x26, 4]))], [(0,)], True)
        meta = result_set(columns, [], True)
        shape = [("colid", bytes([0x26, 4])), ("name", NVARCHAR_MAX), ("tds_collation", bytes([0xA5, 5, 0])), ("collation", NVARCHAR_MAX)]
        collations = [(i + 1, name, COLLATION if ti == NVARCHAR_MAX else None, "SQL_Latin1_General_CP1_CI_AS" if ti == NVARCHAR_MAX else None)
                      for i, (name, ti) in enumerate(columns)]
        return trancount + meta + result_set(shape, collations, True) + done()

    def bulk_load(self, payload):
        r = Reader(payload)
        assert r.u8() == 0x81
        columns = []
        for _ in range(r.unpack("H")):
            r.take(6)
            info = r.typeinfo()
            columns.append((r.bvarchar(), info))
        rows = []
        while r.pos < len(r.data) and r.data[r.pos] == 0xD1:
            r.u8()
            rows.append([r.value(info) for _, info in columns])
        sql = "insert into %s (%s) values (%s)" % (self.bulk_table, ", ".join(n for n, _ in columns), ", ".join(["%s"] * len(columns)))
        try:
            self.pg.cursor().executemany(sql, rows)
        except psycopg2.Error as e:
            return error_token(str(e).strip()) + done(DONE_ERROR)
        return done(DONE_COUNT, len(rows))


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


def main():
    ap = argparse.ArgumentParser()
    ap.add_argument("--port", type=int, default=14330)
    ap.add_argument("--pg", default="host=127.0.0.1 port=55432 user=postgres dbname=eaapps")
    args = ap.parse_args()
    server = Server(("127.0.0.1", args.port), Session)
    server.pg_dsn = args.pg
    server.serve_forever()


if __name__ == "__main__":
    main()
