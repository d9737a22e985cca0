using System;
using Common.Client.OS;

namespace Common.Client
{
	internal static class ChangeUserInfoResultHandler
	{
		public static void Handle(뇬 dialogs, 놋.ChangeUserInfoResult result, string target, Action onConfirmed)
		{
			if (result != 0)
			{
				if (놋.HasJoinedSubscription && !놋.IsTrialSubscription)
				{
					switch (result)
					{
						case 놋.ChangeUserInfoResult.SubscriptionDetachment_RequiresAdminPromotion:
							{
								string message = 뇞.놆(a.bl.놙뇆(), a.bl.놙뇯()).Replace(a.bl.놙놚(), 놋.ip.Subscription.Key);
								dialogs.놆(놞.놙, message + a.bl.놙놄() + 뇞.놆(a.bl.놙뇆(), a.bl.놙뇝()), SystemDialogCriticity.Error);
								break;
							}
						case 놋.ChangeUserInfoResult.SubscriptionDetachment_AllowedButSubscriptionWillBeDisabled:
							{
								string message = 뇞.놆(a.bl.놙뇆(), a.bl.놙뇐()).Replace(a.bl.놙놚(), 놋.ip.Subscription.Key);
								if (dialogs.녳(놞.놙, message + a.bl.놙놄() + 뇞.놆(a.bl.놙뇆(), a.bl.놙뇝()) + a.bl.놙놄() + 뇞.놆(a.bl.놙뇆(), a.bl.놙놷()), SystemDialogCriticity.Warning))
								{
									onConfirmed();
								}
								break;
							}
						default:
							{
								dialogs.놆(놞.놙, 뇞.놆(a.bl.놙놹(), a.bl.놙놢()) + a.bl.뇉() + 놋.ip.Subscription.Key + a.bl.놀(), SystemDialogCriticity.Error);
								break;
							}
					}
				}
				else
				{
					dialogs.놆(놞.놙, 뇞.놆(a.bl.놙놹(), a.bl.놙뇩()) + a.bl.뇉() + target + a.bl.놀(), SystemDialogCriticity.Error);
				}
			}
		}
	}
}
