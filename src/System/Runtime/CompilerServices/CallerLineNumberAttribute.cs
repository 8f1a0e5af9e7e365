/*
 * Defines the parameter attribute through which the compiler supplies a caller's line number.
 */
using System;

namespace System.Runtime.CompilerServices
{
  [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
  public class CallerLineNumberAttribute : Attribute {
    public CallerLineNumberAttribute() { }
  }
}
