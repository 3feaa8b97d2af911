/* Stand-in for the maker's native script engine library scriptEngine.SyntaxCheck.dll, which the plug-in's
   ScriptEngine.SyntaxCheck (002 .../IPEmotionAdapter/SyntaxCheck.cs) calls: the same exports, signatures and returned
   structures. It parses the logger's script language as the plug-in's editor shows it (the snippets and keywords in
   002's Script.cs files: C-like statements and expressions, "ON EVENT <name> <kind> (...) {...}", SIGNAL, DIGITAL_OUT,
   TRIGGER {TERM = ...; GROUPS (...);}, TRIGGER_GROUP, MESSAGE, CHECKALIVE, ABKMAILBOX, GATEWAY, user functions), reports
   syntax errors and the quoted names ('name', namespace::'name') that neither the script nor the imported lists define,
   one "<line>: <message>" per line, and lists what the script exports and which imported signals and triggers it uses.
   Strings and arrays handed out are malloc'ed: the C# side frees them with Marshal.FreeCoTaskMem (free under Mono). */
#include <ctype.h>
#include <setjmp.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { char **items; int count; } list_t;
typedef struct { char *FullName; double SampleRate; char *Unit; char *SpecialRole; } export_signal_t;
typedef struct { char *Name; char *Type; char *Mode; } export_trigger_t;
typedef struct { char *Name; char *Type; char *FileType; } export_method_t;
typedef struct { const char *start; int length; int line; char kind; } token_t; /* kind: i(dent) n(umber) s(tring) q(uoted name) o(perator) e(nd) */

typedef struct {
    list_t aliases, signals, stations, daq_station, daq_list, triggers, methods, datafiles, datasets, partitions, roles, tags;
    list_t defined, references, reference_members, used_signals, used_triggers;
    int *reference_lines;
    export_signal_t *signals_out; int signal_count;
    export_trigger_t *triggers_out; list_t *trigger_groups; int trigger_count;
    export_method_t *methods_out; int method_count;
    char *errors;
    const char *pos; int line; token_t token;
    jmp_buf on_error;
} engine_t;

static char *copy(const char *text, int length) { char *s = malloc(length + 1); memcpy(s, text, length); s[length] = '\0'; return s; }
static char *duplicate(const char *text) { return copy(text ? text : "", (int)strlen(text ? text : "")); }
static void add(list_t *list, const char *text) { list->items = realloc(list->items, (list->count + 1) * sizeof(char *)); list->items[list->count++] = duplicate(text); }
static int contains(const list_t *list, const char *text) { for (int i = 0; i < list->count; i++) if (strcmp(list->items[i], text) == 0) return i + 1; return 0; }
static void add_once(list_t *list, const char *text) { if (!contains(list, text)) add(list, text); }
static void clear(list_t *list) { for (int i = 0; i < list->count; i++) free(list->items[i]); free(list->items); list->items = NULL; list->count = 0; }
static void set(list_t *list, char **items, int count) { clear(list); for (int i = 0; i < count; i++) add(list, items[i]); }

static void report(engine_t *e, int line, const char *format, ...)
{
    char message[512];
    va_list args;
    va_start(args, format);
    int length = snprintf(message, sizeof message, "%d: ", line);
    vsnprintf(message + length, sizeof message - length, format, args);
    va_end(args);
    size_t old = e->errors ? strlen(e->errors) : 0;
    e->errors = realloc(e->errors, old + strlen(message) + 2);
    sprintf(e->errors + old, "%s\n", message);
}

/* ---- scanner ---- */
static const char *operators[] = { "<<=", ">>=", "::", "==", "!=", "<=", ">=", "&&", "||", "<<", ">>", "++", "--", "+=", "-=", "*=", "/=",
    "%=", "&=", "|=", "^=", "(", ")", "{", "}", "[", "]", ",", ";", ".", ":", "?", "=", "<", ">", "+", "-", "*", "/", "%", "&", "|", "^", "~", "!", NULL };

