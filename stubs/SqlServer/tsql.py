"""Stand-in for SQL Server's query language on PostgreSQL: turns a T-SQL batch, as the project's code and EF6 send it,
into the statements PostgreSQL runs (part of the SQL Server replacement in stubs/SqlServer).

A tokenizer (comments dropped, strings and [bracketed] names kept whole) feeds a tree of parenthesised groups; the
batch is split into statements at statement keywords, and each statement is rewritten token by token: names are
lower-cased (quoted where PostgreSQL needs it), @variables become psycopg placeholders, and the T-SQL forms PostgreSQL
lacks become PostgreSQL forms or calls of the functions prelude.sql gives every database."""
import re
import threading
from dataclasses import dataclass, field
from typing import List, Optional, Dict


@dataclass
class Stmt:
    sql: str                       # PostgreSQL text; parameters and variables as %(name)s (lower case, no @); literal % doubled
    kind: str = "other"            # select | insert | update | delete | ddl | other
    into_vars: Optional[List[str]] = None   # SELECT @a = x ... / SET @a = x: assign the first row's values, send no rows
    names: Dict[str, str] = field(default_factory=dict)  # lower-case identifier -> spelling as written (result column names)


@dataclass
class Declare:
    name: str                      # lower case, no @
    default_sql: Optional[str] = None


@dataclass
class If:
    cond_sql: str                  # a PostgreSQL boolean expression
    then: list = field(default_factory=list)
    else_: list = field(default_factory=list)


@dataclass
class Tx:
    action: str                    # begin | commit | rollback


class TsqlError(Exception):
    pass


# ------------------------------------------------------------------------------------------------------------ tokens
class Tok:
    """t: w word, q quoted name ([x] / "x" / #temp), s string, n number, x hex, v @var, vv @@var, p punctuation,
    r PostgreSQL text made by a rewrite."""
    __slots__ = ('t', 'v', 'u')

    def __init__(self, t, v):
        self.t = t
        self.v = v
        self.u = v.upper() if t == 'w' else None

    def __repr__(self):
        return '%s:%s' % (self.t, self.v)


class Group:
    __slots__ = ('items',)

    def __init__(self, items):
        self.items = items

    t = 'g'
    u = None
    v = '(...)'

    def __repr__(self):
        return '(%r)' % self.items


_TOKEN = re.compile(r"""
 (?P<ws>\s+)
|(?P<c1>--[^\n]*)
|(?P<c2>/\*)
|(?P<s>[Nn]?'(?:[^']|'')*')
|(?P<br>\[(?:[^\]]|\]\])*\])
|(?P<dq>"(?:[^"]|"")*")
|(?P<x>0[xX][0-9a-fA-F]*)
|(?P<n>(?:\d+\.?\d*|\.\d+)(?:[eE][+-]?\d+)?)
|(?P<vv>@@[A-Za-z_]\w*)
|(?P<v>@[\w$#@]+)
|(?P<tmp>\#\#?[\w$#@]+)
|(?P<w>[^\W\d][\w$#@]*)
|(?P<op><>|!=|!<|!>|<=|>=|\+=|-=|\*=|/=|%=|&=|\|=|\^=|::|\.\.|.)
""", re.X | re.S)


def tokenize(text):
    toks = []
    i, n = 0, len(text)
    while i < n:
        m = _TOKEN.match(text, i)
        if not m:
            raise TsqlError('unclosed quote or bracket near: %s' % text[i:i + 40])
        k = m.lastgroup
        if k == 'c2':
            depth, j = 1, m.end()
            while depth and j < n:
                if text.startswith('/*', j):
                    depth, j = depth + 1, j + 2
                elif text.startswith('*/', j):
                    depth, j = depth - 1, j + 2
                else:
                    j += 1
            i = j
            continue
        i = m.end()
        s = m.group()
        if k in ('ws', 'c1'):
            continue
        if k == 's':
            if s[0] in 'Nn':
                s = s[1:]
            toks.append(Tok('s', s[1:-1].replace("''", "'")))
        elif k == 'br':
            toks.append(Tok('q', s[1:-1].replace(']]', ']')))
        elif k == 'dq':
            toks.append(Tok('q', s[1:-1].replace('""', '"')))
        elif k == 'tmp':
            toks.append(Tok('q', s))
        elif k == 'op' and s == '..':
            toks.append(Tok('p', '.'))
            toks.append(Tok('p', '.'))
        elif k == 'op':
            toks.append(Tok('p', s))
        else:
            toks.append(Tok(k, s))
    return toks


def nest(toks):
    stack = [[]]
    for t in toks:
        if t.t == 'p' and t.v == '(':
            stack.append([])
        elif t.t == 'p' and t.v == ')':
            if len(stack) == 1:
                raise TsqlError("unbalanced ')'")
            g = Group(stack.pop())
            stack[-1].append(g)
        else:
            stack[-1].append(t)
    if len(stack) != 1:
        raise TsqlError("unbalanced '('")
    return stack[0]


# ------------------------------------------------------------------------------------------------------------ words
# T-SQL reserved words: written bare they are always keywords.
TSQL_RESERVED = set("""ADD ALL ALTER AND ANY AS ASC AUTHORIZATION BACKUP BEGIN BETWEEN BREAK BROWSE BULK BY CASCADE CASE
CHECK CHECKPOINT CLOSE CLUSTERED COALESCE COLLATE COLUMN COMMIT COMPUTE CONSTRAINT CONTAINS CONTAINSTABLE CONTINUE
CONVERT CREATE CROSS CURRENT CURRENT_DATE CURRENT_TIME CURRENT_TIMESTAMP CURRENT_USER CURSOR DATABASE DBCC DEALLOCATE
DECLARE DEFAULT DELETE DENY DESC DISK DISTINCT DISTRIBUTED DOUBLE DROP DUMP ELSE END ERRLVL ESCAPE EXCEPT EXEC EXECUTE
EXISTS EXIT EXTERNAL FETCH FILE FILLFACTOR FOR FOREIGN FREETEXT FREETEXTTABLE FROM FULL FUNCTION GOTO GRANT GROUP
HAVING HOLDLOCK IDENTITY IDENTITY_INSERT IDENTITYCOL IF IN INDEX INNER INSERT INTERSECT INTO IS JOIN KEY KILL LEFT LIKE
LINENO LOAD MERGE NATIONAL NOCHECK NONCLUSTERED NOT NULL NULLIF OF OFF OFFSETS ON OPEN OPENDATASOURCE OPENQUERY
OPENROWSET OPENXML OPTION OR ORDER OUTER OVER PERCENT PIVOT PLAN PRECISION PRIMARY PRINT PROC PROCEDURE PUBLIC
RAISERROR READ READTEXT RECONFIGURE REFERENCES REPLICATION RESTORE RESTRICT RETURN REVERT REVOKE RIGHT ROLLBACK ROWCOUNT
ROWGUIDCOL RULE SAVE SCHEMA SECURITYAUDIT SELECT SEMANTICKEYPHRASETABLE SESSION_USER SET SETUSER SHUTDOWN SOME
STATISTICS SYSTEM_USER TABLE TABLESAMPLE TEXTSIZE THEN TO TOP TRAN TRANSACTION TRIGGER TRUNCATE TRY_CONVERT TSEQUAL
UNION UNIQUE UNPIVOT UPDATE UPDATETEXT USE USER VALUES VARYING VIEW WAITFOR WHEN WHERE WHILE WITH WRITETEXT
APPLY""".split())

# PostgreSQL words a name must be quoted as (reserved, type/function-name and column-name keywords).
PG_QUOTE = set("""all analyse analyze and any array as asc asymmetric both case cast check collate column constraint
create current_catalog current_date current_role current_time current_timestamp current_user default deferrable desc
distinct do else end except false fetch for foreign from grant group having in initially intersect into lateral leading
limit localtime localtimestamp not null offset on only or order placing primary references returning select
session_user some symmetric table then to trailing true union unique user using variadic when where window with
authorization binary collation concurrently cross current_schema freeze full ilike inner is isnull join left like
natural notnull outer overlaps right similar tablesample verbose
between bigint bit boolean char character coalesce dec decimal exists extract float greatest grouping inout int integer
interval least national nchar none normalize nullif numeric out overlay position precision real row setof smallint
substring time timestamp treat trim values varchar xmlattributes xmlconcat xmlelement xmlexists xmlforest
xmlnamespaces xmlparse xmlpi xmlroot xmlserialize xmltable""".split())

_PLAIN = re.compile(r'[a-z_][a-z0-9_$]*\Z')

STMT_START = set("""SELECT INSERT UPDATE DELETE IF ELSE BEGIN END DECLARE SET EXEC EXECUTE CREATE ALTER DROP TRUNCATE
WITH MERGE PRINT RETURN BACKUP RESTORE USE GRANT REVOKE DENY WHILE COMMIT ROLLBACK SAVE RAISERROR THROW GO DBCC
BREAK CONTINUE WAITFOR CHECKPOINT DEALLOCATE""".split())

# words of T-SQL syntax that are no T-SQL reserved words (window frames)
SYNTAX_WORDS = {'ROWS', 'RANGE', 'UNBOUNDED', 'PRECEDING', 'FOLLOWING', 'ROW'}

HINTS = set("""NOLOCK READUNCOMMITTED UPDLOCK ROWLOCK HOLDLOCK TABLOCK TABLOCKX PAGLOCK READPAST NOWAIT XLOCK SERIALIZABLE
REPEATABLEREAD READCOMMITTED READCOMMITTEDLOCK INDEX FORCESEEK FORCESCAN NOEXPAND SNAPSHOT""".split())


def qname(low):
    """A lower-case name as PostgreSQL text."""
    if _PLAIN.match(low) and low not in PG_QUOTE:
        return low
    return '"' + low.replace('"', '""').replace('%', '%%') + '"'


def is_w(it, *words):
    return it is not None and it.t == 'w' and (not words or it.u in words)


def is_p(it, v):
    return it is not None and it.t == 'p' and it.v == v


def split_commas(items):
    """Split a list of items at top-level commas (CASE ... END counted)."""
    out, cur, case = [], [], 0
    for it in items:
        if it.t == 'w':
            if it.u == 'CASE':
                case += 1
            elif it.u == 'END' and case:
                case -= 1
        if it.t == 'p' and it.v == ',' and not case:
            out.append(cur)
            cur = []
        else:
            cur.append(it)
    out.append(cur)
    return out


def strlit(s):
    return "'" + s.replace("'", "''").replace('%', '%%') + "'"


# ------------------------------------------------------------------------------------------------------------ types
def map_type(name, args, ddl=False):
    """A T-SQL type (name upper, args the list of argument texts or None) as a PostgreSQL type."""
    a = [x.strip().upper() for x in args] if args else []
    if name in ('NVARCHAR', 'VARCHAR', 'NCHAR', 'CHAR', 'CHARACTER', 'SYSNAME', 'NATIONAL'):
        if name == 'SYSNAME':
            return 'varchar(128)'
        if not a or a[0] == 'MAX':
            return 'text'
        if name in ('NCHAR', 'CHAR', 'CHARACTER'):
            return 'char(%s)' % a[0]
        return 'varchar(%s)' % a[0]
    simple = {
        'INT': 'integer', 'INTEGER': 'integer', 'BIGINT': 'bigint', 'SMALLINT': 'smallint', 'TINYINT': 'tinyint',
        'BIT': 'boolean', 'MONEY': 'numeric(19,4)', 'SMALLMONEY': 'numeric(10,4)', 'REAL': 'real',
        'DATETIME': 'timestamp(3)', 'SMALLDATETIME': 'timestamp(0)', 'DATE': 'date', 'UNIQUEIDENTIFIER': 'uuid',
        'TEXT': 'text', 'NTEXT': 'text', 'IMAGE': 'bytea', 'XML': 'text', 'SQL_VARIANT': 'text',
        'DATETIMEOFFSET': 'timestamptz', 'ROWVERSION': 'bytea', 'TIMESTAMP': 'bytea', 'HIERARCHYID': 'text',
        'GEOGRAPHY': 'text', 'GEOMETRY': 'text', 'BOOLEAN': 'boolean',
    }
    if name in simple:
        return simple[name]
    if name in ('DECIMAL', 'NUMERIC', 'DEC'):
        if not a:
            return 'numeric(18,0)'
        return 'numeric(%s)' % ','.join(a)
    if name == 'FLOAT':
        if a and a[0].isdigit() and int(a[0]) <= 24:
            return 'real'
        return 'double precision'
    if name == 'DOUBLE':
        return 'double precision'
    if name == 'DATETIME2':
        if a and a[0].isdigit():
            return 'timestamp(%d)' % min(int(a[0]), 6)
        return 'timestamp'
    if name == 'TIME':
        if a and a[0].isdigit():
            return 'time(%d)' % min(int(a[0]), 6)
        return 'time'
    if name in ('VARBINARY', 'BINARY'):
        return 'bytea'
    return name.lower()


