/*
 * Determines a template's type from the directory that holds it.
 */
using System.IO.Abstractions;
using Luminar5.Core.Templates.Models;

namespace Luminar5.Core.Templates.Factories;

public interface ITemplateTypeResolver
{
    TemplateType GetTypeByDirectory(IDirectoryInfo directoryInfo);
}
