/* Stand-in for Windows' user32.dll, which this machine lacks: the calls that WindowsHookExtension makes
   (SetWindowsHookEx, CallNextHookEx, GetAsyncKeyState), and calls with which a caller sends one mouse message
   or one key to the stored hook procedure and sets the state that GetAsyncKeyState reports.
   Built by stubs/Garretor.Stubs.csproj with gcc as user32.dll. */
#include <stdint.h>

#define WH_KEYBOARD_LL 13
#define WH_MOUSE_LL 14
#define WM_KEYDOWN 0x0100

typedef intptr_t (*HookProc)(int nCode, intptr_t wParam, intptr_t lParam);

static HookProc hooks[WH_MOUSE_LL + 1];
static short keyStates[256];

intptr_t SetWindowsHookEx(int hookType, HookProc proc, intptr_t hMod, uint32_t threadId)
{
    if (hookType < 0 || hookType > WH_MOUSE_LL)
        return 0;
    hooks[hookType] = proc;
    return hookType + 1;
}

intptr_t CallNextHookEx(intptr_t hhk, int nCode, intptr_t wParam, intptr_t lParam)
{
    return 0;
}

short GetAsyncKeyState(int keyCode)
{
    return keyStates[keyCode & 0xFF];
}

void SetKeyState(int keyCode, short state)
{
    keyStates[keyCode & 0xFF] = state;
}

/* Sends one mouse message with a zeroed MouseHookStruct (POINT pt; hwnd; wHitTestCode; dwExtraInfo). */
intptr_t SendMouseMessage(intptr_t message)
{
    int mouse[5] = { 0 };
    return hooks[WH_MOUSE_LL] ? hooks[WH_MOUSE_LL](0, message, (intptr_t)mouse) : 0;
}

/* Sends one key down with a KeyBoardHookStruct (vkCode; scanCode; flags; time; dwExtraInfo). */
intptr_t SendKey(int vkCode)
{
    int key[5] = { vkCode, 0, 0, 0, 0 };
    return hooks[WH_KEYBOARD_LL] ? hooks[WH_KEYBOARD_LL](0, WM_KEYDOWN, (intptr_t)key) : 0;
}
