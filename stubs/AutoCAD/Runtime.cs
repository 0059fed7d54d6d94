// Stand-in for AutoCAD's Autodesk.AutoCAD.Runtime: extension-application and command attributes, runtime classes, the overrule registry.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExtensionApplicationAttribute : Attribute
    {
        public ExtensionApplicationAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    [Flags]
    public enum CommandFlags { Modal = 0, Session = 0x200000 }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags, Type contextMenuExtensionType, string helpFileName, string helpTopic)
        {
            GlobalName = globalName;
        }
        public string GlobalName { get; }
    }

    public class Exception : System.Exception
    {
        /// <summary>
        /// Takes a message, whereas AutoCAD's runtime exception is built from an error status that
        /// it exposes.
        /// </summary>
        public Exception(string message) : base(message) { }
    }

    public class RXObject : IDisposable
    {
        private static readonly Dictionary<Type, RXClass> classes = new Dictionary<Type, RXClass>();
        public static RXClass GetClass(Type type)
        {
            lock (classes)
            {
                if (!classes.TryGetValue(type, out RXClass c)) classes[type] = c = new RXClass(type);
                return c;
            }
        }
        public virtual void Dispose() { }
    }

    public class RXClass : RXObject
    {
        internal RXClass(Type type) { Type = type; }
        internal Type Type { get; }
    }

    // Overrules are kept per runtime class; Overruling switches them all on or off.
    public abstract class Overrule : RXObject
    {
        private static readonly List<KeyValuePair<RXClass, Overrule>> registered = new List<KeyValuePair<RXClass, Overrule>>();
        private bool customFilter;
        public static bool Overruling { get; set; }

        public static void AddOverrule(RXClass targetClass, Overrule overrule, bool addAtHead)
        {
            var entry = new KeyValuePair<RXClass, Overrule>(targetClass, overrule);
            if (addAtHead) registered.Insert(0, entry); else registered.Add(entry);
        }

        public static void RemoveOverrule(RXClass targetClass, Overrule overrule) =>
            registered.RemoveAll(e => e.Key == targetClass && e.Value == overrule);

        public void SetCustomFilter() { customFilter = true; }
        public virtual bool IsApplicable(RXObject overruledSubject) => true;
        public override void Dispose() { registered.RemoveAll(e => e.Value == this); }

        // The overrules of type T that apply to the subject now, in registration order.
        internal static List<T> Applicable<T>(RXObject subject) where T : Overrule =>
            !Overruling ? new List<T>() : registered
                .Where(e => e.Value is T && e.Key.Type.IsInstanceOfType(subject) && (!e.Value.customFilter || e.Value.IsApplicable(subject)))
                .Select(e => (T)e.Value).Distinct().ToList();
    }
}
