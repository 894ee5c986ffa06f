/*
 * Hotkey values are kept as ints; the key is a Windows Forms Keys value.
 */
namespace LandaTix.Code
{
    public partial class Config
    {
        // 提取消息的热键: Ctrl+Alt (User32.Modifiers) + Z
        public static int FunctionKeyCombination = 3;
        public static int MessageKey = (int)System.Windows.Forms.Keys.Z;
    }
}
