/*
 * Shows a calculator popup whose keys feed characters into a CalculatorLogic and mirror its Value
 * in the text field, and whose OK hands OutValue to OnResult only when the logic accepts it. While
 * the popup is shown it listens to the meter's OnReceiveMeasurement. Dismissing the popup, by OK
 * or any other way, removes that listener.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Nordator.Mobile.Components.API;
using Nordator.Mobile.SmartMeasure.API;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    /// <summary>
    /// Calculator keypad in a popup over the anchor: digits, operators, dot, backspace and clear
    /// edit the expression (CalculatorLogic); OK gives its result through OnResult and closes the
    /// popup. A laser meter reading taken while it is open replaces the expression.
    /// </summary>
    public class CalculatorPopupWindow
    {
        private CalculatorLogic logic;
        private TextView textValue;
        private IBluetoothLE btInterface;

        /// <summary>
        /// Assigned near the end of the constructor; the OK handler reads it only on a click, by
        /// which time it is set.
        /// </summary>
        public PopupWindow popWindow;

        public event Action<string> OnResult;

        public CalculatorPopupWindow(Context context, string initialValue, View anchor, int xOff, int yOff, IBluetoothLE btInterface)
        {
            this.btInterface = btInterface;
            logic = new CalculatorLogic(initialValue);

            var view = LayoutInflater.From(context).Inflate(Resource.Layout.Calculator, null);
            textValue = view.FindViewById<TextView>(Resource.Id.textValue);
            textValue.Text = logic.Value;

            AddKey(view, Resource.Id.btn0, '0');
            AddKey(view, Resource.Id.btn1, '1');
            AddKey(view, Resource.Id.btn2, '2');
            AddKey(view, Resource.Id.btn3, '3');
            AddKey(view, Resource.Id.btn4, '4');
            AddKey(view, Resource.Id.btn5, '5');
            AddKey(view, Resource.Id.btn6, '6');
            AddKey(view, Resource.Id.btn7, '7');
            AddKey(view, Resource.Id.btn8, '8');
            AddKey(view, Resource.Id.btn9, '9');
            AddKey(view, Resource.Id.btnPlus, '+');
            AddKey(view, Resource.Id.btnMinus, '-');
            AddKey(view, Resource.Id.btnMultiply, '*');
            AddKey(view, Resource.Id.btnDiv, '/');
            AddKey(view, Resource.Id.btnDot, '.');
            AddKey(view, Resource.Id.btnBackspace, '<');
            AddKey(view, Resource.Id.btnClear, 'X');

            view.FindViewById<Button>(Resource.Id.btnOK).Click += (sender, e) =>
            {
                // An expression that does not evaluate keeps the popup open.
                if (logic.CanBeAccepted)
                {
                    if (OnResult != null)
                        OnResult(logic.OutValue);
                    popWindow.Dismiss();
                }
            };

            var density = context.Resources.DisplayMetrics.Density;
            // The size is given in dp and scaled to pixels, so at density 2 the popup is 600 by
            // 720 pixels; the final true makes the popup focusable.
            popWindow = new PopupWindow(view, (int)(300 * density), (int)(360 * density), true);
            // The handler is removed on dismissal, so readings that arrive after the popup closes
            // no longer replace the logic of a popup nobody sees.
            btInterface.OnReceiveMeasurement += BtInterface_OnReceiveMeasurement;
            popWindow.DismissEvent += (sender, e) =>
            {
                btInterface.OnReceiveMeasurement -= BtInterface_OnReceiveMeasurement;
            };
            popWindow.ShowAtLocation(anchor, GravityFlags.Center, xOff, yOff);
        }

        private void AddKey(View view, int id, char key)
        {
            // The lambda reads the logic field on every click, so after a meter reading swaps in a
            // new CalculatorLogic the keys edit that one.
            view.FindViewById<Button>(id).Click += (sender, e) =>
            {
                logic.Add(key);
                textValue.Text = logic.Value;
            };
        }

        private void BtInterface_OnReceiveMeasurement(float value, float inclination)
        {
            // The meter's inclination follows its distance as a reading of its own, with distance 0.
            if (value == 0)
                return;
            // Invariant culture keeps the dot as decimal separator, so 1.5 becomes "1.5" even on a
            // locale that writes "1,5"; the previous expression is discarded, not appended to.
            logic = new CalculatorLogic(value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            textValue.Text = logic.Value;
        }
    }
}
