/*
 * Abstract base for journal-part records, holding which part it is and the order id; both are set
 * once, in the constructor.
 */
namespace VelsaLix.Terminals {
    public abstract class OrderJournalPartInfoBase {
        public OrderJournalPartInfoBase(OrderJournalPart orderJournalPart, string idOrder) {
            this.OrderJournalPart = orderJournalPart;
            this.IdOrder = idOrder;
        }

        public OrderJournalPart OrderJournalPart { get; private set; }

        public string IdOrder { get; private set; }
    }
}
