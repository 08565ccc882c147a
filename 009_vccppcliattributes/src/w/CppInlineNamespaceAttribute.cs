/*
 * Declares an internal, repeatable assembly-level attribute whose single argument is a string.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace vc.cppcli.attributes.w
{
   [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
   internal class CppInlineNamespaceAttribute : Attribute
   {
      /// <summary>
      /// The constructor body is empty, so the argument is readable only through the assembly's
      /// attribute metadata.
      /// </summary>
      public CppInlineNamespaceAttribute([SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames",
         MessageId = "string", Justification = "Used to refer to the type of the variable.")] string Namespace)
      {}
   }
}
