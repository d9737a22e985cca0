/*
 * Compares folders by Id alone, so Distinct keeps one folder per Id.
 */
using System.Collections.Generic;

namespace SupremoCS.Common
{
    public class FolderIdComparer : IEqualityComparer<Folder>
    {
        public bool Equals(Folder x, Folder y) => x.Id == y.Id;
        public int GetHashCode(Folder obj) => obj.Id.GetHashCode();
    }
}
