/*
 * LinearLayout that lays its children out in a single horizontal row, whichever of its three
 * constructors creates it.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Nordator.Mobile.Components.Droid
{
  public class ToolBarLayout : LinearLayout
  {
    public ToolBarLayout (Context context) : base (context)
    {
      Initialize ();
    }

    public ToolBarLayout(Context context, IAttributeSet attrs) : base(context, attrs)
    {
      Initialize ();
    }

    public ToolBarLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
    {
      Initialize ();

    }

    void Initialize ()
    {
      // Runs after the base constructor, so it overrides any orientation given in XML attributes.
      this.Orientation = Orientation.Horizontal;
    }
  }
}
