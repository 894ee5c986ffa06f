/*
 * Registers a key combination with Windows through RegisterHotKey against a hidden window owned by
 * each SystemHotkey. KeyPressed is raised when that window receives WM_HOTKEY carrying its id.
 * Setting Modifiers or Key re-registers at once, so the last pair set replaces any earlier one.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LandaTix.Controls
{
    public class User32
    {
        /// <summary>
        /// The values match what RegisterHotKey takes for fsModifiers and combine as flags; for
        /// example, Control | Shift is 6.
        /// </summary>
        [Flags]
        public enum Modifiers
        {
            None = 0,
            Alt = 1,
            Control = 2,
            Shift = 4,
            Win = 8,
        }

        [DllImport("user32.dll")]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, int fsModifiers, int vk);

        [DllImport("user32.dll")]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }

    /// <summary>
    /// 系统热键: a key combination registered with the system that raises KeyPressed wherever the
    /// focus is. It is registered once both Modifiers and Key are set; where the system offers no
    /// hotkeys (no user32.dll) it stays unregistered.
    /// </summary>
    public class SystemHotkey : NativeWindow, IDisposable
    {
        private const int WM_HOTKEY = 0x0312;
        private static int NextId = 0xB000;
        /// <summary>
        /// Each instance takes the next id from the shared counter, which starts at 0xB000, so
        /// separate instances get separate ids.
        /// </summary>
        private readonly int id = NextId++;
        private User32.Modifiers modifiers;
        private Keys key;

        public event EventHandler KeyPressed;

        public bool IsRegistered { get; private set; }

        public User32.Modifiers Modifiers
        {
            get { return modifiers; }
            set { modifiers = value; Register(); }
        }

        public Keys Key
        {
            get { return key; }
            set { key = value; Register(); }
        }

        public SystemHotkey()
        {
            CreateHandle(new CreateParams { Caption = string.Empty });
        }

        private void Register()
        {
            Unregister();
            // Only Key gates registration. Modifiers None still registers a bare key, while Key
            // None leaves the hotkey unregistered.
            if (key == Keys.None)
                return;
            try
            {
                // RegisterHotKey returns false when the combination cannot be had, for example
                // when another window holds it; IsRegistered is then false.
                IsRegistered = User32.RegisterHotKey(Handle, id, (int)modifiers, (int)key);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                IsRegistered = false;
            }
        }

        private void Unregister()
        {
            if (!IsRegistered)
                return;
            User32.UnregisterHotKey(Handle, id);
            IsRegistered = false;
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_HOTKEY && (int)m.WParam == id)
                KeyPressed?.Invoke(this, EventArgs.Empty);
            base.WndProc(ref m);
        }

        public void Dispose()
        {
            // Unregistering needs the handle, so it has to come before DestroyHandle.
            Unregister();
            DestroyHandle();
        }
    }
}
