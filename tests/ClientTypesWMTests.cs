/*
 * Exercises the UI toolkit's controls and text helpers without the running program. Small form
 * subclasses expose the protected key and mouse handlers so tests can inject input and record what
 * the form reports. Render draws an element once into a white bitmap: input tests call it before
 * sending keys or taps, and the wrap test scans its pixels. The tests cover the menu bar's soft
 * keys and taps, list navigation and the fire key, button hit testing, swipe gestures, text
 * wrapping and measuring, and the result a message view reports.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ClientTypesWM;
using ClientTypesWM.BaseControls;
using ClientTypesWM.BaseControls.List;
using ClientTypesWM.Forms;
using Microsoft.Drawing;
using Xunit;

namespace Tests
{
    public class ClientTypesWMTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts with the default list
        /// and title font sizes set here.
        /// </summary>
        public ClientTypesWMTests()
        {
            // as the program does on start, from the options
            ClientTypesWM.UI.ColorSchemes.StyleProvider.ListFontSize = Constants.Sizes.DefaultListFontSize;
            ClientTypesWM.UI.ColorSchemes.StyleProvider.TitleFontSize = Constants.Sizes.DefaultTitleFontSize;
        }

        /// <summary>
        /// Selected keeps the last item handed to MenuBarItemSelected. Key and Tap feed input
        /// through the form's own handlers, and Tap is a down followed by an up at the same point.
        /// </summary>
        class MenuTestForm : MenuBasedForm
        {
            public MenuBarItem Selected;
            /// <summary>
            /// The 240x320 client area fixes where the menu bar lies, so the tap coordinates in the
            /// test are known.
            /// </summary>
            public MenuTestForm() : base("Left", "Right") { ClientSize = new Size(240, 320); }
            protected override void MenuBarItemSelected(MenuBarItem barItem) { Selected = barItem; }
            public void Key(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
            public void Tap(int x, int y)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            }
        }

        /// <summary>
        /// FireHandled decides what ProcessFireEvent returns, and FireCount counts its calls. The
        /// list test shows that when it returns true, the list raises no click. Gesture keeps the
        /// last gesture reported.
        /// </summary>
        class TestForm : UIForm
        {
            public bool FireHandled;
            public int FireCount;
            public Gestures Gesture;
            public TestForm() { ClientSize = new Size(240, 320); }
            protected override bool ProcessFireEvent() { FireCount++; return FireHandled; }
            protected override void OnGesture(Gestures gestures) { Gesture = gestures; }
            public void Key(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
            /// <summary>
            /// Sends only one half of a tap, so a test can press at one point and release at
            /// another to make a swipe.
            /// </summary>
            public void Mouse(bool down, int x, int y)
            {
                var e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
                if (down) OnMouseDown(e); else OnMouseUp(e);
            }
        }

        /// <summary>
        /// Clears the bitmap to white and draws the element into it once. The caller owns the
        /// returned bitmap and disposes it.
        /// </summary>
        static Bitmap Render(UIElement element, int width, int height)
        {
            var bitmap = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // The white background lets the wrap test treat any pixel with a red value below
                // 128 as drawn text.
                g.Clear(Color.White);
                element.Render(g);
            }
            return bitmap;
        }

        [Fact]
        public void SoftKeysAndTapsOnTheMenuBarSelectTheirItem()
        {
            using (var form = new MenuTestForm())
            {
                // The bar sits flush with the bottom of the 320-pixel client area.
                Assert.Equal(320 - form.Menu.Height, form.Menu.Top);
                // F2 maps to the item at index 1 and F1 to the item at index 0.
                form.Key(Keys.F2);
                Assert.Same(form.Menu.Items[1], form.Selected);
                form.Key(Keys.F1);
                Assert.Same(form.Menu.Items[0], form.Selected);
                // Cleared so the next assertion reflects only the tap.
                form.Selected = null;
                // (200, 310) lies in the right half near the bottom edge, which is inside the bar,
                // so the tap hits the second item.
                form.Tap(200, 310);
                Assert.Same(form.Menu.Items[1], form.Selected);
                // With three items on screen, F2 maps to index 2 instead of 1.
                form.Menu.MenuItemsOnScreen = 3;
                form.Key(Keys.F2);
                Assert.Same(form.Menu.Items[2], form.Selected);
            }
        }

        [Fact]
        public void ArrowKeysMoveTheListSelectionAndTheCentreKeyClicksIt()
        {
            using (var form = new TestForm())
            {
                var list = new MaximizeList(0);
                list.Width = 240;
                list.Height = 300;
                foreach (string id in new[] { "a", "b", "c" })
                    list.List.Items.Add(new OwnerDrawListItem(id, "Item " + id));
                form.Canvas.Children.Add(list);
                // The canvas is drawn once before any input is sent; the bitmap itself is not
                // used.
                Render(form.Canvas, 240, 320).Dispose();
                OwnerDrawListItem clicked = null;
                list.List.ClickItem += item => clicked = item;

                // Starting on "a", Down, Down and Up end on index 1, which is "b".
                list.List.SelectItem(0);
                form.Key(Keys.Down);
                form.Key(Keys.Down);
                form.Key(Keys.Up);
                Assert.Equal("b", list.List.SelectedItem.Id);
                // Enter goes first to ProcessFireEvent. With FireHandled false it returns false,
                // so the list clicks its selected item.
                form.Key(Keys.Enter);
                Assert.Equal(1, form.FireCount);
                Assert.Equal("b", clicked.Id);

                clicked = null;
                // The form now claims the fire key, so the list must not raise ClickItem.
                form.FireHandled = true;
                form.Key(Keys.Enter);
                Assert.Null(clicked);
            }
        }

        [Fact]
        public void TapsReachTheButtonUnderThePointerInClientCoordinates()
        {
            using (var form = new TestForm())
            {
                // Two buttons in one column and two rows span 200 pixels from y=20. If the rows
                // are split evenly they cover 20–120 and 120–220, so y=180 falls on button "2".
                var buttons = new ButtonsList(0, null, new List<ButtonsListItem> { new ButtonsListItem("1", "One"), new ButtonsListItem("2", "Two") });
                buttons.AllowTuningList = false;
                buttons.Columns = 1;
                buttons.Rows = 2;
                buttons.Top = 20;
                buttons.Width = 240;
                buttons.Height = 200;
                form.Canvas.Children.Add(buttons);
                Render(form.Canvas, 240, 320).Dispose();
                ButtonsListItem clicked = null;
                buttons.MenuItemClick += item => clicked = item;

                // A down and an up at the same client point count as one tap.
                form.Mouse(true, 120, 180);
                form.Mouse(false, 120, 180);
                Assert.Equal("2", clicked.Id);
            }
        }

        [Fact]
        public void ASwipeRightDownIsReportedAsThatGesture()
        {
            using (var form = new TestForm())
            {
                // The pointer moves from (10,10) to (200,250), which is +190 in x and +240 in y,
                // so the swipe goes both right and down.
                form.Mouse(true, 10, 10);
                form.Mouse(false, 200, 250);
                Assert.Equal(UIForm.Gestures.RightDown, form.Gesture);
            }
        }

        [Fact]
        public void TextBlockWrapsLongTextWithinItsWidth()
        {
            // Eight words cannot fit on one line in a block 60 pixels wide.
            var block = new TextBlock("one two three four five six seven eight");
            block.Foreground = Color.Black;
            block.Width = 60;
            block.Height = 300;
            using (Bitmap bitmap = Render(block, 200, 300))
            {
                int lowest = 0;
                // Scans the whole 200x300 bitmap. Every dark pixel must lie left of x=60, and
                // lowest ends up as the last row that has a dark pixel.
                for (int y = 0; y < 300; y++)
                    for (int x = 0; x < 200; x++)
                        if (bitmap.GetPixel(x, y).R < 128)
                        {
                            Assert.True(x < 60, "text drawn outside the block at x=" + x);
                            lowest = y;
                        }
                // The expression is six times the font size. For example, a font size of 8 needs
                // ink below row 48.
                Assert.True(lowest > 3 * block.FontSize * 2, "text was not wrapped onto several lines");
            }
        }

        [Fact]
        public void TextIsMeasuredBrokenBetweenWordsOnlySoAWordWiderThanTheRectangleKeepsItsWidth()
        {
            using (var bitmap = new Bitmap(10, 10))
            using (Graphics g = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, 40))
            {
                // word is the width of "88:88" in a 40-point font, rounded up.
                int word = (int)Math.Ceiling(g.MeasureString("88:88", font).Width);
                Rectangle line = g.TextHeightForWidth("88", new Rectangle(0, 0, word, 500), font);
                // The box is half as wide as the word, and the word has no space to break at. The
                // result keeps its origin (3,4), widens to the word and stays one line high.
                Rectangle measured = g.TextHeightForWidth("88:88", new Rectangle(3, 4, word / 2, 500), font);
                Assert.Equal(new Rectangle(3, 4, word, line.Height), measured);
                // Two words in a box only 5 pixels wider than one of them break onto two lines.
                // The height must be within 2 pixels of twice the single-line height.
                Assert.InRange(g.TextHeightForWidth("88 88", new Rectangle(0, 0, line.Width + 5, 500), font).Height, 2 * line.Height - 2, 2 * line.Height + 2);
            }
        }

        [Fact]
        public void AMessageViewReportsThePressedButtonWhenItAsksToClose()
        {
            var view = new MessageForm(MessageViewType.YesNo);
            view.Message = "Update?";
            MessageResult result = MessageResult.Unknown;
            // The handler reads the result from the sender of OnCloseView.
            view.OnCloseView += (sender, e) => result = ((IMessageView)sender).MessageResult;
            view.ClientSize = new Size(240, 320);
            // The key goes straight to the canvas and the form is never shown. On a Yes/No view,
            // F1 gives Yes and raises OnCloseView.
            view.Canvas.OnKeyDown(new KeyEventArgs(Keys.F1));
            Assert.Equal(MessageResult.Yes, result);
        }
    }
}
