/*
 * Folder record holding its own id, name, parent id, owner id and subscription id, with a copy
 * constructor.
 */
using Common.Types;

namespace SupremoCS.Common
{
    public class Folder : IIdentifiable
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public int ParentId { get; set; }
        public int UserId { get; set; }
        public int SubscriptionId { get; set; }

        public Folder() { }

        /// <summary>
        /// Copies all five properties one by one. Later edits to either object don't reach the
        /// other. Passing null throws.
        /// </summary>
        public Folder(Folder other)
        {
            this.Id = other.Id;
            this.Name = other.Name;
            this.ParentId = other.ParentId;
            this.UserId = other.UserId;
            this.SubscriptionId = other.SubscriptionId;
        }
    }
}
