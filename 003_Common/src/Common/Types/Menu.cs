/*
 * Plain menu record with an id, a name, a parent id and an owning user id. The name starts as an
 * empty string.
 */
namespace Common.Types
{
    public class Menu
    {
        private int _id;

        private int _parentId;

        private int _userId;

        public int Id { get => _id; set => _id = value; }

        public string Name { get => _name; set => _name = value; }

        public int ParentId { get => _parentId; set => _parentId = value; }

        public int UserId { get => _userId; set => _userId = value; }

        private string _name = string.Empty;

        /// <summary>
        /// Copies each of the four properties from another menu. The argument is read without a
        /// null check, so a null argument throws NullReferenceException.
        /// </summary>
        public Menu(Menu menu)
        {
            Id = menu.Id;
            Name = menu.Name;
            ParentId = menu.ParentId;
            UserId = menu.UserId;
        }

        public Menu()
        {
        }
    }
}
