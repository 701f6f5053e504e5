// Stand-in for the vendor's terminal SDK (Ralsalio.ValsaRen.Maci), written from the call sites in
// 001_FingerScanner and 002_RalsalioValsaRen. Only what those callers use is declared.
using System;

namespace Ralsalio.ValsaRen.Maci
{
    /// <summary>
    /// The terminal's passwords. Key 0, the administration password, is the only key; its factory
    /// value is "12345".
    /// </summary>
    public class KeyManagementSystem
    {
        private readonly Terminal terminal;

        internal KeyManagementSystem(Terminal terminal)
        {
            this.terminal = terminal;
        }

        /// <summary>
        /// Puts the key back to its factory value.
        /// </summary>
        public void ResetPassword(uint key)
        {
            CheckKey(key);
            terminal.Change(state =>
            {
                state.Password = TerminalState.FactoryPassword;
                return 0;
            });
        }

        /// <summary>
        /// Changes the key's password; a wrong current password, or an empty new one, is refused
        /// with a MaciArgumentException and changes nothing.
        /// </summary>
        public void ChangePassword(uint key, string oldPassword, string newPassword)
        {
            CheckKey(key);
            if (String.IsNullOrEmpty(newPassword) || newPassword.Trim() != newPassword || newPassword.IndexOfAny(new[] { '\n', '\r' }) >= 0)
            {
                throw new MaciArgumentException("The new password must be non-empty text without surrounding spaces or line breaks.");
            }
            terminal.Change(state =>
            {
                if (state.Password != oldPassword)
                {
                    throw new MaciArgumentException("The current password is wrong.");
                }
                state.Password = newPassword;
                return 0;
            });
        }

        private static void CheckKey(uint key)
        {
            if (key != 0)
            {
                throw new MaciArgumentException(String.Format("Terminal has no key {0}.", key));
            }
        }
    }
}
