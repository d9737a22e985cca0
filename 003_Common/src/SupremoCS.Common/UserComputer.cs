/*
 * Describes a computer in one user's list: its remote-support ids, password, connection and
 * sharing state, folder placement, owner and Wake-on-LAN data. A copy constructor duplicates an
 * entry field by field.
 */
using Newtonsoft.Json;

namespace SupremoCS.Common
{
    public class UserComputer
    {
        public int UserComputerId { get; set; }
        public string RemoteSupportId { get; set; }
        public string SuffixId { get; set; }
        public int ComputerId { get; set; }
        public string Password { get; set; }
        public bool IsConnected { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Signed byte, so it holds values from -128 to 127.
        /// </summary>
        public sbyte Visibility { get; set; }
        public bool IsShared { get; set; }
        public int UserId { get; set; }
        public bool IsUnattendedEnabled { get; set; }
        public int FolderId { get; set; }
        public bool IsWakeOnLanEnabled { get; set; }
        public string LastMacAddresses { get; set; }
        public string LastIpv4Address { get; set; }
        public string OwnerEmail { get; set; }
        public string FolderName { get; set; }

        public UserComputer() { }

        /// <summary>
        /// Copies all eighteen properties one by one. Strings are immutable, so later edits to
        /// either object stay separate. Passing null throws NullReferenceException. A property
        /// added to the class must also be copied here, or copies will hold its default.
        /// </summary>
        public UserComputer(UserComputer other)
        {
            this.UserComputerId = other.UserComputerId;
            this.Name = other.Name;
            this.Description = other.Description;
            this.Password = other.Password;
            this.IsShared = other.IsShared;
            this.FolderId = other.FolderId;
            this.RemoteSupportId = other.RemoteSupportId;
            this.SuffixId = other.SuffixId;
            this.ComputerId = other.ComputerId;
            this.Visibility = other.Visibility;
            this.IsConnected = other.IsConnected;
            this.UserId = other.UserId;
            this.IsUnattendedEnabled = other.IsUnattendedEnabled;
            this.OwnerEmail = other.OwnerEmail;
            this.FolderName = other.FolderName;
            this.IsWakeOnLanEnabled = other.IsWakeOnLanEnabled;
            this.LastIpv4Address = other.LastIpv4Address;
            this.LastMacAddresses = other.LastMacAddresses;
        }
    }
}
