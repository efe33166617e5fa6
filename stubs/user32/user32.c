/*
 * Stand-in for Windows' user32.dll on this machine (Linux, X11): the pointer, mouse buttons,
 * keys and windows that EmulationCtrl and Screens call, done for real on the X display
 * through Xlib and the XTest extension. Mono maps user32.dll to this libuser32.so
 * (see App.config). Window handles are X window ids.
 */
#include <stdint.h>
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>
#include <X11/keysym.h>
#include <X11/XKBlib.h>
#include <X11/extensions/XTest.h>

#define MOUSEEVENTF_LEFTDOWN 0x02
#define MOUSEEVENTF_LEFTUP 0x04
#define MOUSEEVENTF_RIGHTDOWN 0x08
#define MOUSEEVENTF_RIGHTUP 0x10
#define KEYEVENTF_KEYUP 0x02

typedef int (*EnumChildCallback)(int hwnd, int *lParam);

static Display *display(void)
{
    static Display *dpy = NULL;
    if (dpy == NULL) {
        XInitThreads();
        dpy = XOpenDisplay(NULL);
    }
    return dpy;
}

int SetCursorPos(int x, int y)
{
    Display *dpy = display();
    if (dpy == NULL)
        return 0;
    XTestFakeMotionEvent(dpy, -1, x, y, CurrentTime);
    XSync(dpy, False);
    return 1;
}

void mouse_event(int flags, int dx, int dy, int data, intptr_t extra)
{
    Display *dpy = display();
    if (dpy == NULL)
        return;
    if (flags & MOUSEEVENTF_LEFTDOWN)
        XTestFakeButtonEvent(dpy, 1, True, CurrentTime);
    if (flags & MOUSEEVENTF_LEFTUP)
        XTestFakeButtonEvent(dpy, 1, False, CurrentTime);
    if (flags & MOUSEEVENTF_RIGHTDOWN)
        XTestFakeButtonEvent(dpy, 3, True, CurrentTime);
    if (flags & MOUSEEVENTF_RIGHTUP)
        XTestFakeButtonEvent(dpy, 3, False, CurrentTime);
    XSync(dpy, False);
}

/* Windows virtual-key code -> X keysym (the punctuation as Actions' comments name it) */
static KeySym vk_to_keysym(int vk)
{
    if (vk >= 'A' && vk <= 'Z')
        return XK_a + (vk - 'A');
    if (vk >= '0' && vk <= '9')
        return XK_0 + (vk - '0');
    if (vk >= 0x70 && vk <= 0x7B)
        return XK_F1 + (vk - 0x70);
    if (vk >= 0x60 && vk <= 0x69)
        return XK_KP_0 + (vk - 0x60);
    switch (vk) {
    case 0x0D: return XK_Return;
    case 0x10: return XK_Shift_L;
    case 0x11: return XK_Control_L;
    case 0x1B: return XK_Escape;
    case 0x25: return XK_Left;
    case 0x26: return XK_Up;
    case 0x27: return XK_Right;
    case 0x28: return XK_Down;
    case 0x5B: return XK_Super_L;
    case 0x6A: return XK_KP_Multiply;
    case 0x6B: return XK_KP_Add;
    case 0x6D: return XK_KP_Subtract;
    case 0x6E: return XK_KP_Decimal;
    case 0x6F: return XK_KP_Divide;
    case 0xBA: return XK_colon;
    case 0xBB: return XK_semicolon;
    case 0xBC: return XK_comma;
    case 0xBD: return XK_minus;
    case 0xBE: return XK_period;
    case 0xBF: return XK_slash;
    case 0xC0: return XK_at;
    case 0xDB: return XK_bracketleft;
    case 0xDC: return XK_yen;
    case 0xDD: return XK_bracketright;
    case 0xDE: return XK_asciicircum;
    case 0xE2: return XK_backslash;
    default: return NoSymbol;
    }
}

