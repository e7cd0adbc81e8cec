// Stand-in for the Microsoft.Modeling language engine (Microsoft.Modeling.Structures), which no registry serves:
// the terms that the stand-in's sample parser builds, and what the package needs to walk and print them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Modeling.Structures
{
    /// <summary>
    /// A labelled term of parsed text, with its values and the place (0-based) it spans.
    /// </summary>
    public class SourceTerm
    {
        readonly List<object> values = new List<object>();

        public SourceTerm(string label, int beginLine, int beginColumn)
        {
            this.Label = label;
            this.BeginLine = beginLine;
            this.BeginColumn = beginColumn;
        }

        public string Label { get; private set; }
        public IList<object> Values { get { return this.values; } }
        public int BeginLine { get; private set; }
        public int BeginColumn { get; private set; }
        public int EndLine { get; private set; }
        public int EndColumn { get; private set; }

        internal void SetEnd(int line, int column)
        {
            this.EndLine = line;
            this.EndColumn = column;
        }
    }

    public interface ITermAdapter
    {
        bool IsTerm(object value);
        string GetLabel(object term);
        IEnumerable GetValues(object term);
    }

    public class SourceTermAdapter : ITermAdapter
    {
        public static readonly SourceTermAdapter Instance = new SourceTermAdapter();

        public bool IsTerm(object value)
        {
            return value is SourceTerm;
        }

        public string GetLabel(object term)
        {
            return ((SourceTerm)term).Label;
        }

        public IEnumerable GetValues(object term)
        {
            return ((SourceTerm)term).Values;
        }
    }

    public static class TermUtilities
    {
        /// <summary>
        /// Writes the string as a quoted literal, escaping quotes, backslashes and line breaks.
        /// </summary>
        public static void WriteStringLiteral(TextWriter writer, string value)
        {
            writer.Write('"');
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"': writer.Write("\\\""); break;
                    case '\\': writer.Write("\\\\"); break;
                    case '\r': writer.Write("\\r"); break;
                    case '\n': writer.Write("\\n"); break;
                    case '\t': writer.Write("\\t"); break;
                    default: writer.Write(c); break;
                }
            }
            writer.Write('"');
        }
    }

    public class Interval<T>
    {
        public Interval(T begin, T end)
        {
            this.Begin = begin;
            this.End = end;
        }

        public T Begin { get; private set; }
        public T End { get; private set; }
    }
}
