using System;
using System.Globalization;
using EnvDTE;
using Microsoft.Modeling.Authoring;
using Microsoft.Modeling.Languages.Tools;

namespace Microsoft.Modeling.Languages.VsAuthoringPackage
{
    /// <summary>
    /// An item of a symbol list: a place in a file.
    /// </summary>
    abstract class SimpleObjectListItem
    {
        protected SimpleObjectListItem(string fileName, AuthoringServices.SourcePoint position)
        {
            this.FileName = fileName;
            this.Position = position;
        }

        public string FileName { get; private set; }
        public AuthoringServices.SourcePoint Position { get; private set; }

        /// <summary>
        /// The item's text in the list: file(line,column), counted from 1 as the editor shows them.
        /// </summary>
        public virtual string Text
        {
            get { return string.Format(CultureInfo.InvariantCulture, "{0}({1},{2})", this.FileName, this.Position.Line + 1, this.Position.Column + 1); }
        }

        public abstract void GoToSource();
    }

    /// <summary>
    /// A declaration or reference that the engine found for a symbol.
    /// </summary>
    class AuthoringObject : SimpleObjectListItem
    {
        readonly ExtendedSource source;
        readonly AuthoringToken token;

        public AuthoringObject(ISourceLocation location, ExtendedSource source, AuthoringToken token)
            : base(location.Filename, location.Position)
        {
            this.source = source;
            this.token = token;
        }

        public override string Text
        {
            get { return base.Text + ": " + this.token.Text; }
        }

        public override void GoToSource()
        {
            DTE dte = (DTE)this.source.ExtLanguageService.GetService(typeof(DTE));
            NavigateToSourceLocation(dte, this.FileName, this.Position.Line, this.Position.Column);
        }

        /// <summary>
        /// Opens the file and puts the caret at the 0-based line and column.
        /// </summary>
        public static void NavigateToSourceLocation(DTE dte, string fileName, int line, int column)
        {
            dte.ItemOperations.OpenFile(fileName, Constants.vsViewKindCode);
            TextSelection selection = (TextSelection)dte.ActiveDocument.Selection;
            selection.MoveToLineAndOffset(line + 1, column + 1, false);
        }
    }
}
