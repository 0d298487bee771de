/*
 * Idle-state view that reuses the indicator list unchanged.
 */
namespace Max.ViewRepresentersForStates.Views
{
    public class ViewIdle : ViewIndicators, IIdleView
    {
        public ViewIdle()
        {
        }
    }
}
