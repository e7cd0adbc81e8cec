/*
 * Owns one AddInLibrary and registers it with the shell's object manager, which
 * ExtendedViewFilter.DoSearch then searches by the library's Guid. Register must run before
 * ServiceProvider is read, because the provider is stored only there, along with the cookie that
 * identifies the registration.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE;
using Microsoft.VisualStudio.Shell;

namespace Microsoft.Modeling.Languages.Tools
{
    public class AddInLibraryManager
    {
        readonly Guid registeredGuid;
        readonly AddInLibrary library;
        IServiceProvider provider;
        IVsObjectManager2 vsObjectManager;
        uint vsCookie;

        public AddInLibraryManager()
        {
            // Taken from the runtime type's GUID, so a subclass gets its own value.
            this.registeredGuid = this.GetType().GUID;
            this.library = new AddInLibrary(this);
        }

        public IServiceProvider ServiceProvider
        {
            get
            {
                return this.provider;
            }
        }

        public AddInLibrary Library
        {
            get
            {
                return this.library;
            }
        }

        public void Register(IServiceProvider provider)
        {
            this.provider = provider;

            IVsObjectManager2 objManager = (IVsObjectManager2)provider.GetService(typeof(SVsObjectManager));
            uint cookie;
            objManager.RegisterSimpleLibrary(this.library, out cookie);

            this.vsObjectManager = objManager;
            this.vsCookie = cookie;
        }

        /// <summary>
        /// A zero cookie means nothing is registered, so a second call does nothing.
        /// </summary>
        private void Unregister()
        {
            uint cookie = this.vsCookie;
            if (cookie != 0)
            {
                this.vsCookie = 0;
                this.vsObjectManager.UnregisterLibrary(cookie);
                this.vsObjectManager = null;
            }
        }
    }

    class LibraryManager
    {
        public LibraryManager()
        {
        }
    }
}
