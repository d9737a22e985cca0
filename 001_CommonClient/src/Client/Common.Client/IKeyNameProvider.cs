using Common.Client;

namespace Common.Client.Abstractions
{
    public interface IKeyNameProvider
    {
        string GetKeyName(WindowsKeys key);
    }
}
