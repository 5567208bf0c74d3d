// Stand-in for Android's Java side (not here): AppCompat's AlertDialog.Builder and AlertDialog as plain classes of the stand-in VM; they keep title and negative button, and a dialog class says how it is shown.
using Java.Interop;

namespace JavaSide.AndroidX
{
    [JavaClass("androidx/appcompat/app/AlertDialog$Builder")]
    public abstract class AlertDialogBuilder
    {
        protected AlertDialogBuilder(object context)
        {
            Context = context;
        }

        public object Context { get; }
        public string Title { get; private set; }
        public string NegativeText { get; private set; }
        public object NegativeListener { get; private set; }

        [JavaMember("setTitle.(Ljava/lang/CharSequence;)Landroidx/appcompat/app/AlertDialog$Builder;")]
        public AlertDialogBuilder SetTitle(string title)
        {
            Title = title;
            return this;
        }

        [JavaMember("setNegativeButton.(Ljava/lang/CharSequence;Landroid/content/DialogInterface$OnClickListener;)Landroidx/appcompat/app/AlertDialog$Builder;")]
        public AlertDialogBuilder SetNegativeButton(string text, object listener)
        {
            NegativeText = text;
            NegativeListener = listener;
            return this;
        }

        // The dialog this builder makes (each dialog class says how it is shown).
        public abstract AlertDialog Create();

        [JavaMember("show.()Landroidx/appcompat/app/AlertDialog;")]
        public AlertDialog Show()
        {
            var dialog = Create();
            dialog.Show();
            return dialog;
        }
    }

    [JavaClass("androidx/appcompat/app/AlertDialog")]
    public abstract class AlertDialog
    {
        // DialogInterface.BUTTON_NEGATIVE
        public const int ButtonNegative = -2;

        protected AlertDialog(AlertDialogBuilder builder)
        {
            Title = builder.Title;
            NegativeText = builder.NegativeText;
            NegativeListener = builder.NegativeListener;
        }

        public string Title { get; }
        public string NegativeText { get; }
        public object NegativeListener { get; }
        public bool IsShowing { get; protected set; }

        public abstract void Show();

        // The negative button was pressed: the dialog closes and the button's listener hears it.
        protected void ClickNegative()
        {
            IsShowing = false;
            if (NegativeListener != null)
                JavaVm.Call(NegativeListener, "onClick", "(Landroid/content/DialogInterface;I)V", this, ButtonNegative);
        }
    }
}
