/*
 * Names the character classes a password can contain, as a byte-backed data-contract enum numbered
 * 0 to 3.
 */
using System.Runtime.Serialization;

namespace Common.Models
{
    [DataContract]
    public enum PasswordElement : byte
    {
        [EnumMember]
        Lowercase = 0,

        [EnumMember]
        Uppercase = 1,

        [EnumMember]
        NumericChar = 2,

        [EnumMember]
        SpecialChar = 3
    }
}
