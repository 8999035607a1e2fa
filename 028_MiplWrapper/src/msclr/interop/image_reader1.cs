/*
 * Declares two internal context nodes whose static _Needs_Context flag is false.
 */
namespace msclr.interop
{
  internal class ContextNodeFirst : context_node_base
  {
    public static bool _Needs_Context = false;
  }

  internal class ContextNodeSecond : context_node_base
  {
    public static bool _Needs_Context = false;
  }
}
