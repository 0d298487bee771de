/*
 * Holds one manually added margin, with its id, an amount and its cost, all set once in the
 * constructor and shown as text for display.
 */
namespace VelsaLix.Terminals
{
    public class ManualAddedMarginInfo
    {
        public ManualAddedMarginInfo(int idMargin, int count, double cost)
        {
            this.IdMargin = idMargin;
            this.Count = count;
            this.Cost = cost;
        }

        public int IdMargin
        {
            get;
            private set;
        }

        public double Count
        {
            get;
            private set;
        }

        public double Cost
        {
            get;
            private set;
        }

        /// <summary>
        /// The amount part appears only when Count is positive; for the arguments (5, 0, 100) the
        /// text is "id=5, стоимость=100".
        /// </summary>
        public override string ToString()
        {
            return string.Format("id={0}{1}, стоимость={2}", this.IdMargin,
                this.Count > 0 ? ", величина=" + this.Count : "", this.Cost);
        }
    }
}
