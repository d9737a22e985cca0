/*
 * Turns a change-user-info result into a dialog. A zero result shows nothing. A member of a
 * joined, non-trial subscription gets a subscription-specific message, and any other user gets a
 * generic refusal naming target. Only the detachment warning asks the user, and only a yes runs
 * onConfirmed.
 */
using System;
using Common.Client.OS;

namespace Common.Client
{
	internal static class ChangeUserInfoResultHandler
	{
		public static void Handle(SupremoCS.Common.SystemDialog dialogs, ServerClient.ChangeUserInfoResult result, string target, Action onConfirmed)
		{
			if (result != 0)
			{
				if (ServerClient.HasJoinedSubscription && !ServerClient.IsTrialSubscription)
				{
					switch (result)
					{
						case ServerClient.ChangeUserInfoResult.SubscriptionDetachment_RequiresAdminPromotion:
							{
								// The subscription-key keyword in the text is replaced by the
								// current key, and the parts are joined with two newlines, leaving
								// one blank line between them.
								string message = TextManager.Get(a.bl.놙뇆(), a.bl.놙뇯()).Replace(a.bl.놙놚(), ServerClient.CurrentUser.Subscription.Key);
								dialogs.Show(ProductInfo.Name, message + a.bl.놙놄() + TextManager.Get(a.bl.놙뇆(), a.bl.놙뇝()), SystemDialogCriticity.Error);
								break;
							}
						case ServerClient.ChangeUserInfoResult.SubscriptionDetachment_AllowedButSubscriptionWillBeDisabled:
							{
								string message = TextManager.Get(a.bl.놙뇆(), a.bl.놙뇐()).Replace(a.bl.놙놚(), ServerClient.CurrentUser.Subscription.Key);
								if (dialogs.Ask(ProductInfo.Name, message + a.bl.놙놄() + TextManager.Get(a.bl.놙뇆(), a.bl.놙뇝()) + a.bl.놙놄() + TextManager.Get(a.bl.놙뇆(), a.bl.놙놷()), SystemDialogCriticity.Warning))
								{
									onConfirmed();
								}
								break;
							}
						default:
							{
								// Any other failure shows the refusal with the subscription key in
								// parentheses after it.
								dialogs.Show(ProductInfo.Name, TextManager.Get(a.bl.놙놹(), a.bl.놙놢()) + a.bl.뇉() + ServerClient.CurrentUser.Subscription.Key + a.bl.놀(), SystemDialogCriticity.Error);
								break;
							}
					}
				}
				else
				{
					dialogs.Show(ProductInfo.Name, TextManager.Get(a.bl.놙놹(), a.bl.놙뇩()) + a.bl.뇉() + target + a.bl.놀(), SystemDialogCriticity.Error);
				}
			}
		}
	}
}