def type_of(items):
    """Parse a type at the start of items: returns (pg type text, count of items used)."""
    if not items:
        raise TsqlError('type expected')
    it = items[0]
    if it.t not in ('w', 'q'):
        raise TsqlError('type expected near %s' % it.v)
    name = it.v.upper()
    used = 1
    # [dbo].[Type] or sys.Type
    while used + 1 < len(items) and is_p(items[used], '.') and items[used + 1].t in ('w', 'q'):
        name = items[used + 1].v.upper()
        used += 2
    if name in ('DOUBLE',) and is_w(items[used] if used < len(items) else None, 'PRECISION'):
        used += 1
    if name in ('NATIONAL', 'CHAR', 'CHARACTER') and used < len(items) and is_w(items[used], 'VARYING'):
        name = 'NVARCHAR'
        used += 1
    args = None
    if used < len(items) and items[used].t == 'g':
        args = [emit_plain(x) for x in split_commas(items[used].items)]
        used += 1
    return map_type(name, args), used


def emit_plain(items):
    return ' '.join(x.v if x.t != 'g' else '(' + emit_plain(x.items) + ')' for x in items)


# ------------------------------------------------------------------------------------------------------------ dates
DATEPARTS = {
    'YEAR': 'year', 'YY': 'year', 'YYYY': 'year', 'QUARTER': 'quarter', 'QQ': 'quarter', 'Q': 'quarter',
    'MONTH': 'month', 'MM': 'month', 'M': 'month', 'DAYOFYEAR': 'dayofyear', 'DY': 'dayofyear', 'Y': 'dayofyear',
    'DAY': 'day', 'DD': 'day', 'D': 'day', 'WEEK': 'week', 'WK': 'week', 'WW': 'week', 'WEEKDAY': 'weekday',
    'DW': 'weekday', 'W': 'weekday', 'HOUR': 'hour', 'HH': 'hour', 'MINUTE': 'minute', 'MI': 'minute', 'N': 'minute',
    'SECOND': 'second', 'SS': 'second', 'S': 'second', 'MILLISECOND': 'millisecond', 'MS': 'millisecond',
    'MICROSECOND': 'microsecond', 'MCS': 'microsecond', 'NANOSECOND': 'nanosecond', 'NS': 'nanosecond',
    'ISO_WEEK': 'isoweek', 'ISOWK': 'isoweek', 'ISOWW': 'isoweek', 'TZOFFSET': 'tzoffset', 'TZ': 'tzoffset',
}


def datepart_name(items):
    if len(items) == 1 and items[0].t in ('w', 'q', 's'):
        p = DATEPARTS.get(items[0].v.upper())
        if p:
            return "'%s'" % p
    raise TsqlError('unknown date part %s' % emit_plain(items))


# .NET format strings of FORMAT() as to_char patterns
_NET_DATE = [('yyyy', 'YYYY'), ('yy', 'YY'), ('MMMM', 'FMMonth'), ('MMM', 'Mon'), ('MM', 'MM'), ('M', 'FMMM'),
             ('dddd', 'FMDay'), ('ddd', 'Dy'), ('dd', 'DD'), ('d', 'FMDD'), ('HH', 'HH24'), ('H', 'FMHH24'),
             ('hh', 'HH12'), ('h', 'FMHH12'), ('mm', 'MI'), ('m', 'FMMI'), ('ss', 'SS'), ('s', 'FMSS'),
             ('fff', 'MS'), ('tt', 'AM'), ('t', 'AM')]


def net_date_format(f):
    out, i = [], 0
    while i < len(f):
        c = f[i]
        if c in "'\"":
            j = f.find(c, i + 1)
            j = len(f) if j < 0 else j
            out.append('"' + f[i + 1:j] + '"')
            i = j + 1
            continue
        if c == '\\' and i + 1 < len(f):
            out.append('"' + f[i + 1] + '"')
            i += 2
            continue
        for k, v in _NET_DATE:
            if f.startswith(k, i):
                out.append(v)
                i += len(k)
                break
        else:
            out.append('"' + c + '"' if c.isalpha() else c)
            i += 1
    return ''.join(out)


def net_number_format(f):
    m = re.match(r'([NnFfCcDdPp])(\d*)\Z', f)
    if m:
        k, d = m.group(1).upper(), m.group(2)
        d = int(d) if d else (0 if k == 'D' else 2)
        if k == 'D':
            return 'FM' + '0' * max(d, 1)
        grp = 'FM999,999,999,999,990' if k in ('N', 'C', 'P') else 'FM999999999999990'
        return grp + ('.' + '0' * d if d else '')
    if re.match(r'[#0,.]+\Z', f):
        intpart, _, frac = f.partition('.')
        pat = intpart.replace('#', '9')
        pat = pat.rjust(16, '9') if ',' not in pat else ('999,999,' + pat)
        if '0' not in intpart:
            pat = pat[:-1] + '0'
        return 'FM' + pat + ('.' + frac.replace('#', '9') if frac else '')
    return None


# ------------------------------------------------------------------------------------------------------------ context
class Ctx:
    """Per-statement state: identifier spellings, the statement's own pre/post statements."""

    def __init__(self, tr):
        self.names = {}
        self.tr = tr
        self.batch = tr.batch
        self.pre = []
        self.made_table = False

    def name(self, spelled, alias=False):
        low = spelled.lower()
        if alias or low not in self.names:
            self.names[low] = spelled
        return qname(low)


class Batch:
    def __init__(self):
        self.var_types = {}
        self.var_exprs = {}
        self.identity_insert = set()


