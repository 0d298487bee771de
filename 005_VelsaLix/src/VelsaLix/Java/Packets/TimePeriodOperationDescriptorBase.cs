/*
 * Holds a start and a stop TimeSpan, both set by the constructor and changeable afterwards through
 * public setters.
 */
using System;


namespace VelsaLix.Java.Packets
{

    /// <summary>
    /// Временная характеристика некоторой операции на терминале
    /// </summary>
    public class TimePeriodOperationDescriptorBase
    {

        public TimePeriodOperationDescriptorBase(TimeSpan timeStart, TimeSpan timeStop)
        {
            TimeStart = timeStart;TimeStop = timeStop;

        }

        #region public members

        public TimeSpan TimeStart{get;set;}
        public TimeSpan TimeStop{get;set;}

        #endregion
    }
}
