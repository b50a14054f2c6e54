/*
 * Wraps the native Android yes/no dialog so callers get a plain bool. Create shows the dialog and
 * routes its completion to OnDialogComplete, which raises OnComplete.
 */
using System;

namespace AlleTro
{
    public class Dialog
    {
        public Action<bool> OnComplete = delegate(bool result){};

        public static Dialog Create (string title, string message, string yes, string no)
        {
            Dialog dialog = new Dialog();
            AndroidDialog androidDialog = AndroidDialog.Create(title, message, yes, no);
            androidDialog.ActionComplete += dialog.OnDialogComplete;
            return dialog;
        }

        public void OnDialogComplete (AndroidDialogResult result)
        {
            // Only YES maps to true; every other dialog result maps to false.
            if (result == AndroidDialogResult.YES)
            {
                OnComplete(true);
            }
            else
            {
                OnComplete(false);
            }
        }
    }
}
