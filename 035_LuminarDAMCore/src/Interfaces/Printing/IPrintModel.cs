/*
 * Declares a contract whose only member is a parameterless, void Print method.
 */
namespace Luminar.DAM.Core.Interfaces.Printing;

public interface IPrintModel
{
    void Print();
}
