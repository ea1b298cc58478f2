#!/usr/bin/env python3
# Part of the stand-in for the client's web APIs (the product's own backend, ClientApi.*): writes its route table.
# Reads 002_ERPWeb's calls to the client's web APIs (IIntegrationManager.Get/Post/Put/Delete in the areas' services)
# and writes the route table of the web API stand-in: method, route, family, answer shape, types, id property, caller.
#   python3 stubs/WebApi/make_routes.py > stubs/WebApi/routes.tsv
import os, re, sys, collections

ROOT = os.path.join(os.path.dirname(os.path.abspath(__file__)), '..', '..')
SRC = os.path.join(ROOT, '002_ERPWeb', 'src')


def strip_comments(text):
    out, i, n = [], 0, len(text)
    while i < n:
        c = text[i]
        if text.startswith('//', i):
            j = text.find('\n', i)
            i = n if j < 0 else j
        elif text.startswith('/*', i):
            j = text.find('*/', i + 2)
            out.append(' ' * ((n if j < 0 else j + 2) - i))
            i = n if j < 0 else j + 2
        elif c == '"' or (c in '$@' and i + 1 < n and text[i + 1] == '"'):
            j = i + (2 if c in '$@' else 1)
            verbatim = c == '@'
            while j < n:
                if text[j] == '\\' and not verbatim:
                    j += 2
                    continue
                if text[j] == '"':
                    if verbatim and j + 1 < n and text[j + 1] == '"':
                        j += 2
                        continue
                    break
                j += 1
            out.append(text[i:j + 1])
            i = j + 1
        elif c == "'":
            j = text.find("'", i + 2 if text[i + 1] != '\\' else i + 3)
            out.append(text[i:j + 1])
            i = j + 1
        else:
            out.append(c)
            i += 1
    return ''.join(out)


def split_top(s, sep=','):
    parts, depth, cur, i = [], 0, [], 0
    while i < len(s):
        c = s[i]
        if c == '"':
            j = i + 1
            while j < len(s) and s[j] != '"':
                j += 2 if s[j] == '\\' else 1
            cur.append(s[i:j + 1])
            i = j + 1
            continue
        if c in '([{':
            depth += 1
        elif c in ')]}':
            depth -= 1
        elif c == '<' and i > 0 and (s[i - 1].isalnum() or s[i - 1] == '_') and re.match(r'<\s*[\w.]+(\s*[<>,?\[\]]|\s*$)', s[i:]):
            depth += 1
        elif c == '>' and depth > 0 and cur and re.search(r'[\w>?\]\s]$', ''.join(cur)):
            depth -= 1
        if c == sep and depth == 0:
            parts.append(''.join(cur).strip())
            cur = []
        else:
            cur.append(c)
        i += 1
    if ''.join(cur).strip():
        parts.append(''.join(cur).strip())
    return parts


def balanced(text, i, open_c, close_c):
    """text[i] == open_c; returns the index after the matching close_c."""
    depth, j = 0, i
    while j < len(text):
        c = text[j]
        if c == '"':
            k = j + 1
            while k < len(text) and text[k] != '"':
                k += 2 if text[k] == '\\' else 1
            j = k + 1
            continue
        if c == open_c:
            depth += 1
        elif c == close_c:
            depth -= 1
            if depth == 0:
                return j + 1
        j += 1
    raise ValueError('unbalanced')


# ---- the endpoint classes: (namespace, class) -> {member: expression}
classes = {}
for dirpath, _, files in os.walk(SRC):
    for f in files:
        if not f.endswith('.cs'):
            continue
        text = strip_comments(open(os.path.join(dirpath, f), encoding='utf-8-sig').read())
        ns = re.search(r'namespace\s+([\w.]+)', text)
        for m in re.finditer(r'class\s+(\w*EndPoints)\b', text):
            start = text.index('{', m.end())
            body = text[start:balanced(text, start, '{', '}')]
            members = {}
            for d in re.finditer(r'(?:public|internal|private)\s+(?:static\s+)?(?:const\s+)?string\s+(\w+)\s*(=>|\{\s*get\s*=>|\{\s*get\s*\{\s*return|=)\s*(.*?);', body, re.S):
                members[d.group(1)] = d.group(3).strip()
            classes[(ns.group(1) if ns else '', m.group(1))] = members


