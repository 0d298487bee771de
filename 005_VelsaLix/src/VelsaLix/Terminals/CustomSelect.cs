/*
 * Declares three small enums for add, remove and update kinds and order signal kinds, plus an
 * interface whose implementers report an integer item type and their content as a list of byte
 * arrays.
 */
using System.Collections.Generic;
using TaxiGlobalTypes.Terminals;

namespace VelsaLix.Terminals
{
    public enum CustomListItemUpdateType
    {
        Add     = 0,
        Remove  = 1,
        Update  = 2
    }

    public enum CustomSelectStateSignalType
    {
        None        = 0,
        ReciveOrder = 2,
        UpdateOrder = 3,
        RemoveOrder = 4
    }

    public enum CustomSelectStateUpdateType
    {
        Add     = 0,
        Remove  = 1,
        Update  = 2
    }

    public interface IExtraListItem
    {
        int GetItemType();
        List<byte[]> GetBytes();
    }
}