# ------------------------------------------------------------------------------------------------------------ expressions
class X:
    """Rewrites one statement's items to PostgreSQL text."""

    def __init__(self, ctx):
        self.ctx = ctx

    # -- names
    def chain(self, items, k):
        """A dotted name starting at items[k] ([db].[dbo].[t], t.col, t.*); returns (text, next index)."""
        n = len(items)
        parts = [items[k].v]
        j = k + 1
        while j < n and is_p(items[j], '.'):
            after = j + 1
            empty = 0
            while after < n and is_p(items[after], '.'):
                empty += 1
                after += 1
            nx = items[after] if after < n else None
            if nx is not None and nx.t in ('q', 'w'):
                if after + 1 < n and items[after + 1].t == 'g' and nx.t == 'w' and not empty and \
                        nx.u in ('VALUE', 'QUERY', 'EXIST', 'NODES', 'MODIFY'):
                    break
                parts.extend([''] * empty)
                parts.append(nx.v)
                j = after + 1
            elif is_p(nx, '*') and not empty:
                parts.append('*')
                j = after + 1
                break
            else:
                break
        low = [p.lower() for p in parts]
        cut = -1
        for i in range(len(low) - 1):
            if low[i] in ('', 'dbo'):
                cut = i
        if cut >= 0:
            parts = parts[cut + 1:]
            low = low[cut + 1:]
        if low[-1] == 'spt_values':
            return 'sys.spt_values', j
        if len(low) >= 2 and low[-2] == 'information_schema':
            return 'tsql_information_schema.' + self.ctx.name(parts[-1]), j
        out = ['*' if p == '*' else self.ctx.name(p) for p in parts]
        return '.'.join(out), j

    # -- queries
    def query_group(self, items):
        """The inside of a parenthesised group."""
        if items and is_w(items[0], 'SELECT', 'WITH'):
            if items[0].u == 'WITH':
                return self.ctx.tr.with_(items, self)
            return self.query(items)
        return self.seq(items)

    def query(self, items, top=False):
        """A SELECT (with TOP, UNION parts, FOR XML PATH) at one level; top: the statement's own result."""
        items = self.for_xml(self.select_aliases(items, top))
        segs, cur, case = [], [], 0
        for it in items:
            if it.t == 'w':
                if it.u == 'CASE':
                    case += 1
                elif it.u == 'END' and case:
                    case -= 1
                elif it.u in ('UNION', 'EXCEPT', 'INTERSECT') and not case:
                    segs.append(cur)
                    segs.append([it])
                    cur = []
                    continue
            cur.append(it)
        segs.append(cur)
        if len(segs) == 1:
            body, limit = self.take_top(segs[0])
            return self.seq(body) + limit
        out = []
        for s in segs:
            if len(s) == 1 and is_w(s[0], 'UNION', 'EXCEPT', 'INTERSECT'):
                out.append(s[0].u)
                continue
            if s and is_w(s[0], 'ALL', 'DISTINCT'):
                out.append(s[0].u)
                s = s[1:]
            body, limit = self.take_top(s)
            text = self.seq(body)
            if limit:
                text = '(' + text + limit + ')'
            out.append(text)
        return ' '.join(out)

    def select_aliases(self, items, top):
        """In the select list: Name = expr becomes expr AS Name; at the top, an expression with no name gets
        none (as SQL Server sends it) instead of the one PostgreSQL would make up."""
        if not items or not is_w(items[0], 'SELECT'):
            return items
        k = 1
        if k < len(items) and is_w(items[k], 'DISTINCT', 'ALL'):
            k += 1
        if k + 1 < len(items) and is_w(items[k], 'TOP'):
            k += 2
            if k < len(items) and is_w(items[k], 'PERCENT'):
                k += 1
            if k + 1 < len(items) and is_w(items[k], 'WITH') and is_w(items[k + 1], 'TIES'):
                k += 2
        e = k
        case = 0
        while e < len(items):
            t = items[e]
            if t.t == 'w':
                if t.u == 'CASE':
                    case += 1
                elif t.u == 'END' and case:
                    case -= 1
                elif not case and t.u in ('FROM', 'INTO', 'WHERE', 'GROUP', 'HAVING', 'ORDER', 'UNION', 'EXCEPT',
                                          'INTERSECT', 'FOR', 'OPTION'):
                    break
            e += 1
        if e < len(items) and is_w(items[e], 'INTO'):
            top = False
            self.ctx.made_table = True
        parts = split_commas(items[k:e])
        changed = False
        new = []
        for p in parts:
            if len(p) >= 3 and p[0].t in ('w', 'q', 's') and is_p(p[1], '=') and \
                    not (p[0].t == 'w' and p[0].u in TSQL_RESERVED):
                p = p[2:] + [Tok('w', 'AS'), Tok('q', p[0].v)]
                changed = True
            elif top and p and not self.named(p):
                p = p + [Tok('r', 'AS "?column?"')]
                changed = True
            if new:
                new.append(Tok('p', ','))
            new.extend(p)
        if not changed:
            return items
        return items[:k] + new + items[e:]

    def named(self, p):
        """Has this select-list item a name of its own (a column, *, or an alias)?"""
        last = p[-1]
        if len(p) >= 2 and is_w(p[-2], 'AS'):
            return True
        if is_p(last, '*'):
            return True
        if last.t == 'q' or (last.t == 'w' and last.u not in TSQL_RESERVED):
            if len(p) == 1 or is_p(p[-2], '.'):
                return True
            # expr alias
            prev = p[-2]
            return prev.t in ('g', 'q', 's', 'n', 'v') or (prev.t == 'w' and (prev.u not in TSQL_RESERVED or
                                                                               prev.u == 'END'))
        return False

    def take_top(self, items):
        """Remove TOP n after SELECT [DISTINCT]; return (items, limit text)."""
        if not items or not is_w(items[0], 'SELECT'):
            return items, ''
        k = 1
        if k < len(items) and is_w(items[k], 'DISTINCT', 'ALL'):
            k += 1
        if k + 1 < len(items) and is_w(items[k], 'TOP'):
            cnt = items[k + 1]
            cnt = self.seq(cnt.items) if cnt.t == 'g' else self.seq([cnt])
            j = k + 2
            if j < len(items) and is_w(items[j], 'PERCENT'):
                body = items[:k] + items[j + 1:]
                o = next((i for i in range(len(body) - 1) if is_w(body[i], 'ORDER') and is_w(body[i + 1], 'BY')),
                         len(body))
                return body, ' LIMIT (SELECT CAST(ceil(count(*) * (%s) / 100.0) AS bigint) FROM (%s) AS __percent)' \
                    % (cnt, self.seq(body[:o]))
            rest = items[:k] + items[j + 2:] if j + 1 < len(items) and is_w(items[j], 'WITH') and \
                is_w(items[j + 1], 'TIES') else None
            if rest is not None:
                return rest, ' FETCH FIRST (%s) ROWS WITH TIES' % cnt
            return items[:k] + items[j:], ' LIMIT (%s)' % cnt
        return items, ''

    def for_xml(self, items):
        """SELECT <expr> FROM ... FOR XML PATH('') [, TYPE]  ->  SELECT string_agg(<expr>, '') FROM ..."""
        if not items or not is_w(items[0], 'SELECT'):
            return items
        k = None
        for i in range(len(items) - 1):
            if is_w(items[i], 'FOR') and is_w(items[i + 1], 'XML'):
                k = i
                break
        if k is None:
            return items
        body = items[:k]
        j = 1
        distinct = False
        if j < len(body) and is_w(body[j], 'DISTINCT'):
            distinct, j = True, j + 1
        if j + 1 < len(body) and is_w(body[j], 'TOP'):
            j += 2
        f = next((i for i in range(j, len(body)) if is_w(body[i], 'FROM')), len(body))
        sel = body[j:f]
        if len(sel) >= 2 and is_w(sel[-2], 'AS'):
            sel = sel[:-2]
        elif len(sel) >= 2 and sel[-1].t == 'q' and sel[-1].v.endswith('()'):
            sel = sel[:-1]
        rest = body[f:]
        order = []
        for i in range(len(rest) - 1):
            if is_w(rest[i], 'ORDER') and is_w(rest[i + 1], 'BY'):
                order = rest[i:]
                rest = rest[:i]
                break
        agg = "string_agg(%sCAST(%s AS text), ''%s)" % ('DISTINCT ' if distinct else '', self.seq(sel),
                                                       (' ' + self.seq(order)) if order else '')
        return [items[0], Tok('r', agg)] + rest

    # -- the main walk
    def seq(self, items):
        out = []
        n = len(items)
        k = 0
        while k < n:
            it = items[k]
            t = it.t
            prev = items[k - 1] if k else None
            if t == 'r':
                out.append(it.v)
            elif t == 'g':
                if self.is_hint(it) and prev is not None and prev.t in ('q', 'w') and \
                        not (prev.t == 'w' and prev.u in TSQL_RESERVED):
                    pass
                elif is_w(prev, 'IN') and out and out[-1] == 'IN' and len(it.items) == 6 and is_w(it.items[0], 'SELECT') and \
                        it.items[1].t == 'v' and is_w(it.items[2], 'WHERE') and [i.v for i in it.items[3:]] == ['1', '=', '0']:
                    # Dapper's empty list, IN (SELECT @p WHERE 1 = 0): its NULL would be text here; an empty array
                    # takes the left side's type (x IN () false, x NOT IN () true, as on SQL Server)
                    out.pop()
                    if out and out[-1] == 'NOT':
                        out[-1] = "<> ALL ('{}')"
                    else:
                        out.append("= ANY ('{}')")
                else:
                    out.append('(' + self.query_group(it.items) + ')')
                    if k + 3 < n and is_p(items[k + 1], '.') and is_w(items[k + 2], 'VALUE') and \
                            items[k + 3].t == 'g':
                        # (SELECT ... FOR XML PATH(''), TYPE).value('.', 'nvarchar(max)')
                        k += 4
                        continue
            elif t == 's':
                if is_w(prev, 'AS'):
                    out.append(self.ctx.name(it.v, alias=True))
                else:
                    out.append(strlit(it.v))
            elif t == 'n':
                out.append(it.v)
            elif t == 'x':
                out.append("'\\x%s'::bytea" % it.v[2:])
            elif t == 'v':
                if is_w(prev, 'FROM', 'JOIN', 'INTO', 'UPDATE', 'TABLE', 'INSERT'):
                    out.append(qname(it.v.lower()))
                else:
                    out.append('%%(%s)s' % it.v[1:].lower())
            elif t == 'vv':
                out.append(self.sysvar(it.v[2:].upper()))
            elif t == 'p':
                v = it.v
                if v == '%':
                    v = '%%'
                elif v == '!<':
                    v = '>='
                elif v == '!>':
                    v = '<='
                elif v == '^':
                    v = '#'
                out.append(v)
            elif t == 'q' or (t == 'w' and it.u not in TSQL_RESERVED):
                k = self.word(items, k, out)
                continue
            else:
                k = self.keyword(items, k, out)
                continue
            k += 1
        return join(out)

    def table_pos(self, items, k):
        """Is the name at items[k] in a place where a table is named (so a group after it is not a call)?"""
        j = k
        while j >= 2 and is_p(items[j - 1], '.'):
            j -= 2
            while j >= 1 and is_p(items[j], '.'):
                j -= 1
        p = items[j - 1] if j >= 1 else None
        return is_w(p, 'INTO', 'INSERT', 'TABLE', 'REFERENCES', 'FROM', 'JOIN', 'UPDATE')

    def word(self, items, k, out):
        """A name (or non-reserved word) at items[k]: a call, a dotted name, a contextual keyword."""
        it = items[k]
        u = it.u
        n = len(items)
        nxt = items[k + 1] if k + 1 < n else None
        prev = items[k - 1] if k else None
        if is_w(prev, 'AS') and not is_p(nxt, '.') and not (nxt is not None and nxt.t == 'g'):
            out.append(self.ctx.name(it.v, alias=True))
            return k + 1
        if it.t == 'w':
            if u == 'OFFSET' and nxt is not None and nxt.t in ('n', 'v', 'g'):
                out.append('OFFSET (' + self.seq(nxt.items if nxt.t == 'g' else [nxt]) + ')')
                if is_w(items[k + 2] if k + 2 < n else None, 'ROWS', 'ROW'):
                    out.append('ROWS')
                    return k + 3
                return k + 2
            if u in ('NEXT', 'FIRST') and is_w(prev, 'FETCH') and nxt is not None and nxt.t in ('n', 'v', 'g'):
                out.append(u + ' (' + self.seq(nxt.items if nxt.t == 'g' else [nxt]) + ')')
                if is_w(items[k + 2] if k + 2 < n else None, 'ROWS', 'ROW'):
                    out.append('ROWS')
                    return k + 3
                return k + 2
            if u == 'PARTITION' and is_w(nxt, 'BY'):
                out.append('PARTITION')
                return k + 1
            if u in SYNTAX_WORDS:
                out.append(u)
                return k + 1
            if u == 'ONLY' and is_w(prev, 'ROWS', 'ROW'):
                out.append('ONLY')
                return k + 1
            if u in ('INSERTED', 'DELETED') and is_p(nxt, '.'):
                return k + 2
            if u in ('TIES', 'NOLOCK'):
                out.append(u if u == 'TIES' else '')
                return k + 1
            if u == 'WITHIN' and is_w(nxt, 'GROUP'):
                raise TsqlError('WITHIN GROUP out of place')
        if nxt is not None and nxt.t == 'g' and not self.table_pos(items, k) and it.t == 'w':
            text, j = self.call(u, items, k + 1)
            out.append(text)
            return j
        text, j = self.chain(items, k)
        if j < n and items[j].t == 'g' and '.' in text and not self.table_pos(items, k) and \
                not text.startswith('tsql_information_schema'):
            # dbo.fn(...)
            last = items[j - 1]
            called, after_call = self.call(last.v.upper(), items, j)
            out.append(called)
            return after_call
        if j == k + 1 and prev is not None and (prev.t in ('g', 's', 'n', 'v', 'vv', 'q', 'r', 'x') or (
                prev.t == 'w' and (prev.u not in TSQL_RESERVED or prev.u == 'END') and prev.u not in SYNTAX_WORDS)):
            # an alias with no AS: PostgreSQL needs the AS before some names (year, month, day, ...)
            out.append('AS')
        out.append(text)
        if j < n and is_p(items[j], '.') and j + 1 < n and items[j + 1].t == 'w' and j + 2 < n and \
                items[j + 2].t == 'g':
            # xml .value(...)
            raise TsqlError('xml methods are not supported')
        return j

    def keyword(self, items, k, out):
        """A T-SQL reserved word at items[k]."""
        it = items[k]
        u = it.u
        n = len(items)
        nxt = items[k + 1] if k + 1 < n else None
        prev = items[k - 1] if k else None
        if nxt is not None and nxt.t == 'g' and u in ('COALESCE', 'NULLIF', 'CONVERT', 'LEFT', 'RIGHT',
                                                       'TRY_CONVERT'):
            text, j = self.call(u, items, k + 1)
            out.append(text)
            return j
        if u == 'ORDER' and is_w(nxt, 'BY'):
            return self.order_by(items, k, out)
        if u == 'LIKE':
            out.append('ILIKE')
        elif u == 'CURRENT_TIMESTAMP':
            out.append('getdate()')
        elif u == 'WITH' and nxt is not None and nxt.t == 'g' and self.is_hint(nxt):
            return k + 2
        elif u == 'COLLATE':
            return k + 2
        elif u == 'OPTION' and nxt is not None and nxt.t == 'g':
            return k + 2
        elif u in ('OUTER', 'CROSS') and is_w(nxt, 'APPLY'):
            return self.apply(items, k, out)
        elif u in ('CURRENT_USER', 'SESSION_USER', 'SYSTEM_USER', 'USER'):
            out.append('current_user')
        elif u == 'INTO' and nxt is not None and nxt.t == 'q' and nxt.v.startswith('#') and \
                items and is_w(items[0], 'SELECT'):
            out.append('INTO TEMP')
            self.ctx.pre.append('DROP TABLE IF EXISTS ' + qname(nxt.v.lower()))
        elif u == 'TOP':
            raise TsqlError('TOP is not supported here')
        else:
            out.append(u)
        return k + 1

    def order_by(self, items, k, out):
        """ORDER BY a, b DESC: SQL Server puts NULLs first going up, PostgreSQL last: say it."""
        j = k + 2
        n = len(items)
        case = 0
        while j < n:
            t = items[j]
            if t.t == 'w':
                if t.u == 'CASE':
                    case += 1
                elif t.u == 'END' and case:
                    case -= 1
                elif not case and t.u in ('OFFSET', 'FOR', 'OPTION', 'UNION', 'EXCEPT', 'INTERSECT', 'ROWS', 'RANGE',
                                          'LIMIT'):
                    break
            j += 1
        parts = []
        for p in split_commas(items[k + 2:j]):
            if not p:
                continue
            desc = is_w(p[-1], 'DESC')
            if is_w(p[-1], 'ASC', 'DESC'):
                p = p[:-1]
            parts.append('%s %s' % (self.seq(p), 'DESC NULLS LAST' if desc else 'NULLS FIRST'))
        out.append('ORDER BY ' + ', '.join(parts))
        return j

    def is_hint(self, g):
        words = [x for x in g.items if x.t == 'w']
        return bool(words) and words[0].u in HINTS and all(w.u in HINTS for w in words)

    def apply(self, items, k, out):
        """OUTER APPLY (q) a -> LEFT JOIN LATERAL (q) a ON true; CROSS APPLY -> CROSS JOIN LATERAL."""
        outer = items[k].u == 'OUTER'
        j = k + 2
        src = items[j]
        if src.t == 'g':
            text = '(' + self.query_group(src.items) + ')'
            j += 1
        else:
            text, j = self.chain(items, j)
            if j < len(items) and items[j].t == 'g':
                text, j = self.call(items[j - 1].v.upper(), items, j)
        alias = ''
        if j < len(items) and is_w(items[j], 'AS'):
            j += 1
        if j < len(items) and (items[j].t == 'q' or (items[j].t == 'w' and items[j].u not in TSQL_RESERVED)):
            alias = ' ' + self.ctx.name(items[j].v, alias=True)
            j += 1
            if j < len(items) and items[j].t == 'g':
                alias += ' (' + ', '.join(self.ctx.name(x.v, alias=True) for x in items[j].items
                                          if x.t in ('w', 'q')) + ')'
                j += 1
        if outer:
            out.append('LEFT JOIN LATERAL ' + text + alias + ' ON true')
        else:
            out.append('CROSS JOIN LATERAL ' + text + alias)
        return j

    def sysvar(self, name):
        if name == 'ROWCOUNT':
            return '%(__rowcount)s'
        if name == 'IDENTITY':
            return 'CAST(%(__identity)s AS numeric(38,0))'
        if name == 'TRANCOUNT':
            return '%(__trancount)s'
        if name == 'VERSION':
            return "'Microsoft SQL Server 2016 (SP2) - 13.0.5026.0 (X64)'"
        if name in ('ERROR', 'NESTLEVEL', 'FETCH_STATUS', 'LANGID'):
            return '0'
        if name == 'SPID':
            return 'pg_backend_pid()'
        if name == 'SERVERNAME':
            return "'HRSUITE'"
        if name == 'LANGUAGE':
            return "'us_english'"
        if name == 'DATEFIRST':
            return '7'
        raise TsqlError('@@%s is not supported' % name)

    # -- functions
    def call(self, u, items, kg):
        """The call of function u whose argument group is items[kg], with a following OVER (...) or
        WITHIN GROUP (...); returns (text, next index)."""
        g = items[kg].items
        j = kg + 1
        n = len(items)
        over = ''
        within = ''
        if j + 1 < n and is_w(items[j], 'OVER') and items[j + 1].t == 'g':
            over = ' OVER (' + self.seq(items[j + 1].items) + ')'
            j += 2
        elif j + 2 < n and is_w(items[j], 'WITHIN') and is_w(items[j + 1], 'GROUP') and items[j + 2].t == 'g':
            within = ' ' + self.seq(items[j + 2].items)
            j += 3
        h = FUNCS.get(u)
        args = split_commas(g) if g else []
        if u in ('COUNT', 'COUNT_BIG'):
            text = 'count(%s)%s' % (self.seq(g), over)
            return (text if u == 'COUNT_BIG' else 'CAST(%s AS int)' % text), j
        if u == 'SUM':
            # SQL Server's SUM keeps int as int (PostgreSQL's makes bigint / numeric)
            return 'tsql_sum(%s)%s' % (self.seq(g), over), j
        if u == 'STRING_AGG':
            return 'string_agg(CAST(%s AS text), %s%s)%s' % (self.seq(args[0]), self.seq(args[1]), within,
                                                             over), j
        if h is not None:
            return h(self, args, g) + over, j
        low = u.lower()
        # PostgreSQL's keywords that name functions (left, substring, trim, coalesce...) are written bare
        name = low if _PLAIN.match(low) else qname(low)
        return '%s(%s)%s' % (name, ', '.join(self.seq(a) for a in args), over), j


