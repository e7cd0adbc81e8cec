/*
 * Tracks one project's physical files and keeps the authoring services' source list in step with
 * the project hierarchy. The constructor subscribes to hierarchy events and walks the hierarchy to
 * fill two maps, one keyed by lower-cased canonical name and one by item id. It then adds assembly
 * references and, except for the miscellaneous-files project, pushes the file list. Item add and
 * delete events update the maps and push the list again. Editor buffers attach and detach as files
 * open and close, and the authoring services read text through CreateReader, which prefers an open
 * buffer. A .sam sample is parsed with a parser defined by a .zed file, and its tree is printed
 * into the .ast buffer. The printed position of each term is recorded so a .sam selection can be
 * mirrored there.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.TextManager.Interop;
using System.IO;
using VSLangProj;

using Microsoft.Modeling.Authoring;
using System.Globalization;
using System.Collections;
using Microsoft.Modeling.Structures;

namespace Microsoft.Modeling.Languages.Tools
{
    // This is a class that represents a SCC managed project
    class Project : IVsHierarchyEvents
    {
        #region Private fields
        /// <summary>
        /// ProcessSampleAst posts its .ast buffer update through Invoke, and OnIdle drains the
        /// queue with RunPendingCalls.
        /// </summary>
        Dispatcher dispatcher;

        AuthoringServices authoringServices;
        AuthoringPackage package;

        /// <summary>
        /// A collection to store source files and as we go through the project to find all of them.
        /// </summary>
        Dictionary<string, FileSource> sources;

        /// <summary>
        /// Keeps a map between the FilesSource items and their item ids.
        /// </summary>
        Dictionary<uint, FileSource> sourcesById;

        /// <summary>
        /// Contains the reference to the automation object of the project.
        /// </summary>
        IVsHierarchy projectHierarchy;

        string projectName;
        /// <summary>
        /// This is the cookie to identify HierarchyEventsSink at the IVsHierarchy.
        /// </summary>
        uint hierarchyEventSinkCookie;

        /// <summary>
        /// Root of the last sample tree handed to ProcessSampleAst; ExecSelection searches it, and
        /// PrintAndGather records intervals only while it is non-null.
        /// </summary>
        SourceTerm sampleRoot;
        #endregion

        public AuthoringServices AuthoringServices
        {
            get { return authoringServices; }
        }

        public Dispatcher Dispatcher
        {
            get { return dispatcher; }
        }

        #region Ctor / Dtor
        /// <summary>
        /// Order matters here: the authoring services must exist before GetReferences adds to them,
        /// and the source map must be filled before UpdateProject copies it.
        /// </summary>
        public Project(AuthoringPackage package, IVsHierarchy projectHierarchy, string projectName)
        {
            this.package = package;
            this.sources = new Dictionary<string, FileSource>();
            this.sourcesById = new Dictionary<uint, FileSource>();
            this.projectHierarchy = projectHierarchy;
            this.projectName = projectName;
            // The cookie is kept so Close can unadvise; a nonzero value marks an active
            // subscription.
            this.projectHierarchy.AdviseHierarchyEvents(this, out this.hierarchyEventSinkCookie);

            dispatcher = new Dispatcher();
            // Passing CreateReader makes the authoring services read file text through this
            // project's map.
            authoringServices = package.CreateAuthoringServices(projectHierarchy, projectName, new CreateTextReader(this.CreateReader));


            // OnUpdateUnit drives per-file recoloring and the sample-parser refresh, and
            // OnUpdateProject recolors every open buffer.
            authoringServices.OnUpdateProject += new UpdateProjectEventHandler(this.authoringServices_OnUpdateProject);
            authoringServices.OnUpdateUnit += new UpdateUnitEventHandler(this.authoringServices_OnUpdateUnit);
            // let's start to look for the source files
            TraverseHierarchyForSourceFiles(VSConstants.VSITEMID_ROOT);

            // References are added before the initial push below; a project whose name contains
            // "<MiscFiles>" gets no initial push, only the later pushes from add and delete
            // events.
            GetReferences();

            // parse the first time
            if (!projectName.Contains("<MiscFiles>"))
                UpdateProject();
        }

        

        /// <summary>
        /// Runs after a unit is reparsed and recolors that file's view if it is open. When the file
        /// is the .zed parser definition and UpdateDynamicParser reports a new parser, every open
        /// .sam buffer has its colorizer reset, is recolored and is reparsed with ProcessSampleAst
        /// as the tree callback. Files with no open buffer are skipped.
        /// </summary>
        void authoringServices_OnUpdateUnit(object sender, UpdateUnitEventArgs e)
        {
            string filename = e.FileName;

            FileSource source;
            bool newParserDefinition = false;
            // The map keys are lower-cased, so e.FileName must already be lower case to match.
            if (sources.TryGetValue(filename, out source) && source.Buffer != null)
            {
                source.Buffer.BeginParse();
                
                if (source == dynamicParserDefinition)
                    newParserDefinition = authoringServices.UpdateDynamicParser(source.Buffer.GetText(), filename);

                RecolorizeView(source.Buffer);
            }
            if (newParserDefinition)
            {
                foreach (KeyValuePair<string, FileSource> pair in sources)
                {
                    if (pair.Key.EndsWith(".sam") && pair.Value.Buffer != null)
                    {
                        pair.Value.Buffer.ExtColorizer.ResetAuthoringColorizer();
                        RecolorizeView(pair.Value.Buffer);
                        authoringServices.UpdateUnit(pair.Key, true, new AuthoringServices.ProcessAst(this.ProcessSampleAst));
                    }
                }
            }
        }

        /// <summary>
        /// A .sam file gets ProcessSampleAst as its tree callback only while a parser definition is
        /// set, which SetSampleParser allows only when the project also has a .sam file; other
        /// files are reparsed with no callback.
        /// </summary>
        internal void UpdateUnit(string filename)
        {
            if (filename.EndsWith(".sam") && dynamicParserDefinition != null)
                authoringServices.UpdateUnit(filename, true, new AuthoringServices.ProcessAst(this.ProcessSampleAst));
            else
                authoringServices.UpdateUnit(filename, true, null);
        }

        /// <summary>
        /// Does nothing unless the tree is non-null and an .ast file is open. It prints with
        /// two-space indentation and no depth limit, records SourceTerm intervals in sampleToAst,
        /// then queues the .ast text replacement on the dispatcher. sampleRoot is replaced even
        /// when ast is not a SourceTerm, and then becomes null, which turns off interval recording.
        /// </summary>
        private void ProcessSampleAst(object ast)
        {
            Stack<object> stack = new Stack<object>();
            int line = 0, column = 0;
            if (ast != null && astText != null && astText.Buffer != null)
            {
                StringWriter writer = new StringWriter(CultureInfo.InvariantCulture);
                sampleRoot = ast as SourceTerm;
                // line and column start at 0 and follow the writer's position, giving the
                // zero-based coordinates that ExecSelection later passes to SetSelection.
                PrintAndGather(SourceTermAdapter.Instance, writer, stack, 2, int.MaxValue, ast, ref line, ref column);
                dispatcher.Invoke(delegate
                {
                    astText.Buffer.SetText(writer.ToString());
                    return 0;
                });
            }
        }

        /// <summary>
        /// Maps each SourceTerm of the sample tree to the begin and end line/column of its printed
        /// form in the .ast text; filled by PrintAndGather and read by ExecSelection.
        /// </summary>
        Dictionary<SourceTerm, Interval<AuthoringServices.SourcePoint>> sampleToAst = new Dictionary<SourceTerm, Interval<AuthoringServices.SourcePoint>> ();

        /// <summary>
        /// Writes adapter terms as label[child,child], other non-string enumerables as [a,b] and
        /// leaves as literals, and leaves line and column just after the written text. stack holds
        /// the ancestors being printed; a term already on it is skipped, and children are not
        /// expanded once the stack depth reaches maxDepth.
        /// </summary>
        void PrintAndGather(ITermAdapter adapter, TextWriter writer, Stack<object> stack, int indentCount, int maxDepth, object term, ref int line, ref int column)
        {
            if (term == null)
                return;

            // Reference comparison, so only the very same object on the ancestor path is skipped,
            // not an equal copy.
            foreach (object item in stack)
            {
                if (object.ReferenceEquals(item, term))
                    return;
            }

            string indent = "";
            int indentSize = stack.Count * indentCount;
            int lineBreak = 0;
            // The root starts on the current line, and each nested item starts on a new line
            // indented by depth times indentCount; e.g. at depth 2 with indentCount 2 it writes
            // CRLF plus 4 spaces and sets column to 4.
            if (indentCount > 0 && stack.Count > 0)
            {
                lineBreak = 1;
                indent = "\r\n" + "".PadRight(indentSize);
                writer.Write(indent);
                line = line + lineBreak;
                column = indentSize;
            }

            if (adapter.IsTerm(term))
            {
                // begin is taken after the indent, so the recorded interval starts at the label's
                // first character.
                AuthoringServices.SourcePoint begin = new AuthoringServices.SourcePoint(line, column);
                string label = adapter.GetLabel(term);
                if (label != null)
                {
                    writer.Write(label);
                    column = column + label.Length;
                }

                writer.Write('[');
                column = column + 1;

                if (stack.Count < maxDepth)
                {
                    IEnumerable values = adapter.GetValues(term);
                    if (values != null)
                    {
                        stack.Push(term);
                        bool first = true;
                        foreach (object value in values)
                        {
                            if (first)
                                first = false;
                            else
                            {
                                writer.Write(',');
                                column = column + 1;
                            }
                            PrintAndGather(adapter, writer, stack, indentCount, maxDepth, value, ref line, ref column);
                        }
                        stack.Pop();

                        // Only the outermost item adds a line break after its children. The
                        // closing bracket then goes on a new line at this item's indent: nested
                        // items repeat the CRLF and spaces, while for the root indent is empty and
                        // the WriteLine supplies the break.
                        if (indentCount > 0 && stack.Count == 0)
                        {
                            writer.WriteLine();
                            line = line + 1;
                            column = 0;
                        }
                        writer.Write(indent);
                        column = indentSize;
                        line = line + lineBreak;
                    }
                }
                writer.Write(']');
                column = column + 1;
                // Intervals are stored only for SourceTerm nodes and only while sampleRoot is set;
                // a term printed twice keeps its last interval.
                SourceTerm sourceTerm = term as SourceTerm;
                if (sourceTerm != null && sampleRoot != null)
                {
                    AuthoringServices.SourcePoint end = new AuthoringServices.SourcePoint(line, column);
                    Interval<AuthoringServices.SourcePoint> interval = new Interval<AuthoringServices.SourcePoint>(begin, end);
                    sampleToAst[sourceTerm] = interval;
                }
            }
            else if (term is IEnumerable && !(term is string))
            {
                writer.Write('[');
                column = column + 1;
                if (stack.Count < maxDepth)
                {
                    IEnumerable values = term as IEnumerable;
                    if (values != null)
                    {
                        stack.Push(term);

                        bool first = true;
                        foreach (object value in values)
                        {
                            if (first)
                                first = false;
                            else
                            {
                                writer.Write(',');
                                column = column + 1;
                            }
                            PrintAndGather(adapter, writer, stack, indentCount, maxDepth, value, ref line, ref column);
                        }
                        stack.Pop();

                        if (indentCount > 0 && stack.Count == 0)
                        {
                            writer.WriteLine();
                            line = line + 1;
                            column = 0;
                        }
                        writer.Write(indent);
                        column = indentSize;
                        line = line + lineBreak;
                    }
                }
                writer.Write(']');
                column = column + 1;
            }
            else
            {
                // Leaves that parse as int or double are written bare. Anything else goes through
                // WriteStringLiteral, and the column advance counts two extra characters, so abc
                // moves column by 5.
                string src = term.ToString();
                int i;
                double d;
                if (int.TryParse(src, out i))
                {
                    writer.Write(src);
                    column = column  + src.Length;
                }
                else if (double.TryParse(src, out d))
                {
                    writer.Write(src);
                    column = column + src.Length;
                }
                else
                {
                    TermUtilities.WriteStringLiteral(writer, src);
                    column = column + src.Length + 2;
                }
            }
        }

        /// <summary>
        /// A project-wide update recolors every buffer that is currently open.
        /// </summary>
        void authoringServices_OnUpdateProject(object sender, UpdateProjectEventArgs e)
        {
            RecolorizeAllViews();
        }


        #region Misc Approaches

        /// <summary>
        /// Scans the values in order and returns the deepest SourceTerm whose range contains the
        /// point, with both ends inclusive. Nested non-term enumerables are searched recursively,
        /// the first hit wins, and null means nothing contains the point.
        /// </summary>
        SourceTerm FindInnerEnclosingTerm(IEnumerable e, int line, int column)
        {
            foreach (object value in e)
            {
                IEnumerable innerValues = value as IEnumerable;
                if (innerValues != null)
                {
                    SourceTerm term = FindInnerEnclosingTerm(innerValues, line, column);
                    if (term != null)
                        return term;
                    else
                        continue;
                }
                SourceTerm inner = value as SourceTerm;
                if (inner != null)
                {
                    // E.g. a term spanning (2,4) to (2,9) contains (2,4) and (2,9) but not (2,10).
                    if (inner.BeginLine < line || (inner.BeginLine == line && inner.BeginColumn <= column))
                        if (inner.EndLine > line || (inner.EndLine == line && inner.EndColumn >= column))
                            return FindInnerEnclosingTerm(inner, line, column);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the deepest enclosing descendant of term, or term itself when it has no values
        /// or no child contains the point; term itself is not tested, so a point outside the root
        /// still yields the root.
        /// </summary>
        SourceTerm FindInnerEnclosingTerm(SourceTerm term, int line, int column)
        {
            ITermAdapter adapter = SourceTermAdapter.Instance;
            if (term != null)
            {
                IEnumerable values = adapter.GetValues(term);
                if (values != null)
                {
                    SourceTerm inner = this.FindInnerEnclosingTerm(values, line, column);
                    if (inner != null)
                        return inner;
                }
            }
            return term;
        }

        #endregion
        #region Selection Code


        /// <summary>
        /// Mirrors a .sam selection into the .ast view: the innermost terms enclosing the
        /// selection's start and end are looked up in sampleToAst, and the .ast view selects from
        /// the first one's start to the second one's end. Nothing happens without an open .ast
        /// view, and a failed span read clears the .ast selection. For a .ast source only that
        /// clear case acts.
        /// </summary>
        public void ExecSelection(ExtendedSource source, IVsTextView view)
        {
            bool is_samfile = source.Filename.EndsWith(".sam");
            bool is_astfile = source.Filename.EndsWith(".ast");

            if ((is_samfile || is_astfile) && view != null)
            {
                TextSpan[] span = new TextSpan[1];
                if (astText != null && astText.Buffer != null)
                {
                    IVsTextView secondaryView = astText.Buffer.PrimaryView() as IVsTextView;

                    if (secondaryView != null)
                    {
                        if (view.GetSelectionSpan(span) == VSConstants.S_OK)
                        {
                            if (is_samfile && sampleRoot != null)
                            {
                                TextSpan res = span[0];
                                SourceTerm inner0 = this.FindInnerEnclosingTerm(sampleRoot, res.iStartLine, res.iStartIndex);
                                SourceTerm inner1 = this.FindInnerEnclosingTerm(sampleRoot, res.iEndLine, res.iEndIndex);

                                Interval<AuthoringServices.SourcePoint> range0 = null;
                                Interval<AuthoringServices.SourcePoint> range1 = null;
                                if (inner0 != null) this.sampleToAst.TryGetValue(inner0, out range0);
                                if (inner1 != null) this.sampleToAst.TryGetValue(inner1, out range1);

                                // Both ends need a recorded interval; otherwise the .ast selection
                                // is left as it was.
                                if (range0 != null && range1 != null)
                                    secondaryView.SetSelection(range0.Begin.line, range0.Begin.column, range1.End.line, range1.End.column);
                            }
                        }
                        else
                            secondaryView.ClearSelection(0);
                    }
                }
            }
        }

        #endregion
        #endregion

        #region Methods
        /// <summary>
        /// Rebuilds the authoring services' source list from the map between SuppressUpdates and
        /// ResumeUpdates, marking a file open when its buffer has an active view. SetSampleParser
        /// runs before updates resume, so the parser fields match the new list.
        /// </summary>
        void UpdateProject()
        {
            authoringServices.Sources.SuppressUpdates();
            authoringServices.Sources.Clear();
            foreach (string filename in sources.Keys)
            {
                ExtendedSource buffer = sources[filename].Buffer;
                bool isOpen = false;
                if (buffer != null)
                    isOpen = buffer.LastActiveView() != null;
                authoringServices.Sources.Add(filename, package.GetContentType(filename), isOpen);
            }
            SetSampleParser();
            
            authoringServices.Sources.ResumeUpdates();
        }

        /// <summary>
        /// Set by SetSampleParser to a .zed file and an .ast file of the project; with several
        /// matches, whichever the map yields last wins.
        /// </summary>
        FileSource dynamicParserDefinition;
        FileSource astText;

        /// <summary>
        /// dynamicParserDefinition survives only if at least one .sam file exists. Neither field is
        /// cleared when no matching file is found, so a previous value stays.
        /// </summary>
        private void SetSampleParser()
        {
            bool sam = false;
            foreach (KeyValuePair<string, FileSource> source in sources)
            {
                string filename = source.Key;
                if (filename.EndsWith(".zed"))
                    dynamicParserDefinition = source.Value;
                if (filename.EndsWith(".sam"))
                    sam = true;
                if (filename.EndsWith(".ast"))
                    astText = source.Value;
            }
            if (!sam)
                dynamicParserDefinition = null;
        }

        /// <summary>
        /// The cookie is zeroed after unadvising, so later calls do nothing.
        /// </summary>
        public void Close()
        {
            if (this.hierarchyEventSinkCookie != 0)
            {
                projectHierarchy.UnadviseHierarchyEvents(hierarchyEventSinkCookie);
                hierarchyEventSinkCookie = 0;
            }
        }

        /// <summary>
        /// Attaches an open buffer to the source file it belongs to.
        /// </summary>
        /// <param name="buffer">The buffer of the source file</param>
        public void AddBuffer(ExtendedSource buffer)
        {
            // Lower-casing matches the keys built by IsPhysicalFile; a buffer whose file is not in
            // the map throws.
            string normalizedFileName = buffer.GetFilePath().ToLower();

            FileSource source;
            if (!sources.TryGetValue(normalizedFileName, out source))
                throw new Exception();
            source.Buffer = buffer;
        }

        /// <summary>
        /// Detaches the buffer from the source file it belongs to.
        /// </summary>
        /// <param name="buffer">The buffer of the source file</param>
        public void RemoveBuffer(ExtendedSource buffer)
        {
            string normalizedFileName = buffer.GetFilePath().ToLower();

            FileSource source;
            if (!sources.TryGetValue(normalizedFileName, out source))
                throw new Exception();
            source.Buffer = null;
        }

        /// <summary>
        /// This function searches a given file in the list of sources in the files.
        /// </summary>
        /// <param name="filename">File to be searched</param>
        /// <returns>The buffer if found</returns>
        public ExtendedSource FindBuffer(string filename)
        {
            // Expects a lower-cased name, like the keys, and returns null for files that are
            // unknown or not open.
            FileSource file;
            if (sources.TryGetValue(filename, out file))
            {
                if (file.Buffer != null)
                    return file.Buffer;
            }
            return null;
        }

        /// <summary>
        /// Returns null for names not in the map; otherwise FileSource.CreateTextReader picks the
        /// open buffer's text or the disk file.
        /// </summary>
        TextReader CreateReader(string filename)
        {
            FileSource file;
            if (!sources.TryGetValue(filename, out file))
                return null;
             return file.CreateTextReader();
        }

        /// <summary>
        /// Runs queued dispatcher calls, such as the .ast text replacement queued by
        /// ProcessSampleAst.
        /// </summary>
        public void OnIdle()
        {
            dispatcher.RunPendingCalls();
        }

        void RecolorizeAllViews()
        {
            foreach (FileSource fileSource in this.sources.Values)
            {
                if (fileSource.Buffer != null)
                    RecolorizeView(fileSource.Buffer);
            }
        }

        void RecolorizeView(ExtendedSource source)
        {
            IVsTextView view = source.PrimaryView();
            if (view != null)
            {
                int minLine;
                int maxLine;
                int visibleLines;
                int firstVisibleLine;
                if (ErrorHandler.Failed(view.GetScrollInfo((int)SB.SB_VERT, out minLine, out maxLine, out visibleLines, out firstVisibleLine)))
                    return;
                source.InvalidateColorCache(firstVisibleLine, firstVisibleLine + visibleLines);
                source.Recolorize(firstVisibleLine, firstVisibleLine + visibleLines);
            }
        }

        /// <summary>
        /// Looks for the VSLangProj project through the item-context service provider first, then
        /// through the hierarchy's extensibility object, and adds each reference with a non-empty
        /// path. In the fallback path a project whose UniqueName ends in .csproj is skipped, and
        /// any failing HRESULT returns with no references added.
        /// </summary>
        void GetReferences()
        {
            // get the automation object
            VSProject vsProject = null;
            IVsProject vsProj = projectHierarchy as IVsProject;
            if (vsProj != null)
            {
                Microsoft.VisualStudio.OLE.Interop.IServiceProvider itemServiceProvider;
                if (ErrorHandler.Failed(vsProj.GetItemContext(VSConstants.VSITEMID_ROOT, out itemServiceProvider)))
                    return;
                ServiceProvider serviceProvider = new ServiceProvider(itemServiceProvider);
                vsProject = serviceProvider.GetService(typeof(VSProject)) as VSProject;
            }
            if (vsProject == null)
            {
                object prjObject;
                if (ErrorHandler.Failed(projectHierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out prjObject)))
                    return;
                EnvDTE.Project prj = prjObject as EnvDTE.Project;
                if (prj != null)
                {
                    if (prj.UniqueName != null && prj.UniqueName.EndsWith(".csproj"))
                        return;
                    vsProject = prj.Object as VSProject;
                }
            }
            if (vsProject == null)
                return;
            VSLangProj.References refCol = vsProject.References;
            // Automation collections are indexed from 1, so the loop runs from 1 to Count
            // inclusive.
            for(int i = 1; i <= refCol.Count; i++)
            {
                VSLangProj.Reference reference = refCol.Item(i);
                if (reference == null)
                    continue;
                string path = reference.Path;
                if (path == null || path == "")
                    continue;
                authoringServices.AddReference(path);
            }


        }

        /// <summary>
        /// Depth-first walk in which the loop follows siblings and recursion is used only for
        /// children, so recursion depth grows with folder nesting rather than sibling count. Each
        /// physical file enters both maps once, and children of items flagged as non-members are
        /// not visited.
        /// </summary>
        void TraverseHierarchyForSourceFiles(uint itemId)
        {
            uint currentItem = itemId;

            // this loop simulates a tail recursion
            while (VSConstants.VSITEMID_NIL != currentItem)
            {
                string canonicalName;
                if (IsPhysicalFile(currentItem, out canonicalName) && !sources.ContainsKey(canonicalName))
                {
                    FileSource source = new FileSource(canonicalName, package.GetContentType(canonicalName), currentItem);
                    sources.Add(canonicalName, source);
                    sourcesById.Add(currentItem, source);
                }

                object value;
                bool isRef = true;
                int hr = projectHierarchy.GetProperty(currentItem, (int)__VSHPROPID.VSHPROPID_IsNonMemberItem, out value);
                // When the non-member property cannot be read, the item counts as a member and its
                // children are walked.
                if (hr == VSConstants.S_OK && value is bool)
                    isRef = !(bool)value;

                if (isRef)
                {
                    hr = projectHierarchy.GetProperty(currentItem, (int)__VSHPROPID.VSHPROPID_FirstChild, out value);
                    if (hr == VSConstants.S_OK)
                    {
                        uint childId = GetItemId(value);
                        if (childId != VSConstants.VSITEMID_NIL)
                        {
                            // recursive dive into the child subtree
                            TraverseHierarchyForSourceFiles(childId);
                        }
                    }
                }

                // check sibling
                hr = projectHierarchy.GetProperty(currentItem, (int)__VSHPROPID.VSHPROPID_NextSibling, out value);
                // A failed sibling lookup ends the walk at this level.
                if (hr != VSConstants.S_OK)
                    currentItem = VSConstants.VSITEMID_NIL;
                else
                    currentItem = GetItemId(value);
            }
        }

        /// <summary>
        /// True only for items whose type GUID is the physical-file type and whose canonical name
        /// can be read; the name is lower-cased so that map lookups ignore case.
        /// </summary>
        private bool IsPhysicalFile(uint itemId, out string canonicalName)
        {
            Guid type = Guid.Empty;
            canonicalName = null;
            int hr = projectHierarchy.GetGuidProperty(itemId, (int)__VSHPROPID.VSHPROPID_TypeGuid, out type);
            if (ErrorHandler.Failed(hr) || type != VSConstants.GUID_ItemType_PhysicalFile)
                return false;

            hr = projectHierarchy.GetCanonicalName(itemId, out canonicalName);
            if (ErrorHandler.Failed(hr))
                return false;
            canonicalName = canonicalName.ToLower();
            return true;
        }

        /// <summary>
        /// Gets the item id from an VT_I4 variant.
        /// </summary>
        private static uint GetItemId(object variantValue)
        {
            // Item ids arrive as variants of varying integer width and are reinterpreted as uint;
            // e.g. int -1 becomes 0xFFFFFFFF, which is VSITEMID_NIL. Null or any other type also
            // maps to VSITEMID_NIL.
            if (variantValue == null)
                return VSConstants.VSITEMID_NIL;
            if (variantValue is int)
                return (uint)(int)variantValue;
            if (variantValue is uint)
                return (uint)variantValue;
            if (variantValue is short)
                return (uint)(short)variantValue;
            if (variantValue is ushort)
                return (ushort)variantValue;
            if (variantValue is long)
                return (uint)(long)variantValue;

            return VSConstants.VSITEMID_NIL;
        }
        #endregion

        #region IVsHierarchyEvents
        /// <summary>
        /// Notifies clients that an item's icon has changed.
        /// Unused in our case
        /// </summary>
        /// <param name="hicon">The icon handle</param>
        /// <returns>If the method succeeds, it returns S_OK. If it fails, it returns an error code.</returns>
        int IVsHierarchyEvents.OnInvalidateIcon(IntPtr hicon)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Notifies clients that one or more of an item's attributes have changed.
        /// Unused in our case
        /// </summary>
        /// <param name="itemidParent">The item identifier</param>
        /// <returns>If the method succeeds, it returns S_OK. If it fails, it returns an error code.</returns>
        int IVsHierarchyEvents.OnInvalidateItems(uint itemidParent)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Notifies clients that an item was added to the hierarchy.
        /// </summary>
        /// <param name="itemidParent">The parent of the new item</param>
        /// <param name="itemidSiblingPrev">The item before the new item in the project</param>
        /// <param name="itemidAdded">The new item that is being added</param>
        /// <returns>If the method succeeds, it returns S_OK. If it fails, it returns an error code.</returns>
        int IVsHierarchyEvents.OnItemAdded(uint itemidParent, uint itemidSiblingPrev, uint itemidAdded)
        {
            // Only physical files enter the maps, and sources.Add throws if the name is already
            // present; the list is pushed again after every addition, file or not.
            string canonicalName;
            if (IsPhysicalFile(itemidAdded, out canonicalName))
            {
                FileSource newSource = new FileSource(canonicalName, package.GetContentType(canonicalName), itemidAdded);
                sources.Add(canonicalName, newSource);
                sourcesById.Add(itemidAdded, newSource);
            }

            UpdateProject();

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Notifies clients an item was deleted from the hierarchy.
        /// </summary>
        /// <param name="itemid">The item identifier</param>
        /// <returns>If the method succeeds, it returns S_OK. If it fails, it returns an error code.</returns>
        int IVsHierarchyEvents.OnItemDeleted(uint itemid)
        {
            // Removes the entry from both maps by item id; an unknown id changes nothing, but the
            // list is still pushed again.
            FileSource deleted;
            if (sourcesById.TryGetValue(itemid, out deleted))
            {
                sourcesById.Remove(itemid);
                sources.Remove(deleted.Filename);
            }
            UpdateProject();
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Notifies clients that child items were appended to the end of the list.
        /// Unused in our case
        /// </summary>
        /// <param name="itemidParent">The item identifier</param>
        /// <returns>If the method succeeds, it returns S_OK. If it fails, it returns an error code.</returns>
        int IVsHierarchyEvents.OnItemsAppended(uint itemidParent)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Notifies clients that properties of an item have changed in the hierarchy.
        /// Unused in our case
        /// </summary>
        /// <param name="itemid">The item identifier</param>
        /// <param name="propid">The property id</param>
        /// <param name="flags">Current flags authorised for changing the property value</param>
        /// <returns>If the method succeeds, it returns S_OK. If it fails, it returns an error code.</returns>
        int IVsHierarchyEvents.OnPropertyChanged(uint itemid, int propid, uint flags)
        {
            return VSConstants.S_OK;
        }
        #endregion


        /// <summary>
        /// This class is used to describe a source file.
        /// </summary>
        class FileSource
        {
            #region fields
            private string filename;
            string contentType;
            /// <summary>
            /// Null while the file is not open in an editor; AddBuffer sets it and RemoveBuffer
            /// clears it.
            /// </summary>
            ExtendedSource buffer;
            uint itemId;
            #endregion

            public FileSource(string filename, string contentType, uint itemId)
            {
                this.filename = filename;
                this.contentType = contentType;
                this.buffer = null;
                this.itemId = itemId;
            }

            public string Filename
            {
                get { return filename; }
            }
            public string ContentType
            {
                get { return contentType; }
            }

            public ExtendedSource Buffer
            {
                get { return buffer; }
                set { buffer = value; }
            }

            /// <summary>
            /// Prefers the open buffer's current text, so edits not yet on disk are read; otherwise
            /// it opens the file from disk by its lower-cased canonical name.
            /// </summary>
            public TextReader CreateTextReader()
            {
                if (buffer != null)
                    return new StringReader(buffer.GetText());
                else
                    return new StreamReader(filename);
            }
        }
    }
}
