/*
 * Defines the parameter attribute through which the compiler supplies a caller's member name.
 */
using System;

namespace System.Runtime.CompilerServices
{
  [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
  public class CallerMemberNameAttribute : Attribute {
    public CallerMemberNameAttribute() { }
  }
}
