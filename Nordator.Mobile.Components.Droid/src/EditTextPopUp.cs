/*
 * Opens a focusable popup with an edit box that edits the text of SketchManager.currentObject as
 * the user types. Each keystroke writes the box's text back to that shared object and redraws it.
 * The popup is sized in dp and shown at the screen's left edge, at the vertical screen position of
 * the given view. When isArrow is set, the keyboard's Done action hides the keyboard and closes
 * the popup.
 */
namespace Nordator.Mobile.Components.Droid
{
    using Android.Content;
    using Android.Graphics.Drawables;
    using Android.Text;
    using Android.Views;
    using Android.Widget;

    public static class EditTextPopUp
    {
        public static void ShowEditTextPopUp(Context Context, View view, Drawable background, bool isArrow = false)
        {
            LayoutInflater layoutInflater = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
            View popupView = layoutInflater.Inflate(Resource.Layout.TextEditPopUp, null);

            // The popup is 300 by 84 dp, converted to pixels. The final true makes it focusable so
            // the edit box can take keyboard input.
            PopupWindow popWindow = new PopupWindow(popupView, DeviceInfoProvider.DpToPxInt(300f), DeviceInfoProvider.DpToPxInt(84f), true);
            EditText textEdit = popupView.FindViewById<EditText>(Resource.Id.editText);

            Android.Views.InputMethods.InputMethodManager imm = Context.GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
            // ToggleSoftInput flips the keyboard's visibility rather than forcing it on, so what
            // this does depends on whether the keyboard was already showing.
            imm.ToggleSoftInput(Android.Views.InputMethods.ShowFlags.Implicit, Android.Views.InputMethods.HideSoftInputFlags.ImplicitOnly);

            // Only arrow popups get single-line text input and a Done handler. Other popups have
            // no dismiss handler here and are left to close by a touch outside them.
            if (isArrow)
            {
                textEdit.InputType = InputTypes.ClassText;
                textEdit.ImeOptions = Android.Views.InputMethods.ImeAction.Done;

                textEdit.EditorAction += new System.EventHandler<Android.Widget.TextView.EditorActionEventArgs>(
                    (object sender, Android.Widget.TextView.EditorActionEventArgs e) =>
                {
                    if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
                    {
                        imm.HideSoftInputFromWindow(textEdit.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
                        popWindow.Dismiss();
                    }
                });
            }

            // The box is filled before TextChanged is attached, so this assignment does not write
            // back to the object or trigger a redraw.
            textEdit.Text = SketchManager.currentObject.text;

            textEdit.TextChanged += new System.EventHandler<Android.Text.TextChangedEventArgs>(
                (object snd, Android.Text.TextChangedEventArgs e) => 
                {
                    // Edits go straight onto the shared current object, so there is no cancel step
                    // that would restore the old text.
                    SketchManager.currentObject.text = textEdit.Text;
                    SketchManager.currentObject.Redraw();
                });

            popWindow.SetBackgroundDrawable(background);
            popWindow.Focusable = true;
            popWindow.OutsideTouchable = true;
            popWindow.AnimationStyle = Android.Resource.Animation.FadeIn;

            int[] location = new int[2];
            view.GetLocationOnScreen(location);

            // Top gravity with x 0 lines the popup's top up with the view's top edge on screen.
            popWindow.ShowAtLocation(view, GravityFlags.Top, 0, location[1]);
        }
    }
}
