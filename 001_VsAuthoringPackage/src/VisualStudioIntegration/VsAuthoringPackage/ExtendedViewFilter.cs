/*
 * Extends the language-service view filter so that go-to-definition and find-references in a text
 * view are answered by the authoring services, and so that one extra command group and several
 * caret-movement commands get added handling. ExecCommand routes each command by its group GUID,
 * and anything it does not claim falls through to the base ViewFilter. QueryCommandStatus reports
 * the same claimed commands as supported and enabled, so the shell sends them here. Both lookup
 * commands read the caret, ask the source's owner for locations and sort them with this class's
 * own Compare. They then either jump straight to a single declaration or pass the list to the
 * object-browser symbol search through InvokeVsSymbolSearch and DoSearch.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using EnvDTE;
using Microsoft.Modeling.Authoring;
using System.Collections.Generic;
using Microsoft.Modeling.Languages.VsAuthoringPackage;
using System.Collections;

namespace Microsoft.Modeling.Languages.Tools
{
    /// <summary>
    /// The filter is its own IComparer, so it can be passed directly to List.Sort to order result
    /// items by file name, then line, then column.
    /// </summary>
    class ExtendedViewFilter : ViewFilter, IComparer<SimpleObjectListItem>
    {
        const int cmdIdEmacsQuit = 51;
        /// <summary>
        /// Command group recognized by ExecCommand; every command in this group goes through the
        /// base filter first and then triggers EmacsQuit on the source.
        /// </summary>
        static Guid emacsCommandGroupId = new Guid(0x9A95F3AF, 0xF86A, 0x4AA2, 0x80, 0xE6, 0x01, 0x2B, 0xF6, 0x5D, 0xBB, 0xC3);

        public ExtendedViewFilter(CodeWindowManager mgr, IVsTextView view)
            : base(mgr, view)
        {
        }

        /// <summary>
        /// Returns the HRESULT of whichever handler ran; GotoDefn and FindReferences return S_OK
        /// without calling the base, so the base filter never sees those two commands.
        /// </summary>
        protected override int ExecCommand(ref Guid guidCmdGroup, uint nCmdId, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            int result;
            ExtendedSource source;

            // filter out the desired command group
            if (guidCmdGroup == emacsCommandGroupId)
            {
                // pass the entire command group the base CodeWindow's ViewFilter for standard processing
                // since it needs to see the group info when the ContinueActions event is fired
                result = base.ExecCommand(ref guidCmdGroup, nCmdId, nCmdexecopt, pvaIn, pvaOut);
                // The cast gives null when the view's source is not an ExtendedSource, and then
                // only the base handling happens.
                source = this.Source as ExtendedSource;
                if (source != null)
                    source.EmacsQuit();
                return result;
            }
            else if (guidCmdGroup == VSConstants.GUID_VSStandardCommandSet97)
            {
                VSConstants.VSStd97CmdID id = (VSConstants.VSStd97CmdID)nCmdId;
                switch (id)
                {
                    case VSConstants.VSStd97CmdID.GotoDefn:
                        this.ListDeclarations();
                        return VSConstants.S_OK;
                    case VSConstants.VSStd97CmdID.FindReferences:
                        this.FindReferences();
                        return VSConstants.S_OK;
                }
            }
            else if (guidCmdGroup == VSConstants.VSStd2K)
            {
                VSConstants.VSStd2KCmdID id = (VSConstants.VSStd2KCmdID)nCmdId;
                switch (id)
                {
                    // these values have been experimentally determined to
                    // be first on the client -- i.e. the client may handle
                    // the command BEFORE asking the buffer if it should...
                    case VSConstants.VSStd2KCmdID.UP:
                    case VSConstants.VSStd2KCmdID.UP_EXT:
                    case VSConstants.VSStd2KCmdID.DOWN:
                    case VSConstants.VSStd2KCmdID.DOWN_EXT:
                    case VSConstants.VSStd2KCmdID.EOL:
                    case VSConstants.VSStd2KCmdID.EOL_EXT:
                        // The base runs first so the caret movement has already happened when
                        // Source.OnCommand is told about it; a null character is passed as the
                        // typed char because these are movement commands.
                        result = base.ExecCommand(ref guidCmdGroup, nCmdId, nCmdexecopt, pvaIn, pvaOut);
                        this.Source.OnCommand(this.TextView, (VSConstants.VSStd2KCmdID)nCmdId, '\0');
                        return result;
                }
            }
            // Everything not claimed above, including other command ids in the two standard
            // groups, is left to the base filter.
            return base.ExecCommand(ref guidCmdGroup, nCmdId, nCmdexecopt, pvaIn, pvaOut);
        }

        /// <summary>
        /// Lists declarations of the symbol at the caret, dropping locations whose file name ends
        /// in .dll. With exactly one result the editor navigates there through DTE; with zero or
        /// several results the list goes to the symbol search, so an empty result still opens an
        /// empty search.
        /// </summary>
        void ListDeclarations()
        {
            ExtendedSource extSource = this.Source as ExtendedSource;
            if (extSource != null)
            {
                int line, column;
                int hr = this.TextView.GetCaretPos(out line, out column);
                if (hr != VSConstants.S_OK)
                    throw new Exception();

                // token starts null and is filled by GetDeclarations through ref; every
                // AuthoringObject built below carries that same token.
                AuthoringToken token = null;
                IEnumerable<ISourceLocation> declarations = extSource.Owner.AuthoringServices.GetDeclarations(extSource.Filename, line, column, ref token);
                List<SimpleObjectListItem> items = new List<SimpleObjectListItem>();
                foreach (ISourceLocation declaration in declarations)
                {
                    // The suffix test is case-sensitive, so a location in a file ending in ".DLL"
                    // stays in the list.
                    if (!declaration.Filename.EndsWith(".dll"))
                        items.Add(new AuthoringObject(declaration, extSource, token));
                }
                // Sorting before the count check means the single-result case and the search list
                // both use file/line/column order.
                items.Sort(this);
                if (items.Count == 1)
                {
                    DTE dte = (DTE)extSource.ExtLanguageService.GetService(typeof(DTE));
                    AuthoringObject.NavigateToSourceLocation(dte, items[0].FileName, items[0].Position.Line, items[0].Position.Column);
                }
                else
                {
                    InvokeVsSymbolSearch(extSource.ExtLanguageService.Package.Library, items);
                }
            }
        }

        /// <summary>
        /// Compares file names first with string.CompareTo, then lines, then columns; e.g. two
        /// items in the same file at (3,7) and (3,2) fall through to the column test and (3,2)
        /// sorts first.
        /// </summary>
        public int Compare(SimpleObjectListItem x, SimpleObjectListItem y)
        {
            if (y.FileName == x.FileName)
            {
                if (y.Position.Line == x.Position.Line)
                    return x.Position.Column.CompareTo(y.Position.Column);
                else
                    return x.Position.Line.CompareTo(y.Position.Line);
            }
            else
                return x.FileName.CompareTo(y.FileName);
                
        }

        /// <summary>
        /// Follows the same caret and token flow as ListDeclarations, but it keeps every reference,
        /// including ones in .dll files. The result always goes to the symbol search, even when
        /// there is a single reference.
        /// </summary>
        void FindReferences()
        {
            ExtendedSource extSource = this.Source as ExtendedSource;
            if (extSource != null)
            {
                int line, column;
                int hr = this.TextView.GetCaretPos(out line, out column);
                if (hr != VSConstants.S_OK)
                    throw new Exception();

                AuthoringToken token = null;
                IEnumerable<ISourceLocation> references = extSource.Owner.AuthoringServices.GetReferences(extSource.Filename, line, column, ref token);

                List<SimpleObjectListItem> items = new List<SimpleObjectListItem>();
                foreach (ISourceLocation reference in references)
                    items.Add(new AuthoringObject(reference, extSource, token));
                items.Sort(this);
                InvokeVsSymbolSearch(extSource.ExtLanguageService.Package.Library, items);
            }
        }

        /// <summary>
        /// Wraps the sorted items in a SimpleObjectList and passes it as the criteria's
        /// pIVsNavInfo, with the list-references and case-sensitive options and a fixed search
        /// name.
        /// </summary>
        static void InvokeVsSymbolSearch(AddInLibraryManager libraryManager, IList<SimpleObjectListItem> objectListItems)
        {
            SimpleObjectList list = new SimpleObjectList(libraryManager.Library, objectListItems);

            VSOBSEARCHCRITERIA2 searchCriteria = new VSOBSEARCHCRITERIA2();
            searchCriteria.dwCustom = 0;
            searchCriteria.eSrchType = VSOBSEARCHTYPE.SO_SUBSTRING;
            searchCriteria.grfOptions = (uint)_VSOBSEARCHOPTIONS2.VSOBSO_LISTREFERENCES | (uint)_VSOBSEARCHOPTIONS.VSOBSO_CASESENSITIVE;
            searchCriteria.pIVsNavInfo = list;
            searchCriteria.szName = "C# Power Tools";

            DoSearch(libraryManager, searchCriteria);
        }

        /// <summary>
        /// Needs the manager to have been registered, since ServiceProvider is only set by
        /// AddInLibraryManager.Register. The shell API takes an array, so the single criteria
        /// struct is wrapped in a one-element array, and a failing HRESULT becomes an exception
        /// through ThrowOnFailure.
        /// </summary>
        public static void DoSearch(AddInLibraryManager manager, VSOBSEARCHCRITERIA2 searchOptions)
        {
            IVsFindSymbol search = (IVsFindSymbol)manager.ServiceProvider.GetService(typeof(SVsObjectSearch));
            Guid guid = manager.Library.Guid;
            VSOBSEARCHCRITERIA2[] searchOptionsArray = new VSOBSEARCHCRITERIA2[] { searchOptions };
            int hr = search.DoSearch(ref guid, searchOptionsArray);
            ErrorHandler.ThrowOnFailure(hr);
        }

        /// <summary>
        /// Must stay in step with ExecCommand: the commands claimed there are reported supported
        /// and enabled here so the shell routes them to this filter. The extra command group is not
        /// listed and is answered by the base.
        /// </summary>
        protected override int QueryCommandStatus(ref Guid guidCmdGroup, uint nCmdId)
        {
            if (guidCmdGroup == VSConstants.GUID_VSStandardCommandSet97)
            {
                VSConstants.VSStd97CmdID id = (VSConstants.VSStd97CmdID)nCmdId;
                switch (id)
                {
                    case VSConstants.VSStd97CmdID.GotoDefn:
                    case VSConstants.VSStd97CmdID.FindReferences:
                        return (int)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED);
                }
            }
            else if (guidCmdGroup == VSConstants.VSStd2K)
            {
                VSConstants.VSStd2KCmdID id = (VSConstants.VSStd2KCmdID)nCmdId;
                switch (id)
                {
                    // these values have been experimentally determined to
                    // be first on the client -- i.e. the client may handle
                    // the command BEFORE asking the buffer if it should...
                    case VSConstants.VSStd2KCmdID.UP:
                    case VSConstants.VSStd2KCmdID.UP_EXT:
                    case VSConstants.VSStd2KCmdID.DOWN:
                    case VSConstants.VSStd2KCmdID.DOWN_EXT:
                    case VSConstants.VSStd2KCmdID.EOL:
                    case VSConstants.VSStd2KCmdID.EOL_EXT:
                        return (int)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED);
                }
            }
            return base.QueryCommandStatus(ref guidCmdGroup, nCmdId);
        }

        /// <summary>
        /// Delegates indentation to the source and returns true to report it handled; the view's
        /// source must be an ExtendedSource or the cast throws.
        /// </summary>
        public override bool HandleSmartIndent()
        {
            ((ExtendedSource)this.Source).HandleSmartIndent(this.TextView);
            return true;
        }
    }
}
