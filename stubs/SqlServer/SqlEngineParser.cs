// Stand-in for Microsoft SQL Server: T-SQL tokenizer and statement parser of the SQLite-backed engine.
using System.Text;

namespace SqlServerStandIn
{
	public enum TK { Ident, QIdent, Var, Num, Str, Op, Bin }

	public sealed class Tok
	{
		public TK K;
		/// <summary>Name (without brackets), string content, operator or number text.</summary>
		public string V;
		public bool Unicode;
		public Tok(TK k, string v) { K = k; V = v; }
		public bool Is(string word) => K == TK.Ident && string.Equals(V, word, StringComparison.OrdinalIgnoreCase);
		public bool IsOp(string op) => K == TK.Op && V == op;
		public bool IsName => K == TK.Ident || K == TK.QIdent;
		public override string ToString() => K switch
		{
			TK.Str => (Unicode ? "N'" : "'") + V.Replace("'", "''") + "'",
			TK.QIdent => "[" + V + "]",
			TK.Bin => "0x" + V,
			_ => V
		};
	}

	abstract class Node { }
	sealed class SimpleNode : Node { public List<Tok> T; public override string ToString() => Lexer.Text(T); }
	sealed class BlockNode : Node { public List<Node> Body = new List<Node>(); }
	sealed class IfNode : Node { public List<Tok> Cond; public Node Then, Else; }
	sealed class WhileNode : Node { public List<Tok> Cond; public Node Body; }

