/*
 * Holds a Freshdesk domain name and API key; both start null.
 */
namespace SupremoCS.Common
{
    public class FreshdeskCredentials
    {
        public string DomainName { get; set; }
        public string ApiKey { get; set; }
    }
}