def join(parts):
    s = []
    prev = None
    for p in parts:
        if not p:
            continue
        if s and not (p in (',', '.', '::') or prev in ('.', '::')):
            s.append(' ')
        s.append(p)
        prev = p
    return ''.join(s)


# ---- function handlers: (x, args, raw items) -> text
def _f(fmt):
    def h(x, args, g):
        return fmt.format(*[x.seq(a) for a in args])
    return h


def _same(name):
    def h(x, args, g):
        return '%s(%s)' % (name, ', '.join(x.seq(a) for a in args if a))
    return h


def f_cast(x, args, g, try_=False):
    # CAST(expr AS type)
    k = None
    case = 0
    for i, it in enumerate(g):
        if it.t == 'w':
            if it.u == 'CASE':
                case += 1
            elif it.u == 'END' and case:
                case -= 1
            elif it.u == 'AS' and not case:
                k = i
    if k is None:
        raise TsqlError('CAST without AS')
    ty, _ = type_of(g[k + 1:])
    e = x.seq(g[:k])
    if try_:
        return try_cast(e, ty)
    return cast(e, ty)


def cast(e, ty):
    if ty == 'boolean' and re.fullmatch(r'-?\d+(\.\d+)?', e.strip()):
        return 'true' if float(e) != 0 else 'false'
    return 'CAST(%s AS %s)' % (e, ty)


def try_cast(e, ty):
    base = ty.split('(')[0]
    if base in ('integer', 'bigint', 'smallint', 'numeric', 'double precision', 'real', 'date', 'timestamp', 'time',
                'uuid', 'boolean'):
        fn = {'integer': 'int', 'bigint': 'bigint', 'smallint': 'int', 'numeric': 'numeric',
              'double precision': 'float', 'real': 'float', 'date': 'date', 'timestamp': 'timestamp',
              'time': 'time', 'uuid': 'uuid', 'boolean': 'bit'}[base]
        r = 'tsql_try_%s(CAST(%s AS text))' % (fn, e)
        if ty != base and base not in ('integer', 'bigint', 'double precision', 'real'):
            r = 'CAST(%s AS %s)' % (r, ty)
        elif base == 'smallint':
            r = 'CAST(%s AS smallint)' % r
        return r
    return 'CAST(%s AS %s)' % (e, ty)


def f_convert(x, args, g, try_=False):
    ty, used = type_of(args[0])
    e = x.seq(args[1])
    style = x.seq(args[2]) if len(args) > 2 else None
    base = ty.split('(')[0]
    if style is not None and base in ('varchar', 'text', 'char'):
        r = 'tsql_style(%s, %s)' % (e, style)
        return r if base == 'text' else 'CAST(%s AS %s)' % (r, ty)
    if style is not None and base in ('date', 'timestamp', 'time'):
        r = 'tsql_parse_style(CAST(%s AS text), %s)' % (e, style)
        if try_:
            r = 'tsql_try_parse_style(CAST(%s AS text), %s)' % (e, style)
        return 'CAST(%s AS %s)' % (r, ty)
    if try_:
        return try_cast(e, ty)
    return cast(e, ty)


def date_arg(x, items):
    # a number where a date goes counts days from 1900-01-01 (DATEADD(dd, DATEDIFF(dd, 0, d), 0))
    if len(items) == 1 and items[0].t == 'n' or len(items) == 2 and is_p(items[0], '-') and items[1].t == 'n':
        return "(CAST('1900-01-01' AS timestamp) + (%s))" % x.seq(items)
    return x.seq(items)


def f_dateadd(x, args, g):
    return 'dateadd(%s, %s, %s)' % (datepart_name(args[0]), x.seq(args[1]), date_arg(x, args[2]))


def f_datediff(x, args, g):
    return 'datediff(%s, %s, %s)' % (datepart_name(args[0]), date_arg(x, args[1]), date_arg(x, args[2]))


def f_datepart(x, args, g):
    return 'datepart(%s, %s)' % (datepart_name(args[0]), x.seq(args[1]))


def f_datename(x, args, g):
    return 'datename(%s, %s)' % (datepart_name(args[0]), x.seq(args[1]))


def f_datetrunc(x, args, g):
    return 'date_trunc(%s, %s)' % (datepart_name(args[0]), x.seq(args[1]))


def f_isnull(x, args, g):
    # a parameter or literal first: its type is not known to PostgreSQL (prelude's isnull would guess boolean)
    first = args[0]
    if len(first) == 1 and (first[0].t in ('v', 's', 'n') or is_w(first[0], 'NULL')):
        return 'coalesce(%s, %s)' % (x.seq(first), x.seq(args[1]))
    return 'isnull(%s, %s)' % (x.seq(first), x.seq(args[1]))


SERVER_PROPERTIES = {
    'ENGINEEDITION': '3', 'PRODUCTVERSION': '13.0.5026.0', 'PRODUCTMAJORVERSION': '13', 'PRODUCTMINORVERSION': '0',
    'PRODUCTLEVEL': 'SP2', 'EDITION': 'Enterprise Edition (64-bit)', 'EDITIONID': '1804890536',
    'SERVERNAME': 'HRSUITE', 'MACHINENAME': 'HRSUITE', 'COLLATION': 'SQL_Latin1_General_CP1_CI_AS',
    'ISCLUSTERED': '0', 'ISFULLTEXTINSTALLED': '0', 'ISINTEGRATEDSECURITYONLY': '0', 'ISHADRENABLED': '0',
}


def f_serverproperty(x, args, g):
    # a constant: also served in databases without the prelude (master)
    if len(args) == 1 and len(args[0]) == 1 and args[0][0].t == 's':
        v = SERVER_PROPERTIES.get(args[0][0].v.upper())
        return 'CAST(NULL AS text)' if v is None else 'CAST(%s AS text)' % strlit(v)
    return 'serverproperty(%s)' % x.seq(args[0])


def f_iif(x, args, g):
    return 'CASE WHEN %s THEN %s ELSE %s END' % (x.seq(args[0]), x.seq(args[1]), x.seq(args[2]))


def f_choose(x, args, g):
    return 'CASE %s %s END' % (x.seq(args[0]), ' '.join('WHEN %d THEN %s' % (i, x.seq(a))
                                                          for i, a in enumerate(args[1:], 1)))


def f_identity(x, args, g):
    return 'CAST(%(__identity)s AS numeric(38,0))'


def f_format(x, args, g):
    v = x.seq(args[0])
    if len(args) >= 2 and len(args[1]) == 1 and args[1][0].t == 's':
        f = args[1][0].v
        nf = net_number_format(f)
        if nf:
            return "to_char(%s, %s)" % (v, strlit(nf))
        return "to_char(%s, %s)" % (v, strlit(net_date_format(f)))
    return 'tsql_format(%s, %s)' % (v, x.seq(args[1]))


def f_round(x, args, g):
    if len(args) == 3:
        return 'tsql_round(%s, %s, %s)' % tuple(x.seq(a) for a in args)
    return 'round(CAST(%s AS numeric), %s)' % (x.seq(args[0]), x.seq(args[1])) if len(args) == 2 \
        else 'round(%s)' % x.seq(args[0])


FUNCS = {
    'CAST': f_cast,
    'TRY_CAST': lambda x, a, g: f_cast(x, a, g, try_=True),
    'CONVERT': f_convert,
    'TRY_CONVERT': lambda x, a, g: f_convert(x, a, g, try_=True),
    'ISNULL': f_isnull,
    'GETDATE': _f('getdate()'),
    'GETUTCDATE': _f('getutcdate()'),
    'SYSDATETIME': _f('getdate()'),
    'SYSUTCDATETIME': _f('getutcdate()'),
    'SYSDATETIMEOFFSET': _f('now()'),
    'CURRENT_TIMESTAMP': _f('getdate()'),
    'DATEADD': f_dateadd,
    'DATEDIFF': f_datediff,
    'DATEDIFF_BIG': f_datediff,
    'DATEPART': f_datepart,
    'DATENAME': f_datename,
    'DATETRUNC': f_datetrunc,
    'IIF': f_iif,
    'CHOOSE': f_choose,
    'SCOPE_IDENTITY': f_identity,
    'IDENT_CURRENT': f_identity,
    'NEWID': _f('gen_random_uuid()'),
    'NEWSEQUENTIALID': _f('gen_random_uuid()'),
    'FORMAT': f_format,
    'STUFF': _same('stuff'),
    'LEN': _same('len'),
    'DATALENGTH': _same('datalength'),
    'REPLICATE': _same('replicate'),
    'SPACE': _f("repeat(' ', {0})"),
    'CEILING': _same('ceiling'),
    'ROUND': f_round,
    'STR': _same('tsql_str'),
    'CHAR': _same('chr'),
    'NCHAR': _same('chr'),
    'UNICODE': _same('ascii'),
    'RAND': _f('random()'),
    'OBJECT_ID': _same('object_id'),
    'SERVERPROPERTY': f_serverproperty,
    'LOG': _same('ln'),
    'LOG10': _same('log'),
    'ATN2': _same('atan2'),
    'SQUARE': _f('power({0}, 2)'),
    'DATEFROMPARTS': _same('make_date'),
    'PARSE': lambda x, a, g: f_cast(x, a, g),
    'ISDATE': _same('isdate'),
    'ISNUMERIC': _same('isnumeric'),
    'USER_NAME': _f('current_user'),
    'SUSER_SNAME': _f('current_user'),
    'SUSER_NAME': _f('current_user'),
    'HOST_NAME': _f("'localhost'"),
    'APP_NAME': _f("''"),
    'DB_NAME': _f('current_database()'),
    'ERROR_MESSAGE': _f("''"),
    'ERROR_NUMBER': _f('0'),
}


# ------------------------------------------------------------------------------------------------------------ statements
def stmt_end(items, i):
    """Index just past the statement starting at items[i] (its ';' not included)."""
    n = len(items)
    first_word = items[i].u if items[i].t == 'w' else None
    kind = first_word
    seen_values = seen_select = seen_set = main = False
    case = 0
    if first_word == 'CREATE' and i + 1 < n and is_w(items[i + 1], 'PROC', 'PROCEDURE', 'FUNCTION', 'TRIGGER'):
        return n
    if first_word == 'ALTER' and i + 1 < n and is_w(items[i + 1], 'PROC', 'PROCEDURE', 'FUNCTION', 'TRIGGER'):
        return n
    j = i + 1
    while j < n:
        it = items[j]
        if it.t == 'p' and it.v == ';' and not case:
            return j
        if it.t != 'w':
            j += 1
            continue
        u = it.u
        prev = items[j - 1]
        if u == 'CASE':
            case += 1
        elif u == 'END' and case:
            case -= 1
            j += 1
            continue
        if case:
            j += 1
            continue
        if u == 'VALUES':
            seen_values = True
        if u not in STMT_START:
            j += 1
            continue
        cont = False
        if kind == 'MERGE':
            cont = True
        elif is_w(prev, 'ON') and u in ('DELETE', 'UPDATE'):
            cont = True
        elif u == 'SET' and is_w(prev, 'DELETE', 'UPDATE'):
            cont = True
        elif u in ('SELECT', 'WITH') and is_w(prev, 'UNION', 'ALL', 'EXCEPT', 'INTERSECT', 'AS'):
            cont = True
        elif u == 'WITH' and not (j + 2 < n and items[j + 1].t in ('w', 'q') and
                                  (is_w(items[j + 2], 'AS') or items[j + 2].t == 'g')):
            cont = True
        elif kind == 'INSERT' and u in ('SELECT', 'EXEC', 'EXECUTE', 'WITH') and not seen_values and not seen_select:
            seen_select = True
            cont = True
        elif kind == 'WITH' and u in ('SELECT', 'INSERT', 'UPDATE', 'DELETE', 'MERGE') and not main:
            main = True
            kind = u
            cont = True
        elif kind == 'UPDATE' and u == 'SET' and not seen_set:
            seen_set = True
            cont = True
        elif kind == 'ALTER' and u in ('ALTER', 'DROP', 'SET', 'WITH', 'CHECK', 'NOCHECK'):
            cont = True
        elif kind == 'DROP' and u == 'IF':
            cont = True
        elif kind in ('CREATE', 'ALTER') and u == 'WITH':
            cont = True
        elif kind in ('GRANT', 'DENY', 'REVOKE'):
            # GRANT SELECT, INSERT ON t TO u
            cont = u in ('SELECT', 'INSERT', 'UPDATE', 'DELETE', 'EXEC', 'EXECUTE')
        if not cont:
            return j
        j += 1
    return n


