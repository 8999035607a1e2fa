// The image view's files import Common.Core.Commands and use nothing from it; no file of the
// program declares anything there.
namespace Common.Core.Commands
{
}