def eval_endpoint(expr, cls, aliases, ns, depth=0):
    """A route string; parts that are not constants become {placeholders}."""
    out = ''
    for term in split_top(expr, '+'):
        term = term.strip()
        if term.startswith('$"'):
            inner = term[2:-1]
            out += re.sub(r'\{([^}]+)\}', lambda m: eval_endpoint(m.group(1), cls, aliases, ns, depth + 1), inner)
        elif term.startswith('"'):
            out += term[1:-1]
        elif term.startswith('@"'):
            out += term[2:-1]
        else:
            m = re.fullmatch(r'(?:([\w.]+)\.)?(\w+)', term)
            target = None
            if m:
                owner, name = m.group(1), m.group(2)
                target = find_class(owner, cls, aliases, ns)
            if target is not None and name in target and depth < 10:
                out += eval_endpoint(target[name], target, aliases, ns, depth + 1)
            else:
                out += '{' + term.split('.')[-1] + '}'
    return out


def find_class(owner, cls, aliases, ns):
    if owner is None:
        return cls
    if owner in aliases:
        owner = aliases[owner]
    parts = owner.split('.')
    name, qual = parts[-1], '.'.join(parts[:-1])
    if qual:
        return classes.get((qual, name))
    n = ns
    while n:
        if (n, name) in classes:
            return classes[(n, name)]
        n = n.rpartition('.')[0]
    return None


def shape_of(t):
    t = t.replace(' ', '')
    t = re.sub(r'^(global::)?([\w.]+\.)?', '', t)
    if t.startswith('PagingResult<'):
        return 'page'
    if re.match(r'(I?List|IEnumerable|ICollection|IReadOnlyList|Collection|HashSet)<', t) or t.endswith('[]'):
        return 'list'
    if t in ('bool', 'Boolean', 'bool?'):
        return 'bool'
    if t.rstrip('?') in ('int', 'long', 'short', 'byte', 'sbyte', 'ushort', 'uint', 'ulong', 'decimal', 'double', 'float', 'Int32', 'Int64', 'Decimal', 'Byte'):
        return 'number'
    if t in ('string', 'String'):
        return 'string'
    if t.rstrip('?') in ('DateTime',):
        return 'date'
    if t in ('object', 'dynamic', 'JObject'):
        return 'item'
    if re.match(r'(Dictionary|IDictionary)<', t):
        return 'map'
    return 'item'


def short(t):
    t = t.replace(' ', '')
    return re.sub(r'(global::)?\b(?:[A-Za-z_]\w*\.)+(?=[A-Za-z_]\w*)', '', t)


