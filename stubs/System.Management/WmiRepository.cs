// Stand-in for Windows' WMI (System.Management), used where the program is built off Windows.
// The repository is a text file in MOF instance syntax, named by the environment variable
// WMI_REPOSITORY:
//   instance of Win32_Printer { Name = "HP LaserJet"; Default = TRUE; PortName = "USB001"; };
// Values are quoted strings (with \" and \\ escapes), whole numbers, TRUE/FALSE and arrays
// such as { "a", "b" }; "//" starts a comment.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace System.Management
{
    static class WmiRepository
    {
        internal struct Token
        {
            public string Text;
            public bool Quoted;
            public int Line;
        }

        // Each instance as its class name and its property values.
        internal static List<KeyValuePair<string, IDictionary<string, object>>> Load()
        {
            string path = Environment.GetEnvironmentVariable("WMI_REPOSITORY");
            if (string.IsNullOrEmpty(path)) throw new ManagementException("WMI_REPOSITORY is not set");
            string text;
            try { text = File.ReadAllText(path); }
            catch (Exception ex) { throw new ManagementException("WMI repository can't be read: " + ex.Message); }

            var t = new Tokens(Tokenize(text), path);
            var instances = new List<KeyValuePair<string, IDictionary<string, object>>>();
            while (!t.AtEnd)
            {
                t.Expect("instance");
                t.Expect("of");
                string cls = t.Word();
                t.Expect("{");
                var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                while (!t.Accept("}"))
                {
                    string prop = t.Word();
                    t.Expect("=");
                    values[prop] = t.Value();
                    t.Expect(";");
                }
                t.Expect(";");
                instances.Add(new KeyValuePair<string, IDictionary<string, object>>(cls, values));
            }
            return instances;
        }

        // Splits MOF or WQL text into words, quoted strings ("..." or '...') and single marks.
        internal static List<Token> Tokenize(string text)
        {
            var tokens = new List<Token>();
            int line = 1;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\n') line++;
                if (char.IsWhiteSpace(c)) continue;
                if (c == '/' && i + 1 < text.Length && text[i + 1] == '/')
                {
                    while (i + 1 < text.Length && text[i + 1] != '\n') i++;
                }
                else if (c == '"' || c == '\'')
                {
                    var sb = new StringBuilder();
                    int start = line;
                    for (i++; i < text.Length && text[i] != c; i++)
                    {
                        if (text[i] == '\\' && i + 1 < text.Length) i++;
                        if (text[i] == '\n') line++;
                        sb.Append(text[i]);
                    }
                    if (i >= text.Length) throw new ManagementException("line " + start + ": unclosed string");
                    tokens.Add(new Token { Text = sb.ToString(), Quoted = true, Line = start });
                }
                else if (IsWordChar(c))
                {
                    int start = i;
                    while (i + 1 < text.Length && IsWordChar(text[i + 1])) i++;
                    tokens.Add(new Token { Text = text.Substring(start, i - start + 1), Line = line });
                }
                else tokens.Add(new Token { Text = c.ToString(), Line = line });
            }
            return tokens;
        }

        static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '-' || c == '.';

        internal class Tokens
        {
            readonly List<Token> list;
            readonly string source;
            int pos;

            internal Tokens(List<Token> list, string source)
            {
                this.list = list;
                this.source = source;
            }

            internal bool AtEnd => pos >= list.Count;

            internal bool Accept(string word)
            {
                if (AtEnd || list[pos].Quoted || !string.Equals(list[pos].Text, word, StringComparison.OrdinalIgnoreCase)) return false;
                pos++;
                return true;
            }

            internal void Expect(string word)
            {
                if (!Accept(word)) throw Error("'" + word + "'");
            }

            internal void ExpectEnd()
            {
                if (!AtEnd) throw Error("the end");
            }

            internal string Word()
            {
                if (AtEnd || list[pos].Quoted || !IsWordChar(list[pos].Text[0])) throw Error("a name");
                return list[pos++].Text;
            }

            // A quoted string, a whole number, TRUE/FALSE, or an array of these in braces.
            internal object Value()
            {
                if (Accept("{"))
                {
                    var items = new List<object>();
                    if (!Accept("}"))
                    {
                        do items.Add(Value()); while (Accept(","));
                        Expect("}");
                    }
                    // A string array comes back as string[], as in WMI. Any other array comes back
                    // as object[] of the parsed values, whereas System.Management on Windows gives
                    // a typed array such as UInt16[].
                    return items.All(v => v is string) ? items.Cast<string>().ToArray() : items.ToArray();
                }
                if (!AtEnd && list[pos].Quoted) return list[pos++].Text;
                if (Accept("TRUE")) return true;
                if (Accept("FALSE")) return false;
                // Every whole number becomes a long here. System.Management on Windows boxes each
                // property in its declared CIM type, such as UInt64 for Capacity or UInt32 for
                // NumberOfCores, so a direct cast to that type works there but throws on these
                // values.
                if (!AtEnd && long.TryParse(list[pos].Text, out long number)) { pos++; return number; }
                throw Error("a value");
            }

            ManagementException Error(string expected)
            {
                string found = AtEnd ? "the end" : "'" + list[pos].Text + "'";
                string where = AtEnd ? "" : " line " + list[pos].Line + ":";
                return new ManagementException(source + ":" + where + " expected " + expected + ", found " + found);
            }
        }
    }
}
