using System;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using Common.Logging;
using log4net;

namespace Common.Models
{
    public class WebHandler
    {
        private static readonly ILog logger = LogManager.GetLogger(LogExtensions.GetCurrentClassLogger());

        private static readonly string Cstr_authenticate = @"/authenticate";
        private static readonly string Cstr_provider = "provider";
        private static readonly string Cstr_code = "code";
        private static readonly string Cstr_error = "error";

        public string Provider { get => provider; set => provider = value; }
        public string Code { get => code; set => code = value; }
        public string Error { get => error; set => error = value; }

        public bool IsValid => !string.IsNullOrEmpty(provider) && !string.IsNullOrEmpty(code);
        public bool HasError => !string.IsNullOrEmpty(error);

        // fields...
        private string provider = string.Empty;
        private string code = string.Empty;
        private string error = string.Empty;

        public WebHandler()
        {
        }

        public WebHandler(NameValueCollection query)
        {
            if (!query.AllKeys.Contains(Cstr_provider))
            {
                logger.Error(Language.WebHandlerConstructor + Cstr_provider);
            }

            provider = query[Cstr_provider];

            if (query.AllKeys.Contains(Cstr_code))
            {
                code = query[Cstr_code];
            }

            if (query.AllKeys.Contains(Cstr_error))
            {
                error = query[Cstr_error];
            }
        }

        public static bool Create(Uri uri, out WebHandler webHandler)
        {
            webHandler = null;
            if (uri.AbsolutePath != Cstr_authenticate)
            {
                logger.Debug("Incorrect URI encountered " + uri.AbsolutePath);
                return false;
            }

            var querystring = HttpUtility.ParseQueryString(uri.Query);

            webHandler = new WebHandler(querystring);
            return true;
        }
    }
}
