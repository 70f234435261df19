/*
 * Declares an internal enum of three command execution modes, valued 0, 1 and 2.
 */
namespace Devart.Common.Design
{
  enum CommandExecutionFlags
  {
    ceDTE_AND_FILE = 0,
    ceDTE_ONLY = 1,
    Multiple = 2
  };
}