class Translator:
    def __init__(self):
        self.batch = Batch()

    def block(self, items, i, until_end=False):
        nodes = []
        n = len(items)
        while i < n:
            it = items[i]
            if is_p(it, ';'):
                i += 1
                continue
            if until_end and is_w(it, 'END'):
                return nodes, i + 1
            node, i = self.statement(items, i)
            if node is None:
                continue
            if isinstance(node, list):
                nodes.extend(node)
            else:
                nodes.append(node)
        if until_end:
            raise TsqlError('BEGIN without END')
        return nodes, i

    def condition_end(self, items, j):
        """Where the condition of IF / WHILE starting at items[j] ends (the next statement's first word)."""
        case = 0
        while j < len(items):
            x = items[j]
            if x.t == 'w':
                if x.u == 'CASE':
                    case += 1
                elif x.u == 'END' and case:
                    case -= 1
                elif not case and x.u in STMT_START and x.u != 'END':
                    break
            j += 1
        return j

    def one(self, items, i):
        """One statement or BEGIN ... END block (for IF / ELSE)."""
        while i < len(items) and is_p(items[i], ';'):
            i += 1
        if i < len(items) and is_w(items[i], 'BEGIN') and not (i + 1 < len(items) and
                                                                is_w(items[i + 1], 'TRAN', 'TRANSACTION', 'TRY',
                                                                     'CATCH', 'DISTRIBUTED')):
            return self.block(items, i + 1, until_end=True)
        node, j = self.statement(items, i)
        if node is None:
            return [], j
        return (node if isinstance(node, list) else [node]), j

    def statement(self, items, i):
        it = items[i]
        n = len(items)
        if it.t != 'w':
            raise TsqlError('statement expected near %s' % it.v)
        u = it.u
        if u == 'IF':
            j = self.condition_end(items, i + 1)
            cond = self.expr(items[i + 1:j])
            then, j = self.one(items, j)
            k = j
            while k < n and is_p(items[k], ';'):
                k += 1
            else_ = []
            if k < n and is_w(items[k], 'ELSE'):
                else_, j = self.one(items, k + 1)
            return If(cond, then, else_), j
        if u == 'BEGIN':
            nx = items[i + 1] if i + 1 < n else None
            if is_w(nx, 'TRAN', 'TRANSACTION', 'DISTRIBUTED'):
                j = i + 2
                if is_w(nx, 'DISTRIBUTED'):
                    j += 1
                if j < n and (items[j].t in ('q', 'v') or (items[j].t == 'w' and items[j].u not in STMT_START)):
                    j += 1
                return Tx('begin'), j
            if is_w(nx, 'TRY'):
                nodes, j = self.block(items, i + 2, until_end=True)
                if j < n and is_w(items[j], 'TRY'):
                    j += 1
                while j < n and is_p(items[j], ';'):
                    j += 1
                if j + 1 < n and is_w(items[j], 'BEGIN') and is_w(items[j + 1], 'CATCH'):
                    _, j = self.block(items, j + 2, until_end=True)
                    if j < n and is_w(items[j], 'CATCH'):
                        j += 1
                return nodes, j
            return self.block(items, i + 1, until_end=True)
        if u in ('COMMIT', 'ROLLBACK'):
            j = i + 1
            if j < n and is_w(items[j], 'TRAN', 'TRANSACTION', 'WORK'):
                j += 1
            if j < n and (items[j].t in ('q', 'v') or (items[j].t == 'w' and items[j].u not in STMT_START)):
                j += 1
            return Tx(u.lower()), j
        if u == 'DECLARE':
            j = stmt_end(items, i)
            return self.declare(items[i + 1:j]), j
        if u == 'SET':
            j = stmt_end(items, i)
            return self.set_(items[i:j]), j
        if u in ('GO',):
            return None, i + 1
        if u == 'ELSE':
            raise TsqlError('ELSE without IF')
        if u == 'END':
            raise TsqlError('END without BEGIN')
        if u == 'WHILE':
            j = self.condition_end(items, i + 1)
            cond = self.expr(items[i + 1:j])
            body, j = self.one(items, j)
            return While(cond, body), j
        if u in ('BREAK', 'CONTINUE', 'RETURN'):
            return Jump(u), i + 1
        j = stmt_end(items, i)
        return self.simple(items[i:j]), j

    # -- expressions
    def expr(self, items):
        ctx = Ctx(self)
        return X(ctx).seq(items)

    # -- DECLARE
    def declare(self, items):
        nodes = []
        for part in split_commas(items):
            if not part:
                continue
            if part[0].t != 'v':
                raise TsqlError('DECLARE of %s' % part[0].v)
            name = part[0].v[1:].lower()
            k = 1
            if k < len(part) and is_w(part[k], 'AS'):
                k += 1
            if k < len(part) and is_w(part[k], 'TABLE'):
                cols = self.coldefs(part[k + 1].items, Ctx(self))
                tname = qname('@' + name)
                nodes.append(Stmt('DROP TABLE IF EXISTS ' + tname, 'ddl'))
                nodes.append(Stmt('CREATE TEMP TABLE %s (%s)' % (tname, cols), 'ddl'))
                continue
            ty, used = type_of(part[k:])
            k += used
            self.batch.var_types[name] = ty
            default = None
            if k < len(part) and is_p(part[k], '='):
                self.batch.var_exprs[name] = part[k + 1:]
                default = 'CAST((%s) AS %s)' % (self.expr(part[k + 1:]), ty)
            nodes.append(Declare(name, default))
        return nodes

    # -- SET
    def set_(self, items):
        n = len(items)
        if n >= 2 and items[1].t == 'v':
            name = items[1].v[1:].lower()
            op = items[2].v if n > 2 else ''
            rhs = items[3:]
            e = self.expr(rhs)
            if op in ('+=', '-=', '*=', '/=', '%=', '&=', '|=', '^='):
                o = op[0] if op[0] != '%' else '%%'
                e = '%%(%s)s %s (%s)' % (name, o, e)
            elif op != '=':
                raise TsqlError('SET @%s %s' % (name, op))
            if op == '=':
                self.batch.var_exprs[name] = rhs
            else:
                self.batch.var_exprs.pop(name, None)
            ty = self.batch.var_types.get(name)
            if ty:
                e = 'CAST((%s) AS %s)' % (e, ty)
            return Stmt('SELECT ' + e, 'select', [name], {})
        words = [x.u for x in items if x.t == 'w']
        if len(words) >= 2 and words[1] == 'IDENTITY_INSERT':
            ctx = Ctx(self)
            tname, _ = X(ctx).chain(items, 2)
            on = words[-1] == 'ON'
            if on:
                self.batch.identity_insert.add(tname)
                return None
            self.batch.identity_insert.discard(tname)
            return Stmt("DO $$BEGIN PERFORM tsql_reseed(%s); END$$" % strlit(tname.strip('"')), 'other')
        # SET NOCOUNT ON: the front keeps it; the other session options change nothing here
        if len(words) >= 2 and words[1] == 'NOCOUNT':
            return Stmt(emit_plain(items), 'other')
        return None

    # -- simple statements
    def simple(self, items):
        u = items[0].u
        ctx = Ctx(self)
        x = X(ctx)
        kind = 'other'
        into = None
        if u == 'SELECT':
            items, into = self.select_into_vars(items)
            sql = x.query(items, top=not into)
            # SELECT ... INTO t makes a table: its spellings are kept as a CREATE TABLE's
            kind = 'ddl' if ctx.made_table else 'select'
        elif u == 'WITH':
            sql = self.with_(items, x, top=True)
            main = next((t.u for t in items if t.t == 'w' and t.u in ('SELECT', 'INSERT', 'UPDATE', 'DELETE')),
                        'SELECT')
            kind = {'SELECT': 'select', 'INSERT': 'insert', 'UPDATE': 'update', 'DELETE': 'delete'}[main]
            for t in items:
                pass
        elif u in ('INSERT', 'UPDATE', 'DELETE'):
            sql = self.dml(items, x)
            kind = u.lower()
        elif u == 'CREATE':
            r = self.create(items, x, ctx)
            if isinstance(r, list):
                return r
            sql, kind = r, 'ddl'
        elif u == 'ALTER':
            return self.alter(items, x, ctx)
        elif u == 'DROP':
            sql, kind = self.drop(items, x), 'ddl'
        elif u == 'TRUNCATE':
            sql, kind = x.seq(items) + ' RESTART IDENTITY', 'ddl'
        elif u in ('EXEC', 'EXECUTE'):
            return self.exec_(items, x, ctx)
        elif u in ('PRINT', 'RAISERROR', 'DBCC', 'CHECKPOINT', 'WAITFOR', 'DEALLOCATE', 'GRANT', 'DENY', 'REVOKE'):
            return None
        elif u == 'BACKUP':
            return Stmt(emit_plain(items), 'other')
        elif u == 'RESTORE':
            return Stmt('DO $$BEGIN END$$', 'other')
        elif u == 'USE':
            return Stmt(emit_plain(items), 'other')
        elif u == 'MERGE':
            raise TsqlError('MERGE is not supported')
        else:
            raise TsqlError('unknown statement %s' % u)
        st = Stmt(sql, kind, into, ctx.names)
        if ctx.pre:
            return [Stmt(p, 'ddl') for p in ctx.pre] + [st]
        return st

    def select_into_vars(self, items):
        """SELECT @a = x, @b = y FROM ... -> SELECT x, y FROM ... and ['a', 'b']."""
        k = 1
        if k < len(items) and is_w(items[k], 'TOP'):
            k += 2
        if not (k + 1 < len(items) and items[k].t == 'v' and is_p(items[k + 1], '=')):
            return items, None
        f = len(items)
        case = 0
        for i in range(k, len(items)):
            it = items[i]
            if it.t == 'w':
                if it.u == 'CASE':
                    case += 1
                elif it.u == 'END' and case:
                    case -= 1
                elif not case and it.u in ('FROM', 'WHERE', 'GROUP', 'ORDER', 'UNION', 'HAVING'):
                    f = i
                    break
        names, sel = [], []
        for part in split_commas(items[k:f]):
            if len(part) >= 2 and part[0].t == 'v' and is_p(part[1], '='):
                names.append(part[0].v[1:].lower())
                self.batch.var_exprs.pop(names[-1], None)
                part = part[2:]
            if sel:
                sel.append(Tok('p', ','))
            sel.extend(part)
        return items[:k] + sel + items[f:], names

    def with_(self, items, x, top=False):
        # WITH a [(cols)] AS (q), b AS (q) main
        out = ['WITH']
        k = 1
        ctes = {}
        while True:
            name = items[k]
            text = x.ctx.name(name.v, alias=True)
            ctes[name.v.lower()] = (len(out), items[k + 1] if items[k + 1].t == 'g' else None,
                                    items[k + 3] if items[k + 1].t == 'g' else items[k + 2])
            k += 1
            if items[k].t == 'g':
                text += ' (' + ', '.join(x.ctx.name(c.v, alias=True) for c in items[k].items if c.t in ('w', 'q')) \
                    + ')'
                k += 1
            if not is_w(items[k], 'AS'):
                raise TsqlError('WITH: AS expected')
            text += ' AS (' + x.query_group(items[k + 1].items) + ')'
            out.append(text)
            k += 2
            if k < len(items) and is_p(items[k], ','):
                out.append(',')
                k += 1
                continue
            break
        rest = items[k:]
        if any(refers(c[2].items, n) for n, c in ctes.items() if c[2].t == 'g'):
            out[0] = 'WITH RECURSIVE'
        u = rest[0].u if rest and rest[0].t == 'w' else ''
        if u in ('UPDATE', 'DELETE'):
            j = 2 if u == 'DELETE' and len(rest) > 2 and is_w(rest[1], 'FROM') else 1
            target = rest[j].v.lower() if j < len(rest) and rest[j].t in ('w', 'q') else None
            cte = ctes.get(target)
            if cte is not None and not (j + 1 < len(rest) and is_p(rest[j + 1], '.')):
                return self.cte_dml(out, target, cte, rest, j, x)
        if u == 'SELECT':
            body = x.query(rest, top=top)
        elif u == 'INSERT':
            body = self.insert(rest, x)
        elif u == 'UPDATE':
            body = self.update(rest, x)
        elif u == 'DELETE':
            body = self.delete(rest, x)
        else:
            raise TsqlError('WITH ... %s' % u)
        return join(out).replace(' ,', ',') + ' ' + body

    def cte_dml(self, out, name, cte, rest, j, x):
        """WITH c AS (SELECT ... FROM t ...) UPDATE c SET ... / DELETE FROM c WHERE ...: PostgreSQL changes tables
        only, so the rows of t are reached by their ctid, which the CTE now carries."""
        pos, colgroup, body = cte
        if colgroup is not None or body.t != 'g' or not body.items or not is_w(body.items[0], 'SELECT'):
            raise TsqlError('UPDATE of a CTE is supported over one table only')
        b = body.items
        f = next((i for i, t in enumerate(b) if is_w(t, 'FROM')), None)
        if f is None or any(is_w(t, 'JOIN', 'APPLY', 'GROUP', 'UNION', 'DISTINCT') for t in b) or \
                any(is_p(t, ',') for t in b[f:]):
            raise TsqlError('UPDATE of a CTE is supported over one table only')
        base, e = x.chain(b, f + 1)
        ref = base
        if e < len(b) and is_w(b[e], 'AS'):
            e += 1
        if e < len(b) and (b[e].t == 'q' or (b[e].t == 'w' and b[e].u not in TSQL_RESERVED)):
            ref = x.ctx.name(b[e].v)
        # the CTE's own column names of plain columns
        cols = {}
        for part in split_commas(b[1:f]):
            if len(part) >= 3 and is_w(part[-2], 'AS') and part[-1].t in ('w', 'q') and \
                    part[-3].t in ('w', 'q') and (len(part) == 3 or is_p(part[-4], '.')):
                cols[part[-1].v.lower()] = part[-3].v.lower()
        newbody = b[:f] + [Tok('r', ', %s.ctid AS __ctid' % ref)] + b[f:]
        out[pos] = '%s AS (%s)' % (x.ctx.name(name, alias=True), x.query(newbody))
        cq = qname(name)
        u = rest[0].u
        w = next((i for i, t in enumerate(rest) if is_w(t, 'WHERE')), len(rest))
        where = x.seq(self.qualify(rest[w + 1:], cq, x)) if w < len(rest) else ''
        cond = '__target.ctid = %s.__ctid' % cq + (' AND (%s)' % where if where else '')
        if u == 'DELETE':
            return '%s DELETE FROM %s AS __target USING %s WHERE %s' % (join(out), base, cq, cond)
        s = next(i for i, t in enumerate(rest) if is_w(t, 'SET'))
        sets = []
        for part in split_commas(rest[s + 1:w]):
            eq = next(i for i, t in enumerate(part) if is_p(t, '='))
            col = part[eq - 1].v.lower()
            sets.append('%s = %s' % (qname(cols.get(col, col)), x.seq(self.qualify(part[eq + 1:], cq, x))))
        return '%s UPDATE %s AS __target SET %s FROM %s WHERE %s' % (join(out), base, ', '.join(sets), cq, cond)

    def qualify(self, items, q, x):
        """Bare column names of an expression prefixed with q. (subqueries left alone)."""
        res = []
        n = len(items)
        for k, it in enumerate(items):
            prev = items[k - 1] if k else None
            nxt = items[k + 1] if k + 1 < n else None
            if it.t == 'g':
                g = it.items
                if g and is_w(g[0], 'SELECT', 'WITH'):
                    res.append(it)
                elif is_w(prev, 'CAST', 'TRY_CAST'):
                    a = max((i for i, t in enumerate(g) if is_w(t, 'AS')), default=len(g))
                    res.append(Group(self.qualify(g[:a], q, x) + g[a:]))
                elif is_w(prev, 'CONVERT', 'TRY_CONVERT', 'DATEADD', 'DATEDIFF', 'DATEPART', 'DATENAME'):
                    parts = split_commas(g)
                    new = list(parts[0])
                    for p in parts[1:]:
                        new.append(Tok('p', ','))
                        new.extend(self.qualify(p, q, x))
                    res.append(Group(new))
                else:
                    res.append(Group(self.qualify(g, q, x)))
            elif (it.t == 'q' or (it.t == 'w' and it.u not in TSQL_RESERVED)) and not is_p(prev, '.') and \
                    not is_p(nxt, '.') and not (nxt is not None and nxt.t == 'g') and not is_w(prev, 'AS'):
                res.append(Tok('r', q + '.' + x.ctx.name(it.v)))
            else:
                res.append(it)
        return res

    def output(self, items, x):
        """Remove OUTPUT INSERTED.a, DELETED.b [INTO ...]; return (items, RETURNING text)."""
        k = next((i for i, t in enumerate(items) if is_w(t, 'OUTPUT')), None)
        if k is None:
            return items, ''
        j = k + 1
        case = 0
        while j < len(items):
            t = items[j]
            if t.t == 'w':
                if t.u == 'CASE':
                    case += 1
                elif t.u == 'END' and case:
                    case -= 1
                elif not case and t.u in ('VALUES', 'SELECT', 'FROM', 'WHERE', 'INTO', 'DEFAULT', 'EXEC',
                                          'EXECUTE'):
                    break
            j += 1
        ret = ' RETURNING ' + x.seq(items[k + 1:j])
        if j < len(items) and is_w(items[j], 'INTO'):
            # OUTPUT ... INTO @t [(cols)]: the caller wraps the statement
            e = j + 1
            if e < len(items) and items[e].t == 'v':
                target = qname(items[e].v.lower())
                e += 1
            else:
                target, e = x.chain(items, e)
            if e < len(items) and items[e].t == 'g':
                target += ' (' + x.seq(items[e].items) + ')'
                e += 1
            self.output_into = target
            j = e
        return items[:k] + items[j:], ret

    def dml(self, items, x):
        """INSERT / UPDATE / DELETE, with OUTPUT ... INTO as a data-modifying WITH."""
        self.output_into = None
        u = items[0].u
        sql = self.insert(items, x) if u == 'INSERT' else self.update(items, x) if u == 'UPDATE' \
            else self.delete(items, x)
        if self.output_into:
            sql = 'WITH __output AS (%s) INSERT INTO %s SELECT * FROM __output' % (sql, self.output_into)
            self.output_into = None
        return sql

    def insert(self, items, x):
        items, ret = self.output(items, x)
        k = 1
        if k < len(items) and is_w(items[k], 'TOP'):
            raise TsqlError('INSERT TOP is not supported')
        if k < len(items) and is_w(items[k], 'INTO'):
            k += 1
        tname, k = x.chain(items, k)
        cols = ''
        if k < len(items) and items[k].t == 'g':
            cols = ' (' + x.seq(items[k].items) + ')'
            k += 1
        rest = items[k:]
        if rest and is_w(rest[0], 'DEFAULT') and len(rest) > 1 and is_w(rest[1], 'VALUES'):
            body = 'DEFAULT VALUES'
        elif rest and is_w(rest[0], 'SELECT', 'WITH'):
            body = x.query(rest) if rest[0].u == 'SELECT' else self.with_(rest, x)
        elif rest and is_w(rest[0], 'VALUES'):
            body = x.seq(rest)
        elif rest and is_w(rest[0], 'EXEC', 'EXECUTE'):
            raise TsqlError('INSERT ... EXEC is not supported')
        else:
            body = x.seq(rest)
        sql = 'INSERT INTO %s%s %s%s' % (tname, cols, body, ret)
        return sql

    def update(self, items, x):
        items, ret = self.output(items, x)
        k = 1
        top = None
        if is_w(items[k], 'TOP') and k + 1 < len(items):
            top = x.seq(items[k + 1].items if items[k + 1].t == 'g' else [items[k + 1]])
            k += 2
        tname, k = x.chain(items, k)
        if k < len(items) and is_w(items[k], 'WITH') and k + 1 < len(items) and items[k + 1].t == 'g':
            k += 2
        if not is_w(items[k], 'SET'):
            raise TsqlError('UPDATE: SET expected')
        # find FROM / WHERE at top level
        f = w = None
        case = 0
        for i in range(k + 1, len(items)):
            t = items[i]
            if t.t == 'w':
                if t.u == 'CASE':
                    case += 1
                elif t.u == 'END' and case:
                    case -= 1
                elif not case and t.u == 'FROM' and f is None and w is None:
                    f = i
                elif not case and t.u == 'WHERE' and w is None:
                    w = i
                elif not case and t.u == 'OPTION':
                    items = items[:i]
                    break
        set_end = f if f is not None else (w if w is not None else len(items))
        sets = []
        for part in split_commas(items[k + 1:set_end]):
            # t.col = e  ->  col = e
            eq = next((i for i, t in enumerate(part) if is_p(t, '=') or (t.t == 'p' and t.v in ('+=', '-=', '*=',
                                                                                                   '/='))), None)
            if eq is None:
                raise TsqlError('UPDATE SET without =')
            lhs = part[:eq]
            col = lhs[-1]
            if col.t == 'v':
                raise TsqlError('UPDATE SET @variable is not supported')
            cname = x.ctx.name(col.v)
            op = part[eq].v
            rhs = x.seq(part[eq + 1:])
            if op != '=':
                qual = x.seq(lhs)
                rhs = '%s %s (%s)' % (qual, op[0], rhs)
            sets.append('%s = %s' % (cname, rhs))
        where = x.seq(items[w + 1:]) if w is not None else None
        if top is not None and f is None:
            # UPDATE TOP (n): n rows of those the WHERE picks
            return 'UPDATE %s SET %s WHERE ctid IN (SELECT ctid FROM %s%s LIMIT (%s))%s' % (
                tname, ', '.join(sets), tname, (' WHERE ' + where) if where else '', top, ret)
        if top is not None:
            raise TsqlError('UPDATE TOP ... FROM ... is not supported')
        if f is None:
            sql = 'UPDATE %s SET %s' % (tname, ', '.join(sets))
            if where:
                sql += ' WHERE ' + where
            return sql + ret
        src = items[f + 1:w if w is not None else len(items)]
        target, using, conds = self.join_target(src, tname, x)
        if target is None:
            sql = 'UPDATE %s SET %s FROM %s' % (tname, ', '.join(sets), x.seq(src))
            if where:
                sql += ' WHERE ' + where
            return sql + ret
        sql = 'UPDATE %s SET %s' % (target, ', '.join(sets))
        if using:
            sql += ' FROM ' + using
        conds = conds + ([where] if where else [])
        if conds:
            sql += ' WHERE ' + ' AND '.join('(%s)' % c for c in conds)
        return sql + ret

    def join_target(self, src, tname, x):
        """FROM t a JOIN u b ON c ... where t or a is the UPDATE/DELETE target: returns
        ('t AS a', 'u b', [c]) or (None, None, None) when the target is not among the sources."""
        # split src at JOIN keywords
        parts = []   # (join text, source items, on items)
        cur = []
        jw = None
        i = 0
        segs = []
        while i < len(src):
            t = src[i]
            if t.t == 'p' and t.v == ',':
                segs.append((jw, cur))
                jw, cur = ',', []
                i += 1
                continue
            if t.t == 'w' and t.u in ('INNER', 'LEFT', 'RIGHT', 'FULL', 'CROSS', 'JOIN', 'OUTER'):
                words = []
                while i < len(src) and src[i].t == 'w' and src[i].u in ('INNER', 'LEFT', 'RIGHT', 'FULL', 'CROSS',
                                                                         'JOIN', 'OUTER', 'APPLY'):
                    words.append(src[i].u)
                    i += 1
                segs.append((jw, cur))
                jw, cur = ' '.join(words), []
                continue
            cur.append(t)
            i += 1
        segs.append((jw, cur))
        low_t = tname.strip('"')
        # find the target segment
        tk = None
        for idx, (j, s) in enumerate(segs):
            on = next((i for i, t in enumerate(s) if is_w(t, 'ON')), len(s))
            head = s[:on]
            ht = [t for t in head if not (t.t == 'w' and t.u == 'AS')]
            if not ht:
                continue
            name, e = X(x.ctx).chain(ht, 0)
            alias = ht[e].v.lower() if e < len(ht) and ht[e].t in ('w', 'q') else None
            if alias == low_t or (name.strip('"') == low_t and alias is None) or \
                    (name.strip('"') == low_t and alias == low_t):
                tk = idx
                break
            if name.strip('"') == low_t and alias is not None:
                tk = idx
                break
        if tk is None:
            return None, None, None
        if any(j and j not in (',', 'JOIN', 'INNER JOIN', 'CROSS JOIN') for j, s in segs[1:]) or tk != 0:
            # outer joins: keep the whole FROM and tie the target to it by ctid
            s = segs[tk][1]
            on = next((i for i, t in enumerate(s) if is_w(t, 'ON')), len(s))
            ht = [t for t in s[:on] if not (t.t == 'w' and t.u == 'AS')]
            name, e = X(x.ctx).chain(ht, 0)
            alias = x.ctx.name(ht[e].v) if e < len(ht) and ht[e].t in ('w', 'q') else name
            return '%s AS __target' % name, x.seq(src), ['__target.ctid = %s.ctid' % alias]
        conds = []
        using = []
        for idx, (j, s) in enumerate(segs):
            on = next((i for i, t in enumerate(s) if is_w(t, 'ON')), len(s))
            head_items = [t for t in s[:on]]
            if on < len(s):
                conds.append(x.seq(s[on + 1:]))
            head = x.seq(head_items)
            if idx == tk:
                ht = [t for t in head_items if not (t.t == 'w' and t.u == 'AS')]
                name, e = X(x.ctx).chain(ht, 0)
                rest = [t for t in ht[e:] if not (t.t == 'w' and t.u == 'WITH') and t.t != 'g']
                target = name + ((' AS ' + X(x.ctx).seq(rest[:1])) if rest else '')
            else:
                using.append(head)
        return target, ', '.join(using), conds

    def delete(self, items, x):
        items, ret = self.output(items, x)
        k = 1
        top = None
        if is_w(items[k], 'TOP') and k + 1 < len(items):
            top = x.seq(items[k + 1].items if items[k + 1].t == 'g' else [items[k + 1]])
            k += 2
        if is_w(items[k], 'FROM'):
            k += 1
        tname, k = x.chain(items, k)
        # table hints
        if k < len(items) and is_w(items[k], 'WITH') and k + 1 < len(items) and items[k + 1].t == 'g':
            k += 2
        if k < len(items) and not is_w(items[k], 'FROM', 'WHERE', 'OPTION'):
            raise TsqlError("Incorrect syntax near '%s'" % items[k].v)
        f = w = None
        case = 0
        for i in range(k, len(items)):
            t = items[i]
            if t.t == 'w':
                if t.u == 'CASE':
                    case += 1
                elif t.u == 'END' and case:
                    case -= 1
                elif not case and t.u == 'FROM' and f is None and w is None:
                    f = i
                elif not case and t.u == 'WHERE' and w is None:
                    w = i
        where = x.seq(items[w + 1:]) if w is not None else None
        if top is not None and f is None:
            # DELETE TOP (n): n rows of those the WHERE picks
            return 'DELETE FROM %s WHERE ctid IN (SELECT ctid FROM %s%s LIMIT (%s))%s' % (
                tname, tname, (' WHERE ' + where) if where else '', top, ret)
        if top is not None:
            raise TsqlError('DELETE TOP ... FROM ... is not supported')
        if f is None:
            sql = 'DELETE FROM %s' % tname
            if where:
                sql += ' WHERE ' + where
            return sql + ret
        src = items[f + 1:w if w is not None else len(items)]
        target, using, conds = self.join_target(src, tname, x)
        if target is None:
            sql = 'DELETE FROM %s USING %s' % (tname, x.seq(src))
            if where:
                sql += ' WHERE ' + where
            return sql + ret
        sql = 'DELETE FROM %s' % target
        if using:
            sql += ' USING ' + using
        conds = conds + ([where] if where else [])
        if conds:
            sql += ' WHERE ' + ' AND '.join('(%s)' % c for c in conds)
        return sql + ret

    # -- DDL
    def coldefs(self, items, ctx):
        x = X(ctx)
        out = []
        self._identity_cols = []
        for part in split_commas(items):
            if not part:
                continue
            out.append(self.coldef(part, x))
        return ', '.join(o for o in out if o)

    def coldef(self, part, x):
        first = part[0]
        if first.t == 'w' and first.u in ('CONSTRAINT', 'PRIMARY', 'UNIQUE', 'FOREIGN', 'CHECK', 'INDEX'):
            return self.constraint(part, x)
        cname = x.ctx.name(first.v, alias=True)
        if len(part) > 1 and is_w(part[1], 'AS'):
            # computed column: not kept
            raise TsqlError('computed columns are not supported')
        ty, used = type_of(part[1:])
        k = 1 + used
        out = [cname, ty]
        is_bit = ty == 'boolean'
        while k < len(part):
            t = part[k]
            if t.t == 'w':
                u = t.u
                if u == 'IDENTITY':
                    seed, step = '1', '1'
                    if k + 1 < len(part) and part[k + 1].t == 'g':
                        a = [emit_plain(z) for z in split_commas(part[k + 1].items)]
                        if len(a) == 2:
                            seed, step = a
                        k += 1
                    out.append('GENERATED BY DEFAULT AS IDENTITY (START WITH %s INCREMENT BY %s)' % (seed, step))
                    self._identity_cols.append(cname)
                elif u == 'NOT' and is_w(part[k + 1] if k + 1 < len(part) else None, 'NULL'):
                    out.append('NOT NULL')
                    k += 1
                elif u == 'NULL':
                    out.append('NULL')
                elif u == 'DEFAULT':
                    e = k + 2
                    while e < len(part) and not (part[e].t == 'w' and part[e].u in COLUMN_OPTION):
                        e += 1
                    d = x.seq(part[k + 1:e])
                    k = e - 1
                    if is_bit:
                        d = bit_default(d)
                    out.append('DEFAULT ' + d)
                elif u == 'CONSTRAINT':
                    # CONSTRAINT name DEFAULT ... / PRIMARY KEY
                    k += 1
                    if k + 1 < len(part) and is_w(part[k + 1], 'DEFAULT'):
                        pass
                    else:
                        out.append('CONSTRAINT ' + x.ctx.name(part[k].v))
                elif u == 'PRIMARY':
                    out.append('PRIMARY KEY')
                    k += 1
                elif u == 'UNIQUE':
                    out.append('UNIQUE')
                elif u in ('CLUSTERED', 'NONCLUSTERED', 'ROWGUIDCOL', 'SPARSE', 'FILESTREAM'):
                    pass
                elif u == 'COLLATE':
                    k += 1
                elif u == 'REFERENCES':
                    rt, j = x.chain(part, k + 1)
                    r = 'REFERENCES ' + rt
                    if j < len(part) and part[j].t == 'g':
                        r += ' (' + x.seq(part[j].items) + ')'
                        j += 1
                    out.append(r)
                    k = j
                    continue
                elif u in ('FOREIGN', 'KEY'):
                    # [col] int FOREIGN KEY REFERENCES t(c): PostgreSQL's column constraint is REFERENCES alone
                    pass
                elif u == 'ON' and k + 1 < len(part) and is_w(part[k + 1], 'DELETE', 'UPDATE'):
                    j = k + 2
                    acts = []
                    while j < len(part) and part[j].t == 'w' and part[j].u in ('CASCADE', 'NO', 'ACTION', 'SET',
                                                                               'NULL', 'DEFAULT'):
                        acts.append(part[j].u)
                        j += 1
                    out.append('ON %s %s' % (part[k + 1].u, ' '.join(acts)))
                    k = j
                    continue
                elif u == 'CHECK':
                    out.append('CHECK (' + x.seq(part[k + 1].items) + ')')
                    k += 1
                elif u == 'WITH':
                    k += 1
                elif u == 'NOT' and is_w(part[k + 1] if k + 1 < len(part) else None, 'FOR'):
                    k += 2
                else:
                    raise TsqlError('column option %s' % u)
            elif t.t == 'g':
                pass
            k += 1
        return ' '.join(out)

    def constraint(self, part, x):
        out = []
        k = 0
        while k < len(part):
            t = part[k]
            if t.t == 'w' and t.u == 'CONSTRAINT':
                out.append('CONSTRAINT ' + x.ctx.name(part[k + 1].v))
                k += 2
                continue
            if t.t == 'w' and t.u in ('CLUSTERED', 'NONCLUSTERED'):
                k += 1
                continue
            if t.t == 'w' and t.u == 'WITH' and k + 1 < len(part) and part[k + 1].t == 'g':
                k += 2
                continue
            if t.t == 'w' and t.u == 'ON' and k + 1 < len(part) and not is_w(part[k + 1], 'DELETE', 'UPDATE'):
                k += 2
                continue
            if t.t == 'w' and t.u in ('PRIMARY', 'UNIQUE') or (t.t == 'w' and t.u == 'KEY'):
                out.append(t.u)
                k += 1
                continue
            if t.t == 'g' and k > 0 and is_w(part[k - 1], 'KEY', 'UNIQUE', 'CLUSTERED', 'NONCLUSTERED'):
                cols = []
                for c in split_commas(t.items):
                    c = [z for z in c if not is_w(z, 'ASC', 'DESC')]
                    cols.append(x.seq(c))
                out.append('(' + ', '.join(cols) + ')')
                k += 1
                continue
            if t.t == 'w' and t.u == 'DEFAULT':
                raise TsqlError('DEFAULT constraint')
            out.append(x.seq([t]) if t.t != 'w' or t.u in TSQL_RESERVED else x.seq([t]))
            if t.t == 'w' and t.u == 'REFERENCES':
                rt, j = x.chain(part, k + 1)
                out.append(rt)
                k = j
                continue
            k += 1
        return ' '.join(out)

    def create(self, items, x, ctx):
        words = []
        k = 1
        while k < len(items) and items[k].t == 'w' and items[k].u in ('UNIQUE', 'CLUSTERED', 'NONCLUSTERED', 'OR',
                                                                         'ALTER'):
            words.append(items[k].u)
            k += 1
        what = items[k].u if k < len(items) and items[k].t == 'w' else ''
        if what == 'TABLE':
            tname, j = x.chain(items, k + 1)
            temp = tname.startswith('"#')
            g = items[j]
            cols = self.coldefs(g.items, ctx)
            idcols = self._identity_cols
            sql = 'CREATE %sTABLE %s (%s)' % ('TEMP ' if temp else '', tname, cols)
            out = []
            if temp:
                out.append(Stmt('DROP TABLE IF EXISTS ' + tname, 'ddl'))
            out.append(Stmt(sql, 'ddl', None, ctx.names))
            for c in idcols:
                out.append(Stmt("DO $$BEGIN PERFORM tsql_identity_trigger(%s, %s); END$$" % (
                    strlit(tname.strip('"')), strlit(c.strip('"'))), 'other'))
            return out
        if what == 'INDEX':
            iname = items[k + 1].v
            if not is_w(items[k + 2], 'ON'):
                raise TsqlError('CREATE INDEX: ON expected')
            tname, j = x.chain(items, k + 3)
            cols = x.seq(items[j].items)
            j += 1
            extra = []
            while j < len(items):
                t = items[j]
                if is_w(t, 'INCLUDE'):
                    extra.append('INCLUDE (' + x.seq(items[j + 1].items) + ')')
                    j += 2
                elif is_w(t, 'WHERE'):
                    e = j + 1
                    while e < len(items) and not is_w(items[e], 'WITH', 'ON'):
                        e += 1
                    extra.append('WHERE ' + x.seq(items[j + 1:e]))
                    j = e
                elif is_w(t, 'WITH', 'ON'):
                    j += 2
                else:
                    j += 1
            name = index_name(tname, iname)
            return 'CREATE %sINDEX %s ON %s (%s)%s' % ('UNIQUE ' if 'UNIQUE' in words else '', name, tname, cols,
                                                      (' ' + ' '.join(extra)) if extra else '')
        if what == 'VIEW':
            vname, j = x.chain(items, k + 1)
            if j < len(items) and is_w(items[j], 'WITH'):
                j += 2
            if not is_w(items[j], 'AS'):
                raise TsqlError('CREATE VIEW: AS expected')
            body = items[j + 1:]
            q = x.query(body) if is_w(body[0], 'SELECT') else self.with_(body, x)
            return 'CREATE %sVIEW %s AS %s' % ('OR REPLACE ' if 'ALTER' in words else '', vname, q)
        if what == 'SCHEMA':
            return 'CREATE SCHEMA IF NOT EXISTS ' + x.seq(items[k + 1:k + 2])
        raise TsqlError('CREATE %s is not supported' % what)

    def alter(self, items, x, ctx):
        if not is_w(items[1], 'TABLE'):
            if is_w(items[1], 'DATABASE'):
                return None
            raise TsqlError('ALTER %s is not supported' % items[1].v)
        tname, k = x.chain(items, 2)
        acts = []
        if is_w(items[k], 'WITH') and is_w(items[k + 1], 'CHECK', 'NOCHECK'):
            k += 2
        if is_w(items[k], 'CHECK', 'NOCHECK') and is_w(items[k + 1], 'CONSTRAINT'):
            return None
        u = items[k].u
        rest = items[k + 1:]
        stmts = []
        if u == 'ADD':
            for part in split_commas(rest):
                if not part:
                    continue
                if is_w(part[0], 'CONSTRAINT') and len(part) > 2 and is_w(part[2], 'DEFAULT'):
                    # ADD CONSTRAINT DF DEFAULT (v) FOR col
                    fk = next(i for i, t in enumerate(part) if is_w(t, 'FOR'))
                    col = x.ctx.name(part[fk + 1].v)
                    d = x.seq(part[3:fk])
                    acts.append('ALTER COLUMN %s SET DEFAULT %s' % (col, d))
                    continue
                if is_w(part[0], 'DEFAULT'):
                    fk = next(i for i, t in enumerate(part) if is_w(t, 'FOR'))
                    col = x.ctx.name(part[fk + 1].v)
                    acts.append('ALTER COLUMN %s SET DEFAULT %s' % (col, x.seq(part[1:fk])))
                    continue
                if part[0].t == 'w' and part[0].u in ('CONSTRAINT', 'PRIMARY', 'UNIQUE', 'FOREIGN', 'CHECK'):
                    acts.append('ADD ' + self.constraint(part, x))
                else:
                    self._identity_cols = []
                    acts.append('ADD COLUMN IF NOT EXISTS ' + self.coldef(part, x))
        elif u == 'ALTER' and is_w(rest[0], 'COLUMN'):
            col = x.ctx.name(rest[1].v, alias=True)
            ty, used = type_of(rest[2:])
            acts.append('ALTER COLUMN %s TYPE %s USING CAST(%s AS %s)' % (col, ty, col, ty))
            tail = [t.u for t in rest[2 + used:] if t.t == 'w']
            if tail[:2] == ['NOT', 'NULL']:
                acts.append('ALTER COLUMN %s SET NOT NULL' % col)
            elif tail[:1] == ['NULL']:
                acts.append('ALTER COLUMN %s DROP NOT NULL' % col)
        elif u == 'DROP':
            for part in split_commas(rest):
                if is_w(part[0], 'COLUMN', 'CONSTRAINT'):
                    w = part[0].u
                    part = part[1:]
                elif acts:
                    w = acts[-1].split()[1]
                else:
                    w = 'CONSTRAINT'
                # a DEFAULT constraint has no name here: dropping one by name must not fail
                ie = 'IF EXISTS ' if w == 'CONSTRAINT' else ''
                if is_w(part[0], 'IF') and is_w(part[1], 'EXISTS'):
                    part = part[2:]
                    ie = 'IF EXISTS '
                acts.append('DROP %s %s%s' % (w, ie, x.ctx.name(part[0].v)))
        else:
            raise TsqlError('ALTER TABLE %s is not supported' % u)
        return Stmt('ALTER TABLE %s %s' % (tname, ', '.join(acts)), 'ddl', None, ctx.names)

    def drop(self, items, x):
        what = items[1].u
        k = 2
        ie = ''
        if is_w(items[k], 'IF') and is_w(items[k + 1], 'EXISTS'):
            ie = 'IF EXISTS '
            k += 2
        if what == 'INDEX':
            iname = items[k]
            if k + 1 < len(items) and is_w(items[k + 1], 'ON'):
                tname, _ = x.chain(items, k + 2)
                return 'DROP INDEX %s%s' % (ie, index_name(tname, iname.v))
            # DROP INDEX t.ix
            tname, j = x.chain(items, k)
            t, _, i = tname.rpartition('.')
            return 'DROP INDEX %s%s' % (ie, index_name(t, i.strip('"')))
        names = []
        for part in split_commas(items[k:]):
            n, _ = x.chain(part, 0)
            names.append(n)
        return 'DROP %s %s%s' % (what, ie, ', '.join(names))

    def exec_(self, items, x, ctx):
        if len(items) >= 2 and items[1].t == 'g':
            return self.dynamic(items[1].items, x)
        proc, k = x.chain(items, 1)
        p = proc.strip('"').split('.')[-1]
        args = split_commas(items[k:]) if k < len(items) else []
        if p == 'sp_rename':
            vals = [a[0].v for a in args if a and a[0].t == 's']
            if len(vals) >= 2:
                old, new = vals[0], vals[1]
                kind = vals[2].upper() if len(vals) > 2 else 'OBJECT'
                if kind == 'COLUMN':
                    t, _, c = old.rpartition('.')
                    tq = X(ctx).chain(tokenize_nest(t), 0)[0]
                    cq = X(ctx).chain(tokenize_nest(c), 0)[0]
                    return Stmt('ALTER TABLE %s RENAME COLUMN %s TO %s' % (tq, cq, ctx.name(new, alias=True)), 'ddl',
                                None, ctx.names)
                tq = X(ctx).chain(tokenize_nest(old), 0)[0]
                return Stmt('ALTER TABLE %s RENAME TO %s' % (tq, ctx.name(new, alias=True)), 'ddl', None,
                            ctx.names)
        if p == 'sp_executesql' and args and len(args[0]) == 1 and args[0][0].t == 's':
            return self.run(args[0][0].v)
        if p == 'sp_executesql' and len(args) == 1:
            return self.dynamic(args[0], x)
        raise TsqlError('EXEC %s is not supported' % p)

    def concat_parts(self, items, depth=0):
        """A string expression 'a' + @v + N'b' as its parts: str for literal text, item lists otherwise."""
        if len(items) == 1 and items[0].t == 'v' and depth < 5:
            known = self.batch.var_exprs.get(items[0].v[1:].lower())
            if known is not None:
                return self.concat_parts(known, depth + 1)
        if len(items) == 1 and items[0].t == 'g':
            return self.concat_parts(items[0].items, depth)
        parts, cur = [], []
        for it in items + [Tok('p', '+')]:
            if is_p(it, '+'):
                if len(cur) == 1 and cur[0].t == 's':
                    parts.append(cur[0].v)
                elif len(cur) == 1 and cur[0].t == 'v' and depth < 5 and \
                        cur[0].v[1:].lower() in self.batch.var_exprs and \
                        any(isinstance(q, str) for q in self.concat_parts(cur, depth + 1)):
                    # a variable holding SQL text built in this batch
                    parts.extend(self.concat_parts(cur, depth + 1))
                elif cur:
                    parts.append(cur)
                cur = []
            else:
                cur.append(it)
        return parts

    def dynamic(self, items, x):
        """EXEC (N'CREATE TABLE [T' + @month + N'] (...)'): the text is translated now with a marker for each
        value not known before it runs; the statement builds the PostgreSQL text from the values and runs it."""
        parts = self.concat_parts(items)
        text, values = [], []
        for p in parts:
            if isinstance(p, str):
                text.append(p)
            else:
                text.append('tsqlvar%dx' % len(values))
                values.append('CAST((%s) AS text)' % x.seq(p))
        inner = Translator().run(''.join(text))
        out = []
        for st in inner:
            if not isinstance(st, Stmt):
                raise TsqlError('EXEC of a batch with IF / DECLARE is not supported')
            generated = st.sql.startswith('DO $$')
            segs, quoted, last = [], False, 0
            for m in re.finditer(r"'|tsqlvar(\d+)x", st.sql):
                if m.group() == "'":
                    quoted = not quoted
                    continue
                segs.append("'" + st.sql[last:m.start()].replace("'", "''") + "'")
                v = values[int(m.group(1))]
                segs.append(v if quoted and not generated else 'lower(%s)' % v)
                last = m.end()
            segs.append("'" + st.sql[last:].replace("'", "''") + "'")
            names = {k: v for k, v in st.names.items() if 'tsqlvar' not in k}
            out.append(Stmt('SELECT __tds.exec(concat(%s))' % ', '.join(segs),
                            'ddl' if st.kind == 'ddl' else 'other', ['__exec'], names))
        return out

    def run(self, text):
        items = nest(tokenize(text.lstrip('\ufeff')))
        nodes, _ = self.block(items, 0)
        if has_loop(nodes):
            return [Stmt(self.do_block(nodes), 'other')]
        return nodes

    # -- a batch with WHILE / BREAK / RETURN runs as one PL/pgSQL block
    def do_block(self, nodes):
        names = set()
        body = self.plpgsql(nodes, names, 1)
        decl = ''.join('  tsqlv_%s %s;\n' % (n, self.batch.var_types.get(n, 'text')) for n in sorted(names))
        text = 'DO $tsql$\nDECLARE\n  tsql_rc integer := 0;\n%sBEGIN\n%sEND $tsql$' % (decl, body)
        declared = names

        def var(m):
            n = m.group(1)
            if n == '__rowcount':
                return 'tsql_rc'
            if n == '__identity':
                return '__tds.identity()'
            if n == '__trancount':
                return '0'
            return 'tsqlv_' + n if n in declared else m.group()
        return re.sub(r'(?<!%)%\((\w+)\)s', var, text)

    def plpgsql(self, nodes, names, depth):
        pad = '  ' * depth
        out = []
        for n in nodes:
            if isinstance(n, Declare):
                names.add(n.name)
                out.append('%stsqlv_%s := %s;\n' % (pad, n.name, n.default_sql or 'NULL'))
            elif isinstance(n, If):
                out.append('%sIF %s THEN\n%s' % (pad, n.cond_sql, self.plpgsql(n.then, names, depth + 1)))
                if n.else_:
                    out.append('%sELSE\n%s' % (pad, self.plpgsql(n.else_, names, depth + 1)))
                out.append('%sEND IF;\n' % pad)
            elif isinstance(n, While):
                out.append('%sWHILE %s LOOP\n%s%sEND LOOP;\n' % (pad, n.cond_sql,
                                                               self.plpgsql(n.body, names, depth + 1), pad))
            elif isinstance(n, Jump):
                out.append('%s%s;\n' % (pad, {'BREAK': 'EXIT', 'CONTINUE': 'CONTINUE', 'RETURN': 'RETURN'}[n.word]))
            elif isinstance(n, Tx):
                continue
            else:
                sql = n.sql
                if sql.startswith('SET ') or sql.startswith('USE '):
                    continue
                m = re.match(r'DO \$\$BEGIN (.*) END\$\$$', sql, re.S)
                if m:
                    out.append('%s%s\n' % (pad, m.group(1)))
                    continue
                if n.into_vars and all(v in names for v in n.into_vars) and sql.startswith('SELECT '):
                    sql = 'SELECT INTO %s %s' % (', '.join('tsqlv_' + v for v in n.into_vars), sql[7:])
                elif sql.startswith('SELECT ') and ' INTO ' not in sql:
                    sql = 'PERFORM ' + sql[7:]
                out.append('%s%s;\n%sGET DIAGNOSTICS tsql_rc = ROW_COUNT;\n' % (pad, sql, pad))
        return ''.join(out)


