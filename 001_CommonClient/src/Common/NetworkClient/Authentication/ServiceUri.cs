using System;
using Common.Client.OS;
using log4net;
using bl = a.bl;

namespace SupremoCS.Common
{
    public class ServiceUri
    {
        private static readonly ILog log = LogManager.GetLogger(bl.녳뇎());

        private static readonly string scheme = bl.녳놡();

        public static bool TryParse(string value, out Uri uri)
        {
            uri = null;
            try
            {

                uri = new Uri(value);
                if (uri.Scheme != scheme)
                {
                    log.Warn(bl.녳뇒() + uri.Scheme);
                    return false;
                }


                return true;
            }
            catch
            {
                log.Debug(value + bl.녳뇦());
            }
            return false;
        }
    }
}
