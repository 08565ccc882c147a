/*
 * Declares an internal assembly attribute that may be applied several times, each use taking one
 * string.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace vc.cppcli.attributes.ab
{
   [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
   internal class CppInlineNamespaceAttribute : Attribute
   {
      /// <summary>
      /// The string is stored in no field, so it exists only in the assembly's attribute metadata.
      /// </summary>
      public CppInlineNamespaceAttribute([SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames",
         MessageId = "string", Justification = "Used to refer to the type of the variable.")] string Namespace)
      {}
   }
}
