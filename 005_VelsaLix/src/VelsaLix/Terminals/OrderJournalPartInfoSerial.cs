/*
 * Holds an order id, a journal part, a timestamp and an optional extra object. It has a
 * parameterless constructor and public setters, and ToString prints all four values.
 */
using System;

namespace VelsaLix.Terminals
{
    public class OrderJournalPartInfoSerial
    {
        public OrderJournalPartInfoSerial()
        {
            
        }

        /// <summary>
        /// Delegates with a null Extra.
        /// </summary>
        public OrderJournalPartInfoSerial(string idOrder, OrderJournalPart part, DateTime timestamp):
            this(idOrder, part, timestamp, null)
        {
            
        }
        public OrderJournalPartInfoSerial(string idOrder, OrderJournalPart part, DateTime timestamp, Object extra):
            this()
        {
            IdOrder = idOrder;
            Part = part;
            Timestamp = timestamp;
            Extra = extra;
        }

        
        public String IdOrder{get;set;}
        public OrderJournalPart Part{get;set;}
        public DateTime Timestamp{get;set;}
        public Object Extra{get;set;}
        public override string ToString()
        {
            return String.Format("id_order: {0} part: {1} time: {2} extra: {3}", IdOrder,Part,Timestamp,Extra);
        }

    }
}
