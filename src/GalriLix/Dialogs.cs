using System.Windows.Forms;

namespace GalriLix
{
    /// <summary>
    /// Message boxes. The owner may be null.
    /// </summary>
    internal static class Dialogs
    {
        internal static DialogResult ShowPrompt(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }

        internal static DialogResult ShowMessage(IWin32Window owner, string text, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            return ShowPrompt(owner, text, caption, buttons, MessageBoxIcon.None);
        }

        internal static DialogResult ShowQuestion(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
        {
            return ShowPrompt(owner, text, caption, buttons, MessageBoxIcon.Question);
        }

        internal static void ShowError(IWin32Window owner, string text, string caption = "")
        {
            ShowPrompt(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        internal static void ShowWarning(IWin32Window owner, string text, string caption)
        {
            ShowPrompt(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        internal static void ShowInfo(IWin32Window owner, string text, string caption)
        {
            ShowPrompt(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
