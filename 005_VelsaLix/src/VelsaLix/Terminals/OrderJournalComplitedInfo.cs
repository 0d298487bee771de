/*
 * Collects seventeen values: cost, time and flag figures plus a list of manually added margins.
 * Every property has a public getter and setter. They are filled either by the full constructor or
 * one at a time after the empty constructor. ToString renders them all on one line in constructor
 * order, and GetManualAddedMarginsDescriptions expands the margin list.
 */
using System.Collections.Generic;
using TaxiExchangeTypes.Terminals;

namespace VelsaLix.Terminals
{
    public class OrderJournalComplitedInfo
    {
        /// <summary>
        /// Leaves every property at its default: a null list, zeros and false.
        /// </summary>
        public OrderJournalComplitedInfo()
        {
            
        }

        /// <summary>
        /// Chains to the empty constructor and assigns each argument to the property of the same
        /// name; no value is checked.
        /// </summary>
        public OrderJournalComplitedInfo(List<MarginInfoForManualAddingBase> manualAddedMargins,
                                          double totalCost,
                                          double waitCost,
                                          int waitFreeMinutes,
                                          int waitMinutes,
                                          bool isTaxometer,
                                          double taxometerCost,
                                          double costFromServer,
                                          double taxometerTime,
                                          double taxometerDistance,
                                          double taxometerIdle,
                                          int paymentWaitMinutes,
                                          int timeMinutes,
                                          bool compliteInfoActivatedOnLoad,
                                          bool driverSetCostManual,
                                          double driverManualCost,
                                          double winTripDiscount):this()
        {
            // The list is kept as the caller's reference and may be null, which the description
            // helper handles.
            this.ManualAddedMargins = manualAddedMargins;
            this.TotalCost = totalCost;
            this.WaitCost = waitCost;
            this.WaitFreeMinutes = waitFreeMinutes;
            this.WaitMinutes = waitMinutes;
            this.IsTaxometer = isTaxometer;
            this.TaxometerCost = taxometerCost;
            this.CostFromServer = costFromServer;
            this.TaxometerTime = taxometerTime;
            this.TaxometerDistance = taxometerDistance;
            this.TaxometerIdle = taxometerIdle;
            this.PaymentWaitMinutes = paymentWaitMinutes;
            this.TimeMinutes = timeMinutes;
            this.CompliteInfoActivatedOnLoad = compliteInfoActivatedOnLoad;
            this.DriverSetCostManual = driverSetCostManual;
            this.DriverManualCost = driverManualCost;
            this.WinTripDiscount = winTripDiscount;
        }
     
        public List<MarginInfoForManualAddingBase> ManualAddedMargins { get; set; }
        public double TotalCost { get; set; }
        public double WaitCost { get; set; }
        public int WaitFreeMinutes { get; set; }
        public int WaitMinutes { get; set; }
        public bool IsTaxometer { get; set; }
        public double TaxometerCost { get; set; }
        public double CostFromServer { get; set; }
        public double TaxometerTime { get; set; }
        public double TaxometerDistance { get; set; }
        public double TaxometerIdle { get; set; }
        public int PaymentWaitMinutes { get; set; }
        public int TimeMinutes { get; set; }
        public bool CompliteInfoActivatedOnLoad { get; set; }
        public bool DriverSetCostManual { get; set; }
        public double DriverManualCost { get; set; }
        public double WinTripDiscount { get; set; }

        private string GetManualAddedMarginsDescriptions()
        {
            // Null and empty lists both print as "NO", so the two cases look the same in the text.
            if (ManualAddedMargins == null || ManualAddedMargins.Count == 0)
                return "NO";

            string result = "| ";
            foreach (var item in ManualAddedMargins)
            {
                // Each margin appends "Id-Costруб(BaseValue) |" with no space after the previous
                // bar. Margins 3 costing 50 on base 100 and 7 costing 20 on base 0 give "|
                // 3-50руб(100) |7-20руб(0) |". Numbers use the current culture's formatting.
                result = string.Format("{0}{1}-{2}руб({3}) |",result,item.Id,item.Cost,item.BaseValue);
            }

            return result;
        }

        public override string ToString()
        {
            // The seventeen placeholders follow constructor parameter order, so a new property
            // needs a new index here as well as a constructor argument.
            return string.Format("ManualAddedMargins: {0}, TotalCost: {1}, WaitCost: {2}, WaitFreeMinutes: {3}, WaitMinutes: {4}, IsTaxometer: {5}, TaxometerCost: {6}, CostFromServer: {7}, TaxometerTime: {8}, TaxometerDistance: {9}, TaxometerIdle: {10}, PaymentWaitMinutes: {11}, TimeMinutes: {12}, CompliteInfoActivatedOnLoad: {13}, DriverSetCostManual: {14}, DriverManualCost: {15}, WinTripDiscount: {16}"
                                 , GetManualAddedMarginsDescriptions(), TotalCost, WaitCost, WaitFreeMinutes, WaitMinutes, IsTaxometer, TaxometerCost, CostFromServer, TaxometerTime, TaxometerDistance, TaxometerIdle, PaymentWaitMinutes, TimeMinutes, CompliteInfoActivatedOnLoad, DriverSetCostManual, DriverManualCost, WinTripDiscount);
        }
    }
}