BOOL = re.compile(r'^(true|false|\w+\s*:.*)$')
rows = collections.OrderedDict()
traced = []
problems = []
calls = 0
for dirpath, _, files in sorted(os.walk(SRC)):
    for f in sorted(files):
        if not f.endswith('.cs'):
            continue
        path = os.path.join(dirpath, f)
        raw = open(path, encoding='utf-8-sig').read()
        if 'ntegrationManager' not in raw:
            continue
        text = strip_comments(raw)
        ns = (re.search(r'namespace\s+([\w.]+)', text) or [None, ''])[1]
        aliases = dict(re.findall(r'using\s+(\w+)\s*=\s*([\w.]+)\s*;', text))
        for m in re.finditer(r'ntegrationManager\s*\.\s*(Get|Post|Put|Delete)\s*<', text):
            calls += 1
            method = m.group(1).upper()
            line = text.count('\n', 0, m.start()) + 1
            where = os.path.relpath(path, SRC) + ':' + str(line)
            g_end = balanced(text, m.end() - 1, '<', '>')
            generics = split_top(text[m.end():g_end - 1])
            p = text.index('(', g_end)
            args, named = [], {}
            for a in split_top(text[p + 1:balanced(text, p, '(', ')') - 1]):
                n = re.match(r'(\w+)\s*:(?!:)\s*(.*)$', a, re.S)
                if n and not a.startswith('"'):
                    named[n.group(1)] = n.group(2).strip()
                else:
                    args.append(a)
            names = {'GET': ['client', 'endpoint', 'key'], 'DELETE': ['client', 'endpoint', 'key'], 'PUT': ['client', 'endpoint', 'body', 'key'],
                     'POST': ['client', 'endpoint', 'key'] if len(generics) == 1 else ['client', 'endpoint', 'body', 'key']}[method]
            if method == 'GET' and len(args) > 2 and BOOL.match(args[2]) or method == 'POST' and len(args) > 3 and BOOL.match(args[3]):
                args = args[:names.index('key')]
            if method == 'PUT' and len(args) > 3 and BOOL.match(args[3]):
                args = args[:3]
            for i, a in enumerate(args[:len(names)]):
                named.setdefault(names[i], a)
            before = text[:m.start()]
            # the API: ClientApi.X in the first argument, or in the variable it names
            client = named['client']
            api = re.search(r'ClientApi\.(\w+)', client)
            if not api and re.fullmatch(r'\w+', client):
                decl = list(re.finditer(r'\b' + client + r'\s*(=>|=)\s*([^;]*);', before)) or list(re.finditer(r'\b' + client + r'\s*(=>|=)\s*([^;]*);', text))
                if decl:
                    api = re.search(r'ClientApi\.(\w+)', decl[-1].group(2))
            if not api:
                problems.append(where + ' no API: ' + client)
                continue
            api = api.group(1)
            ep = named['endpoint']
            if re.fullmatch(r'\w+', ep) and not ep.startswith('"'):
                decl = list(re.finditer(r'\b' + ep + r'\s*=\s*([^;]*);', before))
                if decl:
                    ep = decl[-1].group(1)
            route = eval_endpoint(ep, find_class('ApiEndPoints', None, aliases, ns), aliases, ns).strip('/')
            if '{' in route:
                problems.append(where + ' endpoint with placeholders: ' + ep + ' -> ' + route)
            # the body and the key, by overload
            body, key = named.get('body'), named.get('key')
            if key in ('null',):
                key = None
            query = None
            if key is not None:
                src = key
                if re.fullmatch(r'\w+', key):
                    decl = list(re.finditer(r'\b' + key + r'\s*=\s*(new\s+Dictionary[^;]*);', before))
                    typed = re.search(r'Dictionary<[^;]*?>\s+' + key + r'\b', before)
                    if decl:
                        src = decl[-1].group(1)
                    elif typed:
                        src = 'new Dictionary' + before[typed.end():][:2000]
                if 'Dictionary' in src:
                    end = re.search(r'return\s|_integrationManager', src)
                    names = re.findall(r'\{\s*"(\w+)"\s*,|\[\s*"(\w+)"\s*\]\s*=|\.Add\(\s*"(\w+)"', src[:end.start()] if end and 'new Dictionary' in src[:20] and end.start() > 0 else src)
                    query = [a or b or c for a, b, c in names]
                elif key.startswith('new {') or key.startswith('new{'):
                    query = re.findall(r'(\w+)\s*=', key)
            sig = list(re.finditer(r'(?:public|private|internal|protected)\s[^;{}=()]*?\s(\w+)\s*(?:<[^()]*>)?\s*\(([^()]*)\)\s*(?:=>|\{)', before))
            method_name, params = (sig[-1].group(1), [re.sub(r'\s*=.*$', '', x).split()[-1] for x in split_top(sig[-1].group(2))]) if sig else (None, [])
            tresult = generics[-1]
            tbody = generics[0] if method in ('POST', 'PUT') and len(generics) == 2 else ''
            shape = shape_of(tresult)
            idprop = ''
            if key is not None and query is None:
                mm = re.search(r'\.(\w+)\s*$', key.replace('.Value', '').replace('.ToString()', '').replace('?', '').replace('.GetValueOrDefault()', ''))
                idprop = mm.group(1) if mm else ''
            pattern = '/' + api + '/' + route + ('/{' + (idprop or 'key') + '}' if key is not None and query is None else '')
            family = '/'.join(pattern.strip('/').split('/')[:2])
            qs = ('?' + '&'.join(dict.fromkeys(query))) if query else ''
            k = (method, re.sub(r'\{\w+\}', '{}', pattern.lower()))
            row = rows.get(k)
            if row is None:
                rows[k] = row = {'method': method, 'route': pattern, 'query': set(), 'family': family, 'shapes': collections.OrderedDict(), 'types': set(), 'bodies': set(), 'ids': set(), 'where': where}
            if qs:
                row['query'].update(query)
            row['shapes'][shape] = 1
            row['types'].add(short(tresult))
            if tbody:
                row['bodies'].add(short(tbody))
            names_id = method in ('PUT', 'DELETE') or shape == 'item'
            if idprop and names_id:
                row['ids'].add(idprop)
            elif names_id and key is not None and query is None and method_name and key in params:
                traced.append((row, method_name, params.index(key)))

