using System.Windows.Forms;
using LandaTix.Controls;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 键盘热键
    /// </summary>
    public static class KeyboardHook
    {
        /// <summary>
        /// 热键是否被占用: the combination cannot be registered with the system.
        /// </summary>
        public static bool HotKeyIsInUse(int modifiers, int key)
        {
            using (SystemHotkey hotkey = new SystemHotkey())
            {
                hotkey.Modifiers = (User32.Modifiers)modifiers;
                hotkey.Key = (Keys)key;
                return !hotkey.IsRegistered;
            }
        }
    }
}
