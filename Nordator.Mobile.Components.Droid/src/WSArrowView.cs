namespace Nordator.Mobile.Components.Droid
{
	using System;
	using Android.Content;
	using Android.Util;
	using Android.Widget;
	using Android.Graphics;
	using Android.App;
	using Android.Views;
	using Android.Text;

	using Nordator.Framework.Translation;

	/// <summary>
	/// WS arrow view.
	/// </summary>
	public class WSArrowView : RelativeLayout
	{
		/// <summary>
		/// The display metrics.
		/// </summary>
		private DisplayMetrics displayMetrics = new DisplayMetrics ();
		/// <summary>
		/// Initializes a new instance of the <see cref="Nordator.Mobile.Components.Droid.WSArrowView"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		public WSArrowView (Context context, Orientation orientation, bool editable = false) : base (context)
		{
			// These fields must be set before Initialize, because it picks the text type and the
			// rotation from them.
			this.orientation = orientation;
			this.editable = editable;
			Initialize ();
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="Nordator.Mobile.Components.Droid.WSArrowView"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		public WSArrowView (Context context) : base (context)
		{
			// The other constructors leave orientation at its default and editable at false, so
			// they build a read-only line.
			Initialize ();
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="Nordator.Mobile.Components.Droid.WSArrowView"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <param name="attrs">Attributes.</param>
		public WSArrowView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			Initialize ();
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="Nordator.Mobile.Components.Droid.WSArrowView"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <param name="attrs">Attributes.</param>
		/// <param name="defStyle">Def style.</param>
		public WSArrowView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			Initialize ();
		}
		/// <summary>
		/// Gets the orientation.
		/// </summary>
		/// <value>The orientation.</value>
		public Orientation orientation { get; internal set; }
		/// <summary>
		/// Gets a value indicating whether the dimension text is editable.
		/// </summary>
		/// <value><c>true</c> if editable; otherwise, <c>false</c>.</value>
		public bool editable { get; internal set; }
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		private void Initialize ()
		{
			((Activity)this.Context).WindowManager.DefaultDisplay.GetMetrics (displayMetrics);

			this.imperialUnit = false;
			// The size is fixed at 300x40 dp; length changes the width later, and X and Y rely on
			// the 40 dp height.
			this.LayoutParameters = new FrameLayout.LayoutParams (Dp(300), Dp(40));

			RelativeLayout.LayoutParams arrowLayout = new RelativeLayout.LayoutParams (
				ViewGroup.LayoutParams.MatchParent, Dp(10));
			arrowLayout.AddRule (LayoutRules.CenterInParent);

			RelativeLayout.LayoutParams dimensionLayout = new RelativeLayout.LayoutParams (
				ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			dimensionLayout.AddRule (LayoutRules.CenterInParent);

			RelativeLayout.LayoutParams datalineLayout = new RelativeLayout.LayoutParams (
				ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			datalineLayout.AddRule (LayoutRules.CenterInParent);

			RelativeLayout.LayoutParams autoSwitchLayout = new RelativeLayout.LayoutParams (
				Dp(28), Dp(28));
			autoSwitchLayout.AddRule (LayoutRules.CenterInParent);

			arrow = new ElementArrowView (base.Context);

		// Only an editable line gets an EditText; the FocusChange and TextChanged handlers below
		// cast the sender to EditText, so they assume this case.
		if (editable) {
				dimText = new EditText (base.Context) { Text = String.Empty, Hint = "?", TextSize = 10, Gravity = GravityFlags.CenterHorizontal };
		}
			else {
			dimText = new TextView (base.Context) { Text = String.Empty, Hint = "?", TextSize = 10, Gravity = GravityFlags.CenterHorizontal };
		}
			autoSwitch = new TextView (base.Context) { Gravity = GravityFlags.Center, Text = "A" };
			// Given in pixels already scaled by Dp, so system font scaling does not grow the "A"
			// beyond its 28 dp box.
			autoSwitch.SetTextSize (Android.Util.ComplexUnitType.Px, this.Dp (16));
			autoSwitch.SetBackgroundColor (Color.LightGreen);
			autoSwitch.SetTextColor (Color.Black);

			comText = new TextView (base.Context) { Text = "(Element dimension)", TextSize = 10 };

			dimText.InputType = InputTypes.ClassNumber;
			dimText.ImeOptions = Android.Views.InputMethods.ImeAction.Done;
			dimText.SetBackgroundColor (Color.Transparent);
			dimText.SetPadding (0, dimText.PaddingTop, 0, dimText.PaddingBottom);
			comText.InputType = InputTypes.ClassNumber;
			comText.ImeOptions = Android.Views.InputMethods.ImeAction.Done;
			comText.SetBackgroundColor (Color.Transparent);
			comText.SetPadding (0, comText.PaddingTop, 0, comText.PaddingBottom);

			// The whole view is rotated 90 degrees about its bottom left corner and moved up by
			// its height; the children are flipped on both axes so their text stays readable.
			if (orientation == Orientation.Vertical) {
				this.PivotX = 0;
				this.PivotY = Dp (40);
				this.TranslationY = Dp (-40);
				this.Rotation = 90;
				dimText.RotationY = 180;
				dimText.RotationX = 180;
				comText.RotationX = 180;
				comText.RotationY = 180;
				autoSwitch.RotationX = 180;
				autoSwitch.RotationY = 180;
				comText.TranslationY = Dp (-8);
				autoSwitch.TranslationX = Dp (-30);
			}
			else {
				comText.TranslationY = Dp(9);
				autoSwitch.TranslationX = Dp(30);
			}
			

			// Marks the first edit after the view gains focus, so that the first typed key
			// replaces the old value instead of adding to it.
			bool beginEdit = false;
			dimText.FocusChange += (sender, e) => {
				if(e.HasFocus){
					// Posted so the caret is moved to the end after the focus change has finished
					// its own selection handling.
					dimText.Post(()=>{
						(sender as EditText).SetSelection (this.dimText.Text.Length);
						beginEdit = true;
					});
				}
			};
	
			dimText.TextChanged += (sender, e) => {
				if(beginEdit){
					// Keeps only the newly typed character; setting Text from inside this handler
					// raises TextChanged again, but beginEdit is already cleared by then.
					if(e.AfterCount > e.BeforeCount) {
						char lastChar = e.Text.ToString()[(sender as TextView).Text.Length - 1];
						(sender as TextView).Text = lastChar.ToString();
						(sender as EditText).SetSelection (this.dimText.Text.Length);
	
					}
					beginEdit = false;
				}
			};

			dimText.EditorAction += (sender, e) => {
				if(e.ActionId == Android.Views.InputMethods.ImeAction.Done){
					
				}
				
			};

			// AutoValue must be set after comText exists, because its setter writes to comText.
			AutoValue = false;
			ShowAutoSwitch = false;
			this.autoSwitch.Clickable = true;

			this.AddView (arrow, arrowLayout);
			this.AddView (dimText, dimensionLayout);
			this.AddView (comText, datalineLayout);
			this.AddView (autoSwitch, autoSwitchLayout);
		}
		/// <summary>
		/// dp the specified value.
		/// </summary>
		/// <param name="value">Value.</param>
		private int Dp (int value)
		{
			return (int)(value * displayMetrics.Density);
		}
		/// <summary>
		/// Gets or sets the arrow.
		/// </summary>
		/// <value>The arrow.</value>
		public ElementArrowView arrow { set; get; }
		/// <summary>
		/// Gets or sets the dimension text.
		/// </summary>
		/// <value>The dimension text.</value>
		public TextView dimText { set; get; }
		/// <summary>
		/// Gets or sets the data line text.
		/// </summary>
		/// <value>The data line text.</value>
		public TextView comText { set; get; }
		/// <summary>
		/// Gets or sets the auto switch.
		/// </summary>
		/// <value>The auto switch.</value>
		public TextView autoSwitch { set; get; }
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Nordator.Mobile.Components.Droid.WSArrowView"/> is sum.
		/// </summary>
		/// <value><c>true</c> if is sum; otherwise, <c>false</c>.</value>
		public bool isSum { set; get; }
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Nordator.Mobile.Components.Droid.WSArrowView"/> imperial unit.
		/// </summary>
		/// <value><c>true</c> if imperial unit; otherwise, <c>false</c>.</value>
		public bool imperialUnit { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Nordator.Mobile.Components.Droid.WSArrowView"/> show auto switch.
		/// </summary>
		/// <value><c>true</c> if show auto switch; otherwise, <c>false</c>.</value>
		public bool ShowAutoSwitch { 
			get {
				if (this.autoSwitch.Visibility == ViewStates.Visible) {
					return true;
				} else {
					return false;
				}
			} 
			set {
				if (value == true) {
					this.autoSwitch.Visibility = ViewStates.Visible;
				} else {
					this.autoSwitch.Visibility = ViewStates.Gone;
				}
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Nordator.Mobile.Components.Droid.WSArrowView"/> auto value.
		/// </summary>
		/// <value><c>true</c> if auto value; otherwise, <c>false</c>.</value>
		public bool AutoValue {
			get {
				// The switch state is stored as its alpha: exactly 1 means on and 0.5 means off.
				if (this.autoSwitch.Alpha == 1f) {
					return true;
				} else {
					return false;
				}
			}
			set {
				if (value == true) {
					this.autoSwitch.Alpha = 1f;
					this.autoSwitch.SetBackgroundColor (Color.LightGreen);
					this.comText.Text = GlobalTranslation.Instance.Tx ("(Auto)", 500, 506);
				} else {
					this.autoSwitch.Alpha = 0.5f;
					this.autoSwitch.SetBackgroundColor (Color.LightGray);
					this.comText.Text = String.Empty;
				}
			}
		}
		/// <summary>
		/// Gets or sets the x.
		/// </summary>
		/// <value>The x.</value>
		public int X {
			get {
				if (orientation == Orientation.Horizontal) {
					return ((FrameLayout.LayoutParams)this.LayoutParameters).LeftMargin;
				} else {
					// For vertical lines the rotation shifts the drawn line, and the 20 dp offset
					// (half the 40 dp height) maps the margin onto the centre of the line; the
					// setter applies the reverse offset.
					return ((FrameLayout.LayoutParams)this.LayoutParameters).LeftMargin + Dp (20);
				}
					
			}
			set {
				// The margins are changed in place without requesting a new layout, so the change
				// appears only after the next layout pass.
				if (orientation == Orientation.Horizontal) {
					((FrameLayout.LayoutParams)this.LayoutParameters).LeftMargin = value;
				} else {
					((FrameLayout.LayoutParams)this.LayoutParameters).LeftMargin = value - Dp (20);
				}
				
			}
		}
		/// <summary>
		/// Gets or sets the y.
		/// </summary>
		/// <value>The y.</value>
		public int Y {
			get {
				if (orientation == Orientation.Vertical) {
					return ((FrameLayout.LayoutParams)this.LayoutParameters).TopMargin;
				} else {
					return ((FrameLayout.LayoutParams)this.LayoutParameters).TopMargin + Dp (20);
				}
			}
			set {
				if (orientation == Orientation.Vertical) {
					((FrameLayout.LayoutParams)this.LayoutParameters).TopMargin = value;
				} else {
					((FrameLayout.LayoutParams)this.LayoutParameters).TopMargin = value - Dp (20);
				}
			}
		}
		/// <summary>
		/// Gets or sets the length.
		/// </summary>
		/// <value>The length.</value>
		public int length {
			get {
				// This is the unrotated width, so for a vertical line it is the on-screen height.
				return ((FrameLayout.LayoutParams)this.LayoutParameters).Width;
			}
			set {
				((FrameLayout.LayoutParams)this.LayoutParameters).Width = value;
			}
		}
		/// <summary>
		/// On touch event.
		/// </summary>
		/// <param name="e">Touch event arguments.</param>
		public override bool OnTouchEvent (MotionEvent e)
		{
			// Consumes every touch so that taps on the line never reach the sketch elements
			// underneath.
			return true;
		}
	}
}
