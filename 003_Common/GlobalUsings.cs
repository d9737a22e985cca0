// Joins of the obfuscated references to the classes that hold them.
global using 놗 = Common.Types.IIdentifiable;
global using 놲 = SupremoCS.Common.Folder;
global using 놠 = SupremoCS.Common.CustomizationInfo;
