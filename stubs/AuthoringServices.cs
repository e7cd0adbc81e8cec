// Stand-in for the Microsoft.Modeling language engine (Microsoft.Modeling.Authoring), which no registry serves.
// Its analysis is plain: a unit is read through the project's reader and its identifiers are recorded;
// a name declared after one of the declaring keywords, or as a public type of a referenced assembly, is a declaration.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Microsoft.Modeling.Authoring
{
    public delegate TextReader CreateTextReader(string filename);

    public delegate void UpdateProjectEventHandler(object sender, UpdateProjectEventArgs e);

    public delegate void UpdateUnitEventHandler(object sender, UpdateUnitEventArgs e);

    public class UpdateProjectEventArgs : EventArgs
    {
    }

    public class UpdateUnitEventArgs : EventArgs
    {
        public UpdateUnitEventArgs(string fileName)
        {
            this.FileName = fileName;
        }

        public string FileName { get; private set; }
    }

    /// <summary>
    /// The identifier that a declaration or reference search starts from.
    /// </summary>
    public class AuthoringToken
    {
        public AuthoringToken(string text)
        {
            this.Text = text;
        }

        public string Text { get; private set; }
    }

    public interface ISourceLocation
    {
        string Filename { get; }
        AuthoringServices.SourcePoint Position { get; }
    }

    /// <summary>
    /// The units of a project. While updates are suppressed, changes only gather.
    /// </summary>
    public class AuthoringSources
    {
        readonly AuthoringServices services;
        readonly List<string> filenames = new List<string>();
        bool suppressed;

        internal AuthoringSources(AuthoringServices services)
        {
            this.services = services;
        }

        internal IEnumerable<string> Filenames
        {
            get { return this.filenames; }
        }

        public void SuppressUpdates()
        {
            this.suppressed = true;
        }

        public void Clear()
        {
            this.filenames.Clear();
            this.Changed();
        }

        public void Add(string filename, string contentType, bool isOpen)
        {
            this.filenames.Add(filename);
            this.Changed();
        }

        public void ResumeUpdates()
        {
            this.suppressed = false;
            this.Changed();
        }

        void Changed()
        {
            if (!this.suppressed)
                this.services.UpdateProject();
        }
    }

    public class AuthoringServices
    {
        static readonly Regex identifier = new Regex(@"\b[A-Za-z_]\w*");
        static readonly string[] declaringKeywords = { "module", "type", "language", "syntax", "token", "interleave" };

        readonly CreateTextReader reader;
        readonly AuthoringSources sources;
        readonly Dictionary<string, List<Occurrence>> units = new Dictionary<string, List<Occurrence>>();
        readonly List<string> references = new List<string>();
        SampleParser parser;

        public delegate void ProcessAst(object ast);

        /// <summary>
        /// A 0-based place in a unit.
        /// </summary>
        public struct SourcePoint
        {
            public int line;
            public int column;

            public SourcePoint(int line, int column)
            {
                this.line = line;
                this.column = column;
            }

            public int Line { get { return this.line; } }
            public int Column { get { return this.column; } }
        }

        public event UpdateProjectEventHandler OnUpdateProject;
        public event UpdateUnitEventHandler OnUpdateUnit;

        public AuthoringServices(string projectName, CreateTextReader reader)
        {
            this.reader = reader;
            this.sources = new AuthoringSources(this);
        }

        public AuthoringSources Sources
        {
            get { return this.sources; }
        }

        public void AddReference(string path)
        {
            this.references.Add(path);
        }

        /// <summary>
        /// Reads and analyses the unit again; hands its sample tree to processAst (null without a parser).
        /// </summary>
        public void UpdateUnit(string filename, bool notify, ProcessAst processAst)
        {
            string text = this.Analyse(filename);
            if (processAst != null)
                processAst(this.parser != null && text != null ? this.parser.Parse(text) : null);
            if (notify && this.OnUpdateUnit != null)
                this.OnUpdateUnit(this, new UpdateUnitEventArgs(filename));
        }

        /// <summary>
        /// Builds the parser for samples from a grammar that declares "language Name".
        /// </summary>
        public bool UpdateDynamicParser(string grammarText, string filename)
        {
            Match language = Regex.Match(grammarText, @"\blanguage\s+([A-Za-z_]\w*)");
            this.parser = language.Success ? new SampleParser(language.Groups[1].Value) : null;
            return this.parser != null;
        }

        public IEnumerable<ISourceLocation> GetDeclarations(string filename, int line, int column, ref AuthoringToken token)
        {
            return this.Find(filename, line, column, ref token, true);
        }

        public IEnumerable<ISourceLocation> GetReferences(string filename, int line, int column, ref AuthoringToken token)
        {
            return this.Find(filename, line, column, ref token, false);
        }

        internal void UpdateProject()
        {
            this.units.Clear();
            foreach (string filename in this.sources.Filenames)
                this.Analyse(filename);
            if (this.OnUpdateProject != null)
                this.OnUpdateProject(this, new UpdateProjectEventArgs());
        }

        string Analyse(string filename)
        {
            TextReader textReader = this.reader(filename);
            if (textReader == null)
                return null;
            string text;
            using (textReader)
                text = textReader.ReadToEnd();

            List<Occurrence> occurrences = new List<Occurrence>();
            string previous = null;
            string[] lines = text.Split('\n');
            for (int line = 0; line < lines.Length; line++)
            {
                foreach (Match match in identifier.Matches(lines[line]))
                {
                    bool declaration = Array.IndexOf(declaringKeywords, previous) >= 0;
                    occurrences.Add(new Occurrence(filename, line, match.Index, match.Value, declaration));
                    previous = match.Value;
                }
            }
            this.units[filename] = occurrences;
            return text;
        }

        List<ISourceLocation> Find(string filename, int line, int column, ref AuthoringToken token, bool declarations)
        {
            List<ISourceLocation> found = new List<ISourceLocation>();
            List<Occurrence> unit;
            Occurrence at = null;
            if (this.units.TryGetValue(filename, out unit))
                at = unit.Find(delegate(Occurrence o) { return o.Contains(line, column); });
            if (at == null)
                return found;

            token = new AuthoringToken(at.Text);
            foreach (List<Occurrence> occurrences in this.units.Values)
            {
                foreach (Occurrence occurrence in occurrences)
                {
                    if (occurrence.Text == at.Text && (occurrence.IsDeclaration || !declarations))
                        found.Add(occurrence);
                }
            }
            if (declarations)
            {
                foreach (string path in this.references)
                {
                    foreach (Type type in Assembly.LoadFrom(path).GetExportedTypes())
                    {
                        if (type.Name == at.Text)
                            found.Add(new Occurrence(path, 0, 0, type.Name, true));
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// One identifier where it stands in a unit.
        /// </summary>
        class Occurrence : ISourceLocation
        {
            public Occurrence(string filename, int line, int column, string text, bool isDeclaration)
            {
                this.Filename = filename;
                this.Position = new SourcePoint(line, column);
                this.Text = text;
                this.IsDeclaration = isDeclaration;
            }

            public string Filename { get; private set; }
            public SourcePoint Position { get; private set; }
            public string Text { get; private set; }
            public bool IsDeclaration { get; private set; }

            public bool Contains(int line, int column)
            {
                return this.Position.Line == line && this.Position.Column <= column && column <= this.Position.Column + this.Text.Length;
            }
        }
    }
}
