/*
 * Enumerates the outcomes of a subscription change as a data-contract enum, implicitly numbered
 * from Allowed 0 to AllowedButSubscriptionWillBeDisabled 3.
 */
using System.Runtime.Serialization;

namespace Common.Models
{
    [DataContract]
    public enum SubscriptionModificationResult
    {
        [EnumMember]
        Allowed,

        [EnumMember]
        Refused,

        [EnumMember]
        RequiresAdminPromotion,

        [EnumMember]
        AllowedButSubscriptionWillBeDisabled
    }
}
