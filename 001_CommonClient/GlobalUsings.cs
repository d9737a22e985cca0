// Joins of the obfuscated references to the classes that hold them (see shared/gaps.md).
global using lang = a;

// texts and constants

// messages, direct connection and file transfer
global using SubnetHelper = Common.Client.IPAddressExtensions;
global using Packet = Common.Client.Message;
global using TransferFilePacketResponse = Common.Models.Command.FilePartResponse;

// server API, settings, configuration and video
global using Devices = 놆.UserComputer;
global using 놖 = 놆.ClientConfig;
global using 놣 = Common.DateTimeProvider;
global using NetworkTime = Common.DateTimeProvider;
