/*
 * Names the tabs and sections that can be hidden, as a byte-backed data-contract enum.
 */
using System.Runtime.Serialization;

namespace Common.Models
{
    /// <summary>
    /// Explicit values 0 to 6 keep each member's stored byte fixed even if members are reordered.
    /// </summary>
    [DataContract]
    public enum HideableSection : byte
    {
        [EnumMember] ComputersTab = 0,
        [EnumMember] AdministrationTab = 1,
        [EnumMember] LicenseTab = 2,
        [EnumMember] UnattendedSection = 3,
        [EnumMember] ReportingSection = 4,
        [EnumMember] ComputerInformationSection = 5,
        [EnumMember] CustomizationSection = 6,
    } 
}
