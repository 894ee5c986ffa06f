/*
 * Turns a hotkey description into a modifier bit mask and a Windows Forms key code.
 */
using System.Windows.Forms;
using LandaTix.Code.Common;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 解析快捷键: "Ctrl+Alt+A" (or "modifiers|key", "3|65") gives the modifiers (Alt 1, Ctrl 2,
        /// Shift 4, Win 8) and the key code; false when no key is named.
        /// </summary>
        private static bool Check_ShortCut(string shortcut, ref int c, ref int v)
        {
            // Text with exactly one '|' is taken as the numeric form, and both parts must be
            // positive; for example, "0|65" returns false because c is 0.
            string[] parts = shortcut.Split('|');
            if (parts.Length == 2)
            {
                c = CheckData.Check_Int(parts[0]);
                v = CheckData.Check_Int(parts[1]);
                return c > 0 && v > 0;
            }
            // Resetting both values here keeps values passed in by ref out of the result of the
            // text form.
            c = 0;
            v = 0;
            foreach (string p in shortcut.Split('+'))
            {
                string k = p.Trim();
                switch (k.ToLower())
                {
                    case "alt": c |= 1; break;
                    case "ctrl": case "control": c |= 2; break;
                    case "shift": c |= 4; break;
                    case "win": c |= 8; break;
                    default:
                        Keys key;
                        // Key names match Keys case-insensitively and a later key overwrites an
                        // earlier one. For example, "ctrl+shift+F5" gives c = 2|4 = 6 and v =
                        // (int)Keys.F5, while "F5" alone returns false because no modifier is set.
                        if (System.Enum.TryParse(k, true, out key))
                            v = (int)key;
                        break;
                }
            }
            return c > 0 && v > 0;
        }
    }
}
