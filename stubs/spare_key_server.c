/*
 * A stand-in for the native spare-key COM server, for runs and tests off Windows.
 * Built as libole32.so, which Mono loads for "ole32.dll": CoCreateInstance creates the two classes.
 * The server keeps its state in memory, writes it as text lines to the file named by SPAREKEY_STATE
 * after each change, and calls OnPropertyChanged on every advised sink.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t HRESULT;
typedef struct { uint32_t a; uint16_t b, c; uint8_t d[8]; } GUID;
typedef struct { uint16_t cDims, fFeatures; uint32_t cbElements, cLocks; void *pvData; struct { uint32_t cElements; int32_t lLbound; } bounds[1]; } SAFEARRAY;
typedef HRESULT (*Method)();
typedef struct Face { Method *vtbl; struct Server *server; } Face;

#define MAX_ITEMS 32
#define MAX_SINKS 16
#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_INVALIDARG ((HRESULT)0x80070057)
#define CONNECT_E_NOCONNECTION ((HRESULT)0x80040200)
#define CONNECT_E_ADVISELIMIT ((HRESULT)0x80040201)
#define REGDB_E_CLASSNOTREG ((HRESULT)0x80040154)

static const GUID IID_IUnknown = {0x00000000, 0, 0, {0xC0, 0, 0, 0, 0, 0, 0, 0x46}};
static const GUID IID_IDispatch = {0x00020400, 0, 0, {0xC0, 0, 0, 0, 0, 0, 0, 0x46}};
static const GUID IID_IConnectionPointContainer = {0xB196B284, 0xBAB4, 0x101A, {0xB6, 0x9C, 0x00, 0xAA, 0x00, 0x34, 0x1D, 0x07}};
static const GUID IID_IConnectionPoint = {0xB196B286, 0xBAB4, 0x101A, {0xB6, 0x9C, 0x00, 0xAA, 0x00, 0x34, 0x1D, 0x07}};
static const GUID IID_Notify = {0x7F3C9B74, 0xF543, 0x451B, {0x8A, 0x9A, 0x95, 0xD3, 0x6C, 0x95, 0xB4, 0x3A}};
static const GUID IID_ISpareKeyConfigProvider = {0x013EFCC4, 0x8BDF, 0x4BD0, {0xB3, 0x74, 0xD0, 0x78, 0x98, 0x2A, 0x24, 0xCB}};
static const GUID IID_ISpareKeyProvider = {0x56FF6FC5, 0x1A1B, 0x47B2, {0xBF, 0x2C, 0x62, 0x77, 0x4A, 0x5E, 0x53, 0xFE}};
static const GUID CLSID_ConfigProvider = {0xCDDAC927, 0x8094, 0x4B20, {0x9A, 0xA4, 0x39, 0xC8, 0x75, 0xA0, 0xD2, 0x26}};
static const GUID CLSID_Provider = {0xD31DE924, 0x10DB, 0x49E5, {0x98, 0x9C, 0x0D, 0xB5, 0x3E, 0xD3, 0x7A, 0xC9}};

typedef struct Server {
    Face main, container, point;
    const GUID *iid;
    int refs;
    void *sinks[MAX_SINKS]; /* _ISpareKeyProviderNotify of each advised sink; the cookie is index + 1 */
} Server;

/* The server's state, shared by all its objects. */
static int questions[MAX_ITEMS], domains[MAX_ITEMS], custom_checked[MAX_ITEMS];
static uint32_t custom_thread[MAX_ITEMS];
static char *custom_text[MAX_ITEMS];
static int enrolled_count = -1; /* -1: not enrolled; -2: enrolled with an unknown count */
static uint32_t enrolled_thread;

#define CALL(p, slot, ...) ((*(Method **)(p))[slot]((p), ##__VA_ARGS__))

static void write_state(void) {
    const char *path = getenv("SPAREKEY_STATE");
    FILE *f = path ? fopen(path, "w") : NULL;
    if (!f) return;
    for (int i = 0; i < MAX_ITEMS; i++) if (questions[i]) fprintf(f, "question %d\n", i);
    for (int i = 0; i < MAX_ITEMS; i++)
        if (custom_text[i]) fprintf(f, "custom %d %d %u %s\n", i, custom_checked[i], custom_thread[i], custom_text[i]);
    for (int i = 0; i < MAX_ITEMS; i++) if (domains[i]) fprintf(f, "domain %d\n", i);
    if (enrolled_count == -2) fprintf(f, "enrolled %u ?\n", enrolled_thread);
    else if (enrolled_count >= 0) fprintf(f, "enrolled %u %d\n", enrolled_thread, enrolled_count);
    fclose(f);
}

