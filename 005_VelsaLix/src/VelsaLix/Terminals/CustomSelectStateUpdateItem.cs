/*
 * Holds one entry of an update-tracking list. The entry has an update type, a signal type with an
 * integer option, an object id, a description and a display-order value.
 */
namespace VelsaLix.Terminals
{
    /// <summary>
    /// элемент списка, позволяющего проследить обновление
    /// </summary>
    public class CustomSelectStateUpdateItem
    {
        /// <summary>
        /// All six values are set only here, and the private setters keep them fixed after
        /// construction.
        /// </summary>
        public CustomSelectStateUpdateItem(CustomSelectStateUpdateType updateType,
                                           CustomSelectStateSignalType signalType,
                                           int signalOption,
                                           int idObject,
                                           string description,short orderView)
        {
            this.UpdateType = updateType;
            this.SignalType = signalType;
            this.SignalOption = signalOption;
            this.IdObject = idObject;
            this.Description = description;
            this.OrderView = orderView;
        }

        public CustomSelectStateUpdateType UpdateType { get; private set; }
        public CustomSelectStateSignalType SignalType { get; private set; }
        public int SignalOption { get; private set; }
        public int IdObject { get; private set; }
        public string Description { get; private set; }
        public short OrderView { get; private set; }
    }
}