static void next(engine_t *e)
{
    for (;;) {
        while (isspace((unsigned char)*e->pos)) if (*e->pos++ == '\n') e->line++;
        if (e->pos[0] == '/' && e->pos[1] == '/') { while (*e->pos && *e->pos != '\n') e->pos++; continue; }
        if (e->pos[0] == '/' && e->pos[1] == '*') {
            int line = e->line;
            for (e->pos += 2; *e->pos && !(e->pos[0] == '*' && e->pos[1] == '/'); e->pos++) if (*e->pos == '\n') e->line++;
            if (!*e->pos) { report(e, line, "unterminated comment"); longjmp(e->on_error, 1); }
            e->pos += 2;
            continue;
        }
        break;
    }
    token_t *t = &e->token;
    t->start = e->pos; t->line = e->line;
    const char *p = e->pos;
    if (!*p) { t->kind = 'e'; t->length = 0; return; }
    if (isalpha((unsigned char)*p) || *p == '_') { while (isalnum((unsigned char)*p) || *p == '_') p++; t->kind = 'i'; }
    else if (isdigit((unsigned char)*p)) {
        if (p[0] == '0' && (p[1] == 'x' || p[1] == 'X')) for (p += 2; isxdigit((unsigned char)*p); p++) ;
        else {
            while (isdigit((unsigned char)*p) || *p == '.') p++;
            if ((*p == 'e' || *p == 'E') && (isdigit((unsigned char)p[1]) || ((p[1] == '+' || p[1] == '-') && isdigit((unsigned char)p[2])))) for (p += 2; isdigit((unsigned char)*p); p++) ;
        }
        t->kind = 'n';
    }
    else if (*p == '"' || *p == '\'') {
        char quote = *p++;
        while (*p && *p != quote && *p != '\n') p += (*p == '\\' && p[1]) ? 2 : 1;
        if (*p != quote) { report(e, e->line, quote == '"' ? "unterminated string" : "unterminated name"); longjmp(e->on_error, 1); }
        p++;
        t->kind = quote == '"' ? 's' : 'q';
    }
    else {
        int i;
        for (i = 0; operators[i] && strncmp(p, operators[i], strlen(operators[i])) != 0; i++) ;
        if (!operators[i]) { report(e, e->line, "unexpected character '%c'", *p); longjmp(e->on_error, 1); }
        p += strlen(operators[i]);
        t->kind = 'o';
    }
    t->length = (int)(p - e->pos);
    e->pos = p;
}

static int is(engine_t *e, const char *text) { return e->token.kind != 'e' && e->token.kind != 's' && e->token.kind != 'q' && (int)strlen(text) == e->token.length && strncmp(e->token.start, text, e->token.length) == 0; }
static int accept(engine_t *e, const char *text) { if (!is(e, text)) return 0; next(e); return 1; }

static void fail(engine_t *e, const char *expected)
{
    if (e->token.kind == 'e') report(e, e->token.line, "%s expected at the end of the script", expected);
    else report(e, e->token.line, "%s expected, found '%.*s'", expected, e->token.length, e->token.start);
    longjmp(e->on_error, 1);
}

static void expect(engine_t *e, const char *text) { char what[16]; snprintf(what, sizeof what, "'%s'", text); if (!accept(e, text)) fail(e, what); }

/* ---- names ---- */
static const char *keywords[] = { "if", "else", "while", "do", "for", "return", "ON", "EVENT", "SIGNAL", "DIGITAL_OUT", "TRIGGER", "TRIGGER_GROUP",
    "MESSAGE", "CHECKALIVE", "ABKMAILBOX", "GATEWAY", NULL };
static const char *types[] = { "int", "long", "float", "double", "string", "bool", "void", NULL };
static const char *persistences[] = { "P_EVER", "P_CONFIG", "P_DATASET", "P_TRANSFER", NULL };
static const char *event_kinds[] = { "CYCLE", "FREE", "SET", "RESET", "RECEIVE", "TIMEOUT", "TIMER", "TRIGGER", "UPDATE", "SYSTEM", "HID_KEY", NULL };

static int is_one_of(engine_t *e, const char **words) { for (int i = 0; words[i]; i++) if (is(e, words[i])) return 1; return 0; }

/* A name as written: an identifier or a quoted name, with namespaces before "::". */
static char *name(engine_t *e, int *quoted)
{
    char text[1024] = "";
    *quoted = 0;
    do {
        if (e->token.kind != 'i' && e->token.kind != 'q') fail(e, "name");
        if (e->token.kind == 'i' && is_one_of(e, keywords)) fail(e, "name");
        *quoted |= e->token.kind == 'q';
        snprintf(text + strlen(text), sizeof text - strlen(text), "%s%.*s", *text ? "::" : "", e->token.length, e->token.start);
        next(e);
    } while (accept(e, "::"));
    return duplicate(text);
}

