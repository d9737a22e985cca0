namespace Common.Api.Authentication
{
    /// <summary>
    /// The rights the client was given at login: a code and a set of right flags.
    /// </summary>
    public static class UserRights
    {
        public static int Code { get; private set; }

        public static int Rights { get; private set; }

        public static void Apply(int code, int rights)
        {
            Code = code;
            Rights = rights;
        }

        public static string Describe() => string.Format("User rights: code {0}, rights 0x{1:X8}", Code, Rights);
    }
}
