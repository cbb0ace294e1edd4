// Stand-in for System.Runtime.InteropServices.RegistrationServices, compiled into COMASMReg only
// off Windows: there is no COM there, and Mono's RegisterAssembly and UnregisterAssembly throw
// NotImplementedException. It writes the keys of a COM registration into Mono's own registry
// (Microsoft.Win32.Registry.ClassesRoot, which Mono keeps on disk) and deletes them again.
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Win32;

namespace System.Runtime.InteropServices
{
    public class RegistrationServices
    {
        public bool RegisterAssembly(Assembly assembly, AssemblyRegistrationFlags flags)
        {
            List<Type> classes = ComClasses(assembly);
            foreach (Type type in classes)
            {
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(ProgId(type) + "\\CLSID"))
                    key.SetValue("", Clsid(type));
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey("CLSID\\" + Clsid(type) + "\\InprocServer32"))
                {
                    key.SetValue("", "mscoree.dll");
                    key.SetValue("Class", type.FullName);
                    key.SetValue("Assembly", assembly.FullName);
                    if ((flags & AssemblyRegistrationFlags.SetCodeBase) != 0)
                        key.SetValue("CodeBase", assembly.CodeBase);
                }
            }
            return classes.Count > 0;
        }

        public bool UnregisterAssembly(Assembly assembly)
        {
            List<Type> classes = ComClasses(assembly);
            foreach (Type type in classes)
            {
                Registry.ClassesRoot.DeleteSubKeyTree(ProgId(type), false);
                Registry.ClassesRoot.DeleteSubKeyTree("CLSID\\" + Clsid(type), false);
            }
            return classes.Count > 0;
        }

        // The classes that COM can create: public, not abstract, with a Guid and a public
        // parameterless constructor.
        private static List<Type> ComClasses(Assembly assembly)
        {
            List<Type> classes = new List<Type>();
            foreach (Type type in assembly.GetExportedTypes())
            {
                if (type.IsClass && !type.IsAbstract && type.IsDefined(typeof(GuidAttribute), false)
                    && type.GetConstructor(Type.EmptyTypes) != null)
                    classes.Add(type);
            }
            return classes;
        }

        private static string ProgId(Type type)
        {
            ProgIdAttribute attribute = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
            return attribute != null ? attribute.Value : type.FullName;
        }

        private static string Clsid(Type type)
        {
            return type.GUID.ToString("B").ToUpperInvariant();
        }
    }
}
