using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace AppSupport
{
    internal class TypeNameFormatter
    {
        internal static bool EnabledFlag = true;
        /// <summary>
        /// Generates a complete type name, inclusive of the namespace and all declaring type names.
        ///
        /// For example, the string "SomeNamespace.Foo+Bar" would be generated for the type shown below:
        ///
        /// namespace SomeNamespace
        /// {
        ///     public class Foo
        ///     {
        ///         public class Bar { }
        ///     }
        /// }
        /// </summary>
        /// <param name="t">The type whose name should be generated. Cannot be null.</param>
        /// <returns>The complete type name inclusive of all declaring types.</returns>
        public static string GetQualifiedName(Type t)
        {
            return GetQualifiedName(t, true);
        }

        /// <summary>
        /// Generates a complete type name, inclusive of the namespace and all declaring type names.
        /// </summary>
        /// <param name="t">The type whose name should be generated. Cannot be null.</param>
        /// <param name="includeNamespace">True to delimit declaring types with "+", as in IL; false to delimit them with ".".</param>
        /// <returns>The complete type name inclusive of all declaring types.</returns>
        public static string GetQualifiedName(Type t, bool includeNamespace)
        {
            // Recursion climbs DeclaringType until it reaches a top-level type, so Foo.Bar.Baz
            // yields "NS.Foo+Bar+Baz" with the flag true and "NS.Foo.Bar.Baz" with it false; the
            // namespace appears only once, at the outermost type.
            if (t.DeclaringType != null)
            {
                // this is a nested type. get the parent's name first.
                var separator = includeNamespace ? "+" : "."; // + is used in IL, but . is used in C# code.
                // Only the outermost type adds its namespace; inner levels append just their own
                // Name.
                return GetQualifiedName(t.DeclaringType, includeNamespace) + separator + t.Name;
            }

            // the namespace followed by the type name.
            return t.Namespace + "." + t.Name;
        }

        /// <summary>
        /// Returns a full name that identifies the field, including its declaring types and namespace,
        /// all delimited using dots.
        /// </summary>
        /// <param name="fieldInfo">The field whose name should be generated.</param>
        /// <returns>The qualified name of the field.</returns>
        public static string GetQualifiedName(FieldInfo fieldInfo)
        {
            // Fields always use "." between declaring types, matching how the field is written in
            // C#.
            return GetQualifiedName(fieldInfo.DeclaringType, false) + "." + fieldInfo.Name;
        }

        /// <summary>
        /// Generates the name for the given method.
        ///
        /// For generic methods, this includes the declared generic type arguments.
        ///
        /// The declaring type is fully qualified in the constructed name, including declaring type
        /// and namespace names; generic arguments and parameter types use their simple names.
        /// </summary>
        /// <param name="methodInfo">The method whose name should be generated.</param>
        /// <returns>The constructed name for the given method.</returns>
        public static string GetMethodSignature(MethodInfo methodInfo)
        {
            // begin with the method name
            var sb = new StringBuilder();
            // The declaring type always uses the dot form, so the signature reads like C# rather
            // than IL.
            sb.Append(TypeNameFormatter.GetQualifiedName(methodInfo.DeclaringType, false));
            sb.Append(".");
            sb.Append(methodInfo.Name);

            // generic methods need their type arguments appended
            if (methodInfo.IsGenericMethod)
            {
                var types = methodInfo.GetGenericArguments();
                sb.Append("<");
                for (var i = 0; i < types.Length; i++)
                {
                    if (i > 0)
                        sb.Append(",");
                    // Name is the simple name, so a constructed generic argument such as List<int>
                    // shows as "List`1" without its own arguments.
                    sb.Append(types[i].Name);
                }

                sb.Append(">");
            }

            // next, append the input 
            sb.Append("(");
            var parameters = methodInfo.GetParameters();
            // Each parameter renders as "Type name", joined by commas with no space; for example,
            // Foo(int a, string b) gives "(Int32 a,String b)".
            for (var i = 0; i < parameters.Length; i++)
            {
                if (i > 0)
                    sb.Append(",");
                // "?" stands in for a parameter whose type is null.
                var parameterTypeName = "?";
                if (parameters[i].ParameterType != null)
                    parameterTypeName = parameters[i].ParameterType.Name;
                sb.Append(parameterTypeName + " " + parameters[i].Name);
            }

            sb.Append(")");
            return sb.ToString();
        }
        /// <summary>
        /// Read-only view of EnabledFlag; the formatting methods do not check it themselves, so
        /// callers decide whether to use them.
        /// </summary>
        public static bool Enabled
        {
            get { return EnabledFlag; }
        }
    }
}
