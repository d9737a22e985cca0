/*
 * Lists achievement kinds as a data-contract enum. Each member carries EnumMember, so
 * data-contract serialization writes the member's name rather than its number.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Common.Api.Models
{
    [DataContract]
    public enum Achievements
    {
        /// <summary>
        /// No member sets a value, so numbers follow declaration order from 0: RSExpertBadgeAnim is
        /// 0 and BlockEndUserInputs is 17. Inserting or reordering members shifts every later
        /// integer value.
        /// </summary>
        [EnumMember]
        RSExpertBadgeAnim,

        [EnumMember]
        FirstConnection,

        [EnumMember]
        CustomizeDeviceInfos,

        [EnumMember]
        UnattendedAccess,

        [EnumMember]
        AddUser,

        [EnumMember]
        ExportReport,

        [EnumMember]
        CreateFolder,

        [EnumMember]
        AddDevice,

        [EnumMember]
        AddTeamAssignUser,

        [EnumMember]
        EnableTwoFA,

        [EnumMember]
        AssignFolderToTeam,

        [EnumMember]
        CustomizeLogo,

        [EnumMember]
        CtrlAltDel,

        [EnumMember]
        OpenTaskManager,

        [EnumMember]
        UploadFile,

        [EnumMember]
        RecordSession,

        [EnumMember]
        ChatTranslation,

        [EnumMember]
        BlockEndUserInputs
    }
}
