#!/usr/bin/env python3
r"""Stand-in for the external solver program.

This file is a stand-in. It replaces the external command-line solver program
that hosts RBFOpt, CMA-ES, RBFMOpt and pygmo's algorithms, so that the plug-ins
can be built, run and tested here. It rebuilds none of those algorithms: one
small honest search (random samples inside the bounds, then Gaussian steps
around the current best, or around a random member of the non-dominated set
when there are several objectives) serves every algorithm token. Python 3,
standard library only.

Solver protocol (IO_Python <-> solver program):
- The program is started as `<pythonPath> <mopossumPath> <cmd>` when runPython
  is set, else as `<installFolder><mopossumExePath> <cmd>`; line breaks in cmd
  become spaces.
- --param carries the variables as one argument without spaces:
  `kind,lower,upper;kind,lower,upper;...` with kind `int` or `real`, numbers in
  invariant culture.
- Optimization: the program writes one line per candidate on stdout (invariant
  culture numbers separated by spaces; with `--hyper True` the hypervolume of
  the objective vectors evaluated so far comes first) and reads one answer line
  of objective values on stdin. An answer containing nan ends the program.
- Normalized (CMAES): the candidate values are in [0,1]; the caller maps them
  onto the bounds, integers rounded.
- Errors: text on stderr and a non-zero exit code.
- Hyper: objective vectors one per line on stdin; one line back per vector, in
  order: its Pareto rank (first front 0) and its exclusive hypervolume
  contribution.
- RBFOptModel: RBF interpolation through the state file's points (plus the
  --addNodes files), one value per line of --pointFile written to --valueFile.
- "\" in paths is read as a separator.

Details of this stand-in:
- Options: `--key value`, `--key=value` and bare flags (an option directly
  followed by another option, or one of --addNodes, --approximate). Surrounding
  quotes are stripped. Unknown options are ignored. The first bare word that is
  not an option value is the algorithm/method token.
- Algorithm tokens: RBFOpt, CMAES, RBFOptWeightedSum, NSGAII, NSPSO, MOEAD,
  MACO. Seed: --rand_seed or --seed (default 0), so a run is reproducible.
  Budget: --max_evaluations / --max_iterations (the smaller when both are
  given), else 1000 evaluations. CMAES works in the unit cube, starts at
  --initialSolution (`v1;v2;...`, values in [0,1]) when given and uses
  --initialSigma (a fraction of each range) as its first step size.
- Hypervolume: objectives are minimized. The reference point is the
  componentwise maximum of the vectors concerned plus 1 (for `--hyper True`:
  all vectors evaluated so far; for Hyper: all vectors sent). The value is
  exact (recursive slicing down to a 2-d sweep). It is 0 before the first
  evaluation.
- --save_state_file FILE: after each evaluation the file is rewritten (one
  JSON object):
  {"format": "mopossum-stand-in-state", "version": 1, "algorithm": TOKEN,
   "variables": [{"kind": "int"|"real", "lower": L, "upper": U}, ...],
   "points": [[x1, ..., xn], ...],   (real variable units)
   "values": [f1, ...]}              (first objective value of each point)
- RBFOptModel: --stateFile NAME, --path FOLDER, --pointFile, --valueFile,
  optional --approximate (accepted; the model interpolates either way),
  --addNodes with --addPointsFile / --addValuesFile; file names are relative
  to --path. The model is a multiquadric RBF with a constant term, in
  coordinates scaled by the bounds; duplicate points are dropped (the last
  value given for a point wins, so added nodes override the state file). The
  linear system is solved by Gaussian elimination with partial pivoting.
"""

import json
import math
import os
import random
import sys

OPTIMIZATION_TOKENS = ("RBFOpt", "CMAES", "RBFOptWeightedSum", "NSGAII", "NSPSO", "MOEAD", "MACO")
METHOD_TOKENS = OPTIMIZATION_TOKENS + ("Hyper", "RBFOptModel")
BARE_FLAGS = ("addNodes", "approximate")
DEFAULT_BUDGET = 1000


class UsageError(Exception):
    """An error reported on stderr with exit code 2."""


# ---------------------------------------------------------------- arguments

def strip_quotes(text):
    text = text.strip()
    while len(text) >= 2 and text[0] == text[-1] and text[0] in "\"'":
        text = text[1:-1].strip()
    if text.startswith('"') or text.endswith('"'):
        text = text.strip('"')
    return text


