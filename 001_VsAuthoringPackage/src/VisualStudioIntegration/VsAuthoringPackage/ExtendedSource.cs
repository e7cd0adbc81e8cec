/*
 * Joins an editor buffer to its Project. After every editor command, the Project gets the source
 * and view through ExecSelection. After every line change, it is asked to update the unit under
 * the file's lower-case path. Owner must be set before either event arrives, as CreateSource does
 * right after construction. The source also gives the Project its views, the colorizer's line
 * cache and smart indentation.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Microsoft.Modeling.Languages.Tools
{
    /// <summary>
    /// A document open in an editor, joined to the Project that holds its file.
    /// </summary>
    class ExtendedSource : Source
    {
        /// <summary>
        /// Set by the language service after construction and used by OnCommand and
        /// OnChangeLineText.
        /// </summary>
        Project owner;

        public ExtendedSource(ExtendedLanguageService service, IVsTextLines textLines, Colorizer colorizer)
            : base(service, textLines, colorizer)
        {
        }

        public Project Owner
        {
            get { return this.owner; }
            set { this.owner = value; }
        }

        /// <summary>
        /// The key that the Project and the engine know the file by.
        /// </summary>
        public string Filename
        {
            // Lower-cased, so paths that differ only in letter case give one key.
            get { return this.GetFilePath().ToLower(); }
        }

        public ExtendedLanguageService ExtLanguageService
        {
            get { return (ExtendedLanguageService)this.LanguageService; }
        }

        public ExtendedColorizer ExtColorizer
        {
            // ExtendedLanguageService.GetColorizer builds an ExtendedColorizer, so the cast holds
            // for sources it creates.
            get { return (ExtendedColorizer)this.GetColorizer(); }
        }

        public IVsTextView PrimaryView()
        {
            return this.LanguageService.GetPrimaryViewForSource(this);
        }

        public IVsTextView LastActiveView()
        {
            IVsTextView view = null;
            CodeWindowManager manager = this.LanguageService.GetCodeWindowManagerForSource(this);
            // Without a code window manager, no view is returned.
            if (manager != null)
                manager.CodeWindow.GetLastActiveView(out view);
            return view;
        }

        public void InvalidateColorCache(int firstLine, int lastLine)
        {
            this.ExtColorizer.InvalidateColorCache(firstLine, lastLine);
        }

        public void EmacsQuit()
        {
            this.DismissCompletor();
        }

        /// <summary>
        /// The new line takes the indentation of the previous non-blank line, one level more after an opening brace.
        /// </summary>
        public void HandleSmartIndent(IVsTextView view)
        {
            int line, column;
            ErrorHandler.ThrowOnFailure(view.GetCaretPos(out line, out column));
            string indent = "";
            // Walks back to the nearest line that is not blank after trimming. If there is none,
            // the indent stays empty.
            for (int previous = line - 1; previous >= 0; previous--)
            {
                string text = this.GetLine(previous).TrimEnd();
                if (text.Length > 0)
                {
                    // Takes the leading whitespace of that line. For example, "    if (x) {" gives
                    // four spaces, plus one more level because it ends with a brace.
                    indent = text.Substring(0, text.Length - text.TrimStart().Length);
                    if (text.EndsWith("{"))
                        indent += this.LanguageService.Preferences.InsertTabs ? "\t" : new string(' ', this.LanguageService.Preferences.IndentSize);
                    break;
                }
            }
            string current = this.GetLine(line);
            // Replaces only the current line's leading whitespace and keeps its text, then puts
            // the caret just after the new indent.
            this.SetText(line, 0, line, current.Length - current.TrimStart().Length, indent);
            view.SetCaretPos(line, indent.Length);
        }

        public override void OnCommand(IVsTextView textView, VSConstants.VSStd2KCmdID command, char ch)
        {
            // The base handling runs first, so the Project sees the view after the command has
            // taken effect.
            base.OnCommand(textView, command, ch);
            this.owner.ExecSelection(this, textView);
        }

        public override void OnChangeLineText(TextLineChange[] lineChange, int last)
        {
            base.OnChangeLineText(lineChange, last);
            // After the base handles the change, the Project is asked to update this file's unit
            // under its lower-case key.
            this.owner.UpdateUnit(this.Filename);
        }
    }
}
