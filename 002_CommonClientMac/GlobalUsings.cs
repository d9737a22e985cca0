// The Mac files use Xamarin's nfloat and call some classes by other names than the ones they are declared
// under; each alias points those callers at the type that holds the members.
global using nfloat = System.Runtime.InteropServices.NFloat;
global using Frame = Common.Client.Messages.ScreenFrame;
global using ConnectionSettings = Common.Models.ConnectionInfo;