# the id property a key stands for, from the callers of the service method: .Edit(model, model.UnitNumber) -> UnitNumber
callers = {}
for dirpath, _, files in os.walk(SRC):
    for f in files:
        if f.endswith('.cs'):
            text = strip_comments(open(os.path.join(dirpath, f), encoding='utf-8-sig').read())
            for m in re.finditer(r'\.(\w+)\s*\(', text):
                callers.setdefault(m.group(1), []).append((text, m.end() - 1))
for row, name, index in traced:
    for text, at in callers.get(name, []):
        try:
            args = split_top(text[at + 1:balanced(text, at, '(', ')') - 1])
        except ValueError:
            continue
        if len(args) > index:
            mm = re.fullmatch(r'[\w.]*\.(\w+)', re.sub(r'(\.Value|\.GetValueOrDefault\(\)|\?)', '', args[index]).strip())
            if mm and mm.group(1) not in ('Id', 'ID', 'Key'):
                row['ids'].add(mm.group(1))

# the models' properties (all partial parts of a class name together)
props = collections.defaultdict(collections.OrderedDict)
bases = {}
for part in os.listdir(ROOT):
    src = os.path.join(ROOT, part, 'src')
    if not re.match(r'0\d\d_', part) or not os.path.isdir(src):
        continue
    for dirpath, _, files in os.walk(src):
        for f in files:
            if not f.endswith('.cs'):
                continue
            text = strip_comments(open(os.path.join(dirpath, f), encoding='utf-8-sig').read())
            for m in re.finditer(r'\bclass\s+(\w+)([^{]*)\{', text):
                base = re.match(r'\s*(?:<[^>]*>)?\s*:\s*([\w.]+)', m.group(2))
                if base:
                    bases.setdefault(m.group(1), set()).add(base.group(1).split('.')[-1])
                try:
                    body = text[m.end() - 1:balanced(text, m.end() - 1, '{', '}')]
                except ValueError:
                    continue
                body = re.sub(r'\bclass\s+\w+[^{]*\{', '{', body[1:])
                for pm in re.finditer(r'public\s+(?:virtual\s+)?([\w.<>?,\[\] ]+?)\s+(\w+)\s*\{\s*get', body):
                    props[m.group(1)][pm.group(2)] = pm.group(1)


for _ in range(5):
    for cls, bs in bases.items():
        for b in bs:
            for name, typ in list(props.get(b, {}).items()):
                props[cls].setdefault(name, typ)


def element(t):
    m = re.match(r'^(?:I?List|IEnumerable|ICollection|PagingResult|List)<(.+)>$', t)
    return m.group(1) if m else t


