/*
 * Plain data holder for one rounding rule: an id, an accuracy, a rule type and a rounding value,
 * each readable and writable through a property backed by a private field.
 */
namespace RepositoryApp.RoundRules
{
	public class RoundRule
	{
		private double roundValue;
		public double RoundValue
		{
			get 
            { 
                return roundValue; 
            }
			
            set 
            {
                if (roundValue != value)
                {
                    roundValue = value;
                }
            }
		}

		private RuleType rule_type;
		public RuleType RuleType
		{
			get 
            { 
                return rule_type; 
            }
			
            set 
            {
                rule_type = value;
            }
		}

		private int accuracy;
		public int Accuracy
		{
			get 
            { 
                return accuracy; 
            }
			
            set 
            {
                accuracy = value;
            }
		}

		private int id;
		public int ID
		{
			get 
            { 
                return id; 
            }
			
            set 
            {
                id = value;
            }
		}

        /// <summary>
        /// Parameters come in the order id, accuracy, rule type, round value, which differs from
        /// the order the properties are declared. The fields are set directly, so the setters are
        /// not run.
        /// </summary>
        public RoundRule(int id, int accuracy, RuleType rule_type, double roundValue)
        {
            this.id = id;
            this.rule_type = rule_type;
            this.accuracy = accuracy;
            this.roundValue = roundValue;
        }
	}
}
