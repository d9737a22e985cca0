namespace Common.Client.Abstractions {
    public interface ISettingsProvider {
        object GetValue(string section, string key, object defaultValue);

        void SetValue(string section, string key, object value, object defaultValue);

        void Bind(object target, string section, string key);

        string Load(System.Action<string> onError);
        int    GetMajorVersion();
        int    GetMinorVersion();
        int    GetBuildVersion();
        string GetVersion();
    }
}
