/*
 * Holds an id, a tag and a display name for one dynamically built menu item; the constructor sets
 * all three and each can be changed later.
 */
namespace Max.ViewRepresentersForStates.Views
{
    public class DinamicMenuItemDescriptor
    {
        public DinamicMenuItemDescriptor( int id, int tag, string name )
        {
            this.Id = id;
            this.Tag = tag;
            this.Name = name;
        }

        public int Id { set; get; }
        public int Tag { set; get; }
        public string Name { set; get; }
    }
}
