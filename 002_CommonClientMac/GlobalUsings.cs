// Joins of the names the Mac files use to the classes that hold them (see shared/gaps.md, section 4).
global using nfloat = System.Runtime.InteropServices.NFloat;
global using Frame = Common.Client.Messages.ScreenFrame;
global using ConnectionSettings = Common.Models.ConnectionInfo;
