/*
 * Draws a list row that shows a counter value from a TerminalCounterItemInfo in a large centred
 * font, with optional caption text above and below it. For counters of timer type, it creates a
 * one-second WinForms timer. On each tick the timer applies the counter's delta, flips the signal
 * type when the value crosses zero in its direction of travel, and then runs the configured zero
 * actions. Those actions can hide this row, show another indicator by index, or set the signal
 * type. InitMetrics must run before Draw, because Draw relies on the heights it stores;
 * ResetMetrics clears them so the next layout measures again. Changes to visibility or to the
 * value ask the owning list to repaint.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GlobalTypesWM;
using GlobalTypes;
using Microsoft.Drawing;
using VelsaLix.Terminals;

namespace ClientTypesWM.BaseControls
{
    public class OwnerDrawListItem_Indicator : OwnerDrawListItem
    {
        /// <summary>
        /// Fraction of the drawing area's height that sets the starting indicator font size when
        /// the screen is not wider than it is tall.
        /// </summary>
        const double DEFAULT_INDICATOR_HEIGHT = 0.30;

        /// <summary>
        /// Fallback list that ProcessZeroActions uses to find another indicator by index when this
        /// item has no owning list.
        /// </summary>
        private List<OwnerDrawListItem> listIndicators;

        /// <summary>
        /// Raised by zero actions when the signal type differs from the one they compare against;
        /// Dispose drops all subscribers.
        /// </summary>
        public event EventHandler OnChangeState;

        private void RaiseStateChangedEvent()
        {
            if (OnChangeState != null)
                OnChangeState(this, EventArgs.Empty);
        }

        /// <summary>
        /// The item's text is the counter's pre-text. Items whose initial state is Disabled start
        /// hidden, so no timer is created for them until they become visible.
        /// </summary>
        public OwnerDrawListItem_Indicator(string id, TerminalCounterItemInfo indicatorInfo, List<OwnerDrawListItem> listIndicators)
            : base(id, indicatorInfo.PreText)
        {
            TestParams.ArgNotNull(indicatorInfo);

            this.listIndicators = listIndicators;

            this.indicatorInfo = indicatorInfo;
            postText = indicatorInfo.PostText;
            IsVisible = indicatorInfo.IndicatorInitialState != IndicatorInitialStateType.Disabled;

            StartTimerIfNeed();
            // Red is the default signal colour; the brush is not built until Draw first asks for
            // it.
            signalIndicatorColor = Color.Red;
        }

        protected double DefaultIndicatorHeight
        {
            // Landscape screens start from 0.25 instead of 0.30. With a 240-pixel-high clip area,
            // that gives a 60 instead of a 72 point font before fitting.
            get
            {
                if (Screen.PrimaryScreen.Bounds.Width > Screen.PrimaryScreen.Bounds.Height)
                    return 0.25;
                else
                    return DEFAULT_INDICATOR_HEIGHT;
            }
        }

        public override bool IsVisible
        {
            get
            {
                return base.IsVisible;
            }
            set
            {
                // Only a real change rechecks the timer, clears cached sizes and repaints the
                // list, so setting the same value again does nothing.
                if (isVisible != value)
                {
                    isVisible = value;

                    StartTimerIfNeed();

                    ResetMetrics();

                    if (OwnerList != null)
                        OwnerList.OnInvalidate();
                }
            }
        }      

        public override OwnerDrawList OwnerList
        {
            get
            {
                return base.OwnerList;
            }
            set
            {
                base.OwnerList = value;
                // Attaching the item to a list is another point where the timer may be created.
                StartTimerIfNeed();
            }
        }

        

        /// <summary>
        /// Created at most once, by StartTimerIfNeed, and released only in Dispose; hiding the item
        /// does not stop it.
        /// </summary>
        Timer timer;

        /// <summary>
        /// Creates the timer only for visible items of timer type that do not have one yet, so
        /// repeated calls from the constructor and the setters never stack timers.
        /// </summary>
        void StartTimerIfNeed()
        {            
            if (isVisible &&
                indicatorInfo.Type == TerminalCounterItemInfoType.Timer &&
                timer == null)
            {
                timer = new Timer();

                timer.Interval = 1000;
                timer.Tick += new EventHandler(timer_Tick);
                timer.Enabled = true;

            }
        }
        
        /// <summary>
        /// Each second, applies the counter delta and checks for a zero crossing in the counter's
        /// own direction. For example, a decreasing counter going from 0 to -1, or an increasing
        /// one going from 0 to 1, toggles the signal type; a decreasing counter that reaches
        /// exactly 0 does not.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                long oldValue = indicatorInfo.Value;

                indicatorInfo.ApplyDelta();

                if ((oldValue >= 0 && indicatorInfo.Value < 0 && indicatorInfo.DeltaType == IndicatorDeltaType.Desc) ||
                    (oldValue <= 0 && indicatorInfo.Value > 0 && indicatorInfo.DeltaType == IndicatorDeltaType.Inc))
                {
                    // The toggle happens before the zero actions run, so their signal-type
                    // comparisons see the new value.
                    indicatorInfo.IndicatorSignalType = indicatorInfo.IndicatorSignalType == IndicatorSignalType.Normal ? IndicatorSignalType.Signal : IndicatorSignalType.Normal;
                    ProcessZeroActions();
                }
                if (OwnerList != null) OwnerList.OnInvalidate();
            }
            catch (Exception ex)
            {
                // Exceptions are passed to ExceptionUtils instead of escaping the timer event.
                ExceptionUtils.Process("Ошибка при работе таймера индикатора", ex);                
            }

        }

        /// <summary>
        /// Runs each configured zero action in list order. For StartAnotherIndicator, Param is an
        /// index into the owning list's items, or into listIndicators when the item is not in a
        /// list, and the item found there is cast to this indicator type.
        /// </summary>
        private void ProcessZeroActions()
        {
            if ((indicatorInfo != null) && (indicatorInfo.ZeroActions != null))
            {
                foreach (ZeroAction zeroAction in indicatorInfo.ZeroActions)
                {
                    switch (zeroAction.Action)
                    {
                        case ZeroActionType.Hide:
                            // Hide also resets the whole owning list, so the rows are laid out
                            // again without this one.
                            IsVisible = false;
                            ResetMetrics();                            
                            if (OwnerList != null) OwnerList.Reset();
                            break;
                        case ZeroActionType.StartAnotherIndicator:
                            if (OwnerList != null)
                            {
                                // The event fires when this item's signal type differs from the
                                // target's, before the target is made visible.
                                if (indicatorInfo.IndicatorSignalType != ((OwnerDrawListItem_Indicator)OwnerList.Items[(int)zeroAction.Param]).IndicatorInfo.IndicatorSignalType)
                                    RaiseStateChangedEvent();

                                ((OwnerDrawListItem_Indicator)OwnerList.Items[(int)zeroAction.Param]).IsVisible = true;
                            }
                            else if (listIndicators != null)
                            {
                                if (indicatorInfo.IndicatorSignalType != ((OwnerDrawListItem_Indicator)listIndicators[(int)zeroAction.Param]).IndicatorInfo.IndicatorSignalType)
                                    RaiseStateChangedEvent();

                                ((OwnerDrawListItem_Indicator)listIndicators[(int)zeroAction.Param]).IsVisible = true;
                            }
                            break;
                        case ZeroActionType.SetSignalType:
                            // The event fires only when the signal type given in Param differs
                            // from the current one; the assignment happens either way.
                            if ((int)indicatorInfo.IndicatorSignalType != zeroAction.Param.Value)
                                RaiseStateChangedEvent();

                            indicatorInfo.IndicatorSignalType = (IndicatorSignalType)zeroAction.Param.Value;
                            break;
                        default:
                            break;
                    }
                }
            }

        }

        private TerminalCounterItemInfo indicatorInfo;

        public TerminalCounterItemInfo IndicatorInfo { get { return indicatorInfo; } }

        /// <summary>
        /// Setting the value directly repaints the list only when the value actually changes.
        /// </summary>
        public long Value
        {
            get
            {
                return indicatorInfo.Value;
            }
            set
            {
                if (indicatorInfo.Value != value)
                {
                    indicatorInfo.Value = value;
                    if (OwnerList != null) OwnerList.OnInvalidate();
                }
            }
        }
        /// <summary>
        /// Indicator rows report that they cannot be selected.
        /// </summary>
        public override bool AllowSelectState
        {
            get
            {
                return false;
            }
        }

        protected string postText;

        /// <summary>
        /// Heights measured in InitMetrics and reused by Draw to place the indicator and the
        /// post-text.
        /// </summary>
        protected int preTextHeight;
        protected int postTextHeight;

        private Font indicatorFont;
        private Color signalIndicatorColor;
        private Brush signalIndicatorBrush;


        /// <summary>
        /// Row height is the pre-text height, plus the height of two digits in the indicator font,
        /// plus the post-text height; hidden items get zero. The font starts at
        /// DefaultIndicatorHeight times the clip height and shrinks by 10% until the sample "88:88"
        /// fits the outer width.
        /// </summary>
        public override void InitMetrics(Graphics graphics, Font font, Rectangle outerRect, Rectangle outerTextRect)
        {
            Rectangle metricsRect = new Rectangle(outerRect.X, outerRect.Y, outerRect.Width, outerRect.Height);

            base.Height = 0;

            if (!IsVisible)
                return;

            if (!string.IsNullOrEmpty(base.Text))
            {
                preTextHeight = PlatformAPIs.TextHeightForWidth(graphics, base.Text, outerTextRect, base.Font ?? font).Height;

                base.Height += preTextHeight;
            }

            IndicatorFont = new Font((base.Font ?? font).Name, Convert.ToSingle(DefaultIndicatorHeight * graphics.ClipBounds.Height), (base.Font ?? font).Style);

            while(true)
            {
                Rectangle rect = PlatformAPIs.TextHeightForWidth(graphics, "88:88", metricsRect, IndicatorFont);
                if (rect.Width <= outerRect.Width)
                    break;

                IndicatorFont = new Font(IndicatorFont.Name, Convert.ToSingle(IndicatorFont.Size * 0.9), IndicatorFont.Style);
            }

            // The height comes from the digit sample, not the current value, so the row does not
            // resize as the counter ticks.
            base.Height += PlatformAPIs.TextHeightForWidth(graphics, "88", metricsRect, IndicatorFont).Height;

            if (!string.IsNullOrEmpty(postText))
            {
                postTextHeight = PlatformAPIs.TextHeightForWidth(graphics, postText, outerTextRect, base.Font ?? font).Height;
                base.Height += postTextHeight;
            }

            base.Rect = new Rectangle(outerRect.Left, outerRect.Top, outerRect.Width, base.Height);
        }

        /// <summary>
        /// Clearing the cached width makes the next Draw measure the indicator text again.
        /// </summary>
        public override void ResetMetrics()
        {
            preTextHeight = 0;
            postTextHeight = 0;
            inticatorWidth = 0;

            base.ResetMetrics();
        }

        public Font IndicatorFont
        {
            get
            {
                return indicatorFont;
            }
            set
            {
                if (indicatorFont != value)
                {
                    indicatorFont = value;
                }
            }
        }
        public Color SignalIndicatorColor
        {
            get
            {
                return signalIndicatorColor;
            }
            set
            {
                if (signalIndicatorColor != value)
                {
                    signalIndicatorColor = value;
                }
            }
        }
        public Brush SignalIndicatorBrush
        {
            get
            {
                // Built from SignalIndicatorColor on first use and then cached, so changing the
                // colour later does not alter an existing brush.
                if (signalIndicatorBrush == null) 
                    signalIndicatorBrush = new SolidBrush(SignalIndicatorColor);
                return signalIndicatorBrush;
            }
            set
            {
                if (signalIndicatorBrush != value)
                {
                    signalIndicatorBrush = value;
                }
            }
        }

        /// <summary>
        /// The last drawn indicator string and its measured width. Draw measures again only when
        /// the text changes, or after ResetMetrics has zeroed the width.
        /// </summary>
        string lastIndicatorInfo;

        int inticatorWidth;
        
        public override void Draw(Graphics graphics, Font font, Brush textBrush, Pen borderPen,
            Color background, Rectangle outRect, Rectangle outRectText)
        {
            if (!IsVisible)
                return;


            if (!base.HideBorder)
                graphics.DrawRoundedRect(borderPen, background, outRect, new Size(4, 4));

            Rectangle preTextRect = outRectText;

            if (!string.IsNullOrEmpty(base.Text))
            {
                graphics.DrawString(base.Text, base.Font ?? font,
                                    textBrush, preTextRect);
            }
            string currentIndicatorInfo = indicatorInfo.ToString();
            // The comparison ignores case, and a null string never forces a new measurement.
            if (inticatorWidth == 0 || (currentIndicatorInfo != null && !currentIndicatorInfo.Equals(lastIndicatorInfo, StringComparison.CurrentCultureIgnoreCase)))
            {
                inticatorWidth = PlatformAPIs.TextHeightForWidth(graphics, indicatorInfo.ToString(), preTextRect, IndicatorFont).Width;
                lastIndicatorInfo = currentIndicatorInfo;
            }

            // The value is centred horizontally: with a 200-pixel text area and a 120-pixel
            // string, it starts 40 pixels in. It sits just below the pre-text and uses the signal
            // brush whenever the signal type is not Normal.
            graphics.DrawString(
                indicatorInfo.ToString(), IndicatorFont,
                indicatorInfo.IndicatorSignalType == IndicatorSignalType.Normal ? textBrush : SignalIndicatorBrush,
                preTextRect.X + (preTextRect.Width - inticatorWidth) / 2, preTextRect.Y + preTextHeight);

            // The post-text is anchored to the bottom of the height computed in InitMetrics.
            int postTextTop = preTextRect.Y + base.Height - postTextHeight;

            if (!string.IsNullOrEmpty(postText))
            {
                graphics.DrawString(postText, base.Font ?? font,
                                    textBrush, new RectangleF(
                                    preTextRect.X, postTextTop, preTextRect.Width, postTextHeight));
            }

        }

        /// <summary>
        /// Releases the timer and clears event subscribers before the base cleanup.
        /// </summary>
        public override void Dispose()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }

            OnChangeState = null;

            base.Dispose();
        }
    }
}
