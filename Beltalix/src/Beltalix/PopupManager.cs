/*
 * Declares the popup surface: one- or two-button messages, one- or two-field text prompts, a
 * password prompt and a loading indicator. Each dialog reports its outcome through one of the
 * callback delegates. A single shared instance is created on first use of Instance.
 */
namespace Beltalix
{
    public abstract class PopupManager
    {
        private static PopupManager _instance = null;
        public static PopupManager Instance {
            get {
                if (_instance == null) {
                    // The first access creates an AndroidPopupManager whatever the platform, and
                    // every later access returns that same object.
                    _instance = new AndroidPopupManager();
                }
                return _instance;
            }
        }

        public delegate void MessageCallback                                    (int pButton);
        public delegate void SingleFieldPromptCallback                          (bool pConfirmed, string pText);
        public delegate void DoubleFieldPromptCallback                          (bool pConfirmed, string pText, string pText2);

        /// <summary>
        /// Only the single-button message lets the callback be omitted, while the others require
        /// it.
        /// </summary>
        public abstract void ShowMessageWithButton                              (string pTitle, string pMsg, string pBtn, MessageCallback pOnResponse = null);
        public abstract void ShowMessageWithButtons                             (string pTitle, string pMsg, string pBtn1, string pBtn2, MessageCallback pOnResponse);
        public abstract void ShowPrompt                                         (string pTitle, string pMsg, string pPlaceholder, SingleFieldPromptCallback pCallback);
        public abstract void ShowPromptWithTwoFields                            (string pTitle, string pMsg, string pPlaceholder1, string pPlaceholder2, DoubleFieldPromptCallback pCallback); 
        /// <summary>
        /// Takes one placeholder but reports through the two-text callback.
        /// </summary>
        public abstract void ShowPasswordPrompt                                 (string pTitle, string pMsg, string pPlaceholder, DoubleFieldPromptCallback pCallback);

        public abstract void ShowLoader(string pText);
        public abstract void HideLoader();
    }
}