/* the keycode whose unshifted symbol is sym; binds a spare keycode when there is none */
static KeyCode keycode_for(Display *dpy, KeySym sym)
{
    int min, max, per, kc;
    KeyCode code = XKeysymToKeycode(dpy, sym);
    if (code != 0 && XkbKeycodeToKeysym(dpy, code, 0, 0) == sym)
        return code;
    XDisplayKeycodes(dpy, &min, &max);
    KeySym *map = XGetKeyboardMapping(dpy, min, max - min + 1, &per);
    code = 0;
    for (kc = max; kc >= min && code == 0; kc--) {
        int i, empty = 1;
        for (i = 0; i < per; i++)
            if (map[(kc - min) * per + i] != NoSymbol)
                empty = 0;
        if (empty)
            code = kc;
    }
    XFree(map);
    if (code != 0) {
        KeySym syms[2] = { sym, sym };
        XChangeKeyboardMapping(dpy, code, 2, syms, 1);
        XSync(dpy, False);
    }
    return code;
}

void keybd_event(unsigned char vk, unsigned char scan, int flags, intptr_t extra)
{
    Display *dpy = display();
    KeySym sym = vk_to_keysym(vk);
    if (dpy == NULL || sym == NoSymbol)
        return;
    KeyCode code = keycode_for(dpy, sym);
    if (code == 0)
        return;
    XTestFakeKeyEvent(dpy, code, (flags & KEYEVENTF_KEYUP) ? False : True, CurrentTime);
    XSync(dpy, False);
}

intptr_t GetForegroundWindow(void)
{
    Window focus = 0;
    int revert;
    Display *dpy = display();
    if (dpy == NULL)
        return 0;
    XGetInputFocus(dpy, &focus, &revert);
    return (focus == PointerRoot) ? 0 : (intptr_t)focus;
}

int GetWindowThreadProcessId(intptr_t hwnd, int *procId)
{
    Display *dpy = display();
    Window w = (Window)hwnd;
    Atom pidAtom;
    *procId = 0;
    if (dpy == NULL)
        return 0;
    pidAtom = XInternAtom(dpy, "_NET_WM_PID", False);
    while (w != None) {
        Atom type;
        int format;
        unsigned long count, after;
        unsigned char *data = NULL;
        Window root, parent, *children = NULL;
        unsigned int n;
        if (XGetWindowProperty(dpy, w, pidAtom, 0, 1, False, XA_CARDINAL, &type, &format,
                &count, &after, &data) == Success && data != NULL) {
            if (count == 1)
                *procId = (int)*(unsigned long *)data;
            XFree(data);
            if (*procId != 0)
                return *procId;
        }
        if (!XQueryTree(dpy, w, &root, &parent, &children, &n))
            break;
        if (children != NULL)
            XFree(children);
        w = (parent == root) ? None : parent;
    }
    return 0;
}

/* calls back for each window below parent, depth first; 0 when a callback returned false */
static int enum_below(Display *dpy, Window parent, EnumChildCallback cb, int *lParam)
{
    Window root, up, *children = NULL;
    unsigned int n, i;
    int go = 1;
    if (!XQueryTree(dpy, parent, &root, &up, &children, &n))
        return 1;
    for (i = 0; i < n && go; i++)
        go = cb((int)children[i], lParam) && enum_below(dpy, children[i], cb, lParam);
    if (children != NULL)
        XFree(children);
    return go;
}

int EnumChildWindows(intptr_t parent, EnumChildCallback cb, int *lParam)
{
    Display *dpy = display();
    if (dpy == NULL)
        return 0;
    enum_below(dpy, parent ? (Window)parent : DefaultRootWindow(dpy), cb, lParam);
    return 1;
}

int GetClassName(int hwnd, char *buffer, int size)
{
    XClassHint hint;
    Display *dpy = display();
    if (dpy == NULL || size <= 0 || !XGetClassHint(dpy, (Window)(unsigned int)hwnd, &hint))
        return 0;
    strncpy(buffer, hint.res_class ? hint.res_class : "", size - 1);
    buffer[size - 1] = '\0';
    XFree(hint.res_name);
    XFree(hint.res_class);
    return (int)strlen(buffer);
}

int SetForegroundWindow(int hwnd)
{
    Display *dpy = display();
    if (dpy == NULL)
        return 0;
    XRaiseWindow(dpy, (Window)(unsigned int)hwnd);
    XSetInputFocus(dpy, (Window)(unsigned int)hwnd, RevertToParent, CurrentTime);
    XSync(dpy, False);
    return 1;
}