static char *define(engine_t *e)
{
    int quoted;
    char *text = name(e, &quoted);
    add_once(&e->defined, text);
    return text;
}

/* ---- expressions ---- */
static void expression(engine_t *e);
static void assignment(engine_t *e);

static int arguments(engine_t *e)
{
    int count = 0;
    expect(e, "(");
    if (!is(e, ")")) do { assignment(e); count++; } while (accept(e, ","));
    expect(e, ")");
    return count;
}

static void primary(engine_t *e)
{
    if (e->token.kind == 'n' || e->token.kind == 's') { next(e); return; }
    if (accept(e, "(")) { expression(e); expect(e, ")"); return; }
    if (e->token.kind != 'i' && e->token.kind != 'q') fail(e, "expression");
    int line = e->token.line, quoted;
    char *path = name(e, &quoted);
    if (quoted) {
        add(&e->references, path);
        e->reference_lines = realloc(e->reference_lines, e->references.count * sizeof(int));
        e->reference_lines[e->references.count - 1] = line;
        add(&e->reference_members, "");
    }
    free(path);
    for (;;) {
        if (is(e, "(")) arguments(e);
        else if (accept(e, ".")) {
            if (e->token.kind != 'i' && e->token.kind != 'q') fail(e, "member name");
            if (quoted && e->token.kind == 'q') {
                free(e->reference_members.items[e->reference_members.count - 1]);
                e->reference_members.items[e->reference_members.count - 1] = copy(e->token.start, e->token.length);
            }
            next(e);
        }
        else if (accept(e, "[")) { expression(e); expect(e, "]"); }
        else if (!accept(e, "++") && !accept(e, "--")) return;
    }
}

static void unary(engine_t *e)
{
    if (accept(e, "!") || accept(e, "~") || accept(e, "-") || accept(e, "+") || accept(e, "++") || accept(e, "--")) unary(e);
    else primary(e);
}

/* Binary operators from the lowest precedence up; XOR is the logical exclusive or. */
static const char *levels[][5] = { { "||" }, { "XOR" }, { "&&" }, { "|" }, { "^" }, { "&" }, { "==", "!=" }, { "<", ">", "<=", ">=" },
    { "<<", ">>" }, { "+", "-" }, { "*", "/", "%" } };

static void binary(engine_t *e, int level)
{
    if (level == (int)(sizeof levels / sizeof levels[0])) { unary(e); return; }
    binary(e, level + 1);
    for (;;) {
        int found = 0;
        for (int i = 0; i < 5 && levels[level][i]; i++) if (accept(e, levels[level][i])) { found = 1; break; }
        if (!found) return;
        binary(e, level + 1);
    }
}

static void conditional(engine_t *e)
{
    binary(e, 0);
    if (accept(e, "?")) { expression(e); expect(e, ":"); conditional(e); }
}

static void assignment(engine_t *e)
{
    conditional(e);
    static const char *assign[] = { "=", "+=", "-=", "*=", "/=", "%=", "&=", "|=", "^=", "<<=", ">>=", NULL };
    if (is_one_of(e, assign)) { next(e); assignment(e); }
}

static void expression(engine_t *e) { assignment(e); }

/* ---- statements ---- */
static void statement(engine_t *e);

static void block(engine_t *e)
{
    expect(e, "{");
    while (!accept(e, "}")) { if (e->token.kind == 'e') fail(e, "'}'"); statement(e); }
}

static void export_signal(engine_t *e, char *full_name, double sample_rate, const char *unit)
{
    e->signals_out = realloc(e->signals_out, (e->signal_count + 1) * sizeof(export_signal_t));
    export_signal_t s = { full_name, sample_rate, duplicate(unit), duplicate("") };
    e->signals_out[e->signal_count++] = s;
}

static list_t *export_trigger(engine_t *e, char *trigger_name, const char *type, const char *mode)
{
    e->triggers_out = realloc(e->triggers_out, (e->trigger_count + 1) * sizeof(export_trigger_t));
    e->trigger_groups = realloc(e->trigger_groups, (e->trigger_count + 1) * sizeof(list_t));
    export_trigger_t t = { trigger_name, duplicate(type), duplicate(mode) };
    e->triggers_out[e->trigger_count] = t;
    memset(&e->trigger_groups[e->trigger_count], 0, sizeof(list_t));
    return &e->trigger_groups[e->trigger_count++];
}