/* Writes the state, then tells every sink of this object which property changed. */
static HRESULT changed(Server *s, const char *name) {
    size_t n = strlen(name);
    uint32_t *bstr = malloc(4 + 2 * n + 2);
    uint16_t *text = (uint16_t *)(bstr + 1);
    bstr[0] = (uint32_t)(2 * n);
    for (size_t i = 0; i <= n; i++) text[i] = (unsigned char)name[i];
    write_state();
    for (int i = 0; i < MAX_SINKS; i++) if (s->sinks[i]) CALL(s->sinks[i], 7, &s->main, text);
    free(bstr);
    return 0;
}

static char *utf8_from_bstr(const uint16_t *text) {
    uint32_t n = text ? ((const uint32_t *)text)[-1] / 2 : 0;
    char *out = malloc(3 * n + 1), *o = out;
    for (uint32_t i = 0; i < n; i++) {
        uint32_t c = text[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) c = 0x10000 + ((c - 0xD800) << 10) + (text[++i] - 0xDC00);
        if (c < 0x80) *o++ = (char)c;
        else if (c < 0x800) { *o++ = (char)(0xC0 | c >> 6); *o++ = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { *o++ = (char)(0xE0 | c >> 12); *o++ = (char)(0x80 | (c >> 6 & 0x3F)); *o++ = (char)(0x80 | (c & 0x3F)); }
        else { *o++ = (char)(0xF0 | c >> 18); *o++ = (char)(0x80 | (c >> 12 & 0x3F)); *o++ = (char)(0x80 | (c >> 6 & 0x3F)); *o++ = (char)(0x80 | (c & 0x3F)); }
    }
    *o = 0;
    return out;
}

static int checked(int flag) { return (int16_t)flag != 0; } /* a VARIANT_BOOL or a 4-byte bool */

static uint32_t AddRef(Face *f) { return (uint32_t)++f->server->refs; }
static uint32_t Release(Face *f) {
    Server *s = f->server;
    if (--s->refs) return (uint32_t)s->refs;
    /* Sinks still advised are not released: Mono may have freed them already when its finalizer frees the server at unload. */
    free(s);
    return 0;
}
static HRESULT QueryInterface(Face *f, const GUID *iid, void **out) {
    Server *s = f->server;
    if (f == &s->point) *out = memcmp(iid, &IID_IUnknown, sizeof(GUID)) && memcmp(iid, &IID_IConnectionPoint, sizeof(GUID)) ? NULL : f;
    else if (!memcmp(iid, &IID_IUnknown, sizeof(GUID)) || !memcmp(iid, &IID_IDispatch, sizeof(GUID)) || !memcmp(iid, s->iid, sizeof(GUID))) *out = &s->main;
    else if (!memcmp(iid, &IID_IConnectionPointContainer, sizeof(GUID))) *out = &s->container;
    else *out = NULL;
    if (!*out) return E_NOINTERFACE;
    AddRef(f);
    return 0;
}
static HRESULT NotImplemented() { return E_NOTIMPL; }

static HRESULT FindConnectionPoint(Face *f, const GUID *iid, void **out) {
    if (memcmp(iid, &IID_Notify, sizeof(GUID))) { *out = NULL; return CONNECT_E_NOCONNECTION; }
    *out = &f->server->point;
    AddRef(f);
    return 0;
}
static HRESULT Advise(Face *f, void *unknown, uint32_t *cookie) {
    Server *s = f->server;
    for (int i = 0; i < MAX_SINKS; i++) {
        if (s->sinks[i]) continue;
        HRESULT hr = CALL(unknown, 0, &IID_Notify, &s->sinks[i]);
        if (hr) return hr;
        *cookie = (uint32_t)i + 1;
        return 0;
    }
    return CONNECT_E_ADVISELIMIT;
}
static HRESULT Unadvise(Face *f, uint32_t cookie) {
    Server *s = f->server;
    if (cookie < 1 || cookie > MAX_SINKS || !s->sinks[cookie - 1]) return CONNECT_E_NOCONNECTION;
    CALL(s->sinks[cookie - 1], 2);
    s->sinks[cookie - 1] = NULL;
    return 0;
}

static HRESULT SaveQuestion(Face *f, int index, int flag) {
    if (index < 0 || index >= MAX_ITEMS) return E_INVALIDARG;
    questions[index] = checked(flag);
    return changed(f->server, "Questions");
}
static HRESULT SaveCustomQuestion(Face *f, int index, int flag, const uint16_t *text, uint32_t thread) {
    if (index < 0 || index >= MAX_ITEMS) return E_INVALIDARG;
    free(custom_text[index]);
    custom_text[index] = utf8_from_bstr(text);
    custom_checked[index] = checked(flag);
    custom_thread[index] = thread;
    return changed(f->server, "Questions");
}
static HRESULT SaveDomain(Face *f, int index, int flag) {
    if (index < 0 || index >= MAX_ITEMS) return E_INVALIDARG;
    domains[index] = checked(flag);
    return changed(f->server, "Domains");
}
static HRESULT RestoreDefaults(Face *f) {
    for (int i = 0; i < MAX_ITEMS; i++) {
        questions[i] = domains[i] = custom_checked[i] = 0;
        free(custom_text[i]);
        custom_text[i] = NULL;
    }
    return changed(f->server, "Defaults");
}
/* A SAFEARRAY has one dimension of pointers. Mono hands a bare array of IDispatch pointers instead,
 * which starts with an 8-aligned pointer and carries no length: its count is unknown (-2). */
static HRESULT Enroll(Face *f, uint32_t thread, SAFEARRAY *answers) {
    if (!answers) enrolled_count = 0;
    else enrolled_count = answers->cDims == 1 && answers->cbElements == sizeof(void *) ? (int)answers->bounds[0].cElements : -2;
    enrolled_thread = thread;
    return changed(f->server, "Enrolled");
}
static HRESULT Delete(Face *f) {
    enrolled_count = -1;
    return changed(f->server, "Enrolled");
}
static HRESULT GetKeyboardLayout(Face *f, uint32_t thread, uint32_t *layout) {
    const char *setting = getenv("SPAREKEY_KEYBOARD_LAYOUT");
    *layout = setting ? (uint32_t)strtoul(setting, NULL, 16) : 0x04090409;
    return 0;
}

static Method config_vtbl[] = {(Method)QueryInterface, (Method)AddRef, (Method)Release, NotImplemented, NotImplemented, NotImplemented, NotImplemented,
                               (Method)SaveQuestion, (Method)SaveCustomQuestion, (Method)SaveDomain, (Method)RestoreDefaults};
static Method provider_vtbl[] = {(Method)QueryInterface, (Method)AddRef, (Method)Release, NotImplemented, NotImplemented, NotImplemented, NotImplemented,
                                 (Method)Enroll, (Method)Delete, (Method)GetKeyboardLayout};
static Method container_vtbl[] = {(Method)QueryInterface, (Method)AddRef, (Method)Release, NotImplemented, (Method)FindConnectionPoint};
static Method point_vtbl[] = {(Method)QueryInterface, (Method)AddRef, (Method)Release, NotImplemented, NotImplemented, (Method)Advise, (Method)Unadvise, NotImplemented};

HRESULT CoCreateInstance(const GUID *clsid, void *outer, uint32_t context, const GUID *iid, void **out) {
    int config = !memcmp(clsid, &CLSID_ConfigProvider, sizeof(GUID));
    if (!config && memcmp(clsid, &CLSID_Provider, sizeof(GUID))) { *out = NULL; return REGDB_E_CLASSNOTREG; }
    Server *s = calloc(1, sizeof(Server));
    s->main = (Face){config ? config_vtbl : provider_vtbl, s};
    s->container = (Face){container_vtbl, s};
    s->point = (Face){point_vtbl, s};
    s->iid = config ? &IID_ISpareKeyConfigProvider : &IID_ISpareKeyProvider;
    HRESULT hr = QueryInterface(&s->main, iid, out);
    if (hr) free(s);
    return hr;
}