def words(name):
    return ''.join(w[:-1] if w.endswith('s') and len(w) > 3 else w for w in re.findall(r'[A-Z]+(?![a-z])|[A-Z]?[a-z0-9]+', name)).lower()


families = collections.OrderedDict()
for row in rows.values():
    families.setdefault(row['family'], []).append(row)
by_type = collections.defaultdict(set)
for fam, frows in families.items():
    for row in frows:
        for b in row['bodies']:
            by_type[element(b)].update(i for i in row['ids'] if i in props.get(element(b), {}))
for fam, frows in families.items():
    controller = words(fam.split('/')[1]) if '/' in fam else ''
    bodies = [element(b) for r in frows for b in r['bodies']]
    ids = [i for r in frows for i in sorted(r['ids'])]
    for b in bodies:
        ids += sorted(by_type.get(b, ()))
        for name, typ in props.get(b, {}).items():
            if re.search(r'(Id|ID|Code)$', name) and re.match(r'^(int|long|short|byte|decimal|double|Int32|Int64)\??$', typ) \
                    and len(re.sub(r'(Id|ID|Code)$', '', name)) > 2 and controller.endswith(words(re.sub(r'(Id|ID|Code)$', '', name))):
                ids.append(name)
    known = set(p for b in bodies for p in props.get(b, {}))
    explicit = set(i for r in frows for i in r['ids'])
    ids = [i for i in dict.fromkeys(ids) if not known or i in known or i in explicit]
    for row in frows:
        row['famids'] = ids
        # an item read whose answer holds the family's item in one of its properties (a screen's "prepare" answer)
        answer = element(next(iter(sorted(row['types']))))
        row['holder'] = next((name for name, typ in props.get(answer, {}).items()
                              if answer not in bodies and next(iter(row['shapes'])) == 'item' and typ in bodies), '')

CHECK = re.compile(r'^(?!Mark|Update|Save|Add|Set|Send|Resend|Cancel)(?:(Check|Is|Has|Validate|Can[A-Z]|Exist)|.*Is[A-Z]|.*Exist)')
SEARCH = re.compile(r'Search|Filter|Criteria|Param|^QuickSearch|^object$|^Dictionary')


def kind(row):
    method, shape = row['method'], next(iter(row['shapes']))
    action = [s for s in row['route'].split('/')[3:] if not s.startswith('{')]
    action = action[-1] if action else ''
    body = next(iter(sorted(row['bodies'])), '')
    if method == 'DELETE':
        return 'remove'
    if method == 'GET':
        if shape == 'bool':
            return 'check' if CHECK.search(action) or (action.startswith('Get') and action != 'GetTrue') else 'action'
        return 'read'
    if CHECK.search(action):
        return 'check'
    if re.match(r'(Get|Search)', action) or re.search(r'Serch|Srch', body):
        return 'read'
    if shape in ('page', 'list') and (not body or SEARCH.search(body) or shape == 'page'):
        return 'read'
    if not body or body == 'object':
        return 'action'
    if SEARCH.search(element(body)) and shape not in ('bool',):
        return 'read'
    return 'write'


print('# Route table of the stand-in for the client\'s web APIs (stubs/WebApi), written by make_routes.py from the calls of 002_ERPWeb (IIntegrationManager).')
print('# method\troute\tfamily\tkind\tshape\tanswer type\tbody type\tid properties of the family\tanswer property holding the item\tquery\tfirst caller')
for row in rows.values():
    print('\t'.join([row['method'], row['route'], row['family'], kind(row), '|'.join(row['shapes']), '|'.join(sorted(row['types'])),
                     '|'.join(sorted(row['bodies'])), '|'.join(row['famids']), row['holder'], '&'.join(sorted(row['query'])), row['where']]))
print('calls %d, routes %d, problems %d' % (calls, len(rows), len(problems)), file=sys.stderr)
for p in problems:
    print(p, file=sys.stderr)
