/*
 * Stand-in for the Windows API (user32, dwmapi, gdi32, shlwapi) on Linux/X11, for Mono.
 * It replaces the Win32 functions that Quicker.ScreenSelectLib's NativeMethods and
 * Quicker.Public's StrCmpLogicalW call, answered from the X display: a window handle (HWND)
 * is an X window id, the desktop is the root window, a window's process comes from its
 * _NET_WM_PID property, the pointer from XQueryPointer. A window DC is the X window; a
 * destination DC is what Mono's Graphics.GetHdc hands out (a libgdiplus Graphics), which BitBlt
 * draws into through the GDI+ flat API. Mono's dllmap (Quicker.ScreenSelectLib.dll.config,
 * Quicker.Public.dll.config) maps user32/dwmapi/gdi32/shlwapi to this library.
 */
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef int BOOL;
typedef uintptr_t HWND;
typedef int (*WNDENUMPROC)(HWND, intptr_t);
typedef struct { int left, top, right, bottom; } RECT;
typedef struct { int x, y; } POINT;

static Display *dpy;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int x_error;
static XErrorHandler prev_handler;

/* X errors of this connection are noted; those of other connections (Mono's) go to their handler */
static int on_error(Display *d, XErrorEvent *e)
{
    if (d != dpy) return prev_handler ? prev_handler(d, e) : 0;
    x_error = 1;
    return 0;
}

static Display *display(void)
{
    if (!dpy) {
        dpy = XOpenDisplay(NULL);
        if (dpy) prev_handler = XSetErrorHandler(on_error);
    }
    return dpy;
}

#define ENTER(fail) pthread_mutex_lock(&lock); if (!display()) { pthread_mutex_unlock(&lock); return fail; } x_error = 0
#define LEAVE(v) do { pthread_mutex_unlock(&lock); return v; } while (0)

static Window root(void) { return DefaultRootWindow(dpy); }

/* children of w, bottom-most first (X stacking order); caller frees */
static Window *children(Window w, unsigned *n)
{
    Window r, p, *c = NULL;
    *n = 0;
    if (!XQueryTree(dpy, w, &r, &p, &c, n)) { *n = 0; return NULL; }
    return c;
}

static Window parent_of(Window w)
{
    Window r, p = 0, *c = NULL;
    unsigned n;
    if (!XQueryTree(dpy, w, &r, &p, &c, &n)) return 0;
    if (c) XFree(c);
    return p;
}

/* outer (with_border) or inner rectangle of w in root coordinates */
static BOOL window_rect(Window w, RECT *rc, int with_border)
{
    XWindowAttributes a;
    Window child;
    int x, y;
    if (!XGetWindowAttributes(dpy, w, &a) || x_error) return 0;
    if (!XTranslateCoordinates(dpy, w, root(), 0, 0, &x, &y, &child)) return 0;
    int b = with_border ? a.border_width : 0;
    rc->left = x - b; rc->top = y - b;
    rc->right = x + a.width + b; rc->bottom = y + a.height + b;
    return 1;
}

HWND GetDesktopWindow(void) { ENTER(0); LEAVE(root()); }

BOOL GetCursorPos(POINT *pt)
{
    Window r, c;
    int rx, ry, wx, wy;
    unsigned m;
    ENTER(0);
    BOOL ok = XQueryPointer(dpy, root(), &r, &c, &rx, &ry, &wx, &wy, &m);
    if (ok) { pt->x = rx; pt->y = ry; }
    LEAVE(ok);
}

BOOL GetWindowRect(HWND hwnd, RECT *rc) { ENTER(0); LEAVE(window_rect(hwnd, rc, 1)); }

BOOL IsWindowVisible(HWND hwnd)
{
    XWindowAttributes a;
    ENTER(0);
    LEAVE(XGetWindowAttributes(dpy, hwnd, &a) && !x_error && a.map_state == IsViewable);
}

