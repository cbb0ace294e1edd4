/*
 * Registers and unregisters .NET assemblies for COM by loading each DLL from a base folder and
 * handing it to RegistrationServices. It reports progress only through six events and writes no
 * output itself. RegisterAll and UnRegisterAll call per-library methods. Only the DBEngineInternal
 * pair reaches the shared RegisterLibrary and UnregisterLibrary helpers; the other pairs return
 * true directly. Each helper raises a Start event first, then a success or fail event.
 */
using System;
using System.Reflection;
using System.IO;

namespace COMASMReg
{
    public class COMASMRegister
    {
        /// <summary>
        /// ResultText is empty for start events, "OK" on success, "Unknown error" when the
        /// registration call returns false, and the exception message when loading or registering
        /// throws.
        /// </summary>
        public class RegistrationEventArgs : EventArgs
        {
            public string libraryName;
            public string ResultText;

            public RegistrationEventArgs(string libraryName, string ResultText)
            {
                this.libraryName = libraryName;
                this.ResultText = ResultText;
            }
        }

        public delegate void RegistrationEventHandler(object sender, RegistrationEventArgs e);

        public event RegistrationEventHandler OnRegistrationStart;
        public event RegistrationEventHandler OnRegistrationSucessfull;
        public event RegistrationEventHandler OnRegistrationFail;

        public event RegistrationEventHandler OnUnRegistrationStart;
        public event RegistrationEventHandler OnUnRegistrationSucessfull;
        public event RegistrationEventHandler OnUnRegistrationFail;

        public bool RegisterAll()
        {
            // The non-short-circuit & runs every step even after one returns false, and the result
            // is true only if all four report true.
            return RegisterSecuTranShared() & RegisterSecuTranClient() & RegisterSecuTranServerLib() & RegisterDBEngineInternal();
        }

        public bool UnRegisterAll()
        {
            // Same & behaviour; ServerLib, Client and Shared run in the reverse of RegisterAll's
            // order, with DBEngineInternal last in both.
            return UnregisterSecuTranServerLib() & UnregisterSecuTranClient() & UnregisterSecuTranShared() & UnregisterDBEngineInternal();
        }

        /// <summary>
        /// asm holds the most recently loaded assembly and is overwritten by each register or
        /// unregister call; reg is one RegistrationServices instance reused for every call.
        /// </summary>
        private Assembly asm;
        System.Runtime.InteropServices.RegistrationServices reg = new System.Runtime.InteropServices.RegistrationServices();

        /// <summary>
        /// Folder that library names are combined with; it defaults to the application's base
        /// directory and can be replaced before registering. Path.Combine ignores it if a library
        /// name is rooted.
        /// </summary>
        public string AssemblyPath = AppDomain.CurrentDomain.BaseDirectory;

        private bool RegisterLibrary(string libraryName)
        {
            if (OnRegistrationStart!=null)
                OnRegistrationStart(this, new RegistrationEventArgs(libraryName, ""));

            try
            {
                // Assembly.LoadFile loads from the exact path; a missing or invalid file throws
                // into the catch, which raises the fail event with the exception message and
                // returns false.
                asm = Assembly.LoadFile(Path.Combine(AssemblyPath, libraryName));
                reg.RegisterAssembly(asm, System.Runtime.InteropServices.AssemblyRegistrationFlags.SetCodeBase);

                if (reg.RegisterAssembly(asm, System.Runtime.InteropServices.AssemblyRegistrationFlags.SetCodeBase))
                {
                    if (OnRegistrationSucessfull != null)
                        OnRegistrationSucessfull(this, new RegistrationEventArgs(libraryName, "OK"));
                } else
                {
                    if (OnRegistrationFail != null)
                        OnRegistrationFail(this, new RegistrationEventArgs(libraryName, "Unknown error"));
                }
                return true;
            }
            catch (Exception ex)
            {
                if (OnRegistrationFail != null)
                    OnRegistrationFail(this, new RegistrationEventArgs(libraryName, ex.Message));
                return false;
            }
        }

        private bool UnregisterLibrary(string libraryName)
        {
            if (OnUnRegistrationStart != null)
                OnUnRegistrationStart(this, new RegistrationEventArgs(libraryName, ""));

            try
            {
                // Each unregister reloads the assembly from disk rather than reusing the one kept
                // in asm.
                asm = Assembly.LoadFile(Path.Combine(AssemblyPath, libraryName));
                if (reg.UnregisterAssembly(asm))
                {
                    if (OnUnRegistrationSucessfull != null)
                        OnUnRegistrationSucessfull(this, new RegistrationEventArgs(libraryName, "OK"));
                } else
                {
                    if (OnUnRegistrationFail != null)
                        OnUnRegistrationFail(this, new RegistrationEventArgs(libraryName, "Unknown error"));
                }
                return true;
            }
            catch (Exception ex)
            {
                if (OnUnRegistrationFail != null)
                OnUnRegistrationFail(this, new RegistrationEventArgs(libraryName, ex.Message));
                return false;
            }
        }

        public bool RegisterSecuTranShared()
        {
            return true;
        }

        public bool RegisterSecuTranClient()
        {
            return true;
        }

        public bool RegisterSecuTranServerLib()
        {
            return true;
        }

        public bool RegisterDBEngineInternal()
        {
            // The only registration step here that does real work; it targets DBEngineInternal.dll
            // under AssemblyPath.
            return RegisterLibrary("DBEngineInternal.dll");
        }




        public bool UnregisterSecuTranShared()
        {
            return true;
        }

        public bool UnregisterSecuTranClient()
        {
            return true;
        }

        public bool UnregisterSecuTranServerLib()
        {
            return true;
        }

        public bool UnregisterDBEngineInternal()
        {
            // Mirror of RegisterDBEngineInternal, so the same file is removed that the register
            // step adds.
            return UnregisterLibrary("DBEngineInternal.dll");
        }
    }
}
