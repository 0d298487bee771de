/*
 * A collection that accepts only CustomListItem entries on top of IdStringUniqueCollection. The
 * list constructor adds items one at a time through the checked Add, which rejects any other
 * IdString with ArgumentException. The int/string overload wraps the pair in a new CustomListItem.
 */
using System;
using System.Collections.Generic;
using GlobalTypes;


namespace VelsaLix.Terminals
{
    public class CustomListItemUniqueCollection : IdStringUniqueCollection
    {
        public CustomListItemUniqueCollection()
        {
        }

        public CustomListItemUniqueCollection(List<CustomListItem> objects)
        {
            if (objects != null)
            {
                foreach (var t in objects)
                {
                    this.Add(t);
                }
            }
        }

        public override void Add(IdString item)
        {
            if (!(item is CustomListItem))
            {
                throw new ArgumentException("Ожидается CustomListItem");
            }
            base.Add(item);
        }

        /// <summary>
        /// The parameter type already guarantees CustomListItem, so base.Add is called directly and
        /// the type check is skipped.
        /// </summary>
        public void AddRange(params CustomListItem[] args)
        {
            foreach(var item in args)
            {
                base.Add(item);
                
            }
        }

        public override void Add(Int32 intValue, string stringValue)
        {
            base.Add(new CustomListItem(intValue, stringValue, intValue, CustomListItemUpdateType.Add));
        }
    }
}
