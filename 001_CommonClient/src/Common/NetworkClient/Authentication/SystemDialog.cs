using Common.Client.OS;

namespace SupremoCS.Common
{
    /// <summary>
    /// Provides a system dialog intended to display information or asking a question
    /// </summary>
    public abstract class SystemDialog
    {
        /// <summary>
        /// Displays a dialog with the given <paramref name="title"/> and <paramref name="message"/> to the user
        /// </summary>
        public abstract void Show(string title, string message, SystemDialogCriticity criticity = SystemDialogCriticity.Information);

        /// <summary>
        /// Displays a question with the given <paramref name="title"/> and <paramref name="message"/> to the user and returns the answer
        /// </summary>
        public abstract bool Ask(string title, string message, SystemDialogCriticity criticity = SystemDialogCriticity.Information);
    }
}