/* SIGNAL <name> ([<unit>,] <sample rate>, <expression>); DIGITAL_OUT <name> (<channel>, <sample rate>, <expression>); */
static void signal_definition(engine_t *e, int digital)
{
    int line = e->token.line;
    char *signal_name = define(e), unit[256] = "";
    double sample_rate = 0;
    int count = 0;
    expect(e, "(");
    do {
        if (count == 0 && !digital && e->token.kind == 's') snprintf(unit, sizeof unit, "%.*s", e->token.length - 2, e->token.start + 1);
        if (count == (digital || *unit ? 1 : 0) && e->token.kind == 'n') sample_rate = strtod(e->token.start, NULL);
        assignment(e);
        count++;
    } while (accept(e, ","));
    expect(e, ")");
    expect(e, ";");
    if (count != (digital || *unit ? 3 : 2)) { report(e, line, digital ? "DIGITAL_OUT needs (channel, sample rate, expression)" : "SIGNAL needs ([unit,] sample rate, expression)"); longjmp(e->on_error, 1); }
    export_signal(e, signal_name, sample_rate, unit);
}

/* TRIGGER <name> (<active state>) { TERM = (...); LEVEL = ...; CONTINUITY = ...; TIMEOUT = ...; PRETIME = ...; POSTTIME = ...; GROUPS (...); } */
static void trigger_definition(engine_t *e)
{
    static const char *settings[] = { "TERM", "LEVEL", "CONTINUITY", "TIMEOUT", "PRETIME", "POSTTIME", NULL };
    char *trigger_name = define(e), mode[64] = "";
    expect(e, "(");
    snprintf(mode, sizeof mode, "%.*s", e->token.length, e->token.start);
    expression(e);
    expect(e, ")");
    list_t groups = { 0 };
    int level = 0;
    expect(e, "{");
    while (!accept(e, "}")) {
        if (accept(e, "GROUPS")) {
            int quoted;
            expect(e, "(");
            do { char *group = name(e, &quoted); add(&groups, group); free(group); } while (accept(e, ","));
            expect(e, ")");
        }
        else {
            if (!is_one_of(e, settings)) fail(e, "TERM, LEVEL, CONTINUITY, TIMEOUT, PRETIME, POSTTIME or GROUPS");
            level |= is(e, "LEVEL");
            next(e);
            expect(e, "=");
            expression(e);
        }
        expect(e, ";");
    }
    *export_trigger(e, trigger_name, level ? "leveltrigger" : "simple", mode) = groups;
}

static void declaration(engine_t *e)
{
    if (is_one_of(e, persistences)) next(e);
    if (!is_one_of(e, types)) fail(e, "type");
    token_t type = e->token;
    next(e);
    char *first = define(e);
    if (is(e, "(")) { /* user function: <type> <name> (<type> <parameter>, ...) { ... } */
        e->methods_out = realloc(e->methods_out, (e->method_count + 1) * sizeof(export_method_t));
        export_method_t m = { first, copy(type.start, type.length), duplicate("") };
        e->methods_out[e->method_count++] = m;
        next(e);
        if (!is(e, ")")) do { if (!is_one_of(e, types)) fail(e, "parameter type"); next(e); free(define(e)); } while (accept(e, ","));
        expect(e, ")");
        block(e);
        return;
    }
    free(first);
    for (;;) {
        if (accept(e, "=")) assignment(e);
        if (!accept(e, ",")) break;
        free(define(e));
    }
    expect(e, ";");
}