/* GA_PARENT = 1, GA_ROOT = 2, GA_ROOTOWNER = 3 (X windows have no owner, so as GA_ROOT) */
HWND GetAncestor(HWND hwnd, unsigned flags)
{
    ENTER(0);
    if (hwnd == root()) LEAVE(0);
    Window p = parent_of(hwnd);
    if (flags == 1) LEAVE(p);
    while (p && p != root()) { hwnd = p; p = parent_of(hwnd); }
    LEAVE(hwnd);
}

/* top-level windows, top-most first as on Windows */
BOOL EnumWindows(WNDENUMPROC proc, intptr_t lparam)
{
    unsigned n;
    ENTER(0);
    Window *c = children(root(), &n);
    pthread_mutex_unlock(&lock);
    BOOL go = 1;
    for (unsigned i = n; go && i > 0; i--) go = proc(c[i - 1], lparam);
    if (c) XFree(c);
    return 1;
}

static BOOL enum_children(Window w, WNDENUMPROC proc, intptr_t lparam)
{
    unsigned n;
    pthread_mutex_lock(&lock);
    Window *c = children(w, &n);
    pthread_mutex_unlock(&lock);
    BOOL go = 1;
    for (unsigned i = n; go && i > 0; i--) go = proc(c[i - 1], lparam) && enum_children(c[i - 1], proc, lparam);
    if (c) XFree(c);
    return go;
}

/* every descendant, depth first */
BOOL EnumChildWindows(HWND hwnd, WNDENUMPROC proc, intptr_t lparam)
{
    ENTER(0);
    pthread_mutex_unlock(&lock);
    enum_children(hwnd ? hwnd : root(), proc, lparam);
    return 1;
}

/* the process id from _NET_WM_PID on the window or its top-level window; 0 when not set */
unsigned GetWindowThreadProcessId(HWND hwnd, unsigned *pid)
{
    Atom prop, type;
    int fmt;
    unsigned long n, after;
    unsigned char *data;
    unsigned found = 0;
    ENTER(0);
    prop = XInternAtom(dpy, "_NET_WM_PID", False);
    for (Window w = hwnd; w && w != root() && !found; w = parent_of(w)) {
        data = NULL;
        if (XGetWindowProperty(dpy, w, prop, 0, 1, False, XA_CARDINAL, &type, &fmt, &n, &after, &data) == Success
            && data && n == 1 && fmt == 32)
            found = (unsigned)*(unsigned long *)data;
        if (data) XFree(data);
    }
    if (pid) *pid = found;
    LEAVE(found);
}

/* DWMWA_EXTENDED_FRAME_BOUNDS (9): the window without its X border */
int DwmGetWindowAttribute(HWND hwnd, unsigned attr, void *value, unsigned size)
{
    ENTER((int)0x80004005);
    if (attr != 9 || size < sizeof(RECT)) LEAVE((int)0x80070057);
    LEAVE(window_rect(hwnd, (RECT *)value, 0) ? 0 : (int)0x80004005);
}

/* a window DC: the X window it was taken from */
typedef struct { uint32_t magic; Window win; } WinDC;
#define DC_MAGIC 0x57444358u

void *GetWindowDC(HWND hwnd)
{
    WinDC *dc = malloc(sizeof(WinDC));
    dc->magic = DC_MAGIC;
    dc->win = hwnd;
    return dc;
}

int ReleaseDC(HWND hwnd, void *hdc)
{
    (void)hwnd;
    if (!hdc || ((WinDC *)hdc)->magic != DC_MAGIC) return 0;
    ((WinDC *)hdc)->magic = 0;
    free(hdc);
    return 1;
}

/* one colour channel of an X pixel, as 0..255 */
static uint32_t chan(unsigned long p, unsigned long mask)
{
    if (!mask) return 0;
    while (!(mask & 1)) { mask >>= 1; p >>= 1; }
    return (uint32_t)((p & mask) * 255 / mask);
}

