using System;
using TaxiGlobalTypes.DriverTerminals;

namespace VelsaLix.Terminals
{
    #region DTO

    /// <summary>
    /// Опция, устанавливаемая на терминале, без привязки к типу значения
    /// </summary>
    public abstract class OneTerminalOption
    {
        /// <summary>
        /// Value is boxed. Each subclass fixes its runtime type (String, Boolean or Int32), so
        /// callers cast Value according to the subclass. Both properties are set only here, so an
        /// option never changes after construction.
        /// </summary>
        protected OneTerminalOption(TerminalOptionId option, Object value)
        { Option = option; Value = value; }

        #region public members

        public TerminalOptionId Option{get;private set;}
        public Object Value{get;private set;}


        #endregion
       

    }
  


    /// <summary>
    /// Опция, с которой связано строковое значение
    /// </summary>
    public class OneTerminalOptionString : OneTerminalOption
    {
        public OneTerminalOptionString(TerminalOptionId option, String value)
            : base(option, value)
        {
        }
    }

    /// <summary>
    /// Опция, с которой связано битовое значение
    /// </summary>
    public class OneTerminalOptionBoolean : OneTerminalOption
    {
        public OneTerminalOptionBoolean(TerminalOptionId option, Boolean value)
            : base(option, value)
        {
        }
    }

    /// <summary>
    /// Опция, с которой связано целочисленное значение
    /// </summary>
    public class OneTerminalOptionInt : OneTerminalOption
    {
        public OneTerminalOptionInt(TerminalOptionId option, Int32 value)
            : base(option, value)
        {
        }
    }


    #endregion
}
