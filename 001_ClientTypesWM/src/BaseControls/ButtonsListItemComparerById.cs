/*
 * Orders ButtonsListItem objects by their integer IdAsInt value, giving an ascending order when
 * used for sorting.
 */
namespace ClientTypesWM.BaseControls
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Компоратор для ButtonsListItem по Id
    /// </summary>
    public class ButtonsListItemComparerById : IComparer<ButtonsListItem>
    {
        public int Compare(ButtonsListItem x, ButtonsListItem y)
        {
            // An item with id 3 sorts before one with id 7; equal ids compare as zero.
            return x.IdAsInt.CompareTo(y.IdAsInt);
        }
    }
}
