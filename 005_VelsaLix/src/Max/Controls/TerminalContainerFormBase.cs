/*
 * Base form for terminal container windows: on a right-down gesture it raises an alert, then
 * passes every gesture, including that one, to the base handler.
 */
using System.Windows.Forms;
using ClientTypesWM.Forms;
using ClientTypesWM.UI.ColorSchemes;
using Max.Signaling;

namespace Max.Controls
{
    public class TerminalContainerFormBase : TerminalBaseForm
    {
        public TerminalContainerFormBase()
        {
        }

        protected override void OnGesture(Gestures gestures)
        {
            if (gestures == Gestures.RightDown)
            {
                this.RaiseAlert();
            }
            base.OnGesture(gestures);
        }
    }
}
