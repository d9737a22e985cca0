using System.Collections.Generic;
using Common.Models;
using Common.Providers;
using log4net;

namespace Common.Client
{
    public class ClientGlobal
    {

        public static int PWLEN = 8;
        public static string NumOfPasswordClick = null;
        private static Dictionary<PasswordElement, bool> _passwordCanContain;
        private static Dictionary<PasswordElement, bool> _passwordMustContainAtLeast;

        public static Dictionary<PasswordElement, bool> PasswordCanContain
        {
            get => _passwordCanContain;
            set => _passwordCanContain = value;
        }

        public static Dictionary<PasswordElement, bool> PasswordMustContainAtLeast
        {
            get => _passwordMustContainAtLeast;
            set => _passwordMustContainAtLeast = value;
        }

        private static string password
        {
            get;
            set;
        }

        public static string MyPassword
        {
            get
            {
                if (!string.IsNullOrEmpty(password))
                {
                    return password;
                }

                if (PasswordCanContain == null || PasswordMustContainAtLeast == null)
                {
                    password = PasswordGenerator.Generate(PWLEN, false, true, true, false, false, false, false, false);
                }
                else
                {
                    password = PasswordGenerator.Generate(PWLEN, PasswordCanContain, PasswordMustContainAtLeast);
                }

                return password;
            }
            set => password = value;
        }
    }
}
