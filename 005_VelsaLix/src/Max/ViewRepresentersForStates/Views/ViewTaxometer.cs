/*
 * Shows a taxi-meter screen: a form whose owner-drawn list holds a single UITaxometer item that
 * paints the current price, the pricing mode with its interval value and the average GPS speed.
 * ViewTaxometer is the ITaxometerView side: callers push the descriptor, options, price, interval
 * type and value into it, and it forwards them to the item and asks the canvas to repaint. A
 * half-second WinForms timer also repaints the canvas, so the speed that Draw reads from
 * GPSEnvironment stays current even when no setter is called. UITaxometer sizes its price font in
 * InitMetrics from the price text and uses those metrics in Draw, so a changed price calls
 * ResetMetrics. Menu commands go on to the representer, and ReplaceCommand swaps one command code
 * for another in place.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using ClientTypesWM;
using Communications;
using ClientTypesWM.BaseControls;
using GlobalTypes;
using TaxiGlobalTypes.Terminals;
using TaxiGlobalTypes.DriverTerminals;
using Max.Client;
using Max.Communications;
using Max.Resources;
using GPSWM;
using Microsoft.Drawing;

namespace Max.ViewRepresentersForStates.Views
{
    /// <summary>
    /// The container element is the OwnerDrawList built in the constructor, and the List and
    /// Taxometer properties rely on that list holding the UITaxometer at index 0.
    /// </summary>
    public class ViewTaxometer : Max.Controls.CustomizingForm, ITaxometerView
    {
        /// <summary>
        /// Repaint timer. DisposeUpdateInfoTimer sets it to null, and that is how the method later
        /// knows there is nothing left to release.
        /// </summary>
        private System.Windows.Forms.Timer timerCurrentInfoUpdate;

        /// <summary>
        /// Default view titled with the trip caption from resources and given no commands or button
        /// texts; SetParams supplies those later.
        /// </summary>
        public ViewTaxometer() : this(ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_PRICING_TAXOMETER_TRIP_U), null, null)
        {
        }

        /// <summary>
        /// The list is built with the negated screen Y of the client origin.
        /// </summary>
        public ViewTaxometer(string caption, List<CommandItem> commands, Dictionary<TerminalCommandCodes, string> buttonTexts) :
            base(caption, commands, buttonTexts, new OwnerDrawList((Int32)(-1 * Program.clientPointConverter.PointToScreen(new System.Drawing.Point(0, 0)).Y)))
        {
            // This is the only item, and Taxometer reads it back as Items[0], so nothing may be
            // inserted before it.
            List.Items.Add(new UITaxometer());

            timerCurrentInfoUpdate = new System.Windows.Forms.Timer();
            timerCurrentInfoUpdate.Tick += new global::System.EventHandler(this.timerCurrentInfoUpdate_Tick);
            // 500 ms gives two repaints per second, which refreshes the average speed that Draw
            // reads on each paint.
            timerCurrentInfoUpdate.Interval = 500;
            timerCurrentInfoUpdate.Enabled = true;
        }


        #region helper methods

        /// <summary>
        /// Only invalidates; the actual painting happens in UITaxometer.Draw when the canvas
        /// repaints.
        /// </summary>
        void timerCurrentInfoUpdate_Tick(Object sender, EventArgs e)
        {
            this.Canvas.OnInvalidate();
        }

        #region disposing

        /// <summary> 
        /// Clean up resources being used.
        /// </summary>
        private void DisposeUpdateInfoTimer()
        {
            // The null check lets CloseView and DisposeView both run, in either order, without
            // touching a disposed timer.
            if (null != timerCurrentInfoUpdate)
            {
                timerCurrentInfoUpdate.Enabled = false;
                // Removing a freshly created delegate works because delegates compare equal by
                // target and method.
                timerCurrentInfoUpdate.Tick -= new System.EventHandler(this.timerCurrentInfoUpdate_Tick);
                timerCurrentInfoUpdate.Dispose();

                timerCurrentInfoUpdate = null;
            }
        }

        /// <summary>
        /// The timer is released before the base teardown, so no tick can invalidate the form while
        /// it is being disposed.
        /// </summary>
        public override void DisposeView()
        {
            DisposeUpdateInfoTimer();
            base.DisposeView();
        }

        /// <summary>
        /// Same timer cleanup as DisposeView; closing also stops the periodic repaint.
        /// </summary>
        public override void CloseView()
        {
            DisposeUpdateInfoTimer();
            base.CloseView();
        }

        #endregion

        #endregion

        #region properties

        /// <summary>
        /// Cast with as: it yields null if the container element is not an OwnerDrawList, and every
        /// member that goes through List would then throw.
        /// </summary>
        OwnerDrawList List
        {
            get { return this.ContainerElement as OwnerDrawList; }
        }

        /// <summary>
        /// Assumes index 0 holds the UITaxometer added in the constructor.
        /// </summary>
        UITaxometer Taxometer
        {
            get { return this.List.Items[0] as UITaxometer; }
        }

        #endregion

        /// <summary>
        /// Applies a whole descriptor in one pass: caption, meter options, button captions, then
        /// the left and right commands merged into one list, followed by a single repaint.
        /// </summary>
        public void SetParams(TaxometerViewDescriptor taxometerViewParams)
        {
            // The descriptor and its options are passed to TestParams.ArgNotNull before any state
            // of the view is changed.
            GlobalTypes.TestParams.ArgNotNull(new Object[]{taxometerViewParams, taxometerViewParams.TaxometerOptions});

            this.Caption = taxometerViewParams.Caption;
            this.Taxometer.TaxometerParams = taxometerViewParams.TaxometerOptions;

            AddButtonTexts(taxometerViewParams.ButtonText);

            this.AddCommands(CombineLeftAndRightCommands(taxometerViewParams.LeftButtons, taxometerViewParams.RightButtons));

            Invalidate();
        }

        /// <summary>
        /// CMD_CANCEL ("Продолжить" after "Стоянка") goes to the representer like every other
        /// command: it ends the idle there and does not close this view.
        /// </summary>
        protected override void ProcessMenuCommand(int idOperation, CommandItem command)
        {
            // Casts the command's integer id to TerminalCommandCodes; the view itself acts on no
            // code.
            RaiseExecuteCommandEvent(idOperation, (TerminalCommandCodes)command.IdAsInt);
        }

        /// <summary>
        /// Stores the options on the item only; no repaint is requested here.
        /// </summary>
        public void ChangeTaxometerOptions(TaxometerOptionsOnTerminal taxometerOptions)
        {
            this.Taxometer.TaxometerParams = taxometerOptions;
        }

        /// <summary>
        /// Price feeds both the drawn number and the font fitting in InitMetrics, so a change also
        /// resets the item's metrics through the Price setter.
        /// </summary>
        public void SetPrice(int newPrice)
        {
            this.Taxometer.Price = newPrice;
            this.Canvas.OnInvalidate();
        }

        /// <summary>
        /// Keeps the current interval type, so the value must suit it: a number for Distance, which
        /// is shown in km, and a boxed double of minutes for Time and Idle.
        /// </summary>
        public void SetIntervalValue( object value)
        {
            this.Taxometer.BaseValue = value;
            this.Canvas.OnInvalidate();
        }

        /// <summary>
        /// Changes mode and value together. For Time and Idle the value must be a boxed double,
        /// because TaxometerValueToString unboxes it with a (double) cast and any other type throws
        /// InvalidCastException.
        /// </summary>
        public void SetIntervalType(TaxometerIntervalType newIntervalType, object value)
        {
            this.Taxometer.BaseValue = value;
            this.Taxometer.CalcType = newIntervalType;
            this.Canvas.OnInvalidate();
        }

        /// <summary>
        /// Renames the first command whose id equals the old code: its menu bar item, its
        /// extra-command entry and the command itself get the new code and its text, then the
        /// canvas is invalidated. If no command has the old code, nothing changes and no repaint is
        /// requested.
        /// </summary>
        public void ReplaceCommand(TerminalCommandCodes teminalCommandCodeOld, TerminalCommandCodes teminalCommandCodeNew)
        {
            foreach (var item in Commands)
            {
                if (item.IdAsInt == (int)teminalCommandCodeOld)
                {
                    // The menu bar and extra-command lookups match on the old id, so they must run
                    // before item.Id is overwritten below; otherwise they would find nothing.
                    foreach (var menuBarItem in this.MenuBar.Items)
                    {
                        if (menuBarItem.ItemResult == item.IdAsInt)
                        {
                            menuBarItem.ItemResult = (int)teminalCommandCodeNew;
                            menuBarItem.Text = GetCommandText(teminalCommandCodeNew, teminalCommandCodeNew.ToStringWM());
                            break;
                        }
                    }
                    foreach (var extraCommand in this.extraCommands)
                    {
                        if (extraCommand.Id == item.Id)
                        {
                            extraCommand.Id = ((int)teminalCommandCodeNew).ToString();
                            extraCommand.Text = GetCommandText(teminalCommandCodeNew, teminalCommandCodeNew.ToStringWM());
                            break;
                        }
                    }
                    item.Id = ((int)teminalCommandCodeNew).ToString();
                    item.Text = GetCommandText(teminalCommandCodeNew, teminalCommandCodeNew.ToStringWM());

                    this.Canvas.OnInvalidate();

                    // Stops after the first match, so any later command in Commands with the same
                    // old code keeps it.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Non-selectable list item that paints the meter. Its Height follows the owner list; the top
    /// three quarters hold the price and the rest holds the mode line.
    /// </summary>
    public class UITaxometer : OwnerDrawListItem
    {
        #region fields

        private TaxometerOptionsOnTerminal taxometerParams;
        private TaxometerIntervalType     calcType;
        private object                    baseValue;
        private int                       price;

        /// <summary>
        /// Y position of the mode line, set in InitMetrics and read in Draw.
        /// </summary>
        int lastTaxometerInfoTextOffset;
        /// <summary>
        /// Height of the price band, three quarters of Height, read in Draw.
        /// </summary>
        int priceHeihgth;

        #endregion fields

        public UITaxometer() : base(String.Empty, String.Empty)
        {
        }


        Font PriceFont
        {
            get;
            set;
        }

        Font TextFont
        {
            get;
            set;
        }

        /// <summary>
        /// Does nothing for an invisible item, which keeps the fonts and offsets from an earlier
        /// call. Otherwise it grows the price font from the list font one point at a time.
        /// </summary>
        public override void InitMetrics(Graphics graphics, Font font, Rectangle outerRect, Rectangle outerTextRect)
        {
            if (!this.IsVisible)
            {
                return;
            }
            this.Height = this.OwnerList.Height;

            PriceFont = new Font(font.Name, font.Size, font.Style);
            // The loop ends when the price text is no longer narrower than outerRect.Width - 10,
            // or when its height reaches three quarters of Height. Example: a Height of 200 gives
            // a threshold of 150, so the font grows until the digits are 150 tall or the width
            // limit is hit, whichever comes first.
            while (true)
            {
                Rectangle r = graphics.TextHeightForWidth(Price.ToString(), outerRect, PriceFont);

                if (r.Width < outerRect.Width - 10)
                {
                    if (graphics.TextHeightForWidth(Price.ToString(), outerRect, PriceFont).Height >= this.Height * 3 / 4)
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
                // Each step creates a new Font one point larger than the last.
                PriceFont = new Font(PriceFont.Name, Convert.ToSingle(PriceFont.Size + 1), PriceFont.Style);
            }

            TextFont = font;

            // The price band and the mode-line offset use the same three-quarter split, and the
            // offset is measured from outerTextRect.Top.
            priceHeihgth = this.Height * 3 / 4;
            lastTaxometerInfoTextOffset = outerTextRect.Top + this.Height * 3 / 4;

            this.Rect = outerRect;
        }

        public override bool AllowSelectState
        {
            get
            {
                return false;
            }
        }

        
        public TaxometerOptionsOnTerminal TaxometerParams
        {
            get 
            {
                return taxometerParams;
            }
            set
            {
                if (taxometerParams != value)
                {
                    taxometerParams = value;
                }
            }
        }

        public TaxometerIntervalType CalcType
        {
            get 
            { 
                return calcType; 
            }
            set
            {
                calcType = value;
            }
        }

        public object BaseValue
        {
            get 
            { 
                return baseValue; 
            }
            set
            {
                if (baseValue != value)
                {
                    baseValue = value;
                }
            }
        }

        public int Price
        {
            get
            {
                return price;
            }
            set
            {
                if (price != value)
                {
                    price = value;
                    // Only a real change calls ResetMetrics; setting the same price again leaves
                    // the metrics alone.
                    this.ResetMetrics();
                }
            }
        }

        #region Draw

        /// <summary>
        /// Paints in layers: a rounded border with a 4 by 4 corner size over the whole rect, the
        /// price centered in a top band of priceHeihgth, the mode line at
        /// lastTaxometerInfoTextOffset, and the average speed at the rect's top-left.
        /// </summary>
        public override void Draw(Graphics graphics, Font font, Brush textBrush, Pen borderPen, Color background, Rectangle outRect, Rectangle outRectText)
        {
            graphics.DrawRoundedRect(borderPen, background, outRect, new Size(4, 4));

            var centered = new StringFormat();
            centered.Alignment = StringAlignment.Center;
            centered.LineAlignment = StringAlignment.Center;
            var priceRect = new Rectangle(
                outRectText.Left,
                outRectText.Top, 
                outRectText.Width, 
                priceHeihgth);
            // Uses the PriceFont from InitMetrics, so InitMetrics must have run for the item
            // before its first Draw.
            graphics.DrawString(Price.ToString(), PriceFont, textBrush, priceRect, centered);

            var taxometerMode = TaxometerModeToString(CalcType);
            var taxometerValue = TaxometerValueToString(CalcType);
            // When the value is empty (Fix or Unknown), the line still keeps the space after the
            // mode name.
            graphics.DrawString(string.Format("{0} {1}", taxometerMode, (string.IsNullOrEmpty(taxometerValue) ? "" : taxometerValue)), 
                TextFont, 
                textBrush,
                outRectText.X, 
                lastTaxometerInfoTextOffset);

            // средняя скорость
            string text = String.Format("Скорость: {0:0.0} {1}/{2}", GPSEnvironment.AvgSpeed, ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_KM), ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_HOUR_ONE_CHAR));
            // Drawn at outRect's top-left, over the top of the price band. The speed is read from
            // GPSEnvironment on every paint, which the view's timer keeps fresh.
            graphics.DrawString(text, TextFont, textBrush, outRect.X, outRect.Y);
        }

        private String TaxometerValueToString(TaxometerIntervalType calcType)
        {
            switch (calcType)
            {
                case TaxometerIntervalType.Fix:
                    return "";

                case TaxometerIntervalType.Distance:
                    // Three decimals: a BaseValue of 2.5 shows as 2.500 followed by the short km
                    // resource string.
                    return String.Format("{0:0.000} {1}", BaseValue, ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_KM_SHORT));

                case TaxometerIntervalType.Time:
                case TaxometerIntervalType.Idle:
                    // Unboxes with (double), so BaseValue must be a boxed double here.
                    return TimeToString((double)BaseValue);

                case TaxometerIntervalType.Unknown:
                default:
                    return "";
            }
        }

        private String TaxometerModeToString(TaxometerIntervalType calcType)
        {
            switch (calcType)
            {
                case TaxometerIntervalType.Fix: return ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_BY_FIXED);
                case TaxometerIntervalType.Distance: return ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_PRICING_DRIVING);
                case TaxometerIntervalType.Time: return ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_PRICING_TRAFFIC);
                case TaxometerIntervalType.Idle: return ResourceStorage.GetString(TerminalResourceItemIds.TX_ID_STR_PRICING_STANDING);
                case TaxometerIntervalType.Unknown: 
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Drops the sign, takes whole hours from the rounded minute total, and truncates and
        /// zero-pads the leftover minutes. Example: 125.7 rounds to 126, 126 / 60 gives 2 hours,
        /// (int)(125.7 - 120) gives 5, and the result is 2:05.
        /// </summary>
        private string TimeToString(double timeInMinutes)
        {
            timeInMinutes = Math.Abs(timeInMinutes);

            var hours = Convert.ToInt32(Convert.ToInt32(timeInMinutes) / 60);
            var minutes = (int)(timeInMinutes - hours * 60);
            return String.Format("{0}:{1}", hours, minutes < 10 ? String.Format("0{0}", minutes) : minutes.ToString());
        }

        #endregion
    }
}
