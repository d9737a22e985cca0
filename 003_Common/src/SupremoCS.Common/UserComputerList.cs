/*
 * Carries computers and folders together as two enumerable sequences.
 */
using System.Collections.Generic;

namespace SupremoCS.Common
{
    public class UserComputerList
    {
        public IEnumerable<UserComputer> UserComputers { get; set; }
        public IEnumerable<Folder> UserComputerFolders { get; set; }
    }
}