static void statement(engine_t *e)
{
    if (is(e, "{")) block(e);
    else if (accept(e, ";")) ;
    else if (accept(e, "if")) { expect(e, "("); expression(e); expect(e, ")"); statement(e); if (accept(e, "else")) statement(e); }
    else if (accept(e, "while")) { expect(e, "("); expression(e); expect(e, ")"); statement(e); }
    else if (accept(e, "do")) { statement(e); expect(e, "while"); expect(e, "("); expression(e); expect(e, ")"); expect(e, ";"); }
    else if (accept(e, "for")) {
        expect(e, "(");
        if (!is(e, ";")) expression(e);
        expect(e, ";");
        if (!is(e, ";")) expression(e);
        expect(e, ";");
        if (!is(e, ")")) expression(e);
        expect(e, ")");
        statement(e);
    }
    else if (accept(e, "return")) { if (!is(e, ";")) expression(e); expect(e, ";"); }
    else if (accept(e, "ON")) {
        expect(e, "EVENT");
        free(define(e));
        if (!is_one_of(e, event_kinds)) fail(e, "event type");
        next(e);
        arguments(e);
        if (!accept(e, ";")) block(e);
    }
    else if (accept(e, "SIGNAL")) signal_definition(e, 0);
    else if (accept(e, "DIGITAL_OUT")) signal_definition(e, 1);
    else if (accept(e, "TRIGGER")) trigger_definition(e);
    else if (accept(e, "TRIGGER_GROUP")) {
        expect(e, "(");
        char *group = define(e);
        expect(e, ",");
        if (!is(e, "and") && !is(e, "or")) fail(e, "and or or");
        char mode[4];
        snprintf(mode, sizeof mode, "%.*s", e->token.length, e->token.start);
        next(e);
        expect(e, ")");
        expect(e, ";");
        export_trigger(e, group, "triggergroup", mode);
    }
    else if (accept(e, "MESSAGE")) { free(define(e)); arguments(e); block(e); }
    else if (accept(e, "CHECKALIVE")) { free(define(e)); arguments(e); expect(e, ";"); }
    else if (accept(e, "ABKMAILBOX")) { if (!is_one_of(e, types)) fail(e, "type"); next(e); free(define(e)); expect(e, ";"); }
    else if (accept(e, "GATEWAY")) {
        free(define(e));
        expect(e, "{");
        while (!accept(e, "}")) {
            if (accept(e, "SOURCE")) { arguments(e); block(e); }
            else if (accept(e, "TARGET")) { arguments(e); expect(e, ";"); }
            else fail(e, "SOURCE or TARGET");
        }
    }
    else if (is_one_of(e, types) || is_one_of(e, persistences)) declaration(e);
    else { expression(e); expect(e, ";"); }
}

/* ---- checking the names against the script's own and the imported ones ---- */
static const char *last_part(const char *path) { const char *p = strrchr(path, ':'); return p ? p + 1 : path; }

static void resolve(engine_t *e)
{
    for (int r = 0; r < e->references.count; r++) {
        const char *ref = e->references.items[r], *member = e->reference_members.items[r];
        int found = contains(&e->defined, ref) || contains(&e->aliases, ref) || contains(&e->datasets, ref)
            || contains(&e->datafiles, ref) || contains(&e->methods, ref) || contains(&e->partitions, ref);
        for (int i = 0; i < e->signals.count; i++) {
            if (strcmp(e->signals.items[i], ref) == 0 || (strchr(ref, ':') == NULL && strcmp(last_part(e->signals.items[i]), ref) == 0)) {
                add_once(&e->used_signals, e->signals.items[i]);
                found = 1;
            }
        }
        if (contains(&e->triggers, ref)) { add_once(&e->used_triggers, ref); found = 1; }
        if (contains(&e->stations, ref)) {
            found = 1;
            if (*member) {
                int daq_found = 0;
                for (int i = 0; i < e->daq_list.count; i++) daq_found |= strcmp(e->daq_station.items[i], ref) == 0 && strcmp(e->daq_list.items[i], member) == 0;
                if (!daq_found) report(e, e->reference_lines[r], "unknown DAQ list %s of station %s", member, ref);
            }
        }
        if (!found) report(e, e->reference_lines[r], "unknown name %s", ref);
    }
}

static void reset(engine_t *e)
{
    for (int i = 0; i < e->signal_count; i++) { free(e->signals_out[i].FullName); free(e->signals_out[i].Unit); free(e->signals_out[i].SpecialRole); }
    for (int i = 0; i < e->trigger_count; i++) { free(e->triggers_out[i].Name); free(e->triggers_out[i].Type); free(e->triggers_out[i].Mode); clear(&e->trigger_groups[i]); }
    for (int i = 0; i < e->method_count; i++) { free(e->methods_out[i].Name); free(e->methods_out[i].Type); free(e->methods_out[i].FileType); }
    free(e->signals_out); free(e->triggers_out); free(e->trigger_groups); free(e->methods_out); free(e->errors); free(e->reference_lines);
    e->signals_out = NULL; e->triggers_out = NULL; e->trigger_groups = NULL; e->methods_out = NULL; e->errors = NULL; e->reference_lines = NULL;
    e->signal_count = e->trigger_count = e->method_count = 0;
    clear(&e->defined); clear(&e->references); clear(&e->reference_members); clear(&e->used_signals); clear(&e->used_triggers);
}

