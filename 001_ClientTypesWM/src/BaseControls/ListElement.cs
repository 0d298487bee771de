/*
 * Draws a bordered vertical list: each render first runs LayoutItems, which stretches the inner
 * Border over the element's bounds and stacks the items from Top by their own Height, then paints
 * the border and every item in list order, so items paint over it.
 */
using System.Collections.Generic;
using System.Drawing;

namespace ClientTypesWM.BaseControls
{
    public class ListElement : UIElement
    {
        public ListElement()
        {
            items = new List<ListItem>();
            border = new Border();
        }

        Border border;
        List<ListItem> items;

        public Border Border
        {
            get
            {
                return border;
            }
        }

        public List<ListItem> Items
        {
            get
            {
                return items;
            }
        }

        protected override void OnRender(Graphics graphics)
        {
            LayoutItems();
            border.Render(graphics);
            for (int i = 0; i < items.Count; i++)
            {
                items[i].Render(graphics);
            }
        }

        private void LayoutItems()
        {
            border.Left = Left;
            border.Top = Top;
            border.Width = Width;
            border.Height = Height;
            int prevH = Top;
            foreach (var item in items)
            {
                item.Left = left;
                // Each item starts where the previous one ended: with Top 10 and heights 20 and 30
                // the items land at 10 and 30.
                item.Top = prevH;
                prevH += item.Height;
            }
        }
    }
}
