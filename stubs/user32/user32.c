/* Stand-in for the Windows user32.dll calls that ValriVik makes, for running it under Mono on
 * Linux. Built with gcc into libuser32.so beside the program; Mono loads it for "user32.dll".
 * It keeps a table of hot keys, one simulated foreground window (title, process, rectangle,
 * caret) with its keyboard layouts, and the low-level mouse hook. The calls that begin with Stub
 * exist for tests and tries only: they set the simulated window and layouts, pass a mouse message
 * to the kept hook, and tell which window and id hold a combination. */
#include <stdint.h>
#include <string.h>

typedef struct { int left, top, right, bottom; } RECT;
typedef struct { int x, y; } POINT;
typedef struct
{
    unsigned cbSize, flags;
    intptr_t hwndActive, hwndFocus, hwndCapture, hwndMenuOwner, hwndMoveSize, hwndCaret;
    RECT rcCaret;
} GUITHREADINFO;
typedef struct { POINT pt; unsigned mouseData, flags, time; uintptr_t dwExtraInfo; } MSLLHOOKSTRUCT;
typedef intptr_t (*HOOKPROC)(int code, intptr_t wParam, intptr_t lParam);

#define MAX_HOTKEYS 64
#define MAX_LAYOUTS 16
#define WM_INPUTLANGCHANGEREQUEST 0x50
#define INPUTLANGCHANGE_FORWARD 2

static struct { intptr_t hwnd; int id; unsigned modifiers, vk; } hotKeys[MAX_HOTKEYS];
static int hotKeyCount;

static intptr_t window;
static char windowTitle[256];
static unsigned windowProcessId;
static RECT windowRect, caretRect;
static intptr_t layouts[MAX_LAYOUTS] = { 0x04090409 };
static int layoutCount = 1, layoutIndex;
static HOOKPROC mouseHook;

static int FindHotKey(intptr_t hwnd, int id)
{
    for (int i = 0; i < hotKeyCount; i++)
        if (hotKeys[i].hwnd == hwnd && hotKeys[i].id == id)
            return i;
    return -1;
}

int UnregisterHotKey(intptr_t hwnd, int id)
{
    int i = FindHotKey(hwnd, id);
    if (i < 0)
        return 0;
    hotKeys[i] = hotKeys[--hotKeyCount];
    return 1;
}

/* MOD_NOREPEAT (0x4000) and MOD_KEYUP (0x1000) do not tell combinations apart. */
int RegisterHotKey(intptr_t hwnd, int id, unsigned modifiers, unsigned vk)
{
    modifiers &= 0x000F;
    for (int i = 0; i < hotKeyCount; i++)
        if (hotKeys[i].modifiers == modifiers && hotKeys[i].vk == vk)
            return hotKeys[i].hwnd == hwnd && hotKeys[i].id == id;
    if (FindHotKey(hwnd, id) >= 0 || hotKeyCount == MAX_HOTKEYS)
        return 0;
    hotKeys[hotKeyCount].hwnd = hwnd;
    hotKeys[hotKeyCount].id = id;
    hotKeys[hotKeyCount].modifiers = modifiers;
    hotKeys[hotKeyCount++].vk = vk;
    return 1;
}

intptr_t GetForegroundWindow(void) { return window; }

int GetWindowText(int hwnd, char *text, int count)
{
    if (hwnd == 0 || hwnd != (int)window || count <= 0)
        return 0;
    strncpy(text, windowTitle, count - 1);
    text[count - 1] = 0;
    return (int)strlen(text);
}

/* The simulated window's thread id is its process id. */
unsigned GetWindowThreadProcessId(int hwnd, unsigned *processId)
{
    if (hwnd == 0 || hwnd != (int)window)
        return 0;
    if (processId)
        *processId = windowProcessId;
    return windowProcessId;
}

int GetWindowRect(intptr_t hwnd, RECT *rect)
{
    if (hwnd == 0 || hwnd != window)
        return 0;
    *rect = windowRect;
    return 1;
}

int GetGUIThreadInfo(unsigned threadId, GUITHREADINFO *info)
{
    memset(&info->flags, 0, sizeof(*info) - sizeof(info->cbSize));
    if (window == 0)
        return 0;
    info->hwndActive = info->hwndFocus = info->hwndCaret = window;
    info->rcCaret = caretRect;
    return 1;
}

/* The client area starts at the window's origin. */
int ClientToScreen(intptr_t hwnd, POINT *point)
{
    if (hwnd == 0 || hwnd != window)
        return 0;
    point->x += windowRect.left;
    point->y += windowRect.top;
    return 1;
}

intptr_t GetKeyboardLayout(unsigned threadId) { return layouts[layoutIndex]; }

int PostMessage(intptr_t hwnd, unsigned message, intptr_t wParam, intptr_t lParam)
{
    if (hwnd != 0 && hwnd == window && message == WM_INPUTLANGCHANGEREQUEST && wParam == INPUTLANGCHANGE_FORWARD)
        layoutIndex = (layoutIndex + 1) % layoutCount;
    return 1;
}

intptr_t SetWindowsHookEx(int idHook, HOOKPROC proc, intptr_t module, unsigned threadId)
{
    mouseHook = proc;
    return proc ? 1 : 0;
}

int UnhookWindowsHookEx(intptr_t hook)
{
    mouseHook = 0;
    return hook == 1;
}

intptr_t CallNextHookEx(intptr_t hook, int code, intptr_t wParam, intptr_t lParam) { return 0; }

void StubSetForegroundWindow(intptr_t hwnd, const char *title, unsigned processId, RECT rect, RECT caret)
{
    window = hwnd;
    strncpy(windowTitle, title ? title : "", sizeof(windowTitle) - 1);
    windowProcessId = processId;
    windowRect = rect;
    caretRect = caret;
}

void StubSetKeyboardLayouts(const intptr_t *hkls, int count)
{
    layoutCount = count < 1 ? 1 : count > MAX_LAYOUTS ? MAX_LAYOUTS : count;
    memcpy(layouts, hkls, layoutCount * sizeof(intptr_t));
    layoutIndex = 0;
}

/* Calls the kept hook as the system would for a low-level mouse message at (x, y). */
intptr_t StubSendMouse(unsigned message, int x, int y)
{
    MSLLHOOKSTRUCT data = { { x, y }, 0, 0, 0, 0 };
    return mouseHook ? mouseHook(0, message, (intptr_t)&data) : 0;
}

int StubFindHotKey(unsigned modifiers, unsigned vk, intptr_t *hwnd, int *id)
{
    for (int i = 0; i < hotKeyCount; i++)
        if (hotKeys[i].modifiers == (modifiers & 0x000F) && hotKeys[i].vk == vk)
        {
            *hwnd = hotKeys[i].hwnd;
            *id = hotKeys[i].id;
            return 1;
        }
    return 0;
}