static void check(engine_t *e, const char *text, int whole_program)
{
    reset(e);
    e->pos = text ? text : "";
    e->line = 1;
    if (setjmp(e->on_error) == 0) {
        next(e);
        if (whole_program) while (e->token.kind != 'e') statement(e);
        else { expression(e); if (e->token.kind != 'e') fail(e, "end of expression"); }
        resolve(e);
    }
}

/* Copies a list into malloc'ed memory that the caller frees (each string, then the array). */
static void hand_out(const list_t *list, char ***items, int *count)
{
    *items = malloc((list->count ? list->count : 1) * sizeof(char *));
    for (int i = 0; i < list->count; i++) (*items)[i] = duplicate(list->items[i]);
    *count = list->count;
}

/* ---- exports ---- */
void *Create(void) { return calloc(1, sizeof(engine_t)); }

void Destroy(engine_t *e)
{
    reset(e);
    list_t *lists[] = { &e->aliases, &e->signals, &e->stations, &e->daq_station, &e->daq_list, &e->triggers, &e->methods, &e->datafiles,
        &e->datasets, &e->partitions, &e->roles, &e->tags };
    for (size_t i = 0; i < sizeof lists / sizeof lists[0]; i++) clear(lists[i]);
    free(e);
}

uint16_t GetScriptEngineVersionMajor(engine_t *e) { return 1; }
uint16_t GetScriptEngineVersionMinor(engine_t *e) { return 0; }
void UpdateProgram(engine_t *e, const char *programText) { check(e, programText, 1); }
void CheckScriptExpression(engine_t *e, const char *expressionText) { check(e, expressionText, 0); }
char *GetErrorMessages(engine_t *e) { return duplicate(e->errors); }

void SetImportAliasNames(engine_t *e, char **names, char **busTypes, int count) { set(&e->aliases, names, count); }
void SetImportSignalNames(engine_t *e, char **names, int count) { set(&e->signals, names, count); }
void SetImportStations(engine_t *e, char **stations, int count) { set(&e->stations, stations, count); clear(&e->daq_station); clear(&e->daq_list); }
void SetImportStationDaqLists(engine_t *e, const char *station, char **daqLists, int count) { for (int i = 0; i < count; i++) { add(&e->daq_station, station); add(&e->daq_list, daqLists[i]); } }
void SetImportTriggerNames(engine_t *e, char **names, int count) { set(&e->triggers, names, count); }
void SetImportMethodNames(engine_t *e, char **names, char **dataFiles, int count) { set(&e->methods, names, count); }
void SetImportDataFiles(engine_t *e, char **names, const char *writeable, int count) { set(&e->datafiles, names, count); }
void SetImportDatasetNames(engine_t *e, char **names, int count) { set(&e->datasets, names, count); }
void SetImportPartitionNames(engine_t *e, char **names, int count) { set(&e->partitions, names, count); }
void SetImportSpecialRoles(engine_t *e, char **roles, int count) { set(&e->roles, roles, count); }
void SetImportSpecialTags(engine_t *e, char **tags, int count) { set(&e->tags, tags, count); }

void GetUsedImportSignalNames(engine_t *e, char ***names, int *count) { hand_out(&e->used_signals, names, count); }
void GetUsedImportTriggerNames(engine_t *e, char ***names, int *count) { hand_out(&e->used_triggers, names, count); }
void GetExportSignalNames(engine_t *e, export_signal_t **signals, int *count) { *signals = e->signals_out; *count = e->signal_count; }
void GetExportTriggerNames(engine_t *e, export_trigger_t **triggers, int *count) { *triggers = e->triggers_out; *count = e->trigger_count; }
void GetExportMethodNames(engine_t *e, export_method_t **methods, int *count) { *methods = e->methods_out; *count = e->method_count; }

void GetExportTriggerGroups(engine_t *e, const char *name, char ***groups, int *count)
{
    list_t none = { 0 };
    const list_t *found = &none;
    for (int i = 0; i < e->trigger_count; i++) if (strcmp(e->triggers_out[i].Name, name) == 0) found = &e->trigger_groups[i];
    hand_out(found, groups, count);
}
