/*
 * Bundles customization info with a logo's content and extension; both logo strings start empty
 * rather than null.
 */
using System;

namespace SupremoCS.Common
{
    public class CustomizationData
    {
        public CustomizationInfo CustomizationInfo { get; set; }
        public string LogoContent { get; set; } = String.Empty;
        public string LogoExtension { get; set; } = String.Empty;
    }
}
