/*
 * Checks the project layer against a temporary hierarchy. Opening a project should walk the
 * hierarchy and hand each member file to the engine, and hierarchy events should keep the engine
 * up to date. Close should stop those events, the symbol library should answer a search with its
 * list, and calls from other threads should wait for OnIdle. Each test gets a fresh hierarchy and
 * folder from the constructor, and Dispose deletes them; results are read back through
 * GetReferences on the project's engine.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Modeling.Authoring;
using Microsoft.Modeling.Languages.VsAuthoringPackage;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Xunit;

namespace Microsoft.Modeling.Languages.Tools.Tests
{
    public class ProjectTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from the same five items
        /// under the root and its own folder on disk.
        /// </summary>
        readonly TestHierarchy hierarchy = new TestHierarchy();
        readonly AuthoringPackage package = new AuthoringPackage();
        /// <summary>
        /// shapes is the file every search starts from; inner is the nested folder that later tests
        /// add files to.
        /// </summary>
        readonly uint shapes;
        readonly uint inner;

        /// <summary>
        /// All items are added before any Project exists, so no sink hears of them and a project
        /// can only find them by walking the hierarchy.
        /// </summary>
        public ProjectTests()
        {
            // root: shapes.m, model/ { inner/ { uses.m } }, then a sibling after the nested folders
            this.shapes = this.hierarchy.AddFile(VSConstants.VSITEMID_ROOT, "shapes.m", "module Shapes\n{\n    type Point { X : Integer; }\n}\n");
            uint model = this.hierarchy.AddFolder(VSConstants.VSITEMID_ROOT, "model", false);
            this.inner = this.hierarchy.AddFolder(model, "inner", false);
            this.hierarchy.AddFile(this.inner, "uses.m", "module Uses { Origin : Point; }");
            this.hierarchy.AddFile(VSConstants.VSITEMID_ROOT, "last.m", "module Last { }");
        }

        public void Dispose()
        {
            this.hierarchy.Dispose();
        }

        /// <summary>
        /// Starts a reference search at a 0-based line and column of a file named by its
        /// lower-cased PathOf path. The token comes back through ref but is dropped, and the
        /// results are copied into a list so they can be counted.
        /// </summary>
        List<ISourceLocation> References(Project project, uint file, int line, int column)
        {
            AuthoringToken token = null;
            return new List<ISourceLocation>(project.AuthoringServices.GetReferences(this.hierarchy.PathOf(file), line, column, ref token));
        }

        [Fact]
        public void ProjectLoadHandsEveryFileToTheEngine()
        {
            Project project = new Project(this.package, this.hierarchy, "Shapes");

            List<ISourceLocation> points = this.References(project, this.shapes, 2, 10);
            Assert.Equal(2, points.Count);
            Assert.Contains(points, delegate(ISourceLocation l) { return l.Filename == this.hierarchy.PathOf(this.shapes) && l.Position.Line == 2 && l.Position.Column == 9; });
            Assert.Contains(points, delegate(ISourceLocation l) { return l.Filename.EndsWith("/model/inner/uses.m") && l.Position.Column == 23; });
            // "module" stands in every file, the sibling after the nested folders among them
            Assert.Equal(3, this.References(project, this.shapes, 0, 0).Count);
        }

        [Fact]
        public void MiscFilesAreNotAnalysedWhenMade()
        {
            // A project with this name is expected to leave its files unanalysed when made, so
            // even the search inside shapes.m finds nothing.
            Project project = new Project(this.package, this.hierarchy, "<MiscFiles>");

            Assert.Empty(this.References(project, this.shapes, 2, 10));
        }

        [Fact]
        public void HierarchyWalkTakesOnlyMemberFiles()
        {
            // A non-member folder holding a file that names Point, then a member file at root
            // level that names Point too.
            uint excluded = this.hierarchy.AddFolder(VSConstants.VSITEMID_ROOT, "excluded", true);
            this.hierarchy.AddFile(excluded, "old.m", "module Old { P : Point; }");
            this.hierarchy.AddFile(VSConstants.VSITEMID_ROOT, "after.m", "module After { Q : Point; }");

            // The project is made after these additions, so only its walk of the hierarchy can
            // pick them up.
            Project project = new Project(this.package, this.hierarchy, "Shapes");

            // folders are no sources, the non-member folder's file is skipped, the sibling after it is not
            List<ISourceLocation> points = this.References(project, this.shapes, 2, 10);
            // The three are shapes.m, uses.m and after.m; taking old.m as well would give four.
            Assert.Equal(3, points.Count);
            Assert.DoesNotContain(points, delegate(ISourceLocation l) { return l.Filename.Contains("/excluded/"); });
        }

        [Fact]
        public void ProjectChangeFollowsAddedAndDeletedFiles()
        {
            // The project is made first, so its sink is advised and the AddFile below reaches it
            // through OnItemAdded.
            Project project = new Project(this.package, this.hierarchy, "Shapes");

            // added.m lands in inner next to uses.m and names Point, so the count goes from two to
            // three.
            uint added = this.hierarchy.AddFile(this.inner, "added.m", "module Added { Corner : Point; }");
            Assert.Equal(3, this.References(project, this.shapes, 2, 10).Count);

            // the next analysis still works after the file is gone from disk
            this.hierarchy.DeleteFile(added);
            // DeleteFile removes the file from disk before sending OnItemDeleted, and the count
            // falls back to two.
            Assert.Equal(2, this.References(project, this.shapes, 2, 10).Count);
        }

        [Fact]
        public void FindBufferAnswersOnlyOpenFilesOfTheProject()
        {
            Project project = new Project(this.package, this.hierarchy, "Shapes");

            // Neither path is open in an editor: the first belongs to the project, the second lies
            // outside it and does not exist.
            Assert.Null(project.FindBuffer(this.hierarchy.PathOf(this.shapes)));
            Assert.Null(project.FindBuffer(this.hierarchy.Root + "/elsewhere.m"));
        }

        [Fact]
        public void CloseUnadvisesTheHierarchyEvents()
        {
            Project project = new Project(this.package, this.hierarchy, "Shapes");
            // Making the project advises the hierarchy, which stores the sink.
            Assert.NotNull(this.hierarchy.Sink);

            project.Close();

            // TestHierarchy clears Sink on any unadvise, whatever cookie it is given.
            Assert.Null(this.hierarchy.Sink);
        }

        [Fact]
        public void LibraryAnswersTheSymbolListOfASearch()
        {
            // Register asks the host for SVsObjectManager; TestServiceProvider answers with itself
            // and keeps the library it is given.
            TestServiceProvider host = new TestServiceProvider();
            AddInLibraryManager manager = new AddInLibraryManager();
            manager.Register(host);
            Assert.Same(manager.Library, host.Registered);

            Project project = new Project(this.package, this.hierarchy, "Shapes");
            AuthoringToken token = null;
            List<SimpleObjectListItem> items = new List<SimpleObjectListItem>();
            foreach (ISourceLocation location in project.AuthoringServices.GetReferences(this.hierarchy.PathOf(this.shapes), 2, 10, ref token))
                items.Add(new AuthoringObject(location, null, token));
            SimpleObjectList list = new SimpleObjectList(manager.Library, items);
            VSOBSEARCHCRITERIA2 criteria = new VSOBSEARCHCRITERIA2();
            // The list itself serves as the criteria's nav info, and GetList2 is expected to
            // answer with that very object.
            criteria.pIVsNavInfo = list;

            IVsSimpleObjectList2 answer;
            Assert.Equal(VSConstants.S_OK, host.Registered.GetList2(0, 0, new VSOBSEARCHCRITERIA2[] { criteria }, out answer));
            Assert.Same(list, answer);
            uint count;
            answer.GetItemCount(out count);
            Assert.Equal(2u, count);
            string text;
            answer.GetTextWithOwnership(0, VSTREETEXTOPTIONS.TTO_DEFAULT, out text);
            // The text is file(line+1,column+1): token. For example, the shapes.m hit at 0-based
            // (2,9) reads path(3,10): Point.
            Assert.Equal(items[0].FileName + "(" + (items[0].Position.Line + 1) + "," + (items[0].Position.Column + 1) + "): Point", text);
        }

        [Fact]
        public void SearchWithoutAListGetsNone()
        {
            AddInLibraryManager manager = new AddInLibraryManager();
            IVsSimpleObjectList2 answer;

            // A default criteria carries no nav info, so the library has no list to hand back.
            Assert.Equal(VSConstants.E_FAIL, manager.Library.GetList2(0, 0, new VSOBSEARCHCRITERIA2[] { new VSOBSEARCHCRITERIA2() }, out answer));
            Assert.Null(answer);
        }

        [Fact]
        public void DispatcherRunsOtherThreadsCallsOnIdle()
        {
            Project project = new Project(this.package, this.hierarchy, "Shapes");
            List<int> ran = new List<int>();

            // Called from the thread that made the project, this is expected to run at once. The
            // call from the other thread only queues, and Join makes sure it has returned before
            // the count is checked.
            project.Dispatcher.Invoke(delegate { ran.Add(Thread.CurrentThread.ManagedThreadId); return 0; });
            Thread other = new Thread(delegate() { project.Dispatcher.Invoke(delegate { ran.Add(Thread.CurrentThread.ManagedThreadId); return 0; }); });
            other.Start();
            other.Join();
            Assert.Single(ran);

            project.OnIdle();
            // OnIdle runs the queued call on the test thread, so both entries carry that thread's
            // id, in call order.
            Assert.Equal(new int[] { Thread.CurrentThread.ManagedThreadId, Thread.CurrentThread.ManagedThreadId }, ran);
        }
    }
}
