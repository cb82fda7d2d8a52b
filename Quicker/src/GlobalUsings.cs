// HasData and SplitToList live in Quicker.Public.Extensions; IsProcessInBinding in ProcessHelpers.
global using Quicker.Public.Extensions;
global using ProcessHelpers;
