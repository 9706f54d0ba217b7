/*
 * Installs system-wide low-level mouse and keyboard hooks through user32 and decides, for each
 * input event, whether to swallow it or pass it on. Mouse messages with identifier 0x0204 are
 * always swallowed. Keyboard events are swallowed for the Windows keys and the listed shortcut
 * combinations, but only while the static IsKeyboardIntercept is true. Every event that is not
 * swallowed raises MouseHooked or KeyboardHooked and is handed to CallNextHookEx; a swallowed one
 * returns 1 so the system drops it.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Garretor.User.Extensions
{
    /// <summary>
    /// 鼠标键盘拦截
    /// </summary>
    public class WindowsHookExtension
    {
        /// <summary>
        /// Both events carry empty EventArgs, so subscribers learn only that input passed through,
        /// not which key or button.
        /// </summary>
        public event EventHandler<EventArgs> MouseHooked;
        public event EventHandler<EventArgs> KeyboardHooked;

        /// <summary>
        /// Zero means the hook is not installed. The Set methods use this to install each hook at
        /// most once per instance.
        /// </summary>
        internal IntPtr _hMouseHook = IntPtr.Zero;
        internal IntPtr _hKeyboardHook = IntPtr.Zero;

        /// <summary>
        /// Signature of the native hook callback that OnMouseHook and OnKeyboardHook implement.
        /// </summary>
        private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// Numeric hook identifiers passed to SetWindowsHookEx; only WH_KEYBOARD_LL and WH_MOUSE_LL
        /// are used here.
        /// </summary>
        public enum HookType : int
        {
            WH_JOURNALRECORD = 0,
            WH_JOURNALPLAYBACK = 1,
            WH_KEYBOARD = 2,
            WH_GETMESSAGE = 3,
            WH_CALLWNDPROC = 4,
            WH_CBT = 5,
            WH_SYSMSGFILTER = 6,
            WH_MOUSE = 7,
            WH_HARDWARE = 8,
            WH_DEBUG = 9,
            WH_SHELL = 10,
            WH_FOREGROUNDIDLE = 11,
            WH_CALLWNDPROCRET = 12,
            WH_KEYBOARD_LL = 13,
            WH_MOUSE_LL = 14
        }
        [DllImport("kernel32.dll")]
        public static extern IntPtr GetModuleHandle(string lpModuleName);
        [DllImport("kernel32", SetLastError = true)]
        private static extern IntPtr LoadLibrary(string lpFileName);
        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);
        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(HookType hookType, HookProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        private static extern short GetAsyncKeyState(int keyCode);


        /// <summary>
        /// Sequential layout copies the native record at the keyboard hook's lParam field by field;
        /// only vkCode is read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class KeyBoardHookStruct
        {
            public int vkCode;
            public int scanCode;
            public int flags;
            public int time;
            public int dwExtraInfo;
        }


        [StructLayout(LayoutKind.Sequential)]
        public class POINT
        {
            public int x;
            public int y;
        }


        /// <summary>
        /// Declared with the same sequential layout for mouse data; the mouse path here reads only
        /// wParam.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class MouseHookStruct
        {
            public POINT pt;
            public int hwnd;
            public int wHitTestCode;
            public int dwExtraInfo;
        }

        /// <summary>
        /// 是否进行键盘拦截
        /// </summary>
        public static bool IsKeyboardIntercept { get; set; } = false;


        /// <summary>
        /// 设置鼠标钩子
        /// </summary>
        public void SetMouseHooked()
        {
            if (_hMouseHook == IntPtr.Zero)
            {
                // The entry assembly's first module supplies the module handle. A thread id of 0
                // makes the hook cover all threads on the desktop.
                IntPtr hModule = Marshal.GetHINSTANCE(Assembly.GetEntryAssembly().GetModules()[0]);
                HookProc mouseHookProcedure = new HookProc(OnMouseHook);
                _hMouseHook = SetWindowsHookEx(HookType.WH_MOUSE_LL, mouseHookProcedure, hModule, 0);
                // The GCHandle keeps the delegate reachable so the collector cannot reclaim it
                // while native code still calls it. The handle is never freed, so the delegate
                // lives for the rest of the process.
                GCHandle.Alloc(mouseHookProcedure);
                if (_hMouseHook == IntPtr.Zero)
                {
                    // SetLastError = true on the import is what makes this error code meaningful.
                    int errorCode = Marshal.GetLastWin32Error();
                    throw new Win32Exception(errorCode);
                }
            }
        }

        /// <summary>
        /// 设置键盘钩子
        /// </summary>
        public void SetKeyboardHooked()
        {
            if (_hKeyboardHook == IntPtr.Zero)
            {
                IntPtr hModule = Marshal.GetHINSTANCE(Assembly.GetEntryAssembly().GetModules()[0]);
                HookProc keyboardHookProcedure = new HookProc(OnKeyboardHook);
                _hKeyboardHook = SetWindowsHookEx(HookType.WH_KEYBOARD_LL, keyboardHookProcedure, hModule, 0);
                GCHandle.Alloc(keyboardHookProcedure);
                if (_hKeyboardHook == IntPtr.Zero)
                {
                    int errorCode = Marshal.GetLastWin32Error();
                    throw new Win32Exception(errorCode);
                }
            }
        }

        /// <summary>
        /// 处理鼠标
        /// </summary>
        private IntPtr OnMouseHook(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // Subscribers are notified only after the decision, and only for events that are
            // passed on.
            var result = MouseIntercept(nCode, wParam, lParam);
            if (!result)
            {
                MouseHooked?.Invoke(this, new EventArgs());
            }

            // A nonzero return stops the event. Otherwise it goes to the next hook, and the zero
            // hook handle is accepted because that argument is ignored.
            return result ? new IntPtr(1) : CallNextHookEx(IntPtr.Zero, nCode, wParam, lParam);
        }
        /// <summary>
        /// 处理键盘
        /// </summary>
        private IntPtr OnKeyboardHook(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // With interception off, KeyboardIntercept is not called, so every key passes and
            // every key event raises KeyboardHooked.
            var result = IsKeyboardIntercept ? KeyboardIntercept(nCode, wParam, lParam) : false;
            if (!result)
            {
                KeyboardHooked?.Invoke(this, new EventArgs());
            }

            return result ? new IntPtr(1) : CallNextHookEx(IntPtr.Zero, nCode, wParam, lParam);
        }

        private bool MouseIntercept(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // Negative codes must be passed on untouched, so only non-negative ones are examined.
            if (nCode >= 0)
            {
                // For this hook, wParam holds the mouse message identifier.
                switch ((int)wParam)
                {
                    case 0x0204:
                        return true;
                }
            }
            return false;
        }


        /// <summary>
        /// 监听 custom 按键
        /// 键盘就两个参数 1 键盘的事件 2 键盘码
        /// 
        /// 键盘hook过程
        /// </summary>
        private bool KeyboardIntercept(int nCode, IntPtr wParam, IntPtr lParam)
        {
            //返回值
            //如果该函数返回1，系统将认为此消息已经处理，Windows将不处理此消息；
            //如果该函数返回0，系统将认为此消息没有处理，Windows将把此消息继续传送给其它应用程序处理。

            int keyChar;
            //wParam 按键
            if (nCode >= 0)
            {
                // wParam (key down or up) is not checked, so each rule below swallows both the
                // press and the release.
                KeyBoardHookStruct keyboardHookStruct = (KeyBoardHookStruct)Marshal.PtrToStructure(lParam, typeof(KeyBoardHookStruct));
                keyChar = keyboardHookStruct.vkCode;//对应按键的虚拟键码
                //屏蔽左win键
                if (keyChar == 91)
                {
                    return true;
                }
                //屏蔽右win键
                if (keyChar == 92)
                {
                    return true;
                }
                //ctrl+esc
                if (keyChar == 27 && (GetAsyncKeyState(17) & 0x8000) != 0)
                {
                    return true;
                }
                //alt+tab
                if (keyChar == 9 && (GetAsyncKeyState(18) & 0x8000) != 0)
                {
                    return true;
                }
                //ctrl+shift+esc
                if (keyChar == 27 && (GetAsyncKeyState(16) & 0x8000) != 0 && (GetAsyncKeyState(17) & 0x8000) != 0)
                {
                    return true;
                }
                //alt+space
                if (keyChar == 32 && (GetAsyncKeyState(18) & 0x8000) != 0)
                {
                    return true;
                }
                if (keyChar == 241)
                {
                    return true;
                }
                //ctrl+alt+delete
                if ((GetAsyncKeyState(17) & 0x8000) != 0 && (GetAsyncKeyState(18) & 0x8000) != 0 && (GetAsyncKeyState(46) & 0x8000) != 0)
                {
                    return true;
                }
                //ctrl+alt+空格
                if (keyChar == 32 && (GetAsyncKeyState(17) & 0x8000) != 0 && (GetAsyncKeyState(18) & 0x8000) != 0)
                {
                    return true;
                }
            }
            return false;


        }

    }
}
