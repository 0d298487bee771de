/*
 * A canvas-based list entry that stores a selection flag and builds one rounded border per
 * instance, with a light-sea-green to green-yellow gradient fill, exposed as its selected style.
 */
using System.Drawing;
using ClientTypesWM.UI.ColorSchemes;
using GlobalTypes;

namespace ClientTypesWM.BaseControls
{
    public class ListItem : Canvas
    {
        private bool isSelected;
        private Border selectedStyle;

        public ListItem()
        {
            selectedStyle = new Border();
            selectedStyle.Fill = new LinearGradient(Color.LightSeaGreen, Color.GreenYellow);
            selectedStyle.CornerRadius = 4;
        }

        public UIElement SelectedStyle { get { return selectedStyle; } }

        public bool IsSelected
        {
            get { return isSelected; }
            // The setter only stores the flag; nothing here redraws the item or applies
            // SelectedStyle.
            set
            {
                isSelected = value;
            }
        }
    }
}
