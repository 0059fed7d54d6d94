/*
 * Lets the add-in load a dependency that travels inside its own assembly as a compressed manifest
 * resource, and find resources inside that dependency. RegisterAssemblyResolvers hooks both
 * handlers onto the current AppDomain. ResolveAssembly answers assembly requests whose name starts
 * with the name built by GetResourceName, decompressing that resource and loading it from bytes.
 * ResolveResource loads the assembly once by that name, which itself goes through ResolveAssembly,
 * caches it, and answers resource requests that match one of its manifest resource names.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace ClashEditor
{
    class EmbeddedAssemblyLoader
    {
        /// <summary>
        /// Cached after the first successful load; if Assembly.Load throws, it stays null and the
        /// next resource request tries again.
        /// </summary>
        static Assembly embeddedAssembly;

        public EmbeddedAssemblyLoader() {}

        /// <summary>
        /// Must run before anything asks for the embedded assembly or its resources, since neither
        /// handler takes effect until it is added.
        /// </summary>
        internal static void RegisterAssemblyResolvers()
        {
            try
            {
                AppDomain.CurrentDomain.ResourceResolve += ResolveResource;
			    AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
            }
            catch (System.Exception ex)
            {
                ExceptionLogger.LogException(ex);
				throw;
            }
        }

        static Assembly ResolveAssembly(object sender, ResolveEventArgs args)
        {
            Assembly executingAssembly = null;
            String resourceName = null;
            Stream resourceStream = null;
            byte[] assemblyBytes = null;
            try
            {
                executingAssembly = Assembly.GetExecutingAssembly();
                resourceName = GetResourceName(executingAssembly);
                // Requests for any other assembly get null, so the runtime's lookup carries on
                // with other handlers.
                if (args.Name.StartsWith(resourceName))
                {
                    resourceStream = executingAssembly.GetManifestResourceStream(resourceName);
                    assemblyBytes = ResourceDecompressor.Decompress(resourceStream);
                    return Assembly.Load(assemblyBytes);
                }
                return null;
            }
            catch (System.Exception ex)
            {
                ExceptionLogger.LogExceptionWith6(ex, sender, args, executingAssembly, resourceName, resourceStream, assemblyBytes);
				throw;
            }
        }

        static String GetResourceName(Assembly assembly)
        {
            String name = null;
            Int32 commaIndex = 0;
            try
            {
                name = assembly.FullName;
                commaIndex = name.IndexOf(',');
                if (commaIndex >= 0)
                    name = name.Substring(0, commaIndex);
                // Example: a FullName of "Foo, Culture=neutral" is cut at the first comma to "Foo"
                // and returned as "FooFooFoo"; with no comma, the whole name is repeated three
                // times.
                return name + name + name;
            }
            catch (System.Exception ex)
            {
                ExceptionLogger.LogExceptionWith3(ex, assembly, name, commaIndex);
				throw;
            }
        }

        static Assembly ResolveResource(object sender, ResolveEventArgs args)
        {
            Assembly executingAssembly = null;
            String resourceName = null, currentName = null;
            Assembly found = null;
            String[] resourceNames = null;
            Int32 index = 0;
            try
            {
                if (embeddedAssembly == null)
                {
                    executingAssembly = Assembly.GetExecutingAssembly();
                    resourceName = GetResourceName(executingAssembly);
                    // Loading by this name raises AssemblyResolve, which ResolveAssembly answers
                    // from the embedded resource.
                    embeddedAssembly = Assembly.Load(resourceName);
                }
                if (embeddedAssembly != null)
                {
                    resourceNames = embeddedAssembly.GetManifestResourceNames();
                    for (index = 0; index < resourceNames.Length; index++)
                    {
                        currentName = resourceNames[index];
                        // Names are compared with exact, case-sensitive string equality; if
                        // nothing matches, found stays null.
                        if (currentName == args.Name)
                        {
                            found = embeddedAssembly;
                            break;
                        }
                    }
                    return found;
                }
                // Reached only when the load above produced null, so null is returned.
                return embeddedAssembly;
            }
            catch (System.Exception ex)
            {
                ExceptionLogger.LogExceptionWith8(ex, sender, args, executingAssembly, resourceName, currentName, found, resourceNames, index);
				throw;
            }
        }
    }
}