def parse_args(argv):
    """Returns (token, options); options maps a key to its last value (True for a bare flag)."""
    options = {}
    token = None
    i = 0
    while i < len(argv):
        word = strip_quotes(argv[i])
        i += 1
        if word.startswith("--") and len(word) > 2:
            body = word[2:]
            if "=" in body:
                key, value = body.split("=", 1)
                options[key] = strip_quotes(value)
                continue
            key = body
            if key in BARE_FLAGS or i >= len(argv):
                options[key] = True
                continue
            following = strip_quotes(argv[i])
            if following.startswith("--") and len(following) > 2:
                options[key] = True
                continue
            if token is None and following in METHOD_TOKENS:
                options[key] = True
                continue
            options[key] = following
            i += 1
        elif word == "":
            continue
        elif token is None:
            token = word
        # further bare words are ignored
    return token, options


def option_text(options, key):
    value = options.get(key)
    if value is None or value is True:
        return None
    return value


def option_bool(options, key):
    value = options.get(key)
    if value is True:
        return True
    if value is None:
        return False
    return str(value).strip().lower() in ("true", "1", "yes", "on")


def option_number(options, key, kind=float):
    text = option_text(options, key)
    if text is None:
        return None
    try:
        return kind(float(text)) if kind is int else kind(text)
    except ValueError:
        raise UsageError("Option --%s expects a number, not '%s'." % (key, text))


def fix_path(path):
    """Reads "\\" as a separator and drops surrounding quotes."""
    path = strip_quotes(path).replace("\\", "/")
    if os.sep != "/":
        path = path.replace("/", os.sep)
    return path


def join_path(folder, name):
    name = fix_path(name)
    if folder is None or os.path.isabs(name):
        return name
    return os.path.join(folder, name)


def format_number(value):
    if isinstance(value, int):
        return str(value)
    if math.isnan(value):
        return "nan"
    if math.isinf(value):
        return "inf" if value > 0 else "-inf"
    if value == int(value) and abs(value) < 1e15:
        return str(int(value))
    return repr(value)


# ---------------------------------------------------------------- variables

class Variable(object):
    def __init__(self, integer, lower, upper):
        self.integer = integer
        self.lower = lower
        self.upper = upper

    @property
    def span(self):
        return self.upper - self.lower

    def clamp(self, value):
        value = min(max(value, self.lower), self.upper)
        if self.integer:
            value = int(round(value))
            value = min(max(value, int(self.lower)), int(self.upper))
        return value

    def random(self, rng):
        if self.integer:
            return rng.randint(int(self.lower), int(self.upper))
        return self.lower + rng.random() * self.span

    def to_unit(self, value):
        return 0.0 if self.span == 0 else (value - self.lower) / self.span

    def from_unit(self, u):
        return self.clamp(self.lower + min(max(u, 0.0), 1.0) * self.span)


def parse_param(text):
    """Parses `kind,lower,upper;...` into a list of Variable."""
    if text is None:
        raise UsageError("Missing --param (the variables as kind,lower,upper;...).")
    variables = []
    for part in text.split(";"):
        part = part.strip()
        if not part:
            continue
        fields = [f.strip() for f in part.split(",")]
        if len(fields) != 3:
            raise UsageError("Bad variable '%s' in --param: expected kind,lower,upper." % part)
        kind = fields[0].lower()
        if kind in ("int", "integer"):
            integer = True
        elif kind in ("real", "float", "double"):
            integer = False
        else:
            raise UsageError("Unknown variable kind '%s' in --param (int or real)." % fields[0])
        try:
            lower, upper = float(fields[1]), float(fields[2])
        except ValueError:
            raise UsageError("Bad bounds in --param variable '%s'." % part)
        if not (math.isfinite(lower) and math.isfinite(upper)) or lower > upper:
            raise UsageError("Bad bounds in --param variable '%s'." % part)
        if integer:
            lower, upper = math.ceil(lower), math.floor(upper)
            if lower > upper:
                raise UsageError("Integer variable '%s' holds no whole number." % part)
            lower, upper = int(lower), int(upper)
        variables.append(Variable(integer, lower, upper))
    if not variables:
        raise UsageError("--param holds no variables.")
    return variables


