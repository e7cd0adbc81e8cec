// Stand-in for the Microsoft.Modeling language engine's dynamic parser, which no registry serves.
// It turns a sample into a tree of terms labelled with the grammar's language: the whole sample is the root,
// each bracketed group a child term; words and quoted strings are string values, numerals numbers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Modeling.Structures;

namespace Microsoft.Modeling.Authoring
{
    class SampleParser
    {
        static readonly Regex item = new Regex(@"""(?:[^""\\]|\\.)*""|[()\[\]{}]|[^\s()\[\]{}""]+");

        readonly string label;

        public SampleParser(string label)
        {
            this.label = label;
        }

        public SourceTerm Parse(string text)
        {
            Stack<SourceTerm> open = new Stack<SourceTerm>();
            open.Push(new SourceTerm(this.label, 0, 0));
            string[] lines = text.Split('\n');
            for (int line = 0; line < lines.Length; line++)
            {
                foreach (Match match in item.Matches(lines[line]))
                {
                    string value = match.Value;
                    if (value == "(" || value == "[" || value == "{")
                    {
                        SourceTerm group = new SourceTerm(this.label, line, match.Index);
                        open.Peek().Values.Add(group);
                        open.Push(group);
                    }
                    else if (value == ")" || value == "]" || value == "}")
                    {
                        if (open.Count > 1)
                            open.Pop().SetEnd(line, match.Index + 1);
                    }
                    else if (value[0] == '"')
                        open.Peek().Values.Add(value.Substring(1, value.Length - 2).Replace("\\\"", "\"").Replace("\\\\", "\\"));
                    else
                    {
                        double number;
                        if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                            open.Peek().Values.Add(number);
                        else
                            open.Peek().Values.Add(value);
                    }
                }
            }

            // what stays open, the root among it, ends with the text
            SourceTerm root = null;
            while (open.Count > 0)
            {
                root = open.Pop();
                root.SetEnd(lines.Length - 1, lines[lines.Length - 1].Length);
            }
            return root;
        }
    }
}
