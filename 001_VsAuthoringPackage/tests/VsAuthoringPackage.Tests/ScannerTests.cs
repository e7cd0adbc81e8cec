/*
 * Feeds single lines to ExtendedScanner and checks each token's colour and text. It also checks
 * the state that carries a block comment from one line to the next.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Package;
using Xunit;

namespace Microsoft.Modeling.Languages.Tools.Tests
{
    public class ScannerTests
    {
        /// <summary>
        /// Scans one line from offset 0, reusing one TokenInfo until the scanner reports no more
        /// and skipping white space. EndIndex is inclusive, hence the +1: "Size" at 0..3 gives
        /// Identifier:Size.
        /// </summary>
        static List<string> Scan(IScanner scanner, string line, ref int state)
        {
            List<string> tokens = new List<string>();
            scanner.SetSource(line, 0);
            TokenInfo token = new TokenInfo();
            while (scanner.ScanTokenAndProvideInfoAboutIt(token, ref state))
            {
                if (token.Type != TokenType.WhiteSpace)
                    tokens.Add(token.Color + ":" + line.Substring(token.StartIndex, token.EndIndex - token.StartIndex + 1));
            }
            return tokens;
        }

        [Fact]
        public void ScannerTellsTheKindsOfTokensApart()
        {
            int state = 0;
            Assert.Equal(new string[] { "Identifier:Size", "Text::", "Number:42", "Text:;", "String:\"a \\\" b\"", "Comment:// note" },
                Scan(new ExtendedScanner(), "Size : 42; \"a \\\" b\" // note", ref state));
            // A line that opens no block comment leaves the state at 0.
            Assert.Equal(0, state);
        }

        [Fact]
        public void BlockCommentGoesOnAcrossLines()
        {
            ExtendedScanner scanner = new ExtendedScanner();
            int state = 0;

            Assert.Equal(new string[] { "Identifier:x", "Comment:/* open" }, Scan(scanner, "x /* open", ref state));
            Assert.Equal(1, state);
            Assert.Equal(new string[] { "Comment:still */", "Identifier:y" }, Scan(scanner, "still */ y", ref state));
            Assert.Equal(0, state);
        }
    }
}
