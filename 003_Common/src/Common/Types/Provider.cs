/*
 * Describes a provider by code, name, logo, logo version and endpoint. All strings start null and
 * the logo version starts at 0.
 */
namespace Common.Types
{
    public class Provider
    {
        public string Code { get => _code; set => _code = value; }

        public string Name { get => _name; set => _name = value; }

        public string Logo { get => _logo; set => _logo = value; }

        public int LogoVersion { get => _logoVersion; set => _logoVersion = value; }

        public string EndPoint { get => _endPoint; set => _endPoint = value; }

        private string _code;

        private string _name;

        private string _logo;

        private int _logoVersion;

        private string _endPoint;
    }
}