	static class Lexer
	{
		public static List<Tok> Tokenize(string s)
		{
			var list = new List<Tok>();
			int i = 0, n = s.Length;
			while (i < n)
			{
				char c = s[i];
				if (char.IsWhiteSpace(c)) { i++; continue; }
				if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
				if (c == '/' && i + 1 < n && s[i + 1] == '*')
				{
					int depth = 0;
					do
					{
						if (i + 1 < n && s[i] == '/' && s[i + 1] == '*') { depth++; i += 2; }
						else if (i + 1 < n && s[i] == '*' && s[i + 1] == '/') { depth--; i += 2; }
						else i++;
					} while (depth > 0 && i < n);
					continue;
				}
				if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\''))
				{
					bool uni = c != '\'';
					if (uni) i++;
					var sb = new StringBuilder();
					i++;
					while (true)
					{
						if (i >= n) throw new SqlErrorException(105, 15, "Unclosed quotation mark after the character string '" + sb + "'.");
						if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
						sb.Append(s[i++]);
					}
					list.Add(new Tok(TK.Str, sb.ToString()) { Unicode = uni });
					continue;
				}
				if (c == '[' || c == '"')
				{
					// Double-quoted text is always an identifier here, while SQL Server treats it
					// so only while QUOTED_IDENTIFIER is ON.
					char close = c == '[' ? ']' : '"';
					var sb = new StringBuilder();
					i++;
					while (i < n)
					{
						if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i += 2; continue; } break; }
						sb.Append(s[i++]);
					}
					i++;
					list.Add(new Tok(TK.QIdent, sb.ToString()));
					continue;
				}
				if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
				{
					int j = i + 2;
					while (j < n && Uri.IsHexDigit(s[j])) j++;
					list.Add(new Tok(TK.Bin, s.Substring(i + 2, j - i - 2)));
					i = j;
					continue;
				}
				if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
				{
					int j = i;
					while (j < n && (char.IsDigit(s[j]) || s[j] == '.')) j++;
					if (j < n && (s[j] == 'e' || s[j] == 'E') && j + 1 < n && (char.IsDigit(s[j + 1]) || s[j + 1] == '-' || s[j + 1] == '+'))
					{
						j += 2;
						while (j < n && char.IsDigit(s[j])) j++;
					}
					list.Add(new Tok(TK.Num, s.Substring(i, j - i)));
					i = j;
					continue;
				}
				if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
				{
					int j = i + 1;
					while (j < n && (char.IsLetterOrDigit(s[j]) || s[j] == '_' || s[j] == '@' || s[j] == '#' || s[j] == '$')) j++;
					string w = s.Substring(i, j - i);
					list.Add(new Tok(c == '@' ? TK.Var : TK.Ident, w));
					i = j;
					continue;
				}
				string two = i + 1 < n ? s.Substring(i, 2) : "";
				// Only += and -= are compound operators here, so *=, /=, %=, &=, |= and ^= lex as
				// two tokens, though SQL Server accepts them as assignments.
				if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "!<" || two == "!>" || two == "+=" || two == "-=" || two == "||")
				{
					list.Add(new Tok(TK.Op, two));
					i += 2;
					continue;
				}
				list.Add(new Tok(TK.Op, c.ToString()));
				i++;
			}
			return list;
		}

		public static string Text(IEnumerable<Tok> toks)
		{
			var sb = new StringBuilder();
			foreach (var t in toks)
			{
				if (sb.Length > 0 && !(t.IsOp(".") || t.IsOp(",") || t.IsOp(")")) && !(sb[sb.Length - 1] == '.' || sb[sb.Length - 1] == '(')) sb.Append(' ');
				sb.Append(t.ToString());
			}
			return sb.ToString();
		}

		/// <summary>Splits a script at lines that hold only GO.</summary>
		public static List<string> SplitGo(string script)
		{
			var batches = new List<string>();
			var sb = new StringBuilder();
			foreach (var line in script.Replace("\r\n", "\n").Split('\n'))
			{
				// A line such as GO 2 is not a separator here, whereas sqlcmd and SSMS accept GO
				// with a count and run the batch that many times.
				if (line.Trim().Equals("GO", StringComparison.OrdinalIgnoreCase)) { batches.Add(sb.ToString()); sb.Clear(); }
				else sb.Append(line).Append('\n');
			}
			batches.Add(sb.ToString());
			return batches.Where(b => b.Trim().Length > 0).ToList();
		}

		static readonly HashSet<string> Starters = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"SELECT", "INSERT", "UPDATE", "DELETE", "DECLARE", "SET", "IF", "ELSE", "WHILE", "BEGIN", "END", "RETURN",
			"PRINT", "RAISERROR", "EXEC", "EXECUTE", "CREATE", "ALTER", "DROP", "USE", "TRUNCATE", "COMMIT", "ROLLBACK",
			"OPEN", "FETCH", "CLOSE", "DEALLOCATE", "BREAK", "CONTINUE", "RECONFIGURE", "GRANT", "DBCC", "BACKUP", "RESTORE"
		};

		/// <summary>Parses a batch into a list of statements (blocks, IF, WHILE, simple statements).</summary>
		public static List<Node> Parse(List<Tok> toks)
		{
			var p = new Parser { T = toks };
			var list = new List<Node>();
			while (true)
			{
				p.SkipSemis();
				if (p.I >= toks.Count) break;
				list.Add(p.Statement());
			}
			return list;
		}

		sealed class Parser
		{
			public List<Tok> T;
			public int I;
			Tok At(int k) => k < T.Count ? T[k] : null;
			public void SkipSemis() { while (I < T.Count && T[I].IsOp(";")) I++; }

			public Node Statement()
			{
				SkipSemis();
				var t = T[I];
				if (t.Is("BEGIN") && !(At(I + 1)?.Is("TRAN") == true || At(I + 1)?.Is("TRANSACTION") == true))
				{
					I++;
					var b = new BlockNode();
					while (true)
					{
						SkipSemis();
						if (I >= T.Count) throw new SqlErrorException(102, 15, "Incorrect syntax: BEGIN without END.");
						if (T[I].Is("END")) { I++; break; }
						b.Body.Add(Statement());
					}
					return b;
				}
				if (t.Is("IF") || t.Is("WHILE"))
				{
					I++;
					var cond = ReadCond();
					var body = Statement();
					if (t.Is("WHILE")) return new WhileNode { Cond = cond, Body = body };
					var node = new IfNode { Cond = cond, Then = body };
					int save = I;
					SkipSemis();
					if (I < T.Count && T[I].Is("ELSE")) { I++; node.Else = Statement(); }
					else I = save;
					return node;
				}
				return new SimpleNode { T = ReadSimple() };
			}

			List<Tok> ReadCond()
			{
				var cond = new List<Tok>();
				int depth = 0, cases = 0;
				while (I < T.Count)
				{
					var t = T[I];
					if (depth == 0 && cases == 0 && t.K == TK.Ident && Starters.Contains(t.V) && !t.Is("END") && !t.Is("ELSE")) break;
					Track(t, ref depth, ref cases);
					cond.Add(t);
					I++;
				}
				if (cond.Count == 0) throw new SqlErrorException(102, 15, "Incorrect syntax near IF/WHILE: no condition.");
				return cond;
			}

			static void Track(Tok t, ref int depth, ref int cases)
			{
				if (t.IsOp("(")) depth++;
				else if (t.IsOp(")")) depth--;
				else if (t.Is("CASE")) cases++;
				else if (t.Is("END") && cases > 0) cases--;
			}

			List<Tok> ReadSimple()
			{
				var first = T[I];
				var res = new List<Tok> { first };
				I++;
				// CREATE/ALTER of a module takes the rest of the batch.
				if ((first.Is("CREATE") || first.Is("ALTER")) && At(I) != null &&
					(At(I).Is("PROCEDURE") || At(I).Is("PROC") || At(I).Is("VIEW") || At(I).Is("FUNCTION") || At(I).Is("TRIGGER")))
				{
					res.AddRange(T.Skip(I));
					I = T.Count;
					return res;
				}
				if (first.Is("RETURN") && (At(I) == null || At(I).IsOp(";") || (At(I).K == TK.Ident && Starters.Contains(At(I).V))))
					return res;
				if (first.Is("BEGIN") || first.Is("COMMIT") || first.Is("ROLLBACK"))
				{
					while (At(I) != null && (At(I).Is("TRAN") || At(I).Is("TRANSACTION") || At(I).Is("WORK"))) res.Add(T[I++]);
					if (At(I) != null && (At(I).K == TK.Var || (At(I).K == TK.Ident && !Starters.Contains(At(I).V)))) res.Add(T[I++]);
					return res;
				}
				int depth = 0, cases = 0;
				bool seenSet = false, seenSelect = false;
				while (I < T.Count)
				{
					var t = T[I];
					if (depth == 0 && cases == 0)
					{
						if (t.IsOp(";")) break;
						if (t.K == TK.Ident && Starters.Contains(t.V) && IsBoundary(first, res, t, ref seenSet, ref seenSelect)) break;
					}
					Track(t, ref depth, ref cases);
					res.Add(t);
					I++;
				}
				return res;
			}

			bool IsBoundary(Tok first, List<Tok> res, Tok t, ref bool seenSet, ref bool seenSelect)
			{
				var prev = res[res.Count - 1];
				var next = At(I + 1);
				if (t.Is("SELECT"))
				{
					if (prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT") || prev.Is("AS") || prev.Is("FOR")) return false;
					if (first.Is("INSERT") && !seenSelect && !res.Any(x => x.Is("VALUES"))) { seenSelect = true; return false; }
					return true;
				}
				if ((t.Is("DELETE") || t.Is("UPDATE")) && (prev.Is("ON") || prev.Is("FOR"))) return false;
				if (t.Is("IF") && (prev.Is("TABLE") || prev.Is("VIEW") || prev.Is("PROCEDURE") || prev.Is("PROC") || prev.Is("INDEX") || prev.Is("DATABASE") || prev.Is("COLUMN") || prev.Is("CONSTRAINT"))) return false;
				if (t.Is("SET"))
				{
					if (prev.Is("DELETE") || prev.Is("UPDATE")) return false;
					if (first.Is("UPDATE") && !seenSet) { seenSet = true; return false; }
					return true;
				}
				if (t.Is("DROP") && next != null && (next.Is("COLUMN") || next.Is("CONSTRAINT") || next.Is("DEFAULT"))) return false;
				if (t.Is("DROP") && first.Is("ALTER") && next != null && next.IsName && !next.Is("TABLE") && !next.Is("VIEW") && !next.Is("PROCEDURE") && !next.Is("PROC") && !next.Is("INDEX")) return false;
				if (t.Is("ALTER") && next != null && next.Is("COLUMN")) return false;
				if (t.Is("EXEC") && first.Is("INSERT")) return false;
				return true;
			}
		}
	}
}
