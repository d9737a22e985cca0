// The files call some classes by other names than the ones they are declared under; each alias points those
// callers at the class that holds the members.
global using lang = a;

// messages, direct connection and file transfer
global using SubnetHelper = Common.Client.IPAddressExtensions;
global using Packet = Common.Client.Message;
global using TransferFilePacketResponse = Common.Models.Command.FilePartResponse;

// server API, settings, configuration and video
global using Devices = SupremoCS.Common.UserComputer;
global using NetworkTime = Common.DateTimeProvider;
