using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.InputMethodServices;
using Nordator.Mobile.Components;
using Nordator.Mobile.Components.API;

namespace Nordator.Mobile.SmartMeasure.Droid
{
	/// <summary>
	/// Drives a custom calculator keypad that edits whichever EditText has focus, instead of the
	/// system keyboard.
	/// </summary>
	public class CalcKeyboardController : Java.Lang.Object, KeyboardView.IOnKeyboardActionListener
	{
		private KeyboardView _keyboardView;
		private Activity _activity;
		bool isEditBegin;


		public CalcKeyboardController(Activity activity, 
			int KeyboardViewId, 
			int KeyboardLayoutId) 
		{
			_keyboardView = activity.FindViewById<KeyboardView>(KeyboardViewId);
			_activity = activity;
			// The display density is read once, at construction, for dp conversion.
			_activity.WindowManager.DefaultDisplay.GetMetrics (displayMetrics);
		}

		protected DisplayMetrics displayMetrics = new DisplayMetrics();

		/// <summary>
		/// Converts dp to pixels; at density 2.0, 300 becomes 600.
		/// </summary>
		protected int dp(int value){
			return (int) (value * displayMetrics.Density);
		}

		public event Action EditFinished;

		public void OnKey (Keycode primaryCode, Keycode[] keyCodes)
		{

			var focusCurrent = _activity.Window.CurrentFocus;
			// The exact type is compared, so subclasses of EditText are ignored.
			if (focusCurrent == null || focusCurrent.GetType () != typeof (EditText))
				return;
			EditText edittext = (EditText) focusCurrent;

			int length = edittext.Length ();

			// The key's character comes from the first key code, not from primaryCode.
			string key = ((char)keyCodes [0]).ToString ();

			Boolean isEvaluateOk = ArithmeticEvaluator.Validate (edittext.Text);
			char lastChar;

			switch (key) {
			// "O" evaluates the expression, but only when it validates; otherwise the text stays
			// unchanged and the keypad stays open.
			case "O":
				if (isEvaluateOk) {
					edittext.Text = ArithmeticEvaluator.Evaluate (edittext.Text).ToString ();
					HideCustomKeyboard ();

					if (EditFinished != null)
						EditFinished ();
				}
				break;
			case "<":
				if (edittext.Length () > 0)
					SetNewValue(edittext.Text.Substring (0, edittext.Length () - 1));
				break;
			case "A":
				// clear edittext
				SetNewValue("");
				break;
			case "+":
			case "-":
			case "*":
			case "/":
			case ".":
				// Operators and "." are never added to empty text or directly after another
				// operator or ".".
				if (edittext.Length () > 0) {
					lastChar = edittext.Text [edittext.Length () - 1];
					// check if last char was an operator or decimal seperator
					if (!"+-/*.".Contains (lastChar.ToString ())) {
						if (key == ".") {
							// Scans back from the end: "." is added only if the current number has
							// no "." yet, so "1.2+3" accepts one and "1.2" does not.
							for (int i = edittext.Length () - 1; i >= 0; i--) {
								if (edittext.Text [i] == '.')
									// break if comma was used before
									break;
								if ("+-*/".Contains(edittext.Text [i].ToString ())) {
									// add "." only if there is an operator in front of it
									AddNewChar (key);
									break;
								}
								if(i == 0){
									// add "." if there isin't a "."
									AddNewChar (key);
									break;
								} 
							}
						} else {
							// add other operator
							AddNewChar (key);
						}

					}
				}
				break;
			default:
				// The first digit typed after the keypad opens replaces the old value instead of
				// appending to it.
				if (isEditBegin)
					edittext.Text = "";
				// add number
				AddNewChar (key);
				break;
			}

			isEditBegin = false;
		}

		private void AddNewChar(string charToAdd)
		{
			var focusCurrent = _activity.Window.CurrentFocus;
			EditText edittext = (EditText) focusCurrent;

			SetNewValue (edittext.Text + charToAdd);
		}

		private void SetNewValue(string text)
		{
			var focusCurrent = _activity.Window.CurrentFocus;
			EditText edittext = (EditText) focusCurrent;

			edittext.Text = text;
			edittext.Text = text;
		}

		/// <summary>
		/// The keypad is slid 300 dp down off screen and disabled instead of being hidden.
		/// </summary>
		public void HideCustomKeyboard()
		{
			// move keyboard down
			_keyboardView.Animate().TranslationY(dp(300));
			_keyboardView.Enabled = false;

		}

		public void ShowCustomKeyboard(View view)
		{
			isEditBegin = true;
			// move keyboard to visible position
			_keyboardView.Animate().TranslationY(0);
			_keyboardView.Enabled = true;
			if(view != null)
			{
				// Closes any system keyboard so that only the custom keypad is shown.
				InputMethodManager imm = (InputMethodManager)_activity.GetSystemService(Context.InputMethodService);
				imm.HideSoftInputFromWindow(view.WindowToken, 0);
			}
		}

		public void OnPress (Android.Views.Keycode primaryCode)
		{}

		public void OnRelease (Android.Views.Keycode primaryCode)
		{}

		public void OnText (Java.Lang.ICharSequence text)		
		{}

		public void SwipeDown ()
		{}

		public void SwipeLeft ()	
		{}

		public void SwipeRight ()
		{}

		public void SwipeUp ()		
		{}

		public void registerEditText(EditText editText)
		{
			editText.FocusChange += delegate(object sender, View.FocusChangeEventArgs e)  {
				if (e.HasFocus){
					ShowCustomKeyboard((EditText) sender);
				}else{
					HideCustomKeyboard();
				}
			};
			editText.Click += delegate {
			};

			// The field handles the touch (focus, cursor) while its input type is Null, so the
			// system keyboard does not open when the field is tapped.
			editText.Touch += delegate(object sender, View.TouchEventArgs e) {
				// this block is a hack because setShowSoftInput on edittext can't work
				InputTypes inType = editText.InputType;
				// Backup the input type
				editText.InputType = InputTypes.Null;
				// Disable standard keyboard
				editText.OnTouchEvent(e.Event);
				editText.InputType = inType;
				e.Handled = true;
				// Enable standard keyboard
			};
		}
	}
}