/* Copies the source window area into the destination Graphics (libgdiplus), any raster op as SRCCOPY. */
BOOL BitBlt(void *hdcDest, int x, int y, int cx, int cy, void *hdcSrc, int x1, int y1, unsigned rop)
{
    (void)rop;
    static int (*create)(int, int, int, int, void *, void **);
    static int (*draw)(void *, void *, int, int, int, int);
    static int (*release_dc)(void *, void *), (*get_dc)(void *, void **), (*dispose)(void *);
    WinDC *src = hdcSrc;
    if (!src || src->magic != DC_MAGIC || cx <= 0 || cy <= 0) return 0;
    if (!create) {
        void *g = dlopen("libgdiplus.so.0", RTLD_LAZY | RTLD_GLOBAL);
        if (!g) g = dlopen("libgdiplus.so", RTLD_LAZY | RTLD_GLOBAL);
        if (!g) return 0;
        release_dc = dlsym(g, "GdipReleaseDC"); get_dc = dlsym(g, "GdipGetDC");
        draw = dlsym(g, "GdipDrawImageRectI"); dispose = dlsym(g, "GdipDisposeImage");
        create = dlsym(g, "GdipCreateBitmapFromScan0");
        if (!create || !draw || !release_dc || !get_dc || !dispose) { create = NULL; return 0; }
    }
    ENTER(0);
    /* clip the source area to the window */
    RECT w;
    if (!window_rect(src->win, &w, 0)) LEAVE(0);
    int sx = x1 < 0 ? 0 : x1, sy = y1 < 0 ? 0 : y1;
    int ex = x1 + cx > w.right - w.left ? w.right - w.left : x1 + cx;
    int ey = y1 + cy > w.bottom - w.top ? w.bottom - w.top : y1 + cy;
    if (ex <= sx || ey <= sy) LEAVE(0);
    XImage *img = XGetImage(dpy, src->win, sx, sy, ex - sx, ey - sy, AllPlanes, ZPixmap);
    if (!img || x_error) { if (img) XDestroyImage(img); LEAVE(0); }
    int iw = ex - sx, ih = ey - sy;
    uint32_t *px = malloc((size_t)iw * ih * 4);
    for (int j = 0; j < ih; j++)
        for (int i = 0; i < iw; i++) {
            unsigned long p = XGetPixel(img, i, j);
            px[j * iw + i] = 0xff000000u | chan(p, img->red_mask) << 16 | chan(p, img->green_mask) << 8 | chan(p, img->blue_mask);
        }
    XDestroyImage(img);
    pthread_mutex_unlock(&lock);
    void *bmp = NULL, *dc = NULL;
    BOOL ok = 0;
    /* PixelFormat32bppRGB = 0x22009; the Graphics is busy while its DC is out, so release it around the draw */
    if (create(iw, ih, iw * 4, 0x22009, px, &bmp) == 0) {
        release_dc(hdcDest, hdcDest);
        ok = draw(hdcDest, bmp, x + sx - x1, y + sy - y1, iw, ih) == 0;
        get_dc(hdcDest, &dc);
        dispose(bmp);
    }
    free(px);
    return ok;
}

/* natural compare: digit runs by value, other characters case-insensitively */
static int fold(uint16_t c) { return (c >= 'A' && c <= 'Z') ? c + 32 : c; }
static int digit(uint16_t c) { return c >= '0' && c <= '9'; }

int StrCmpLogicalW(const uint16_t *a, const uint16_t *b)
{
    if (!a || !b) return a == b ? 0 : (a ? 1 : -1);
    while (*a && *b) {
        if (digit(*a) && digit(*b)) {
            while (*a == '0') a++;
            while (*b == '0') b++;
            const uint16_t *sa = a, *sb = b;
            while (digit(*a)) a++;
            while (digit(*b)) b++;
            long la = a - sa, lb = b - sb;
            if (la != lb) return la < lb ? -1 : 1;
            for (long i = 0; i < la; i++)
                if (sa[i] != sb[i]) return sa[i] < sb[i] ? -1 : 1;
            continue;
        }
        int ca = fold(*a++), cb = fold(*b++);
        if (ca != cb) return ca < cb ? -1 : 1;
    }
    return *a ? 1 : (*b ? -1 : 0);
}
