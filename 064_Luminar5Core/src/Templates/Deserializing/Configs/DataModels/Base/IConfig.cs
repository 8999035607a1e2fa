/*
 * Fields shared by template configs: name, identifier, tags, a numeric version, a creation date
 * kept as a string, and a description.
 */
namespace Luminar5.Core.Templates.Deserializing.Configs.DataModels.Base;

public interface IConfig
{
    string Name { get; }

    string Identifier { get; }

    IReadOnlyCollection<string> Tags { get; }

    double Version { get; }

    string OriginalCreationDate { get; }

    string Description { get; }
}
