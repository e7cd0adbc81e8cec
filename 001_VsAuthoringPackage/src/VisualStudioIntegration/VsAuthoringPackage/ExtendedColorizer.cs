/*
 * Colors editor lines through the base Colorizer and ExtendedScanner, caching each line's
 * attributes so that an unchanged line is not scanned again. A cached entry is replayed only when
 * the line's text and start state both match; otherwise the base colorizer runs and its result
 * replaces the entry. InvalidateColorCache drops a range of lines and ResetAuthoringColorizer
 * drops all of them, so those lines are scanned again the next time they are colored.
 * ExtendedScanner splits a line into comments, whitespace, identifiers, numbers, strings and
 * one-character delimiters, and carries state 1 across lines while a block comment is open.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Microsoft.Modeling.Languages.Tools
{
    /// <summary>
    /// Keeps the attributes of the lines it colored until they are invalidated, so that they are colored again.
    /// </summary>
    class ExtendedColorizer : Colorizer
    {
        /// <summary>
        /// Keyed by line number. An entry stays until it is invalidated or reset, or until a rescan
        /// of the same line replaces it.
        /// </summary>
        readonly Dictionary<int, ColoredLine> coloredLines = new Dictionary<int, ColoredLine>();

        public ExtendedColorizer(LanguageService service, IVsTextLines buffer, IScanner scanner)
            : base(service, buffer, scanner)
        {
        }

        public override int ColorizeLine(int line, int length, IntPtr ptr, int state, uint[] attrs)
        {
            // The buffer text is copied into a string so it can be compared with the cached text.
            string text = Marshal.PtrToStringUni(ptr, length);
            ColoredLine colored;
            // A changed start state forces a rescan even when the text is the same, for example
            // when a block comment opens or closes on an earlier line.
            if (!this.coloredLines.TryGetValue(line, out colored) || colored.Text != text || colored.State != state)
            {
                int endState = base.ColorizeLine(line, length, ptr, state, attrs);
                // A copy of attrs is stored because the array belongs to the caller.
                colored = new ColoredLine(text, state, endState, (uint[])attrs.Clone());
                this.coloredLines[line] = colored;
            }
            else
                Array.Copy(colored.Attributes, attrs, Math.Min(attrs.Length, colored.Attributes.Length));
            // The end state, whether cached or fresh, becomes the start state of the next line.
            return colored.EndState;
        }

        public void InvalidateColorCache(int firstLine, int lastLine)
        {
            for (int line = firstLine; line <= lastLine; line++)
                this.coloredLines.Remove(line);
        }

        public void ResetAuthoringColorizer()
        {
            this.coloredLines.Clear();
        }

        /// <summary>
        /// One cached result: the inputs that must match (text and start state) and the outputs to
        /// replay (end state and attributes).
        /// </summary>
        class ColoredLine
        {
            public ColoredLine(string text, int state, int endState, uint[] attributes)
            {
                this.Text = text;
                this.State = state;
                this.EndState = endState;
                this.Attributes = attributes;
            }

            public string Text { get; private set; }
            public int State { get; private set; }
            public int EndState { get; private set; }
            public uint[] Attributes { get; private set; }
        }
    }

    /// <summary>
    /// Tells identifiers, numbers, strings, comments and delimiters apart. The state is 1 inside a block comment.
    /// </summary>
    class ExtendedScanner : IScanner
    {
        /// <summary>
        /// The line being scanned and the index of the next token. SetSource must run before
        /// scanning.
        /// </summary>
        string source;
        int offset;

        public void SetSource(string source, int offset)
        {
            this.source = source;
            this.offset = offset;
        }

        public bool ScanTokenAndProvideInfoAboutIt(TokenInfo tokenInfo, ref int state)
        {
            // Returning false ends the line. The state is left as it is, so an open block comment
            // carries into the next line.
            if (this.offset >= this.source.Length)
                return false;

            int start = this.offset;
            char c = this.source[start];
            char next = start + 1 < this.source.Length ? this.source[start + 1] : '\0';
            if (state == 1 || (c == '/' && next == '*'))
            {
                int end = this.source.IndexOf("*/", state == 1 ? start : start + 2);
                state = end < 0 ? 1 : 0;
                this.offset = end < 0 ? this.source.Length : end + 2;
                this.SetToken(tokenInfo, start, TokenType.Comment, TokenColor.Comment);
            }
            else if (c == '/' && next == '/')
            {
                // A line comment takes the rest of the line and leaves the state unchanged.
                this.offset = this.source.Length;
                this.SetToken(tokenInfo, start, TokenType.LineComment, TokenColor.Comment);
            }
            else if (char.IsWhiteSpace(c))
            {
                this.Skip(char.IsWhiteSpace);
                this.SetToken(tokenInfo, start, TokenType.WhiteSpace, TokenColor.Text);
            }
            else if (char.IsLetter(c) || c == '_')
            {
                this.Skip(delegate(char ch) { return char.IsLetterOrDigit(ch) || ch == '_'; });
                this.SetToken(tokenInfo, start, TokenType.Identifier, TokenColor.Identifier);
            }
            else if (char.IsDigit(c))
            {
                // A number absorbs letters and dots, so 1.5e3 and 0x1F are single literals. In
                // 1e-3 the minus sign ends the literal.
                this.Skip(delegate(char ch) { return char.IsLetterOrDigit(ch) || ch == '.'; });
                this.SetToken(tokenInfo, start, TokenType.Literal, TokenColor.Number);
            }
            else if (c == '"')
            {
                // Skips the opening quote. A backslash skips the character after it, so \" does
                // not end the string.
                this.offset++;
                while (this.offset < this.source.Length && this.source[this.offset] != '"')
                    this.offset += this.source[this.offset] == '\\' ? 2 : 1;
                // Steps past the closing quote. Math.Min keeps the end inside the line when the
                // string is unterminated or a backslash is its last character.
                this.offset = Math.Min(this.offset + 1, this.source.Length);
                this.SetToken(tokenInfo, start, TokenType.String, TokenColor.String);
            }
            else
            {
                // Any other character is a one-character delimiter.
                this.offset++;
                this.SetToken(tokenInfo, start, TokenType.Delimiter, TokenColor.Text);
            }
            return true;
        }

        void Skip(Predicate<char> part)
        {
            while (this.offset < this.source.Length && part(this.source[this.offset]))
                this.offset++;
        }

        void SetToken(TokenInfo tokenInfo, int start, TokenType type, TokenColor color)
        {
            tokenInfo.StartIndex = start;
            // EndIndex is inclusive and points at the token's last character.
            tokenInfo.EndIndex = this.offset - 1;
            tokenInfo.Type = type;
            tokenInfo.Color = color;
        }
    }
}
