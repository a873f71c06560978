/*
 * Shows each wall section of the current instance that is not on the position's inside view as one
 * page, with a drawing and dimension arrows, and lets the user enter the measurements with a
 * calculator keyboard, an inch dialog or a Bluetooth LE distance meter. OnCreate loads the
 * project, position and instance, and OnActivityCreated builds the pages. The start and resume
 * callbacks bind and register one connection object, which writes incoming distances into the
 * focused field or into the page's total dimension. AddArrows draws the displayed page after
 * layout, and SetValueAndAutoCalc saves a value, derives the single missing value of its group and
 * redraws. Nearly every method finds its section by indexing the filtered, orientation-sorted
 * section list with the flipper's DisplayedChild, so page order and that list have to stay in
 * step.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Nordator.Mobile.SmartMeasure.Data;
using Nordator.Mobile.Components;
using Nordator.Mobile.Components.Droid;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Framework.Translation;
using Android.InputMethodServices;
using Android.Runtime;
using Android.Content;
using Android.Gestures;
using Android.Util;
using Android.Graphics;
using Android.Bluetooth;
using Nordator.Mobile.Components.API;
using Android.Preferences;
using Android.Text;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    /// <summary>
    /// Registered as the OnKeyboardActionListener of the calculator KeyboardView in OnCreateView,
    /// so each key of that keyboard arrives in OnKey. The press, release, text and swipe callbacks
    /// of the interface are left empty.
    /// </summary>
    public class TabSiteDimensionsFragment : Fragment, KeyboardView.IOnKeyboardActionListener
    {
        /// <summary>
        /// Filled from the default display in OnCreate. Dp multiplies by its Density, so offsets
        /// computed with Dp depend on OnCreate having run first.
        /// </summary>
        protected DisplayMetrics displayMetrics = new DisplayMetrics();
        /// <summary>
        /// CurrentArrow and CurrentCoordItem are set together, either when a dimension field is
        /// clicked (inch or locked mode) or when it gains focus (meter mode). FinishEdit reads both
        /// and needs them set before it runs.
        /// </summary>
        private WSArrowView CurrentArrow;
        private SingleCordData CurrentCoordItem = null;
        /// <summary>
        /// The meter-mode field that last had a focus change. While it is non-null the Bluetooth
        /// receiver writes a measured distance straight into it, and FinishEdit sets it back to
        /// null.
        /// </summary>
        private Android.Widget.EditText _currentField = null;
        private Activity _activity;
        private Android.Widget.ViewFlipper _viewFlipper;
        private Instance _instance;
        private Position _position;
        private Project _project;
        private KeyboardView myKeyboardView;
        private Keyboard myNumberKeyboard;
        /// <summary>
        /// ShowCustomKeyboard sets this and OnKey clears it after every key. As a result, only the
        /// first digit typed after the keyboard appears replaces the old text; later digits are
        /// appended.
        /// </summary>
        private bool isEditBegin;
        /// <summary>
        /// Rebuilt by RenewDetails with the non-deep coordinates of the section it last renewed.
        /// </summary>
        private List<SingleCordData> _coordData;
        /// <summary>
        /// Starts true. OnCreate clears it when the device lacks BLE, when no measuring device name
        /// is configured, or when the adapter is missing or off. It controls service binding,
        /// receiver registration and the colour of default arrows.
        /// </summary>
        private bool _isBtSupported = true;
        private int _xDelta;
        /// <summary>
        /// _yDelta and _lastY hold the drag reference of the measure-level indicator between its
        /// Down and Move events.
        /// </summary>
        private int _yDelta;
        private int _lastX;
        private int _lastY;
        /// <summary>
        /// Working coordinates of DrawArrow in displayed-image pixels. Each DrawArrow call
        /// overwrites them, and they carry no meaning between calls.
        /// </summary>
        private float _startX;
        private float _startY;
        private float _endX;
        private float _endY;
        /// <summary>
        /// The longest arrow length seen during the current AddArrows pass, reset to 0 at the start
        /// of each pass. DrawArrow compares each new arrow against it.
        /// </summary>
        private int LongestArrow = 0;
        protected BluetoothLeService _service;
        protected bool _isBound = false;
        private BluetoothLeServiceConnection _connection;
        /// <summary>
        /// A distance from the device that waits for an inclination message. It is kept only when
        /// no field had focus when it arrived, and it is cleared once used.
        /// </summary>
        protected float? _lastDistance = null;
        /// <summary>
        /// Result of the latest inclination classification, or null when no distance is pending.
        /// </summary>
        protected bool? _lastIsHorizontal = null;
        /// <summary>
        /// Holds one entry per page index: the text field of that page's "A" arrow. AddArrows
        /// replaces the entry on every redraw, and the Bluetooth receiver writes into it when no
        /// field has focus.
        /// </summary>
        protected List<TotalDims> totalDimsList;
        /// <summary>
        /// The coordinate of the longest arrow DrawArrow has found in the current pass. After each
        /// arrow it is copied into LongestCoordList for the displayed page.
        /// </summary>
        private SingleCordData LongestCoord = null;
        /// <summary>
        /// Indexed by page. OnActivityCreated fills it with one null per page, and DrawArrow stores
        /// each page's longest coordinate as the page is drawn.
        /// </summary>
        private List<SingleCordData> LongestCoordList;
        /// <summary>
        /// The value shown on the measure-level indicator. It is a single field shared by all
        /// pages. It is seeded from the section's MeterValue when empty and replaced by the result
        /// of the value dialog (request code 21).
        /// </summary>
        private string valueToShowOnMeasureLevel = "";
        /// <summary>
        /// Read once when the fragment object is created, so a later change of the unit setting
        /// applies only to a new fragment instance.
        /// </summary>
        private bool _isInch = SettingsProvider.Instance.MeasureUnit == "inch";


        /// <summary>
        /// Pairs a page index with the text field of that page's total dimension, so the Bluetooth
        /// receiver can find the field.
        /// </summary>
        public class TotalDims { 
            public TotalDims(TextView edTxt, int pgId) {
                editText = edTxt;
                pageID = pgId;
            }
            public TextView editText { get; set; }
            public int pageID { get; set; }
        }


        /// <summary>
        /// One object serves as both the bound-service connection and the broadcast receiver.
        /// OnStart binds it, OnResume registers it, OnPause unregisters it and OnStop unbinds the
        /// same instance.
        /// </summary>
        private class BluetoothLeServiceConnection : BroadcastReceiver, IServiceConnection
        {
            private TabSiteDimensionsFragment _fragment;

            public BluetoothLeServiceConnection(TabSiteDimensionsFragment fragment)
            {
                _fragment = fragment;
            }

            /// <summary>
            /// If the binder is of another type, nothing happens and _isBound stays false.
            /// Otherwise the service is initialised and asked to connect to the device address
            /// stored in the settings.
            /// </summary>
            public void OnServiceConnected(ComponentName name, IBinder service)
            {
                var serviceBinder = service as BluetoothLeService.BluetoothLeServiceBinder;
                if (serviceBinder != null)
                {
                    _fragment._service = serviceBinder.GetBluetoothLeService();
                    _fragment._isBound = true;
                    _fragment._service.Init();
                    _fragment._service.Connect(SettingsProvider.Instance.MeasureDeviceAddr);
                }
            }

            public void OnServiceDisconnected(ComponentName name)
            {
                _fragment._isBound = false;
            }

            /// <summary>
            /// Only ACTION_DATA_AVAILABLE is handled; the other actions in the filter reach this
            /// method and are ignored. A distance and an inclination can arrive in the same intent
            /// or in separate ones.
            /// </summary>
            public override void OnReceive(Context context, Intent intent)
            {
                var action = intent.Action;
                if (BluetoothLeService.ACTION_DATA_AVAILABLE == action)
                {
                    // A new distance always discards an earlier orientation. It is rounded to
                    // whole units with midpoints away from zero: 1234.5 gives 1235 and 1234.4
                    // gives 1234.
                    if (intent.HasExtra("distance"))
                    {
                        _fragment._lastDistance = intent.GetFloatExtra("distance", 0);
                        _fragment._lastIsHorizontal = null;
                        // With a field focused, the value is written at once and nothing stays
                        // pending. A following inclination is then ignored because _lastDistance
                        // is null again.
                        if (_fragment._currentField != null)
                        {
                            _fragment._currentField.Text = Math.Round((decimal)_fragment._lastDistance.Value, 0, MidpointRounding.AwayFromZero).ToString();
                            _fragment._currentField.SetSelection(_fragment._currentField.Text.Length);
                            _fragment._lastDistance = null;
                            _fragment._lastIsHorizontal = null;
                        }
                    }

                    // An inclination is only used while a distance is pending, and it is treated
                    // as radians. Values within π/4 of 0, or within π/4 of ±π, count as
                    // horizontal. For example, 0.5 and 2.5 give horizontal, while 1.2 and -1.6
                    // give vertical.
                    if (intent.HasExtra("inclination") && _fragment._lastDistance != null)
                    {
                        var inclination = intent.GetFloatExtra("inclination", 0);
                        _fragment._lastIsHorizontal = false;
                        if (inclination < Math.PI / 4 && inclination > -Math.PI / 4)
                        {
                            _fragment._lastIsHorizontal = true;
                        }
                        if (inclination > 3 * Math.PI / 4 && inclination <= Math.PI)
                        {
                            _fragment._lastIsHorizontal = true;
                        }
                        if (inclination >= -Math.PI && inclination < -3 * Math.PI / 4)
                        {
                            _fragment._lastIsHorizontal = true;
                        }
                        // _lastIsHorizontal was set to false above, so Value always has a result
                        // here. The toast only reports the orientation, which this method does not
                        // use further.
                        Toast.MakeText(context, _fragment._lastIsHorizontal.Value ? "Horizontal" : "Vertical", ToastLength.Short).Show();
                        // Without a focused field, the measurement goes to the displayed page's
                        // total dimension. The first matching totalDimsList entry gets the text,
                        // and the value is stored under the identifier of that page's longest
                        // coordinate. Both lookups expect AddArrows to have filled them for this
                        // page; an empty match makes the [0] index throw.
                        if (_fragment._currentField == null)
                        {
                            string valueToSet = Math.Round((decimal) _fragment._lastDistance.Value, 0, MidpointRounding.AwayFromZero).ToString();
                            _fragment.totalDimsList.Where(x => x.pageID == _fragment._viewFlipper.DisplayedChild).Select(x => x.editText).ToList()[0].Text = valueToSet;
                            _fragment.SetValueAndAutoCalc(_fragment.LongestCoordList[_fragment._viewFlipper.DisplayedChild].LocationIdentifier, valueToSet);
                            _fragment._lastDistance = null;
                            _fragment._lastIsHorizontal = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts density-independent pixels to pixels and truncates the result, so Dp(300) at
        /// density 2.625 gives 787.
        /// </summary>
        protected int Dp(int value)
        {
            return (int)(value * displayMetrics.Density);
        }

        /// <summary>
        /// Result of IsPossibleEditTotalDim. Editing the element measure is either allowed, blocked
        /// because the total dimension is auto-calculated, or blocked because the total dimension
        /// is fixed.
        /// </summary>
        private enum ResultPossibleEdit {
           isPossible,
           totalDimAuto,
           totalDimFix 
        }

        /// <summary>
        /// Ends a meter-mode edit. It warns about a too-small total, undoes the zoom applied on
        /// focus, turns an empty field into "?" and passes the text to SetValueAndAutoCalc. Called
        /// from the OK key and from editor actions.
        /// </summary>
        private void FinishEdit(EditText editText)
        {
            var currentLayout = (_viewFlipper.CurrentView as FrameLayout);
            var wallSection = _instance.WallSections.Where(x => x.InnerView != _position.InsideView).OrderBy(x => x.Orientation).ToList()[_viewFlipper.DisplayedChild];
            // Only coordinate "A" is checked against the element dimension of the same
            // orientation. od is that stored dimension and nd is the entered value.
            if (CurrentCoordItem.LocationIdentifier == "A")
            {
                if (CurrentArrow.dimText.Text != "")
                { 
                    // An element dimension that is not set ("?" once its field was cleared) reads
                    // as 0 and gives no warning.
                    float od;
                    float.TryParse(_instance.PositionDimensions.Where(x => x.Orientation == wallSection.Orientation && x.InstanceID == _instance.ID && x.Full && x.InsideView == _instance.InsideView).ToList()[0].Value, out od);
                    var nd = float.Parse(CurrentArrow.dimText.Text);
                    // This is only a warning; the smaller value is still stored below. For
                    // example, od 1200 and nd 1150 report a shortfall of 50.
                    if (od > nd) {
                        new AlertDialog.Builder(Activity)
                            .SetTitle(GlobalTranslation.Instance.Tx("Warnung"))
                            .SetMessage(GlobalTranslation.Instance.Tx("Das Gesamtmaß unterschreitet das Elementmaß um #1", (od - nd).ToString()))
                            .SetNeutralButton(GlobalTranslation.Instance.Tx("OK"), (s, a) =>
                                {
                                })
                            .Create().Show();
                    }
                }
            }

            _project.HasChanges = true;
            var imm = Activity.GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
            imm.HideSoftInputFromWindow(editText.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);

            // Moving the pivot back to the centre and resetting translation, scale and rotation
            // reverses the zoom and the 90° turn applied when the field gained focus. Rotation is
            // reset only on horizontal sections because only those are rotated.
            currentLayout.PivotX = currentLayout.Width / 2;
            currentLayout.PivotY = currentLayout.Height / 2;

            currentLayout.Animate().TranslationX(0);
            currentLayout.Animate().TranslationY(0);

            currentLayout.Animate().ScaleX(1);
            currentLayout.Animate().ScaleY(1);
            if (wallSection.Orientation == WallSectionOrientation.horizontal)
                currentLayout.Animate().Rotation(0);

            // An empty field is stored as "?". SetValueAndAutoCalc treats "?" as unset, just like
            // an empty value.
            if (editText.Text == "") {
                editText.Text = "?";
            }
            // _currentField is cleared after the value is stored, so later Bluetooth distances no
            // longer go into this field.
            SetValueAndAutoCalc(CurrentCoordItem.LocationIdentifier, editText.Text);
            _currentField = null;
        }
        


        /// <summary>
        /// The first entry of keyCodes is read as a character. "O" confirms, "&lt;" deletes one
        /// character, "A" clears, operators and "." are filtered, and anything else is appended.
        /// Keys are ignored unless the focused view is exactly an EditText; the exact type test
        /// also rejects subclasses.
        /// </summary>
        public void OnKey(Keycode primaryCode, Keycode[] keyCodes)
        {
            View root = base.Activity.Window.CurrentFocus;
            if (root == null || root.GetType() != typeof(EditText))
                return;



            EditText focusCurrent = (EditText)root;
            int staleLen = focusCurrent.Length();

            // keyCodes must contain at least one entry.
            var editingChar = ((char)keyCodes[0]).ToString();
            char editingCharValue;
            // Validity is checked on the text before this key is applied. OK therefore evaluates
            // and finishes only when the current expression passes ArithmeticEvaluator.Validate;
            // otherwise the key does nothing.
            var isValid = ArithmeticEvaluator.Validate(focusCurrent.Text);
            switch (editingChar)
            {
                // Okay Button
                case "O":
                    // The text is replaced by the evaluated result before FinishEdit stores it, so
                    // an expression never reaches the data. An empty or blank field skips
                    // evaluation.
                    if (isValid)
                    {
                        if (!String.IsNullOrWhiteSpace(focusCurrent.Text))
                        {
                            focusCurrent.Text = ArithmeticEvaluator.Evaluate(focusCurrent.Text).ToString();
                        }
                        HideCustomKeyboard();
                        FinishEdit(focusCurrent);
                        break;
                    }
                    break;
                // Backspace on Keyboard
                case "<":
                    // Removes the last character; on an empty field nothing happens.
                    if (focusCurrent.Length() > 0)
                        SetNewValue(focusCurrent.Text.Substring(0, (focusCurrent.Length() - 1)));

                    break;
                case "A":
                    SetNewValue("");
                    break;
                case "+":
                case "-":
                case "*":
                case "/":
                case ".":
                    // An operator or "." is added only to a non-empty field whose last character
                    // is not itself an operator or ".". So "12+" followed by "+" stays "12+", and
                    // an expression cannot start with an operator.
                    if (focusCurrent.Length() > 0)
                    {
                        editingCharValue = focusCurrent.Text[focusCurrent.Length() - 1];
                        if (!"+-/*.".Contains(editingCharValue))
                        {
                            // For ".", the text is scanned backwards through the current number. A
                            // "." found first blocks it; an operator, or reaching the start,
                            // allows it. So "1.5+2" becomes "1.5+2.", "1.5" stays unchanged and
                            // "12" becomes "12.".
                            if (editingChar != ".")
                                AddNewChar(editingChar);
                            else if (editingChar == ".")
                                for (int i = focusCurrent.Length() - 1; i >= 0; i--)
                                {
                                    if (focusCurrent.Text[i] == '.')
                                    {
                                        break;
                                    }
                                    else if ("+-*/".Contains(focusCurrent.Text[i]))
                                    {
                                        AddNewChar(editingChar);
                                        break;
                                    }
                                    else if (i == 0)
                                    {
                                        AddNewChar(editingChar);
                                        break;
                                    }
                                }
                        }
                    }
                    break;
                // Any other key, such as a digit, is appended. As the first key after the keyboard
                // opened it replaces the old value, so a field showing 1200 followed by 9 shows 9.
                default:
                    if (isEditBegin )
                    {
                        focusCurrent.Text = "";
                    }
                    AddNewChar(editingChar);
                    break;
            }
            // Cleared after every key, including operators and OK, so an operator typed first is
            // appended to the old value.
            isEditBegin = false;
        }

        /// <summary>
        /// AddNewChar and SetNewValue act on whatever view currently has focus and cast it without
        /// a check. OnKey only calls them after confirming that this view is an EditText.
        /// </summary>
        private void AddNewChar(string charToAdd)
        {
            View root = base.Activity.Window.CurrentFocus;
            EditText focusCurrent = (EditText)root;
            var valueToAdd = focusCurrent.Text + charToAdd;
            SetNewValue(valueToAdd);
        }

        private void SetNewValue(string text)
        {
            View root = base.Activity.Window.CurrentFocus;
            EditText focusCurrent = (EditText)root;
            focusCurrent.Text = text;
            focusCurrent.Text = text;
        }

        public void OnPress(Keycode primaryCode)
        {

        }

        public void OnRelease(Keycode primaryCode)
        {

        }

        public void OnText(Java.Lang.ICharSequence text)
        {

        }

        public void SwipeDown()
        {

        }

        public void SwipeLeft()
        {

        }

        public void SwipeRight()
        {

        }

        public void SwipeUp()
        {

        }

        /// <summary>
        /// Slides the keyboard down by the same 300 dp offset it starts with in OnCreateView and
        /// disables it; the view stays in the layout.
        /// </summary>
        public void HideCustomKeyboard()
        {
            myKeyboardView.Animate().TranslationY(Dp(300));
            myKeyboardView.Enabled = false;

        }

        /// <summary>
        /// Marks the start of an edit for OnKey and slides the keyboard into place. It also hides
        /// the system input method for the given view, so only the custom keyboard is shown.
        /// </summary>
        public void ShowCustomKeyboard(View view)
        {
            isEditBegin = true;
            this.myKeyboardView.Animate().TranslationY(0);
            myKeyboardView.Enabled = true;
            if (view != null)
                ((Android.Views.InputMethods.InputMethodManager)this.Activity.GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(view.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
        }

        /// <summary>
        /// Bluetooth support and the project, position and instance are resolved only once, here.
        /// If Bluetooth is switched on later, that takes effect only for a new fragment.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _activity = Activity;
            totalDimsList = new List<TotalDims>();
            Activity.WindowManager.DefaultDisplay.GetMetrics(displayMetrics);
            // Any one of four conditions disables Bluetooth: no BLE feature, an empty device name
            // setting, no default adapter, or an adapter that is switched off.
            if (!_activity.PackageManager.HasSystemFeature(Android.Content.PM.PackageManager.FeatureBluetoothLe))
            {
                _isBtSupported = false;

            }

            if (SettingsProvider.Instance.BluetoothDeviceName == "") {
                _isBtSupported = false;
            }
            if (BluetoothAdapter.DefaultAdapter == null) {
                _isBtSupported = false;
            } else if (!BluetoothAdapter.DefaultAdapter.IsEnabled) {
                _isBtSupported = false;
            }

            // The IDs come from ProjectsProvider. The project and instance lookups take the first
            // match and throw when there is none.
            var projID = ProjectsProvider.Instance.ProjID;
            var posID = ProjectsProvider.Instance.PosID;
            var instID = ProjectsProvider.Instance.InstID;

            _project = ProjectsProvider.Instance.projects.Where(x => x.ID == projID).ToList()[0];

            _position = ProjectsProvider.Instance.LoadPositionAndInstance(projID, posID, instID);

            _instance = _position.Instances.Where(x => x.ID == instID).ToList()[0];

            SetHasOptionsMenu(true);
        }

        /// <summary>
        /// The keyboard starts 300 dp below its place, which hides it, and reports keys to this
        /// fragment. Dp uses displayMetrics, which is already filled because a fragment's OnCreate
        /// runs before OnCreateView.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.TabSiteDimensionsFragment, container, false);
            myNumberKeyboard = new Android.InputMethodServices.Keyboard(Activity, Resource.Xml.CalcKeyboard);
            myKeyboardView = view.FindViewById<KeyboardView>(Resource.Id.keyboardview);
            myKeyboardView.TranslationY = Dp(300);
            myKeyboardView.Keyboard = myNumberKeyboard;
            myKeyboardView.PreviewEnabled = false;
            myKeyboardView.OnKeyboardActionListener = this;
            return view;
        }


        /// <summary>
        /// Runs after OnCreateView, so View is available for SetViewFlipperPages to find the
        /// ViewFlipper.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            _coordData = new List<SingleCordData>();
            
            SetupBluetooth();
            SetViewFlipperPages();
            // Created after the pages exist, so it gets one slot per page. AddArrows in
            // SetViewFlipperPages only posts its drawing, and the posted code that writes into
            // this list runs after this method has returned.
            LongestCoordList = new List<SingleCordData>();
            for (var i = 0; i < _viewFlipper.ChildCount; i++)
            {
                LongestCoordList.Add(null);
            }
        }

        /// <summary>
        /// Binding creates the service if needed; OnServiceConnected then initialises it and
        /// connects to the configured device. OnStop unbinds the same connection object.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            if (_isBtSupported)
            {
                _connection = new BluetoothLeServiceConnection(this);
                Intent gattServiceIntent = new Intent(_activity, typeof(BluetoothLeService));
                _activity.BindService(gattServiceIntent, _connection, Bind.AutoCreate);
            }
        }

        /// <summary>
        /// AdjustNothing stops the input method from resizing the layout, so the page sizes that
        /// arrow positions are computed from stay unchanged. The receiver registered here is
        /// unregistered in OnPause.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            base.Activity.Window.SetSoftInputMode(SoftInput.AdjustNothing);

            if (_isBtSupported)
            {
                _activity.RegisterReceiver(_connection, MakeGattUpdateIntentFilter());
            }
            SectionLinesManager.selectSectionLineByID(0);
            SectionLinesManager.showSectionLines();
        }

        public override void OnPause()
        {
            base.OnPause();
            if (_isBtSupported)
            {
                _activity.UnregisterReceiver(_connection);
            }
        }

        public override void OnStop()
        {
            base.OnStop();
            if (_isBtSupported)
            {
                _activity.UnbindService(_connection);
            }
            SectionLinesManager.hideSectionLines(true);

        }

        /// <summary>
        /// Hides the input method, then clears the image drawables on every page so the views no
        /// longer reference the decoded bitmaps.
        /// </summary>
        public override void OnDestroyView()
        {
            var imm = Activity.GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
            imm.HideSoftInputFromWindow(View.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
            base.OnDestroyView();
            for (int i = _viewFlipper.ChildCount-1; i >= 0; i--)
            {
                var frame = _viewFlipper.GetChildAt(i) as FrameLayout;
                for (int j = frame.ChildCount -1; j >= 0; j--)
                {
                    var x = frame.GetChildAt(j);
                    if (x is ImageView)
                    {
                        (x as ImageView).SetImageDrawable(null);
                    }
                }
            }
        }

        /// <summary>
        /// Drops the references to the activity, the flipper and the loaded data.
        /// </summary>
        public override void OnDestroy()
        {
            _activity = null;
            _viewFlipper = null;
            _instance = null;
            _position = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Builds one FrameLayout page per wall section that is not on the position's inside view,
        /// in orientation order. This is the same filtered, sorted list that other methods index
        /// with DisplayedChild. The image is added first, so it is child 0 of its page, which
        /// DrawArrow and AddArrows expect.
        /// </summary>
        private void SetViewFlipperPages()
        {
            _viewFlipper = View.FindViewById<ViewFlipper>(Resource.Id.view_flipper);
            _viewFlipper.RemoveAllViews();
            foreach (WallSection section in _instance.WallSections.Where(x => x.InnerView != _position.InsideView).OrderBy(x => x.Orientation).ToList())
            {
                FrameLayout layout = new FrameLayout(_activity);
                layout.LayoutParameters = new Android.Widget.FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                layout.SetForegroundGravity(GravityFlags.Center);

                Android.Widget.ImageView imageView = new ImageView(_activity);
                // The image view takes the section ID as its view ID.
                imageView.Id = section.ID;
                imageView.SetScaleType(Android.Widget.ImageView.ScaleType.CenterInside);
                imageView.SetAdjustViewBounds(true);
                Android.Widget.FrameLayout.LayoutParams imageParams = new Android.Widget.FrameLayout.LayoutParams(section.Orientation == WallSectionOrientation.vertical ? ViewGroup.LayoutParams.WrapContent : ViewGroup.LayoutParams.WrapContent,
                    section.Orientation == WallSectionOrientation.vertical ? ViewGroup.LayoutParams.WrapContent : ViewGroup.LayoutParams.WrapContent);
                imageParams.Gravity = GravityFlags.Center;
                layout.AddView(imageView, imageParams);

                _viewFlipper.AddView(layout);

                // A section type of -1 means none was chosen yet. The stored default for doors or
                // windows is copied; if there is none, type 1 with meter level is used and this
                // section becomes the default. Vertical sections never keep meter level, and the
                // indicator starts in the middle.
                if (section.SelectedWallSection == -1)
                {
                    if (section.IsDoor)
                    {
                        if (ProjectsProvider.Instance.DefaultWallSectionTypeForDoor != null)
                        {
                            section.SelectedWallSection = ProjectsProvider.Instance.DefaultWallSectionTypeForDoor.SelectedWallSection;
                            section.IsMeterLevel = section.Orientation == WallSectionOrientation.vertical ? false : ProjectsProvider.Instance.DefaultWallSectionTypeForDoor.IsMeterLevel;
                            section.IndicatorState = IndicatorState.Middle;
                        }
                        else
                        {
                            section.SelectedWallSection = 1;
                            section.IsMeterLevel = true;
                            section.IndicatorState = IndicatorState.Middle;
                            ProjectsProvider.Instance.DefaultWallSectionTypeForDoor = section;
                            if (section.Orientation == WallSectionOrientation.vertical)
                            {
                                section.IsMeterLevel = false;
                            }
                        }
                    } else
                    {
                        if (ProjectsProvider.Instance.DefaultWallSectionTypeForWindow != null)
                        {
                            section.SelectedWallSection = ProjectsProvider.Instance.DefaultWallSectionTypeForWindow.SelectedWallSection;
                            section.IsMeterLevel = section.Orientation == WallSectionOrientation.vertical ? false : ProjectsProvider.Instance.DefaultWallSectionTypeForWindow.IsMeterLevel;
                            section.IndicatorState = IndicatorState.Middle;
                        }
                        else
                        {
                            section.SelectedWallSection = 1;
                            section.IsMeterLevel = true;
                            section.IndicatorState = IndicatorState.Middle;
                            ProjectsProvider.Instance.DefaultWallSectionTypeForWindow = section;
                            if (section.Orientation == WallSectionOrientation.vertical)
                            {
                                section.IsMeterLevel = false;
                            }
                        }
                    }
                }

                // ImageTool.DecodeResource receives !InnerView as its third argument for vertical
                // sections and as its fourth for horizontal ones. ChangeSection uses the same
                // split when it decodes again.
                if (section.Orientation == WallSectionOrientation.vertical)
                {
                    imageView.SetImageBitmap(ImageTool.DecodeResource(Resources, GetSectionResource(section), !section.InnerView, false));
                }
                else
                {
                    imageView.SetImageBitmap(ImageTool.DecodeResource(Resources, GetSectionResource(section), false, !section.InnerView));
                }

                
            }
            // Arrow drawing is posted to the image, so it uses measured sizes once layout has run.
            // An instance with only inside-view sections has no page to draw on.
            if (_viewFlipper.ChildCount > 0)
                AddArrows();
            // Shared by all events of the handler below. They hold the Down position for swipe
            // detection and a flag that lets a long press change the section only once.
            float lastX = 0, lastY = 0;
            bool longClickFlag = true;
            // Down stores the position. A Move more than 1000 ms after Down on a horizontal page
            // picks the indicator third from Y and changes the section once the arrows have faded.
            // An Up within 1000 ms is a swipe. A later Up either applies the long press, if Move
            // did not, or re-arms the flag.
            _viewFlipper.Touch += new EventHandler<View.TouchEventArgs>((object sender, View.TouchEventArgs e) =>
                {
                    switch (e.Event.Action)
                    {
                        case MotionEventActions.Down:
                            lastX = e.Event.GetX();
                            lastY = e.Event.GetY();
                            break;
                        case MotionEventActions.Move:
                            if (e.Event.EventTime - e.Event.DownTime > 1000)
                            {
                                var section = _instance.WallSections.Where(x => x.InnerView != _position.InsideView).OrderBy(x => x.Orientation).ToList()[_viewFlipper.DisplayedChild];
                                if (longClickFlag && section.Orientation == WallSectionOrientation.horizontal) {
                                    var currentLayout = (_viewFlipper.CurrentView as FrameLayout);
                                    section.IsMeterLevel = true;
                                    // The page height is split into thirds. On a 900 px page, Y
                                    // below 297 is Top, below 594 is Middle, and anything else is
                                    // Bottom.
                                    if (e.Event.GetY() < currentLayout.Height * 0.33f) {
                                        section.IndicatorState = IndicatorState.Top;
                                    } else if (e.Event.GetY() < currentLayout.Height * 0.66f) {
                                        section.IndicatorState = IndicatorState.Middle;
                                    } else {
                                        section.IndicatorState = IndicatorState.Bottom;
                                    }
                                    // ChangeSection runs from the end action of the fade with
                                    // changeOther false, so only the current page is rebuilt. The
                                    // flag stops further Move events from repeating it.
                                    FadeOutAllArrowsAndThenChangeSection(section);

                                    longClickFlag = false;
                                }
                            }
                            break;
                        case MotionEventActions.Up:
                            if (e.Event.EventTime - e.Event.DownTime <= 1000)
                            {
                                float currentX = e.Event.GetX();
                                float currentY = e.Event.GetY();
                                // Only a mostly horizontal movement counts as a swipe; a tap or
                                // vertical drag does nothing. Moving the finger right (Down at x
                                // 100, Up at x 400) shows the previous page, and moving it left
                                // shows the next one.
                                if (Math.Abs(currentX - lastX) > Math.Abs(currentY - lastY))
                                {
                                    HideCustomKeyboard();
                                    // At the first or last page, the break leaves the switch, so
                                    // neither the page nor the arrows change.
                                    if (lastX < currentX)
                                    {
                                        if (_viewFlipper.DisplayedChild == 0)
                                            break;
                                        _viewFlipper.SetInAnimation(_activity,
                                            Resource.Animation.in_from_left);
                                        _viewFlipper.SetOutAnimation(_activity,
                                            Resource.Animation.out_to_right);
                                        _viewFlipper.ShowPrevious();
                                        SectionLinesManager.selectSectionLineByID(_viewFlipper.DisplayedChild);
                                    }
                                    if (lastX > currentX)
                                    {
                                        if (_viewFlipper.DisplayedChild == _viewFlipper.ChildCount - 1)
                                            break;
                                        _viewFlipper.SetInAnimation(_activity,
                                            Resource.Animation.in_from_right);
                                        _viewFlipper.SetOutAnimation(_activity,
                                            Resource.Animation.out_to_left);
                                        _viewFlipper.ShowNext();
                                        SectionLinesManager.selectSectionLineByID(_viewFlipper.DisplayedChild);
                                    }
                                    // Draws the arrows of the new page. AddArrows' child-count
                                    // check skips a page that still has its arrows.
                                    AddArrows();
                                }
                            } else
                            {
                                // A long press without a preceding Move applies the indicator
                                // position here. It calls ChangeSection with changeOther left
                                // true, so with two pages the other page's section is renewed as
                                // well.
                                var section = _instance.WallSections.Where(x => x.InnerView != _position.InsideView).OrderBy(x => x.Orientation).ToList()[_viewFlipper.DisplayedChild];
                                if (longClickFlag && section.Orientation == WallSectionOrientation.horizontal) {
                                    var currentLayout = (_viewFlipper.CurrentView as FrameLayout);
                                    section.IsMeterLevel = true;
                                    if (e.Event.GetY() < currentLayout.Height * 0.33f) {
                                        section.IndicatorState = IndicatorState.Top;
                                    } else if (e.Event.GetY() < currentLayout.Height * 0.66f) {
                                        section.IndicatorState = IndicatorState.Middle;
                                    } else {
                                        section.IndicatorState = IndicatorState.Bottom;
                                    }
                                    ChangeSection(section); 
                                } 
                                else {
                                    // After a long press that Move already handled, the flag is
                                    // re-armed for the next press.
                                    longClickFlag = true;
                                }
                            }
                            break;
                    }
                });
        }



        /// <summary>
        /// Adds a measure-level indicator (view ID 997) to the current page at the given position
        /// and wires its touch handling. A tap near the left edge opens the value dialog, a drag
        /// snaps it to top, middle or bottom, and a drag above the top removes it and turns meter
        /// level off.
        /// </summary>
        private void AddOrRemoveMeasureLevelIndicator(IndicatorState indicatorPos)
        {
            var wallSection = _instance.WallSections.Where(x => x.InnerView != _position.InsideView).OrderBy(x => x.Orientation).ToList()[_viewFlipper.DisplayedChild];

            FrameLayout currentLayout = (_viewFlipper.CurrentView as FrameLayout);
            ImageView img = FindImageView();



            // The shared indicator value is seeded from this section's MeterValue when empty. When
            // the two differ, as after the value dialog, the shared value is written into the
            // section and saved.
            if (valueToShowOnMeasureLevel == "") {
                valueToShowOnMeasureLevel = wallSection.MeterValue;
            }
            if (valueToShowOnMeasureLevel != wallSection.MeterValue) {
                wallSection.MeterValue = valueToShowOnMeasureLevel;
                _instance.WallSections.Save();
            }


            // Vertical gap between the page and the centred image: a 1000 px page with an 800 px
            // image gives 100.
            int addTop = (currentLayout.Height - img.Height) / 2;
            var WallSectionMeasureIndicator = new MeasureLevelView(this.Activity) {
                Id = 997,
                measureLevelValue = valueToShowOnMeasureLevel + " [m]"
            };
            // The indicator starts 200 px above the page and slides in to its target.
            WallSectionMeasureIndicator.TranslationY = -200;

            wallSection.IndicatorState = indicatorPos;
            // The targets match DrawArrow's mlIndicatorY plus the gap. Top sits at the image top,
            // Middle at half its height, and Bottom 40 dp above its bottom.
            switch (indicatorPos)
            {
                case IndicatorState.Top:
                    WallSectionMeasureIndicator.Animate().TranslationY(0 + addTop);
                    break;
                case IndicatorState.Middle:
                    WallSectionMeasureIndicator.Animate().TranslationY(img.Height / 2 + addTop);
                    break;
                case IndicatorState.Bottom:
                    WallSectionMeasureIndicator.Animate().TranslationY(img.Height - DeviceInfoProvider.DpToPxInt(40) + addTop);
                    break;
                default:
                    break;
            }


            // As wide as the page and 20 dp high.
            FrameLayout.LayoutParams builderLayout = new FrameLayout.LayoutParams(currentLayout.Width, DeviceInfoProvider.DpToPxInt(20));
            WallSectionMeasureIndicator.LayoutParameters = builderLayout;

            currentLayout.AddView(WallSectionMeasureIndicator);


            // A Down event is handled twice, by the dialog check below and by the drag switch. So
            // a tap near the left edge also fades the arrows and starts a drag.
            WallSectionMeasureIndicator.Touch += new EventHandler<View.TouchEventArgs>((object s, View.TouchEventArgs e) => {

                if (e.Event.Action == MotionEventActions.Down) {
                    // A tap within 48 dp of the left edge opens the value dialog with request code
                    // 21; OnActivityResult applies its result.
                    if (e.Event.GetX() < DeviceInfoProvider.DpToPx(48)) {
                        MeasureLevelValueEditFragment dlg = new SmartMeasure.Droid.MeasureLevelValueEditFragment(valueToShowOnMeasureLevel);
                        dlg.SetTargetFragment(this, 21);
                        dlg.ShowsDialog = true;
                        dlg.Show(this.FragmentManager, "Set value in Meter");
                    }
                }





                // Raw screen Y is used so that the indicator's own movement does not shift the
                // reference. With Down at raw 600 and TranslationY 450, _yDelta is 150, and a Move
                // to raw 500 places the indicator at 350.
                var rawY = (int)e.Event.RawY;
                switch (e.Event.Action)
                {
                    case MotionEventActions.Down:
                        FrameLayout.LayoutParams u = (FrameLayout.LayoutParams)WallSectionMeasureIndicator.LayoutParameters;
                        FadeOutAllArrows();
                        _yDelta = rawY - Convert.ToInt32(WallSectionMeasureIndicator.TranslationY);
                        _lastY = rawY;
                        break;
                    case MotionEventActions.Move:
                        FrameLayout.LayoutParams layoutParams = (FrameLayout.LayoutParams)WallSectionMeasureIndicator.LayoutParameters;
                        var delta = _lastY - rawY;
                        WallSectionMeasureIndicator.TranslationY = rawY - _yDelta;

                        var newHeight = -(currentLayout.Height - img.Height) + DeviceInfoProvider.DpToPxInt(20);

                        Android.Util.Log.Info("info", WallSectionMeasureIndicator.TranslationY + " - [" + rawY + "] - " +  newHeight + ", delta: " + _yDelta);
                        break;
                    case MotionEventActions.Up:
                        // If the indicator is dragged above the page by more than its own height,
                        // it is hidden and meter level is switched off for the section and as the
                        // provider default. ChangeSection then rebuilds the page with the
                        // non-meter-level data.
                        if (WallSectionMeasureIndicator.TranslationY < -WallSectionMeasureIndicator.Height)
                        {
                            WallSectionMeasureIndicator.Visibility = ViewStates.Gone;
                            wallSection.IsMeterLevel = false;
                            ProjectsProvider.Instance.DefaultIsMeterLevel = false;
                            ChangeSection(wallSection, false);
                        } else
                        {
                            var oldIndicator = wallSection.IndicatorState;
                            // Otherwise the indicator snaps by its position relative to the page
                            // height: below 25% to Top, below 65% to Middle, else to Bottom. On a
                            // 1000 px page, 200 gives Top, 500 Middle and 700 Bottom. The Bottom
                            // snap subtracts twice the indicator height instead of the 40 dp used
                            // at first placement.
                            if (WallSectionMeasureIndicator.TranslationY < currentLayout.Height * 0.25f){
                                WallSectionMeasureIndicator.Animate().TranslationY(0 + addTop);
                                wallSection.IndicatorState = IndicatorState.Top;
                            }
                            if (WallSectionMeasureIndicator.TranslationY >= currentLayout.Height * 0.25f)
                            {
                                if (WallSectionMeasureIndicator.TranslationY < currentLayout.Height * 0.65f )
                                {
                                    WallSectionMeasureIndicator.Animate().TranslationY(img.Height / 2 + addTop);
                                    wallSection.IndicatorState = IndicatorState.Middle;
                                } else
                                {
                                    WallSectionMeasureIndicator.Animate().TranslationY(img.Height - (WallSectionMeasureIndicator.Height * 2) + addTop);
                                    wallSection.IndicatorState = IndicatorState.Bottom;
                                }
                            }
                            // The arrows are removed at once, but the image and indicator stay.
                            // That leaves two children, so AddArrows' check passes, and the arrows
                            // are drawn again without a second indicator when the snap animation
                            // ends.
                            RemoveArrowsFromCurrentViewWithoutMeasureIndicator();
                            WallSectionMeasureIndicator.Animate().WithEndAction(
                                       new Java.Lang.Runnable(() =>
                                           {
                                               AddArrows(true, false);
                                           })
                                       );
                            // Only a changed position renews the details, which replaces the
                            // section's entries with fresh ones that have no values. This runs
                            // before the end action, so the redraw reads the new entries.
                            if (wallSection.IndicatorState != oldIndicator)
                            {
                                RenewDetails(wallSection);
                            }
                            _instance.WallSections.Save();
                        }
                        break;
                }
            });
        }

        /// <summary>
        /// Positions an arrow from a coordinate given in the drawable's own pixels. It scales the
        /// ends, pins the flexible end to the indicator, writes the coordinate back, places and
        /// sizes the arrow in the page, mirrors it for outside-view sections and records the page's
        /// longest arrow.
        /// </summary>
        private WSArrowView DrawArrow(WSArrowView arrow, SingleCordData coordItem, float scale = 1.0f)
        {
            WallSection selectedWallSection = _instance.WallSections.Where(x => x.InnerView != _position.InsideView).OrderBy(x => x.Orientation).ToList()[_viewFlipper.DisplayedChild];
            FrameLayout currentLayout = (_viewFlipper.CurrentView as FrameLayout);
            ImageView image = (currentLayout.GetChildAt(0) as ImageView);

            int width = image.Width;
            int height = image.Height;


            MeasureLevelView WallSectionMeasureIndicator = currentLayout.FindViewById<MeasureLevelView>(997);
            
            
            // scale is the displayed width divided by the intrinsic width. At 0.5, Start (400,
            // 100) becomes (200, 50).
            _startX = coordItem.Start.X *scale;
            _startY = coordItem.Start.Y * scale;
            _endX = coordItem.End.X * scale;
            _endY = coordItem.End.Y * scale;

            float mlIndicatorY;
            // Indicator Y in displayed-image pixels. These are the same positions
            // AddOrRemoveMeasureLevelIndicator animates to, without the page gap.
            switch (selectedWallSection.IndicatorState)
            {
                case IndicatorState.Top:
                    mlIndicatorY = 0;
                    break;
                case IndicatorState.Middle:
                    mlIndicatorY = height / 2;
                    break;
                case IndicatorState.Bottom:
                    mlIndicatorY = height - DeviceInfoProvider.DpToPxInt(40);
                    break;
                default:
                    mlIndicatorY = height / 2;
                    break;
            }

            // A flexible start or end is moved to 20 dp below the indicator, so the arrow follows
            // the indicator. Other states keep the stored ends.
            switch (coordItem.FlexCordState)
            {
                case FlexibleCoordState.Start:
                    _startY = mlIndicatorY + DeviceInfoProvider.DpToPx(20);
                    break;
                case FlexibleCoordState.End:
                    _endY = mlIndicatorY + DeviceInfoProvider.DpToPx(20);
                    break;
                case FlexibleCoordState.withoutRedraw:
                    break;
                case FlexibleCoordState.None:
                    break;
                default:
                    break;
            }
            // The coordinate item from the provider's data is overwritten with the unscaled
            // result, so a moved flexible end stays moved. For example, with image height 800,
            // Middle and scale 0.5, Y becomes 400 + 20 dp and is stored as (400 + 20 dp) / 0.5.
            coordItem.Start = new Nordator.Mobile.Components.PointF(_startX / scale, _startY / scale);
            coordItem.End = new Nordator.Mobile.Components.PointF(_endX / scale, _endY / scale);


            // Offset of the image inside the page. The arrow's top-left is the smaller scaled end
            // plus this offset.
            var horizontalMargin = (currentLayout.Width - image.Width) / 2;
            var verticalMargin = (currentLayout.Height - image.Height) / 2;


            arrow.X = Convert.ToInt32(Math.Min(_startX, _endX)) + horizontalMargin;
            arrow.Y = Convert.ToInt32(Math.Min(_startY, _endY)) + verticalMargin;
            // Vertical sections measure the arrow length along X, horizontal ones along Y.
            if (selectedWallSection.Orientation == WallSectionOrientation.vertical) {
                arrow.length = Convert.ToInt32(Math.Abs(_startX - _endX));
            } else {
                arrow.length = Convert.ToInt32(Math.Abs(_startY - _endY));  
            }


            // Outside-view sections flip the arrow's position. Horizontal ones mirror X across the
            // page width (300 becomes 780 on a 1080 px page), and vertical ones mirror Y across
            // the page height.
            if (!selectedWallSection.InnerView && selectedWallSection.Orientation == WallSectionOrientation.horizontal)
            {
                arrow.X = Convert.ToInt32(currentLayout.Width) - arrow.X ;
            }

            if (!selectedWallSection.InnerView && selectedWallSection.Orientation == WallSectionOrientation.vertical)
            {
                arrow.Y = Convert.ToInt32(currentLayout.Height) - arrow.Y;
            }

            // If the indicator is at the bottom with a flexible start, or at the top with a
            // flexible end, the arrow moves 40 dp right. The working X values shift too, but only
            // after the coordinate was written back, so the stored data is unaffected.
            if (selectedWallSection.IndicatorState == IndicatorState.Bottom && coordItem.FlexCordState == FlexibleCoordState.Start)
            {
                arrow.X = arrow.X + DeviceInfoProvider.DpToPxInt(40);
                _startX = _startX + DeviceInfoProvider.DpToPx(40);
                _endX = _endX + DeviceInfoProvider.DpToPx(40);
            }
            if (selectedWallSection.IndicatorState == IndicatorState.Top && coordItem.FlexCordState == FlexibleCoordState.End)
            {
                arrow.X = arrow.X + DeviceInfoProvider.DpToPxInt(40);
                _startX = _startX + DeviceInfoProvider.DpToPx(40);
                _endX = _endX + DeviceInfoProvider.DpToPx(40);
            }





            // Arrows whose identifier appears in the groups are compared with the longest arrow of
            // this pass. LongestCoordList for the page is updated after every arrow, so it ends up
            // holding the longest one.
            Groups groups = GetGroupsForWallSection(selectedWallSection);

            foreach (Group group in groups.ContentGroups)
            {
                foreach (SingleCordData item in group.ContentCoordData)
                {
                    if (item.LocationIdentifier == coordItem.LocationIdentifier)
                    {
                        if (arrow.length > LongestArrow) {
                            LongestArrow = arrow.length;
                            LongestCoord = item;
                        }
                    }
                }
            }
            LongestCoordList[_viewFlipper.DisplayedChild] = LongestCoord;
            return arrow;
        }



        /// <summary>
        /// Uses the instance's position dimensions for the section's orientation and inside view,
        /// and the full one must exist. An auto-calculated total gives totalDimAuto. Otherwise,
        /// more than one element dimension with none auto-calculated gives totalDimFix, and every
        /// other case gives isPossible. So two manual element dimensions give totalDimFix, while
        /// one auto or a single one gives isPossible.
        /// </summary>
        private ResultPossibleEdit IsPossibleEditTotalDim(WallSection wallSection)
        {
            var TotalDimPos = _instance.PositionDimensions.Where(x => x.Orientation == wallSection.Orientation && x.InstanceID == _instance.ID && x.Full && x.InsideView == _instance.InsideView).ToList()[0];
            var ElementsDims = _instance.PositionDimensions.Where(x => x.Orientation == wallSection.Orientation && x.InstanceID == _instance.ID && !x.Full && x.InsideView == _instance.InsideView).ToList();
            if (TotalDimPos.IsAutoCalced) {
                return ResultPossibleEdit.totalDimAuto;
            } else {
                if (ElementsDims.Count > 1) {
                    if (ElementsDims.Where(x => x.IsAutoCalced == true).Count() == 0) {
                        if (TotalDimPos.IsAutoCalced == false)
                        {
                            return ResultPossibleEdit.totalDimFix;
                        }
                    }
                }
                return ResultPossibleEdit.isPossible;
            }
        }

        /// <summary>
        /// Draws the arrows of the displayed page after layout, optionally with a grow animation
        /// and the measure-level indicator. Called after swipes, section changes and stored values.
        /// LongestArrow and LongestCoord are reset for each pass.
        /// </summary>
        private void AddArrows(bool withAnimation = true, bool withIndicator = true)
        {
            LongestArrow = 0;
            LongestCoord = null;
            WallSection selectedWallSection = _instance.WallSections.Where(x => x.InnerView != _position.InsideView).OrderBy(x => x.Orientation).ToList()[_viewFlipper.DisplayedChild];

            FrameLayout currentLayout = (_viewFlipper.CurrentView as FrameLayout);
            ImageView img = (currentLayout.GetChildAt(0) as ImageView);

            // If the page holds more than the image and one other view, it counts as already drawn
            // and nothing happens. Callers that need a redraw must remove the arrows first.
            if (currentLayout.ChildCount <= 2) { //Wenn ein Pfeil vorhanden ist oder 2x hinzugefügt wird und nur ein mal entfernt (einmal ist immer die Ansicht selber)
                // Posting waits until the image has been laid out, so its measured width is known.
                img.Post(() =>
                    {
                        // Ratio of displayed to intrinsic drawable width, e.g. 540 / 1080 = 0.5.
                        // All coordinates are scaled by this ratio.
                        var scale = (float)img.Width / (float)img.Drawable.IntrinsicWidth;
                        var width = img.Width;
                        var height = img.Height;


                        Groups groups = GetGroupsForWallSection(selectedWallSection);

                        foreach (Group group in groups.ContentGroups)
                        {
                            // Deep measures get no arrow here and no detail entry in RenewDetails.
                            foreach (SingleCordData item in group.ContentCoordData.Where(x => x.IsDeepMeasure == false)) {
                                WSArrowView arrowView;

                                //ANfang des einstellen der Dimensionen
                                List<string> measureValue = (selectedWallSection.Details.Where(x => x.LocationID == item.LocationIdentifier).Select(x => x.Value).ToList());
                                List<string> measureComment = (selectedWallSection.Details.Where(x => x.LocationID == item.LocationIdentifier).Select(x => x.Comment).ToList());
                                // A coordinate without a detail entry triggers RenewDetails, which
                                // recreates every entry of the section without values. The value
                                // is then read again.
                                if (measureValue.Count == 0) {
                                    RenewDetails(selectedWallSection);
                                    measureValue = (selectedWallSection.Details.Where(x => x.LocationID == item.LocationIdentifier).Select(x => x.Value).ToList());
                                }

                                // The "?" placeholder is shown as an empty field.
                                if (measureValue[0] == "?")
                                {
                                    measureValue[0] = "";
                                }
                                // This branch handles inch mode, and element measures whose total
                                // dimension may not be edited. The arrow is built with its last
                                // constructor argument false and shows the stored millimetres
                                // converted to inches. A click opens the custom keyboard and makes
                                // it the current arrow.
                                if (_isInch || (IsPossibleEditTotalDim(selectedWallSection) != ResultPossibleEdit.isPossible && item.IsElementMeasure))
                                {
                                    //measureValue ist der Wert im Spiechenr, welcher in MM ist, falls dieser fehlt, entsprechend leere Strin0ge
                                    //wird verfahren falls der Wert fehlt, aber der Zoll Wert einmal benötigt wird. trotzdem im Speicher vorhanden

                                    arrowView = new Nordator.Mobile.Components.Droid.WSArrowView(this.Activity, ((item.Start.Y == item.End.Y) ? Android.Widget.Orientation.Horizontal : Android.Widget.Orientation.Vertical), false);
                                    arrowView.dimText.Text = measureValue.Count > 0 ? (measureValue[0] == "" ? "" : Inch.MmToInch(Globalization.floatParse(measureValue[0])) + "") : "";
                                    arrowView.dimText.Click += new EventHandler((object sender, EventArgs e) =>
                                        {
                                            ShowCustomKeyboard((View)sender);
                                            CurrentCoordItem = item;
                                            CurrentArrow = arrowView;
                                        });
                                } else
                                {
                                    // Meter mode shows the stored millimetre text unchanged.
                                    arrowView = new Nordator.Mobile.Components.Droid.WSArrowView(this.Activity, ((item.Start.Y == item.End.Y) ? Android.Widget.Orientation.Horizontal : Android.Widget.Orientation.Vertical), true);
                                    arrowView.dimText.Text = measureValue.Count > 0 ? (measureValue[0]) : "";
                                }
                                // The text width in a default Paint decides whether the label fits
                                // on the arrow line or is moved aside.
                                Paint paint = new Paint();
                                float stringWidth = paint.MeasureText(arrowView.dimText.Text);
                                arrowView.arrow.IsDimArrow = true;
                                arrowView.arrow.StringWidth = stringWidth;

                                // Default coordinates get their own colour only when Bluetooth is
                                // available.
                                if (_isBtSupported && item.IsDefault)
                                {
                                    arrowView.arrow.color = ColorProvider.FromRGB(AppColors.WSDefaultArrowColor);
                                    arrowView.dimText.SetTextColor(ColorProvider.FromRGB(AppColors.WSDefaultArrowColor));
                                    arrowView.dimText.SetHintTextColor(ColorProvider.FromRGB(AppColors.WSDefaultArrowColor));
                                }
                                else
                                {
                                    arrowView.arrow.color = ColorProvider.FromRGB(AppColors.WSArrowColor);
                                    arrowView.dimText.SetTextColor(ColorProvider.FromRGB(AppColors.WSArrowColor));
                                    arrowView.dimText.SetHintTextColor(ColorProvider.FromRGB(AppColors.WSArrowColor));

                                    arrowView.comText.SetTextColor(ColorProvider.FromRGB(AppColors.WSArrowColor));
                                }

                                arrowView.comText.Text = measureComment.Count > 0 ? measureComment[0] : "";

                                // Arrows grow from zero scale when animated.
                                if (withAnimation)
                                {
                                    arrowView.ScaleX = 0;
                                    arrowView.ScaleY = 0;
                                    arrowView.Animate().ScaleX(1);
                                    arrowView.Animate().ScaleY(1);
                                }


                                // DrawArrow, called next, positions the arrow and updates the
                                // page's longest coordinate. The X values logged here are the
                                // stored ones from before that call.
                                Log.Info("test", item.LocationIdentifier + " - " + item.Start.X + " " + item.End.X);
                                //ankommen wird mit dem Zoll-Maß
                                arrowView = DrawArrow(arrowView, item, scale);
                                var layoutX = arrowView.LayoutParameters.Width;
                                var layoutY = arrowView.LayoutParameters.Height;

                                // The page is made focusable so that SetValueAndAutoCalc can take
                                // focus away from a field by requesting it.
                                currentLayout.Focusable = true;
                                currentLayout.FocusableInTouchMode = true;
                                Activity.Window.SetSoftInputMode(SoftInput.AdjustNothing);
                                if (!item.IsDeepMeasure) {
                                    currentLayout.AddView(arrowView, arrowView.LayoutParameters);
                                }

                                // Each "A" arrow replaces the page's previous entry. This keeps
                                // one total-dimension field per page for the Bluetooth receiver.
                                if (item.LocationIdentifier == "A") {
                                    if (totalDimsList.Where(x => x.pageID == _viewFlipper.DisplayedChild).Count() != 0) {
                                        totalDimsList.Remove(totalDimsList.Where(x => x.pageID == _viewFlipper.DisplayedChild).ToList()[0]);
                                    }
                                    totalDimsList.Add(new TotalDims(arrowView.dimText, _viewFlipper.DisplayedChild));

                                }

                                // Auto-calculated values are disabled and labelled "(Auto)". The
                                // detail entry for this coordinate exists because of the check
                                // above.
                                if (selectedWallSection.Details.Where(x => x.LocationID == item.LocationIdentifier).ToList()[0].IsAutoCalced) {
                                    arrowView.dimText.Enabled = false;
                                    arrowView.comText.Text = GlobalTranslation.Instance.Tx("(Auto)");

                                }
                                else
                                {
                                    arrowView.dimText.Enabled = true;
                                }

                                bool tested = true;
                                // An element measure shows the instance's full position dimension
                                // instead of its detail value, converted in inch mode, and its
                                // comment is replaced with a label. It is editable only when the
                                // setting ElementDimensionInSiteDim is on. The width and arrow gap
                                // are recomputed for the new text.
                                if (item.IsElementMeasure) {


                                    arrowView.dimText.Text = _instance.PositionDimensions.Where(x => x.Orientation == selectedWallSection.Orientation && x.InstanceID == _instance.ID && x.Full && x.InsideView == _instance.InsideView).ToList()[0].Value;
                                    if (_isInch) {
                                        arrowView.dimText.Text = Inch.MmToInch(Globalization.floatParse(arrowView.dimText.Text)) + "";
                                    }

                                    arrowView.comText.Text = GlobalTranslation.Instance.Tx("(Elementmaß)");
                                    if (!SettingsProvider.Instance.ElementDimensionInSiteDim) {
                                        arrowView.dimText.Enabled = false;
                                    }


                                    stringWidth = paint.MeasureText(arrowView.dimText.Text);
                                    arrowView.arrow.IsDimArrow = true;
                                    arrowView.arrow.StringWidth = stringWidth;
                                    arrowView.arrow.Redraw();
                                }



                                // When editing is blocked, a click explains why. The reason is
                                // evaluated again at click time.
                                if (IsPossibleEditTotalDim(selectedWallSection) != ResultPossibleEdit.isPossible && item.IsElementMeasure) {
                                    arrowView.dimText.Click += new EventHandler((object sender, EventArgs e) =>
                                        {
                                            switch (IsPossibleEditTotalDim(selectedWallSection))
                                            {
                                                case ResultPossibleEdit.totalDimAuto:
                                                    new AlertDialog.Builder(Activity)
                                                        .SetTitle(GlobalTranslation.Instance.Tx("Warnung"))
                                                        .SetMessage(GlobalTranslation.Instance.Tx("Dieses Maß wird automatisch gesetzt und kann nicht geändert werden"))
                                                        .SetNeutralButton(GlobalTranslation.Instance.Tx("OK"),(s,a) => 
                                                            {
                                                            })
                                                        .Create().Show();
                                                    break;
                                                case ResultPossibleEdit.totalDimFix:
                                                    new AlertDialog.Builder(Activity)
                                                        .SetTitle(GlobalTranslation.Instance.Tx("Warnung"))
                                                        .SetMessage(GlobalTranslation.Instance.Tx("Das Gesamtmaß ist fest und kann nicht geändert werden"))
                                                        .SetNeutralButton(GlobalTranslation.Instance.Tx("OK"), (s, a) =>
                                                            {
                                                            })
                                                        .Create().Show();
                                                    break;
                                            }
                                        });
                                }

                                // In inch mode, a click opens InchEditFragment with request code
                                // 20. It passes the stored millimetres, the identifier and whether
                                // the field is empty, and OnActivityResult stores the result.
                                if (_isInch) {

                                    if (IsPossibleEditTotalDim(selectedWallSection) == ResultPossibleEdit.isPossible || !item.IsElementMeasure) {
                                        // Inch Edit
                                        arrowView.dimText.Click += new EventHandler((object snd, EventArgs evt) =>
                                            {
                                                InchEditFragment dlg = new SmartMeasure.Droid.InchEditFragment(Globalization.floatParse(measureValue[0]) , item.LocationIdentifier, (arrowView.dimText.Text == ""));
                                                dlg.SetTargetFragment(this, 20);
                                                dlg.ShowsDialog = true;
                                                dlg.Show(this.FragmentManager, "Set value in Inch");
                                            });
                                    }

                                } else {
                                    // Shared by this arrow's focus and text handlers. It is set
                                    // when focus arrives, so the next typed text replaces the
                                    // value, and cleared after the first change.
                                    bool beginEdit = true;
                                    if (IsPossibleEditTotalDim(selectedWallSection) == ResultPossibleEdit.isPossible || !item.IsElementMeasure) {
                                        // Meter Edit
                                        arrowView.dimText.FocusChange += new EventHandler<View.FocusChangeEventArgs>((object snd, View.FocusChangeEventArgs evt) =>
                                            {
                                                // Runs both on gaining and on losing focus. "?" is
                                                // cleared and the field becomes _currentField. If
                                                // 1.5 times the label width exceeds half the arrow
                                                // width, the label is offset 8 dp up or down; a 100
                                                // px label on a 260 px arrow is offset because 150 >
                                                // 130. Otherwise the arrow leaves a gap for the
                                                // label.
                                                if (arrowView.dimText.Text == "?")
                                                {
                                                    arrowView.dimText.Text = "";
                                                }
                                                _currentField = snd as EditText;
                                                if (stringWidth * 1.5 > arrowView.LayoutParameters.Width * 0.5)
                                                {
                                                    if (selectedWallSection.Top)
                                                    {
                                                        arrowView.dimText.TranslationY = Dp(-8);
                                                    }
                                                    else
                                                    {
                                                        arrowView.dimText.TranslationY = Dp(8);
                                                    }
                                                    arrowView.arrow.IsDimArrow = false;
                                                } else
                                                {
                                                    arrowView.dimText.TranslationY = 0;
                                                    arrowView.arrow.IsDimArrow = true;
                                                    arrowView.arrow.StringWidth = stringWidth;
                                                    arrowView.arrow.Redraw();
                                                }
                                                CurrentCoordItem = item;
                                                CurrentArrow = arrowView;
                                                // A null input type keeps the system keyboard away;
                                                // input comes from the custom keyboard instead.
                                                arrowView.dimText.InputType = InputTypes.Null;

                                                // Any earlier zoom is undone first.
                                                currentLayout.PivotX = currentLayout.Width / 2;
                                                currentLayout.PivotY = currentLayout.Height / 2;

                                                currentLayout.Animate().TranslationX(0);
                                                currentLayout.Animate().TranslationY(0);

                                                currentLayout.Animate().ScaleX(1);
                                                currentLayout.Animate().ScaleY(1);
                                                if (selectedWallSection.Orientation == WallSectionOrientation.horizontal)
                                                    currentLayout.Animate().Rotation(0);

                                                currentLayout.Animate().Start();

                                                // On gaining focus, the page is zoomed to twice its
                                                // size around the arrow and moved so the arrow sits
                                                // near the top; FinishEdit reverses this.
                                                if (evt.HasFocus)
                                                {
                                                    ShowCustomKeyboard(snd as EditText);

                                                    // On vertical pages the pivot is the arrow's
                                                    // horizontal centre at its top edge. On horizontal
                                                    // pages it is the arrow's left edge at its vertical
                                                    // centre, and the page is also turned 90°.
                                                    if (selectedWallSection.Orientation == WallSectionOrientation.vertical)
                                                    {
                                                        currentLayout.PivotX = arrowView.X + arrowView.length/2;
                                                        currentLayout.PivotY = arrowView.Y;
                                                        currentLayout.Animate().TranslationX(0);
                                                        currentLayout.Animate().TranslationY(-arrowView.Y + arrowView.Height);
                                                    }
                                                    else
                                                    {
                                                        currentLayout.PivotX = arrowView.X;
                                                        currentLayout.PivotY = arrowView.Y + arrowView.length / 2;
                                                        currentLayout.Animate().TranslationX(0);
                                                        currentLayout.Animate().TranslationY(-(arrowView.Y + arrowView.length / 2) + arrowView.Height);
                                                        currentLayout.Animate().Rotation(90);
                                                    }
                                                    currentLayout.Animate().ScaleX(2);
                                                    currentLayout.Animate().ScaleY(2);
                                                }
                                                (snd as EditText).Post(() =>
                                                    {
                                                        (snd as EditText).SetSelection(arrowView.dimText.Text.Length);
                                                        beginEdit = true;
                                                    });
                                            });
                                    }
                                    // While beginEdit is set, text that grew is cut down to its
                                    // last character, so the first typed character replaces the
                                    // old value: "1200" plus "5" becomes "5". After that, the
                                    // label offset and arrow gap are recomputed on every change.
                                    arrowView.dimText.TextChanged += new EventHandler<Android.Text.TextChangedEventArgs>((object sender, Android.Text.TextChangedEventArgs e) =>
                                        {

                                            if (beginEdit) {
                                                if (e.AfterCount > e.BeforeCount) {
                                                    var newString = e.Text.ToString()[(sender as TextView).Text.Length - 1];
                                                    (sender as TextView).Text = newString.ToString();
                                                    (sender as EditText).SetSelection(arrowView.dimText.Text.Length);
                                                }
                                                beginEdit = false;
                                            }


                                            stringWidth = paint.MeasureText(arrowView.dimText.Text);

                                            if (stringWidth * 1.5 > arrowView.Width * 0.5)
                                            {
                                                if (selectedWallSection.Top)
                                                {
                                                    arrowView.dimText.TranslationY = Dp(-8);
                                                }
                                                else
                                                {
                                                    arrowView.dimText.TranslationY = Dp(8);
                                                }
                                                arrowView.arrow.IsDimArrow = false;
                                                arrowView.arrow.Redraw();
                                            } else
                                            {
                                                arrowView.dimText.TranslationY = 0;
                                                arrowView.arrow.IsDimArrow = true;
                                                arrowView.arrow.StringWidth = stringWidth;
                                                arrowView.arrow.Redraw();
                                            }
                                        });
                                    // The edit ends through FinishEdit on Done, Next or Previous,
                                    // or on any key event delivered with action Up.
                                    arrowView.dimText.EditorAction += new EventHandler<TextView.EditorActionEventArgs>((object snd, TextView.EditorActionEventArgs evt) =>
                                        {
                                            bool handled = false;
                                            if (evt.ActionId == Android.Views.InputMethods.ImeAction.Done || evt.ActionId == Android.Views.InputMethods.ImeAction.Next || evt.ActionId == Android.Views.InputMethods.ImeAction.Previous)
                                            {
                                                handled = true;
                                            }

                                            if (evt.Event != null)
                                            {
                                                if (evt.Event.Action == KeyEventActions.Up)
                                                {
                                                    handled = true;
                                                }
                                            }

                                            if (handled)
                                            {
                                                FinishEdit(snd as EditText);
                                            }
                                        });

                                    // The initial label placement uses the layout width because
                                    // the arrow has not been measured yet.
                                    if (stringWidth * 1.5 > arrowView.LayoutParameters.Width * 0.5)
                                    {
                                        if (selectedWallSection.Top) {
                                            arrowView.dimText.TranslationY = Dp(-8);
                                        } else {
                                            arrowView.dimText.TranslationY = Dp(8);
                                        }
                                        arrowView.arrow.IsDimArrow = false;
                                        arrowView.arrow.Redraw();
                                    } else {
                                        arrowView.dimText.TranslationY = 0;
                                        arrowView.arrow.IsDimArrow = true;
 
                                        stringWidth = paint.MeasureText(arrowView.dimText.Text);
                                        arrowView.arrow.StringWidth = stringWidth;
                                        arrowView.Invalidate();
                                    }



                                }

                            }
                        }


                        // In group 0, the page's longest coordinate gets PartialNo 0 and all
                        // others get 1. This expects DrawArrow to have stored a longest coordinate
                        // for the page.
                        List<Group> zeroGroup = groups.ContentGroups.Where(x => x.GroupID == 0).ToList();
                        if (zeroGroup.Count != 0)
                        {
                            foreach (SingleCordData item in groups.ContentGroups.Where(x => x.GroupID == 0).ToList()[0].ContentCoordData)
                            {
                                if (item.LocationIdentifier == LongestCoordList[_viewFlipper.DisplayedChild].LocationIdentifier)
                                {
                                    item.PartialNo = 0;
                                }
                                else
                                {
                                    item.PartialNo = 1;
                                }
                            }
                        }

                        // The indicator is added only for meter-level sections, and only when the
                        // caller asks for it. The snap handler passes false because its indicator
                        // is still on the page.
                        if (selectedWallSection.IsMeterLevel && withIndicator)
                        {
                            AddOrRemoveMeasureLevelIndicator(selectedWallSection.IndicatorState);
                        }

                    });


            }

        }

        /// <summary>
        /// Picks the coordinate groups for a section. It uses meter-level or plain data, door or
        /// window types indexed by the 1-based SelectedWallSection, and Top groups for vertical or
        /// Bottom groups for horizontal sections. A type below 1 or beyond the list makes the index
        /// throw.
        /// </summary>
        private static Groups GetGroupsForWallSection(WallSection wallSection)
        {
            WallSectionData wallSectionData;
            if (wallSection.IsMeterLevel) {
                wallSectionData = ProjectsProvider.Instance.wsdml;
            } else {
                wallSectionData = ProjectsProvider.Instance.wsd;
            }
            Groups groups;
            if (wallSection.IsDoor)
            {
                if (wallSection.Orientation == WallSectionOrientation.vertical)
                {
                    groups = wallSectionData.WallType.Door[wallSection.SelectedWallSection - 1].Top;
                }
                else
                {
                    groups = wallSectionData.WallType.Door[wallSection.SelectedWallSection - 1].Bottom;
                }
            }
            else
            {
                if (wallSection.Orientation == WallSectionOrientation.vertical)
                {
                    groups = wallSectionData.WallType.Window[wallSection.SelectedWallSection - 1].Top;
                }
                else
                {
                    groups = wallSectionData.WallType.Window[wallSection.SelectedWallSection - 1].Bottom;
                }
            }
            return groups;
        }

        /// <summary>
        /// Inch values are converted to millimetres, and floats are turned into text, before the
        /// string overload stores them.
        /// </summary>
        private void SetValueAndAutoCalc(string LocationIdentifier, Inch valueToSet)
        {
            SetValueAndAutoCalc(LocationIdentifier, Inch.InchToMm(valueToSet));
        }

        private void SetValueAndAutoCalc(string LocationIdentifier, float valueToSet)
        {
            SetValueAndAutoCalc(LocationIdentifier, valueToSet.ToString());
        }

        /// <summary>
        /// Stores a value for an identifier on the displayed page's section and recalculates its
        /// group. If exactly one non-deep value of the group is missing, it is derived from the
        /// others; otherwise, earlier derived values are reset to "?". Then the page is redrawn,
        /// the data saved and the positions list refreshed.
        /// </summary>
        private void SetValueAndAutoCalc(string LocationIdentifier, string valueToSet)
        {
            WallSection selectedWallSection = _instance.WallSections.Where(x => x.InnerView != _position.InsideView).OrderBy(x => x.Orientation).ToList()[_viewFlipper.DisplayedChild];
            Groups groups = GetGroupsForWallSection(selectedWallSection);
            Group group = null;
            bool isTotalDim = false;

            // Finds the group that holds the identifier. The identifier must belong to the
            // section's groups, because a null group is dereferenced below. An element measure
            // also counts as the total dimension.
            foreach (Group gr in groups.ContentGroups) {
                foreach (SingleCordData coordItem in gr.ContentCoordData) {
                    if (coordItem.LocationIdentifier == LocationIdentifier) {
                        group = gr;
                        if (coordItem.IsElementMeasure) {
                            isTotalDim = true;
                        }
                        break;
                    }
                }
                if (group != null)
                    break;
            }

            FrameLayout currentLayout = (_viewFlipper.CurrentView as FrameLayout);

            //Handle manual input



            if (isTotalDim) {
                // An element measure is also written to the instance's full position dimension and
                // saved.
                _instance.PositionDimensions.Where(x => x.Orientation == selectedWallSection.Orientation && x.InstanceID == _instance.ID && x.Full && x.InsideView == _instance.InsideView).ToList()[0].Value = valueToSet;
                _instance.PositionDimensions.Save();
            }




            // Any value stored here is marked manual, so it takes part in the sums below.
            selectedWallSection.Details.Where(x => x.LocationID == LocationIdentifier).ToList()[0].Value = valueToSet;
            selectedWallSection.Details.Where(x => x.LocationID == LocationIdentifier).ToList()[0].IsAutoCalced = false;


            // Groups with a negative ID are stored without any calculation.
            if (group.GroupID >= 0) {
                int countedSetCords = 0;
                float valueDimensions = 0;
                float totalDimension = 0;



                string autoMeasureLocationID = "";
                bool isFullMeasure = false;
                // Manual values that are neither "?" nor empty are counted: the full measure
                // becomes the total, and all others are summed. The last missing or derived
                // coordinate is remembered as the one to derive.
                foreach (SingleCordData item in group.ContentCoordData.Where(x => x.IsDeepMeasure == false)) {
                    if (selectedWallSection.Details.Where(x => x.LocationID == item.LocationIdentifier).ToList()[0].Value != "?" && selectedWallSection.Details.Where(x => x.LocationID == item.LocationIdentifier).ToList()[0].Value != "" && !selectedWallSection.Details.Where(x => x.LocationID == item.LocationIdentifier).ToList()[0].IsAutoCalced) {
                        countedSetCords++;

                        if (item.FullMeasure) {
                            string totalDimensionsValue = selectedWallSection.Details.Where(x => x.LocationID == item.LocationIdentifier).ToList()[0].Value;
                            totalDimension = Globalization.floatParse(totalDimensionsValue);
                        } else {
                            string valueDimensionsValue = selectedWallSection.Details.Where(x => x.LocationID == item.LocationIdentifier).ToList()[0].Value;
                            valueDimensions += Globalization.floatParse(valueDimensionsValue);
                        }
                    } else {
                        autoMeasureLocationID = selectedWallSection.Details.Where(x => x.LocationID == item.LocationIdentifier).ToList()[0].LocationID;
                        isFullMeasure = item.FullMeasure;
                    }
                }

                int groupCount = group.ContentCoordData.Where(x => x.IsDeepMeasure == false).Count();

                // When exactly one value is missing, a missing full measure becomes the sum, and a
                // missing part becomes total minus sum. With a total of 2000 and a part of 600,
                // the other part gets 1400; with parts 600 and 700, a missing total gets 1300. The
                // result is marked as auto-calculated.
                if (groupCount - 1 == countedSetCords)
                {
                    if (isFullMeasure)
                    {
                        selectedWallSection.Details.Where(x => x.LocationID == autoMeasureLocationID).ToList()[0].Value = valueDimensions + "";
                    }
                    else
                    {
                        selectedWallSection.Details.Where(x => x.LocationID == autoMeasureLocationID).ToList()[0].Value = (totalDimension - valueDimensions) + "";
                    }
                    selectedWallSection.Details.Where(x => x.LocationID == autoMeasureLocationID).ToList()[0].IsAutoCalced = true;	
                    // Arrows and indicator are removed so AddArrows' child-count check lets the
                    // page be redrawn without animation.
                    RemoveArrowsFromCurrentView();
                    AddArrows(false);
                } else {
                    // With two or more values missing, the derived values are no longer backed by
                    // the others, so they are reset to "?".
                    foreach (SingleCordData coordItem in group.ContentCoordData.Where(x => x.IsDeepMeasure == false))
                    {
                        if (selectedWallSection.Details.Where(x => x.LocationID == coordItem.LocationIdentifier).ToList()[0].IsAutoCalced)
                        {
                            selectedWallSection.Details.Where(x => x.LocationID == coordItem.LocationIdentifier).ToList()[0].IsAutoCalced = false;
                            selectedWallSection.Details.Where(x => x.LocationID == coordItem.LocationIdentifier).ToList()[0].Value = "?";
                        }
                    }
                    RemoveArrowsFromCurrentView();
                    AddArrows(false);
                }
            }

            // Saves the sections and refreshes the positions list of the hosting MainActivity.
            // Focus then moves to the page, so the field loses it.
            _instance.WallSections.Save();
            (_activity as MainActivity).RefreshPositionsList();
            currentLayout.RequestFocus();
        }

        /// <summary>
        /// Replaces all detail entries of a section with fresh ones from its selected type. Every
        /// existing entry is deleted, then one entry per non-deep coordinate is added with its
        /// geometry and PartialNo but no value, and the section list is saved. Any values entered
        /// before are therefore gone.
        /// </summary>
        public void RenewDetails(WallSection wallsection)
        {
            WallSectionData wallSectionData;
            if (wallsection.IsMeterLevel)
                wallSectionData = ProjectsProvider.Instance.wsdml;
            else
                wallSectionData = ProjectsProvider.Instance.wsd;

            WallSectionDataEntries selectedEntries;
            if (wallsection.IsDoor)
                selectedEntries = wallSectionData.WallType.Door;
            else
                selectedEntries = wallSectionData.WallType.Window;

            Groups selectedGroups;
            // Here the Top or Bottom groups are chosen by the section's Top flag, while
            // GetGroupsForWallSection chooses them by orientation.
            if (wallsection.Top)
                selectedGroups = selectedEntries[wallsection.SelectedWallSection - 1].Top;
            else
                selectedGroups = selectedEntries[wallsection.SelectedWallSection - 1].Bottom;


            // _coordData is rebuilt together with the entries.
            _coordData.Clear();

            // Entries are deleted from the end, so removing one does not shift the indices still
            // to be visited.
            for (int i = wallsection.Details.Count - 1; i >= 0; i--)
            {
                wallsection.Details.DeleteEntry(wallsection.Details[i]);
            }

            wallsection.Details.Clear();

            for (int j = 0; j < selectedGroups.ContentGroups.Count; j++)
            {
                for (int i = 0; i < selectedGroups.ContentGroups[j].ContentCoordData.Count; i++)
                {
                    SingleCordData tmpCoordData = selectedGroups.ContentGroups[j].ContentCoordData[i];
                    if (tmpCoordData.IsDeepMeasure == true)
                        continue;
                    var tmpWSD = new WallSectionMeasure();
                    tmpWSD.WallSectionID = wallsection.ID;
                    tmpWSD.IsElement = tmpCoordData.IsElementMeasure;
                    tmpWSD.LocationID = tmpCoordData.LocationIdentifier;
                    tmpWSD.IsAutoCalced = false;

                    tmpWSD.StartX = tmpCoordData.Start.X;
                    tmpWSD.StartY = tmpCoordData.Start.Y;
                    tmpWSD.EndX = tmpCoordData.End.X;
                    tmpWSD.EndY = tmpCoordData.End.Y;
                    tmpWSD.PartialNo = tmpCoordData.PartialNo;
                    wallsection.Details.AddNewEntry(tmpWSD);

                    _coordData.Add(selectedGroups.ContentGroups[j].ContentCoordData[i]);

                    // Element measures get 0 points and all other entries get 1.
                    if ((tmpCoordData != null && tmpCoordData.IsElementMeasure) || tmpCoordData.IsDeepMeasure)
                    {
                        tmpWSD.Points = 0;
                    }
                    else
                    {
                        tmpWSD.Points = 1;
                    }
                }
            }

            _instance.WallSections.Save();
            
        }

        /// <summary>
        /// Maps a section image name to a drawable. The Top, Middle and Bottom names reuse the
        /// drawables of the plain names, and some vertical names use their _1 variants. An unknown
        /// name returns 0.
        /// </summary>
        private int GetSectionResource(WallSection section)
        {
            switch (section.WallSectionImageName)
            {
                case "Horizontal/Door/Horizontal_01":
                    return Resource.Drawable.Horizontal_Door_Horizontal_01;
                case "Horizontal/Door/Horizontal_02":
                    return Resource.Drawable.Horizontal_Door_Horizontal_02;
                case "Horizontal/Window/Horizontal_01":
                    return Resource.Drawable.Horizontal_Window_Horizontal_01;
                case "Horizontal/Window/Horizontal_02":
                    return Resource.Drawable.Horizontal_Window_Horizontal_02;
                case "Horizontal/Window/Horizontal_03":
                    return Resource.Drawable.Horizontal_Window_Horizontal_03;
                case "Vertical/Door/Vertical_01":
                    return Resource.Drawable.Vertical_Door_Vertical_01;
                case "Vertical/Door/Vertical_02":
                    return Resource.Drawable.Vertical_Door_Vertical_02;
                case "Vertical/Window/Vertical_01":
                    return Resource.Drawable.Vertical_Window_Vertical_01;
                case "Vertical/Window/Vertical_02":
                    return Resource.Drawable.Vertical_Window_Vertical_02;
                case "Vertical/Window/Vertical_03":
                    return Resource.Drawable.Vertical_Window_Vertical_03;


                case "Horizontal/Door/Horizontal_01_Top":
                    return Resource.Drawable.Horizontal_Door_Horizontal_01;
                case "Horizontal/Door/Horizontal_02_Top":
                    return Resource.Drawable.Horizontal_Door_Horizontal_02;
                case "Horizontal/Window/Horizontal_01_Top":
                    return Resource.Drawable.Horizontal_Window_Horizontal_01;
                case "Horizontal/Window/Horizontal_02_Top":
                    return Resource.Drawable.Horizontal_Window_Horizontal_02;
                case "Horizontal/Window/Horizontal_03_Top":
                    return Resource.Drawable.Horizontal_Window_Horizontal_03;
                case "Vertical/Door/Vertical_01_Top":
                    return Resource.Drawable.Vertical_Door_Vertical_01_1;
                case "Vertical/Door/Vertical_02_Top":
                    return Resource.Drawable.Vertical_Door_Vertical_02;
                case "Vertical/Window/Vertical_01_Top":
                    return Resource.Drawable.Vertical_Window_Vertical_01_1;
                case "Vertical/Window/Vertical_02_Top":
                    return Resource.Drawable.Vertical_Window_Vertical_02_1;
                case "Vertical/Window/Vertical_03_Top":
                    return Resource.Drawable.Vertical_Window_Vertical_03;


                case "Horizontal/Door/Horizontal_01_Middle":
                    return Resource.Drawable.Horizontal_Door_Horizontal_01;
                case "Horizontal/Door/Horizontal_02_Middle":
                    return Resource.Drawable.Horizontal_Door_Horizontal_02;
                case "Horizontal/Window/Horizontal_01_Middle":
                    return Resource.Drawable.Horizontal_Window_Horizontal_01;
                case "Horizontal/Window/Horizontal_02_Middle":
                    return Resource.Drawable.Horizontal_Window_Horizontal_02;
                case "Horizontal/Window/Horizontal_03_Middle":
                    return Resource.Drawable.Horizontal_Window_Horizontal_03;
                case "Vertical/Door/Vertical_01_Middle":
                    return Resource.Drawable.Vertical_Door_Vertical_01_1;
                case "Vertical/Door/Vertical_02_Middle":
                    return Resource.Drawable.Vertical_Door_Vertical_02;
                case "Vertical/Window/Vertical_01_Middle":
                    return Resource.Drawable.Vertical_Window_Vertical_01_1;
                case "Vertical/Window/Vertical_02_Middle":
                    return Resource.Drawable.Vertical_Window_Vertical_02_1;
                case "Vertical/Window/Vertical_03_Middle":
                    return Resource.Drawable.Vertical_Window_Vertical_03;

                case "Horizontal/Door/Horizontal_01_Bottom":
                    return Resource.Drawable.Horizontal_Door_Horizontal_01;
                case "Horizontal/Door/Horizontal_02_Bottom":
                    return Resource.Drawable.Horizontal_Door_Horizontal_02;
                case "Horizontal/Window/Horizontal_01_Bottom":
                    return Resource.Drawable.Horizontal_Window_Horizontal_01;
                case "Horizontal/Window/Horizontal_02_Bottom":
                    return Resource.Drawable.Horizontal_Window_Horizontal_02;
                case "Horizontal/Window/Horizontal_03_Bottom":
                    return Resource.Drawable.Horizontal_Window_Horizontal_03;
                case "Vertical/Door/Vertical_01_Bottom":
                    return Resource.Drawable.Vertical_Door_Vertical_01_1;
                case "Vertical/Door/Vertical_02_Bottom":
                    return Resource.Drawable.Vertical_Door_Vertical_02;
                case "Vertical/Window/Vertical_01_Bottom":
                    return Resource.Drawable.Vertical_Window_Vertical_01_1;
                case "Vertical/Window/Vertical_02_Bottom":
                    return Resource.Drawable.Vertical_Window_Vertical_02_1;
                case "Vertical/Window/Vertical_03_Bottom":
                    return Resource.Drawable.Vertical_Window_Vertical_03;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Clears the image drawable of every ImageView on the current page.
        /// </summary>
        private void RemoveDrawableFromCurrentView() {

            for (int i = (_viewFlipper.CurrentView as FrameLayout).ChildCount - 1; i >= 0; i--) {
                var x = (_viewFlipper.CurrentView as FrameLayout).GetChildAt(i);
                if ((x is ImageView)) {
                    (x as ImageView).SetImageDrawable(null);
                }
            }
        }

        /// <summary>
        /// Shrinks every view on the current page to zero scale, except images and the indicator;
        /// the views stay in the layout.
        /// </summary>
        private void FadeOutAllArrows()
        {
            for (int i = (_viewFlipper.CurrentView as FrameLayout).ChildCount - 1; i >= 0; i--)
            {
                var xx = (_viewFlipper.CurrentView as FrameLayout).GetChildAt(i);
                if (!(xx is ImageView))
                {
                    if (!(xx is MeasureLevelView))
                    {
                        xx.Animate().ScaleX(0);
                        xx.Animate().ScaleY(0);
                    }
                }
            }
        }

        /// <summary>
        /// Shrinks the arrows like FadeOutAllArrows and attaches ChangeSection (with changeOther
        /// false) to the first animated view only. The section is therefore changed once, when that
        /// animation ends.
        /// </summary>
        private void FadeOutAllArrowsAndThenChangeSection(WallSection section)
        {
            bool isEndActionAdded = false;
            for (int i = (_viewFlipper.CurrentView as FrameLayout).ChildCount - 1; i >= 0; i--)
            {
                var xx = (_viewFlipper.CurrentView as FrameLayout).GetChildAt(i);
                if (!(xx is ImageView))
                {
                    if (!(xx is MeasureLevelView))
                    {
                        xx.Animate().ScaleX(0);
                        xx.Animate().ScaleY(0);
                        if (!isEndActionAdded)
                        {
                            xx.Animate().WithEndAction(
                                new Java.Lang.Runnable(() => { ChangeSection(section, false); })
                                );
                            isEndActionAdded = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the arrows but keeps the image and the indicator. Looping backwards keeps the
        /// remaining indices valid.
        /// </summary>
        private void RemoveArrowsFromCurrentViewWithoutMeasureIndicator() {
            for (int i = (_viewFlipper.CurrentView as FrameLayout).ChildCount - 1; i >= 0; i--) {
                var x = (_viewFlipper.CurrentView as FrameLayout).GetChildAt(i);
                if (!(x is ImageView)) {
                    if (!(x is MeasureLevelView)) {
                        (_viewFlipper.CurrentView as FrameLayout).RemoveViewAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Removes everything except the image, including the indicator.
        /// </summary>
        private void RemoveArrowsFromCurrentView() {
            for (int i = (_viewFlipper.CurrentView as FrameLayout).ChildCount - 1; i >= 0; i--)
            {
                var x = (_viewFlipper.CurrentView as FrameLayout).GetChildAt(i);
                if (!(x is ImageView)) {
                    (_viewFlipper.CurrentView as FrameLayout).RemoveViewAt(i);
                }
            }
        }

        /// <summary>
        /// Returns the last ImageView among the page's direct children, or null if there is none.
        /// </summary>
        private ImageView FindImageView() {
            for (int i = (_viewFlipper.CurrentView as FrameLayout).ChildCount - 1; i >= 0; i--)
            {
                var x = (_viewFlipper.CurrentView as FrameLayout).GetChildAt(i);
                if ((x is ImageView))
                {
                    return (ImageView)(_viewFlipper.CurrentView as FrameLayout).GetChildAt(i);
                }
            }
            return null;
        }

        /// <summary>
        /// Copies the door flag and type from the given section to the displayed page's section and
        /// renews its details. That section becomes the provider default, its new image is decoded,
        /// the other views are stripped and the page is redrawn. With exactly two pages and
        /// changeOther set, the other page's section gets the same type and is stripped too; its
        /// arrows are drawn when the user swipes there.
        /// </summary>
        public void ChangeSection(WallSection section, bool changeOther = true)
        {
            if (_viewFlipper.ChildCount == 2 && changeOther)
            {
                // With two pages, the other index is 0 when page 1 is shown and 1 otherwise.
                var otherId = _viewFlipper.DisplayedChild == 1 ? 0 : 1;
                WallSection otherSection = _instance.WallSections.Where(x => x.InnerView != _position.InsideView).OrderBy(x => x.Orientation).ToList()[otherId];
                otherSection.IsDoor = section.IsDoor;
                otherSection.SelectedWallSection = section.SelectedWallSection;
                RenewDetails(otherSection);
                FrameLayout otherView = (_viewFlipper.GetChildAt(otherId) as FrameLayout);
                for (int i = otherView.ChildCount - 1; i >= 0; i--) {
                    var x = otherView.GetChildAt(i);
                    if ((x is ImageView)) {
                        if (otherSection.Orientation == WallSectionOrientation.vertical)
                        {
                            (x as ImageView).SetImageBitmap(ImageTool.DecodeResource(Resources, GetSectionResource(otherSection), !(otherSection.InnerView), false));
                        }
                        else
                        {
                            (x as ImageView).SetImageBitmap(ImageTool.DecodeResource(Resources, GetSectionResource(otherSection), false, !(otherSection.InnerView)));
                        }
                    } else {
                        otherView.RemoveViewAt(i);
                    }
                }
            }

            WallSection currentSection = _instance.WallSections.Where(x => x.InnerView != _position.InsideView).OrderBy(x => x.Orientation).ToList()[_viewFlipper.DisplayedChild];
            currentSection.IsDoor = section.IsDoor;
            currentSection.SelectedWallSection = section.SelectedWallSection;
            RenewDetails(currentSection);
            // The changed section becomes the default that SetViewFlipperPages uses for new door
            // or window sections.
            if (currentSection.IsDoor) {
                ProjectsProvider.Instance.DefaultWallSectionTypeForDoor = currentSection;
            } else {
                ProjectsProvider.Instance.DefaultWallSectionTypeForWindow = currentSection;
            }
            FrameLayout currentLayout = (_viewFlipper.CurrentView as FrameLayout);
            for (int i = currentLayout.ChildCount - 1; i >= 0; i--)
            {
                var x = currentLayout.GetChildAt(i);
                if ((x is ImageView))
                {
                    if (section.Orientation == WallSectionOrientation.vertical)
                    {
                        (x as ImageView).SetImageBitmap(ImageTool.DecodeResource(Resources, GetSectionResource(currentSection), !(section.InnerView), false));
                    }
                    else
                    {
                        (x as ImageView).SetImageBitmap(ImageTool.DecodeResource(Resources, GetSectionResource(currentSection), false, !(section.InnerView)));
                    }
                }
                else
                {
                    currentLayout.RemoveViewAt(i);
                }
            }

            AddArrows();
            _instance.WallSections.Save();

        }

        /// <summary>
        /// Any result marks the project as changed and saves the project list. Code 20 is the inch
        /// dialog: a missing or true isNull stores an empty value, and otherwise the millimetre
        /// float goes through the float overload. Code 21 is the measure-level value dialog: its
        /// text becomes the indicator value, which the redraw writes to the section.
        /// </summary>
        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            _project.HasChanges = true;
            ProjectsProvider.Instance.projects.Save();
            if (requestCode == 20)
            {
                if (data.GetBooleanExtra("isNull", true))
                {
                    SetValueAndAutoCalc(data.GetStringExtra("fieldID"), "");
                } else
                {
                    SetValueAndAutoCalc(data.GetStringExtra("fieldID"), data.GetFloatExtra("floatValueInMm", 0));
                }
                RemoveArrowsFromCurrentView();
                AddArrows();
            }
            if (requestCode == 21)
            {
                RemoveArrowsFromCurrentView();
                valueToShowOnMeasureLevel = data.GetStringExtra("valueInM");
                AddArrows();
            }
        }

        /// <summary>
        /// Registers the GATT actions and also EXTRA_DATA as an action; OnReceive only acts on
        /// ACTION_DATA_AVAILABLE.
        /// </summary>
        private static IntentFilter MakeGattUpdateIntentFilter()
        {
            var intentFilter = new IntentFilter();
            intentFilter.AddAction(BluetoothLeService.ACTION_GATT_CONNECTED);
            intentFilter.AddAction(BluetoothLeService.ACTION_GATT_DISCONNECTED);
            intentFilter.AddAction(BluetoothLeService.ACTION_GATT_SERVICES_DISCOVERED);
            intentFilter.AddAction(BluetoothLeService.ACTION_DATA_AVAILABLE);
            intentFilter.AddAction(BluetoothLeService.EXTRA_DATA);
            return intentFilter;
        }

        /// <summary>
        /// Runs only when OnCreate's checks passed, and reads the default preferences and the
        /// default adapter.
        /// </summary>
        private void SetupBluetooth()
        {



            if (_isBtSupported)
            {
                var prefs = PreferenceManager.GetDefaultSharedPreferences(_activity);
                BluetoothAdapter adapter = BluetoothAdapter.DefaultAdapter;

                try
                {
                }
                catch (Exception)
                {
                    _isBtSupported = false;
                }
            }
        }



        /// <summary>
        /// Inflates the SiteDimensions menu and translates the door and window titles; both items
        /// must exist in that menu resource.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.SiteDimensions, menu);
            IMenuItem door = menu.FindItem(Resource.Id.menu_door_wall_section);
            IMenuItem window = menu.FindItem(Resource.Id.menu_window_wall_section);
            door.SetTitle(GlobalTranslation.Instance.Tx("Tür"));
            window.SetTitle(GlobalTranslation.Instance.Tx("Fenster"));
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Without a page (an instance with only inside-view sections) no section can be
            // changed or reset.
            if (_viewFlipper.ChildCount == 0 && item.ItemId != Resource.Id.menu_info)
                return base.OnOptionsItemSelected(item);
            switch (item.ItemId)
            {
                // The info dialog does not need a page.
                case Resource.Id.menu_info:
                    ArticlesInfoFragment dlg = new ArticlesInfoFragment();
                    dlg.ShowsDialog = true;
                    dlg.Show(this.FragmentManager, "Info");
                    break;
                // The door and window dialogs receive the displayed page's section.
                case Resource.Id.menu_window_wall_section:
                    WallSectionWindowFragment window = new WallSectionWindowFragment(_instance.WallSections.Where(xx => xx.InnerView != _position.InsideView).OrderBy(xx => xx.Orientation).ToList()[_viewFlipper.DisplayedChild]);
                    window.ShowsDialog = true;
                    window.Show(this.FragmentManager, "Window wall sections");
                    break;
                case Resource.Id.menu_door_wall_section:
                    WallSectionDoorFragment door = new WallSectionDoorFragment(_instance.WallSections.Where(xx => xx.InnerView != _position.InsideView).OrderBy(xx => xx.Orientation).ToList()[_viewFlipper.DisplayedChild]);
                    door.ShowsDialog = true;
                    door.Show(this.FragmentManager, "Door wall sections");
                    break;
                // After confirmation, the current section is passed to ChangeSection as its own
                // source. This renews its details and, with two pages, those of the other page
                // too, which clears their values.
                case Resource.Id.reset:
                    new AlertDialog.Builder(Activity)
                        .SetTitle(GlobalTranslation.Instance.Tx("Bestätigung"))
                        .SetMessage(GlobalTranslation.Instance.Tx("Soll das Element wirklich gelöscht werden?"))
                        .SetNegativeButton(GlobalTranslation.Instance.Tx("Nein"), (s, a) => 
                            {
                            })
                        .SetPositiveButton(GlobalTranslation.Instance.Tx("Ja"), (s, a) => 
                            {
                                WallSection section = _instance.WallSections.Where(xx => xx.InnerView != _position.InsideView).OrderBy(xx => xx.Orientation).ToList()[_viewFlipper.DisplayedChild];
                                ChangeSection(section);
                                _project.HasChanges = true;
                                ProjectsProvider.Instance.projects.Save();
                            })
                        .Create().Show();
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
