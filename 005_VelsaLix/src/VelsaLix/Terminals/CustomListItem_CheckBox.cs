/*
 * A list item with a checked flag; the key reaches the base as a string, with order 0 and update
 * type Add.
 */
namespace VelsaLix.Terminals {
    public class CustomListItem_CheckBox : CustomListItem {

        public CustomListItem_CheckBox(string intValue, string stringValue, bool isChecked)
            : base(intValue, stringValue) {
                IsChecked = isChecked;
        }

        public bool IsChecked { get; set; }
    }
}