@dataclass
class While:
    """WHILE cond body (only inside a batch run as one PL/pgSQL block)."""
    cond_sql: str
    body: list


@dataclass
class Jump:
    word: str                      # BREAK | CONTINUE | RETURN


def has_loop(nodes):
    for n in nodes:
        if isinstance(n, (While, Jump)):
            return True
        if isinstance(n, If) and (has_loop(n.then) or has_loop(n.else_)):
            return True
    return False


def refers(items, name):
    """Does a name (lower case) occur among items, at any depth?"""
    for t in items:
        if t.t == 'g':
            if refers(t.items, name):
                return True
        elif t.t in ('w', 'q') and t.v.lower() == name:
            return True
    return False


def tokenize_nest(text):
    return nest(tokenize(text))


COLUMN_OPTION = {'NOT', 'NULL', 'CONSTRAINT', 'PRIMARY', 'UNIQUE', 'REFERENCES', 'CHECK', 'IDENTITY', 'COLLATE',
                 'FOREIGN', 'WITH', 'ROWGUIDCOL', 'SPARSE', 'CLUSTERED', 'NONCLUSTERED'}


def bit_default(d):
    s = d.strip()
    while s.startswith('(') and s.endswith(')'):
        s = s[1:-1].strip()
    if s in ('1', "'1'", "'true'", "'TRUE'"):
        return 'true'
    if s in ('0', "'0'", "'false'", "'FALSE'"):
        return 'false'
    return d


def index_name(tname, iname):
    t = tname.strip('"').split('.')[-1]
    return qname(('%s_%s' % (t, iname.lower()))[:63])


# ------------------------------------------------------------------------------------------------------------ entry
_cache = {}
_cache_lock = threading.Lock()


def translate(batch: str) -> list:
    """The batch as a list of Stmt / Declare / If / Tx nodes."""
    hit = _cache.get(batch)
    if hit is not None:
        return list(hit)
    nodes = Translator().run(batch)
    with _cache_lock:
        if len(_cache) > 20000:
            _cache.clear()
        _cache[batch] = tuple(nodes)
    return list(nodes)