# ---------------------------------------------------------------- Pareto tools

def dominates(a, b):
    """a dominates b (minimization): no worse everywhere and better somewhere."""
    better = False
    for x, y in zip(a, b):
        if x > y:
            return False
        if x < y:
            better = True
    return better


def pareto_ranks(vectors):
    """Non-dominated sorting; the first front has rank 0."""
    n = len(vectors)
    dominated_by_count = [0] * n
    dominating = [[] for _ in range(n)]
    for i in range(n):
        for j in range(i + 1, n):
            if dominates(vectors[i], vectors[j]):
                dominating[i].append(j)
                dominated_by_count[j] += 1
            elif dominates(vectors[j], vectors[i]):
                dominating[j].append(i)
                dominated_by_count[i] += 1
    ranks = [0] * n
    front = [i for i in range(n) if dominated_by_count[i] == 0]
    rank = 0
    while front:
        following = []
        for i in front:
            ranks[i] = rank
            for j in dominating[i]:
                dominated_by_count[j] -= 1
                if dominated_by_count[j] == 0:
                    following.append(j)
        front = following
        rank += 1
    return ranks


def non_dominated(vectors):
    """The vectors no other one dominates, duplicates kept once."""
    result = []
    for v in sorted(set(tuple(v) for v in vectors)):
        if not any(dominates(w, v) for w in result):
            result = [w for w in result if not dominates(v, w)]
            result.append(v)
    return result


def hypervolume(vectors, reference):
    """Exact volume dominated by the vectors and bounded by the reference point."""
    points = [tuple(v) for v in vectors if all(x < r for x, r in zip(v, reference))]
    if not points:
        return 0.0
    return _hv(non_dominated(points), tuple(reference))


def _hv(points, reference):
    dim = len(reference)
    if not points:
        return 0.0
    if dim == 1:
        return reference[0] - min(p[0] for p in points)
    if dim == 2:
        volume = 0.0
        best_y = reference[1]
        for x, y in sorted(points):
            if y < best_y:
                volume += (reference[0] - x) * (best_y - y)
                best_y = y
        return volume
    # slice along the last coordinate
    points = sorted(points, key=lambda p: p[-1])
    volume = 0.0
    for k, p in enumerate(points):
        top = points[k + 1][-1] if k + 1 < len(points) else reference[-1]
        depth = top - p[-1]
        if depth <= 0:
            continue
        slab = non_dominated([q[:-1] for q in points[:k + 1]])
        volume += _hv(slab, reference[:-1]) * depth
    return volume


def reference_point(vectors):
    return tuple(max(v[d] for v in vectors) + 1.0 for d in range(len(vectors[0])))


def exclusive_contributions(vectors, reference, ranks):
    """HV of all vectors minus HV of all without each one (0 for a dominated vector).
    Only the first front can contribute. Without a member, the vectors of rank 0 and 1
    bound the same volume as all the others (one of rank 2 or more is dominated by one
    of rank 1, which is not that member)."""
    front = [i for i, r in enumerate(ranks) if r == 0]
    bounding = [i for i, r in enumerate(ranks) if r <= 1]
    contributions = [0.0] * len(vectors)
    for i in front:
        p = vectors[i]
        box = 1.0
        for x, r in zip(p, reference):
            box *= max(r - x, 0.0)
        if box == 0.0:
            continue
        limited = [tuple(max(a, b) for a, b in zip(p, vectors[j])) for j in bounding if j != i]
        contributions[i] = max(box - hypervolume(limited, reference), 0.0)
    return contributions


# ---------------------------------------------------------------- search

