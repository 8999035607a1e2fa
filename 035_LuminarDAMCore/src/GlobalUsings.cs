// The catalogue store's wrapper has a list of the built-in smart filters under the same name;
// this part's files mean the catalogue's own.
global using DefaultSmartFiltersEnum = Luminar.DAM.Core.Enums.DefaultSmartFiltersEnum;

// A few of the part's files are written for the SDK's implicit usings (System, its collections and
// tasks), which the other files do without.
global using System;
global using System.Collections.Generic;
global using System.Threading.Tasks;

// The sync services mark themselves with the framework's obfuscation attribute.
global using ObfuscationAttribute = System.Reflection.ObfuscationAttribute;

// Some files name the container's namespace by its last segment.
global using ApplicationEnvironment = Common.Infrastructure.ApplicationEnvironment;
