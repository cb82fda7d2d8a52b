/*
 * Declares enums for member node kinds and script execution error kinds, and a command handler
 * interface.
 */
using System.Reflection;using System.Collections.Generic;using System;
using System.CodeDom.Compiler;

namespace LantaVio.Runner.Office
{
public enum MemberNodeType
{
NA,
Root,
Object,
Value,
Method, Namespace, Class, Proc, Field
}
}
namespace Westwind.Scripting
{
public enum ExecutionErrorTypes
{
/// <summary>
/// Compilation is value zero, so a default ExecutionErrorTypes means Compilation, not None.
/// </summary>
Compilation,
Runtime,
None
}
}
namespace CommandHandling
{
interface ICommandHandler
{
void Handle(LantaVio.Domain.Command command);
LantaVio.Domain.Response Process(LantaVio.Domain.Command command);
}
}