class Search(object):
    """Random samples inside the bounds, then Gaussian steps around the best point
    (one objective) or around a random non-dominated point (several objectives)."""

    def __init__(self, variables, rng, budget, initial=None, sigma=None):
        self.variables = variables
        self.rng = rng
        self.sigma0 = 0.2 if sigma is None else min(max(sigma, 0.01), 1.0)
        self.sigma = self.sigma0
        self.points = []
        self.values = []
        self.front = []          # indices of the non-dominated points
        self.seen = set()
        self.queue = []
        if initial is not None:
            self.queue.append(initial)
        else:
            count = max(4, 2 * (len(variables) + 1))
            count = min(count, max(1, budget // 4))
            for _ in range(count):
                self.queue.append([v.random(rng) for v in variables])

    def propose(self):
        if self.queue:
            return self.queue.pop(0)
        if not self.points or self.rng.random() < 0.1:
            return [v.random(self.rng) for v in self.variables]
        # with one objective the non-dominated set holds the best point
        center = self.points[self.rng.choice(self.front)]
        candidate = center
        for _ in range(20):
            candidate = [v.clamp(c + self.rng.gauss(0.0, self.sigma * v.span))
                         for v, c in zip(self.variables, center)]
            if tuple(candidate) not in self.seen:
                break
        return candidate

    def tell(self, point, objectives):
        improved = self._improves(objectives)
        index = len(self.points)
        self.points.append(list(point))
        self.values.append(list(objectives))
        self.seen.add(tuple(point))
        if not any(dominates(self.values[j], objectives) or self.values[j] == objectives
                   for j in self.front):
            self.front = [j for j in self.front if not dominates(objectives, self.values[j])]
            self.front.append(index)
        # one-fifth-style step control; a restart of the step size when it gets tiny
        if improved:
            self.sigma = min(self.sigma * 1.25, 0.5)
        else:
            self.sigma *= 0.92
            if self.sigma < 0.005:
                self.sigma = self.sigma0

    def _improves(self, objectives):
        """True when no point so far is as good or better (a new best for one objective)."""
        return not any(dominates(self.values[j], objectives) or self.values[j] == objectives
                       for j in self.front)


class StateFile(object):
    """The state file, rewritten whole after each evaluation."""

    def __init__(self, path, token, variables):
        self.path = path
        self.state = {"format": "mopossum-stand-in-state", "version": 1, "algorithm": token,
                      "variables": [{"kind": "int" if v.integer else "real", "lower": v.lower, "upper": v.upper}
                                    for v in variables],
                      "points": [], "values": []}

    def add(self, point, value):
        self.state["points"].append(list(point))
        self.state["values"].append(value)
        with open(self.path, "w") as handle:
            json.dump(self.state, handle)


def read_state(path):
    """Returns (variables, points, values) from a state file."""
    with open(path) as handle:
        state = json.load(handle)
    if state.get("format") != "mopossum-stand-in-state":
        raise ValueError("not a state file of this program")
    variables = [Variable(v["kind"] == "int", v["lower"], v["upper"]) for v in state["variables"]]
    points = [[float(x) for x in p] for p in state["points"]]
    values = [float(v) for v in state["values"]]
    if len(points) != len(values):
        raise ValueError("%d points but %d values" % (len(points), len(values)))
    return variables, points, values


def run_optimization(token, options):
    variables = parse_param(option_text(options, "param"))
    normalized = token == "CMAES"
    hyper = option_bool(options, "hyper")

    seed_text = option_text(options, "rand_seed") or option_text(options, "seed") or "0"
    try:
        seed = int(float(seed_text))
    except ValueError:
        seed = seed_text
    rng = random.Random(seed)

    limits = [n for n in (option_number(options, "max_evaluations", int),
                          option_number(options, "max_iterations", int)) if n is not None]
    budget = min(limits) if limits else DEFAULT_BUDGET
    if budget < 1:
        return 0

    initial = None
    initial_text = option_text(options, "initialSolution") if normalized else None
    if initial_text:
        try:
            units = [float(t) for t in initial_text.replace(",", ";").split(";") if t.strip()]
        except ValueError:
            raise UsageError("Bad --initialSolution '%s'." % initial_text)
        if len(units) != len(variables):
            raise UsageError("--initialSolution has %d values for %d variables." % (len(units), len(variables)))
        initial = [v.from_unit(u) for v, u in zip(variables, units)]
    sigma = option_number(options, "initialSigma") if normalized else None

    state_text = option_text(options, "save_state_file")
    state = StateFile(fix_path(state_text), token, variables) if state_text else None

    search = Search(variables, rng, budget, initial, sigma)
    upper = None            # componentwise maximum of the objective vectors so far

    for _ in range(budget):
        point = search.propose()
        if normalized:
            fields = [variables[d].to_unit(x) for d, x in enumerate(point)]
        else:
            fields = list(point)
        if hyper:
            volume = 0.0
            if upper is not None:
                # the non-dominated points bound the same volume as all points so far
                volume = hypervolume([search.values[j] for j in search.front], [u + 1.0 for u in upper])
            fields = [volume] + fields
        sys.stdout.write(" ".join(format_number(x) for x in fields) + "\n")
        sys.stdout.flush()

        answer = sys.stdin.readline()
        if not answer:
            return 0
        tokens = answer.replace("\ufeff", "").replace(",", " ").split()
        if not tokens:
            return 0
        try:
            objectives = [float(t) for t in tokens]
        except ValueError:
            raise UsageError("Bad answer line '%s': expected objective values." % answer.strip())
        if any(math.isnan(x) for x in objectives):
            return 0

        if upper is not None and len(objectives) != len(upper):
            raise UsageError("The answers changed from %d to %d objective values." % (len(upper), len(objectives)))
        upper = objectives if upper is None else [max(a, b) for a, b in zip(upper, objectives)]
        search.tell(point, objectives)

        if state is not None:
            try:
                state.add(point, objectives[0])
            except (OSError, ValueError) as error:
                sys.stderr.write("Could not save the state file %s: %s\n" % (state.path, error))
                state = None
    return 0


# ---------------------------------------------------------------- Hyper

def run_hyper(options):
    vectors = []
    for number, line in enumerate(sys.stdin, 1):
        line = line.replace("\ufeff", "").replace(",", " ").strip()
        if not line:
            continue
        try:
            vector = tuple(float(t) for t in line.split())
        except ValueError:
            raise UsageError("Hyper: line %d is not a list of numbers: '%s'." % (number, line))
        if not all(math.isfinite(x) for x in vector):
            raise UsageError("Hyper: line %d holds a value that is not finite." % number)
        if vectors and len(vector) != len(vectors[0]):
            raise UsageError("Hyper: line %d has %d objectives, not %d." % (number, len(vector), len(vectors[0])))
        vectors.append(vector)
    if not vectors:
        return 0
    ranks = pareto_ranks(vectors)
    contributions = exclusive_contributions(vectors, reference_point(vectors), ranks)
    for rank, contribution in zip(ranks, contributions):
        sys.stdout.write("%d %s\n" % (rank, format_number(contribution)))
    sys.stdout.flush()
    return 0


# ---------------------------------------------------------------- RBFOptModel

def read_rows(path, what):
    try:
        with open(path) as handle:
            lines = [l.replace("\ufeff", "").strip() for l in handle]
    except OSError as error:
        raise UsageError("Cannot read the %s %s: %s" % (what, path, error))
    rows = []
    for line in lines:
        if not line:
            continue
        try:
            rows.append([float(t) for t in line.replace(",", " ").split()])
        except ValueError:
            raise UsageError("The %s %s holds a line that is not numbers: '%s'." % (what, path, line))
    return rows


def solve_linear(matrix, rhs):
    """Gaussian elimination with partial pivoting; matrix is a list of rows."""
    n = len(rhs)
    a = [list(row) + [b] for row, b in zip(matrix, rhs)]
    for col in range(n):
        pivot = max(range(col, n), key=lambda r: abs(a[r][col]))
        if abs(a[pivot][col]) < 1e-300:
            raise UsageError("The RBF system is singular.")
        a[col], a[pivot] = a[pivot], a[col]
        pivot_row = a[col]
        inverse = 1.0 / pivot_row[col]
        tail = pivot_row[col:]
        for r in range(col + 1, n):
            row = a[r]
            factor = row[col] * inverse
            if factor != 0.0:
                row[col:] = [x - factor * y for x, y in zip(row[col:], tail)]
    x = [0.0] * n
    for r in range(n - 1, -1, -1):
        row = a[r]
        total = row[n] - sum(row[c] * x[c] for c in range(r + 1, n))
        x[r] = total / row[r]
    return x


class RbfModel(object):
    """Multiquadric RBF with a constant term, in coordinates scaled by the bounds."""

    def __init__(self, variables, points, values):
        self.variables = variables
        nodes = {}
        for p, v in zip(points, values):
            nodes[tuple(self.scale(p))] = v          # the last value for a point wins
        self.nodes = list(nodes.keys())
        node_values = [nodes[k] for k in self.nodes]
        m = len(self.nodes)
        if m == 0:
            raise UsageError("The model has no points.")
        nearest = []
        for i, a in enumerate(self.nodes):
            d = [self.distance(a, b) for j, b in enumerate(self.nodes) if j != i]
            if d:
                nearest.append(min(d))
        mean = sum(nearest) / len(nearest) if nearest else 1.0
        self.shape = min(max(mean, 1e-3), 1.0)
        matrix = [[self.kernel(self.distance(a, b)) for b in self.nodes] + [1.0] for a in self.nodes]
        matrix.append([1.0] * m + [0.0])
        solution = solve_linear(matrix, node_values + [0.0])
        self.weights = solution[:m]
        self.constant = solution[m]

    def scale(self, point):
        return [0.0 if v.span == 0 else (x - v.lower) / v.span for v, x in zip(self.variables, point)]

    @staticmethod
    def distance(a, b):
        return math.sqrt(sum((x - y) ** 2 for x, y in zip(a, b)))

    def kernel(self, r):
        return math.sqrt(r * r + self.shape * self.shape)

    def evaluate(self, point):
        s = self.scale(point)
        c2 = self.shape * self.shape
        sqrt = math.sqrt
        total = self.constant
        for w, node in zip(self.weights, self.nodes):
            d2 = c2
            for a, b in zip(s, node):
                d2 += (a - b) * (a - b)
            total += w * sqrt(d2)
        return total


def run_model(options):
    folder_text = option_text(options, "path")
    folder = fix_path(folder_text) if folder_text else None
    state_name = option_text(options, "stateFile")
    point_name = option_text(options, "pointFile")
    value_name = option_text(options, "valueFile")
    if not state_name or not point_name or not value_name:
        raise UsageError("RBFOptModel needs --stateFile, --pointFile and --valueFile.")
    state_path = join_path(folder, state_name)
    if not os.path.isfile(state_path):
        raise UsageError("State file not found: %s" % state_path)
    try:
        variables, points, values = read_state(state_path)
    except (OSError, ValueError, KeyError, TypeError, AttributeError) as error:
        raise UsageError("Cannot read the state file %s: %s" % (state_path, error))

    if option_bool(options, "addNodes"):
        add_points_name = option_text(options, "addPointsFile")
        add_values_name = option_text(options, "addValuesFile")
        if not add_points_name or not add_values_name:
            raise UsageError("--addNodes needs --addPointsFile and --addValuesFile.")
        add_points = read_rows(join_path(folder, add_points_name), "added points file")
        add_values = [row[0] for row in read_rows(join_path(folder, add_values_name), "added values file") if row]
        if len(add_points) != len(add_values):
            raise UsageError("%d added points but %d added values." % (len(add_points), len(add_values)))
        points += add_points
        values += add_values

    dimension = len(variables)
    for p in points:
        if len(p) != dimension:
            raise UsageError("A model point has %d values for %d variables." % (len(p), dimension))
    queries = read_rows(join_path(folder, point_name), "point file")
    for q in queries:
        if len(q) != dimension:
            raise UsageError("A point in the point file has %d values for %d variables." % (len(q), dimension))

    model = RbfModel(variables, points, values)
    value_path = join_path(folder, value_name)
    try:
        with open(value_path, "w") as handle:
            for q in queries:
                handle.write(format_number(model.evaluate(q)) + "\n")
    except OSError as error:
        raise UsageError("Cannot write the value file %s: %s" % (value_path, error))
    return 0


# ---------------------------------------------------------------- main

def main(argv):
    try:
        sys.stdin.reconfigure(encoding="utf-8-sig", errors="replace")
    except (AttributeError, ValueError):
        pass
    token, options = parse_args(argv)
    try:
        if token in OPTIMIZATION_TOKENS:
            return run_optimization(token, options)
        if token == "Hyper":
            return run_hyper(options)
        if token == "RBFOptModel":
            return run_model(options)
        if token is None:
            raise UsageError("No algorithm or method given (one of %s)." % ", ".join(METHOD_TOKENS))
        raise UsageError("Unknown algorithm or method '%s' (one of %s)." % (token, ", ".join(METHOD_TOKENS)))
    except UsageError as error:
        sys.stderr.write("mopossum stand-in: %s\n" % error)
        return 2
    except BrokenPipeError:
        return 0


if __name__ == "__main__":
    sys.exit(main(sys.argv[1:]))
