// Stand-in for an Elasticsearch 7.17 server, for runs and tests: the query DSL, evaluated against stored documents.
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ElasticsearchStub;

/// <summary>What a query is evaluated on: a document of an index.</summary>
sealed class Ctx
{
	public EsIndex Index;
	public Doc Doc;
}

/// <summary>A compiled query: the score when the context matches, null when not.</summary>
delegate double? Q(Ctx c);

static class Queries
{
	static EsError Bad(string reason) => new EsError(400, "parsing_exception", reason);

	public static Q Compile(JsonNode node, EsIndex ix)
	{
		if (node == null || node is JsonObject { Count: 0 })
		{
			// no query, or an empty clause, matches every document
			return _ => 1.0;
		}
		if (node is not JsonObject o || o.Count != 1)
		{
			throw Bad("[_na] query malformed, must start with start_object");
		}
		var (kind, body) = o.First();
		var b = body as JsonObject;
		var boost = b?["boost"] is JsonNode bn ? Json.Num(bn) : 1.0;
		switch (kind)
		{
			case "match_all":
				return _ => boost;
			case "match_none":
				return _ => null;
			case "bool":
				return Bool(b, ix, boost);
			case "constant_score":
			{
				var f = Compile(b["filter"], ix);
				return c => f(c) == null ? null : boost;
			}
			case "ids":
			{
				var ids = Json.Flatten(b["values"]).Select(Json.Text).ToHashSet();
				return c => ids.Contains(c.Doc.Id) ? boost : null;
			}
			case "exists":
			{
				var defs = Expand(ix, Json.Text(b["field"]));
				return c => defs.Any(d => Values(c, d).Length > 0) ? boost : null;
			}
			case "term":
			case "terms":
			case "prefix":
			case "wildcard":
			case "range":
			case "match":
			case "match_phrase":
			{
				var field = b.Select(kv => kv.Key).FirstOrDefault(k => k != "boost" && k != "_name");
				if (field == null)
				{
					throw Bad($"[{kind}] query doesn't support multiple fields");
				}
				var arg = b[field];
				var argObj = arg as JsonObject;
				if (argObj?["boost"] is JsonNode ib)
				{
					boost = Json.Num(ib);
				}
				var def = FieldOf(ix, field);
				return kind switch
				{
					"term" => Term(def, argObj != null ? argObj["value"] : arg, boost, Json.Bool(argObj?["case_insensitive"]) == true),
					"terms" => Terms(def, arg, boost),
					"prefix" => Pattern(def, Regex.Replace(Json.Text(argObj != null ? argObj["value"] : arg), @"[*?\\]", @"\$0") + "*", boost, true, Json.Bool(argObj?["case_insensitive"]) == true),
					"wildcard" => Pattern(def, Json.Text(argObj != null ? argObj["value"] ?? argObj["wildcard"] : arg), boost, true, Json.Bool(argObj?["case_insensitive"]) == true),
					"range" => Range(def, argObj ?? throw Bad("[range] query malformed"), boost),
					"match" => Match(def, Json.Text(argObj != null ? argObj["query"] : arg), argObj, boost, false),
					_ => Match(def, Json.Text(argObj != null ? argObj["query"] : arg), argObj, boost, true),
				};
			}
			case "query_string":
				return QueryString.Compile(b, ix, boost);
			// Query types not listed, such as nested, fuzzy, regexp or multi_match, fail here as
			// unknown, though Elasticsearch accepts them.
			default:
				throw new EsError(400, "parsing_exception", $"unknown query [{kind}]");
		}
	}

	static Q Bool(JsonObject b, EsIndex ix, double boost)
	{
		List<Q> Clauses(string name) => b?[name] == null ? new List<Q>() : Json.Flatten(b[name]).Select(q => Compile(q, ix)).ToList();
		var must = Clauses("must");
		var filter = Clauses("filter");
		var should = Clauses("should");
		var mustNot = Clauses("must_not");
		var msm = MinimumShouldMatch(b?["minimum_should_match"], should.Count, must.Count + filter.Count == 0 && should.Count > 0 ? 1 : 0);
		return c =>
		{
			double score = 0;
			foreach (var q in must)
			{
				var s = q(c);
				if (s == null)
				{
					return null;
				}
				score += s.Value;
			}
			foreach (var q in filter)
			{
				if (q(c) == null)
				{
					return null;
				}
			}
			foreach (var q in mustNot)
			{
				if (q(c) != null)
				{
					return null;
				}
			}
			var matched = 0;
			foreach (var q in should)
			{
				var s = q(c);
				if (s != null)
				{
					matched++;
					score += s.Value;
				}
			}
			if (matched < msm)
			{
				return null;
			}
			// an empty bool (or one of must_not only) is a match_all; a filter-only bool scores 0
			return must.Count + should.Count > 0 ? score * boost : filter.Count == 0 ? boost : 0.0;
		};
	}

	/// <summary>minimum_should_match: a count, a negative count, or a percentage of the optional clauses.</summary>
	public static int MinimumShouldMatch(JsonNode node, int optional, int dflt)
	{
		if (node == null)
		{
			return dflt;
		}
		var text = Json.Text(node).Trim();
		int n;
		if (text.EndsWith("%"))
		{
			var p = int.Parse(text.TrimEnd('%'), CultureInfo.InvariantCulture);
			n = p < 0 ? optional + (int)(optional * p / 100.0) : (int)(optional * p / 100.0);
		}
		else
		{
			n = int.Parse(text, CultureInfo.InvariantCulture);
			n = n < 0 ? optional + n : n;
		}
		return Math.Max(0, Math.Min(n, optional));
	}

	/// <summary>The field a query names; an unmapped field matches nothing.</summary>
	public static FieldDef FieldOf(EsIndex ix, string name)
	{
		if (name == "_id" || name == "_index")
		{
			return new FieldDef { Path = name, SourcePath = name, Type = "keyword" };
		}
		var def = ix.Field(name);
		return def == null || def.IsObject || !def.Searchable ? null : def;
	}

	/// <summary>Fields that a name with wildcards ("*", "user*") stands for.</summary>
	public static List<FieldDef> Expand(EsIndex ix, string pattern)
	{
		if (!pattern.Contains('*'))
		{
			var one = FieldOf(ix, pattern);
			if (one == null && ix.Field(pattern) is FieldDef obj && obj.IsObject)
			{
				return ix.Fields.Values.Where(f => f.Path.StartsWith(pattern + ".") && !f.IsObject && f.Searchable).ToList();
			}
			return one == null ? new List<FieldDef>() : new List<FieldDef> { one };
		}
		return ix.Fields.Values.Where(f => !f.IsObject && f.Searchable && Wildcard.Match(pattern, f.Path)).ToList();
	}

	/// <summary>The values of a field in a document (none for fields inside nested objects that are not copied into the parent).</summary>
	public static object[] Values(Ctx c, FieldDef def)
	{
		if (def == null)
		{
			return Array.Empty<object>();
		}
		if (def.Path == "_id")
		{
			return new object[] { c.Doc.Id };
		}
		if (def.Path == "_index")
		{
			return new object[] { c.Index.Name };
		}
		return def.VisibleAtRoot ? c.Index.Values(c.Doc, def) : Array.Empty<object>();
	}

	/// <summary>A query value as the field stores it (number, epoch milliseconds, 0/1, or text).</summary>
	public static object QueryValue(FieldDef def, JsonNode value, bool roundUp = false, string format = null, string timeZone = null)
	{
		var text = Json.Text(value);
		if (def.IsNumeric)
		{
			if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var d))
			{
				throw new EsError(400, "query_shard_exception", $"failed to create query: For input string: \"{text}\"");
			}
			return d;
		}
		switch (def.Type)
		{
			case "date":
			case "date_nanos":
				if (Json.Value(value) is double ms)
				{
					return Math.Floor(ms);
				}
				return (double)Dates.ParseBound(text, format ?? def.Format, timeZone, roundUp);
			case "boolean":
				if (Json.Value(value) is bool bv)
				{
					return bv ? 1.0 : 0.0;
				}
				if (text is "true" or "false" or "")
				{
					return text == "true" ? 1.0 : 0.0;
				}
				throw new EsError(400, "query_shard_exception", $"failed to create query: Can't parse boolean value [{text}], expected [true] or [false]");
			default:
				// a keyword's normalizer applies to the query value too; a text field's term is taken as is
				return def.IsText ? text : def.Norm(text);
		}
	}

	static bool Equal(object a, object b, bool ignoreCase = false) => a is string sa && b is string sb
		? string.Equals(sa, sb, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal)
		: a is double da && b is double db && da == db;

	public static Q Term(FieldDef def, JsonNode value, double boost, bool ignoreCase = false)
	{
		if (def == null)
		{
			return _ => null;
		}
		var v = QueryValue(def, value);
		return c => Values(c, def).Any(x => Equal(x, v, ignoreCase)) ? boost : null;
	}

	static Q Terms(FieldDef def, JsonNode values, double boost)
	{
		if (def == null)
		{
			return _ => null;
		}
		if (values is JsonObject)
		{
			throw new EsError(400, "parsing_exception", "[terms] query does not support terms lookup in this stand-in");
		}
		var vs = Json.Flatten(values).Where(v => v != null).Select(v => QueryValue(def, v)).ToList();
		return c => Values(c, def).Any(x => vs.Any(v => Equal(x, v))) ? boost : null;
	}

	/// <summary>A '*'/'?' pattern (a prefix is a pattern ending in '*'); '\' escapes the next character.</summary>
	public static Q Pattern(FieldDef def, string pattern, double boost, bool normalize, bool ignoreCase = false)
	{
		if (def == null)
		{
			return _ => null;
		}
		if (normalize)
		{
			pattern = Analysis.Normalize(def, pattern);
		}
		var rx = new Regex("^" + PatternToRegex(pattern) + "$", RegexOptions.Singleline | RegexOptions.CultureInvariant | (ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None));
		return c => Values(c, def).Any(x => x is string s && rx.IsMatch(s)) ? boost : null;
	}

	public static string PatternToRegex(string pattern)
	{
		var sb = new StringBuilder();
		for (var i = 0; i < pattern.Length; i++)
		{
			var ch = pattern[i];
			if (ch == '\\' && i + 1 < pattern.Length)
			{
				sb.Append(Regex.Escape(pattern[++i].ToString()));
			}
			else if (ch == '*')
			{
				sb.Append(".*");
			}
			else if (ch == '?')
			{
				sb.Append('.');
			}
			else
			{
				sb.Append(Regex.Escape(ch.ToString()));
			}
		}
		return sb.ToString();
	}

	static Q Range(FieldDef def, JsonObject r, double boost)
	{
		if (def == null)
		{
			return _ => null;
		}
		var format = (string)r["format"];
		var tz = (string)r["time_zone"];
		object gt = null, gte = null, lt = null, lte = null;
		foreach (var (key, value) in r)
		{
			if (value == null)
			{
				continue;
			}
			switch (key)
			{
				case "gt": gt = QueryValue(def, value, true, format, tz); break;
				case "gte": gte = QueryValue(def, value, false, format, tz); break;
				case "lt": lt = QueryValue(def, value, false, format, tz); break;
				case "lte": lte = QueryValue(def, value, true, format, tz); break;
				case "from":
					if (Json.Bool(r["include_lower"]) == false) gt = QueryValue(def, value, true, format, tz);
					else gte = QueryValue(def, value, false, format, tz);
					break;
				case "to":
					if (Json.Bool(r["include_upper"]) == false) lt = QueryValue(def, value, false, format, tz);
					else lte = QueryValue(def, value, true, format, tz);
					break;
			}
		}
		bool Ok(object x) =>
			(gt == null || Compare(x, gt) > 0) && (gte == null || Compare(x, gte) >= 0) &&
			(lt == null || Compare(x, lt) < 0) && (lte == null || Compare(x, lte) <= 0);
		return c => Values(c, def).Any(Ok) ? boost : null;
	}

	/// <summary>Order of two stored values: numbers by value, text in byte order.</summary>
	public static int Compare(object a, object b)
	{
		if (a is double da && b is double db)
		{
			return da.CompareTo(db);
		}
		return string.CompareOrdinal(a?.ToString(), b?.ToString());
	}

	/// <summary>match / match_phrase: the query text analyzed as the field is; terms joined by the operator, or in sequence for a phrase.</summary>
	public static Q Match(FieldDef def, string text, JsonObject opts, double boost, bool phrase, string defaultOperator = "or", bool lenient = false)
	{
		if (def == null || text == null)
		{
			return _ => null;
		}
		if (!def.IsText)
		{
			object v;
			try
			{
				v = QueryValue(def, JsonValue.Create(text));
			}
			catch (EsError) when (lenient || Json.Bool(opts?["lenient"]) == true)
			{
				return _ => null;
			}
			return c => Values(c, def).Any(x => Equal(x, v)) ? boost : null;
		}
		var tokens = (string)opts?["analyzer"] is string analyzer ? Analysis.Analyzer(null, analyzer, out _)(text) : def.Tokens(text);
		if (tokens.Count == 0)
		{
			return (string)opts?["zero_terms_query"] == "all" ? _ => boost : _ => null;
		}
		// slop is not read, so the words must be adjacent. Elasticsearch allows the gap that slop
		// sets.
		if (phrase)
		{
			return c =>
			{
				// the phrase must stand in one value of the field, in order
				foreach (var leaf in def.VisibleAtRoot ? Json.Find(c.Doc.Source, def.SourcePath) : Enumerable.Empty<JsonNode>())
				{
					if (leaf == null || leaf is JsonObject)
					{
						continue;
					}
					var have = def.Tokens(Json.Text(leaf));
					for (var i = 0; i + tokens.Count <= have.Count; i++)
					{
						if (!tokens.Where((t, k) => have[i + k] != t).Any())
						{
							return boost * tokens.Count;
						}
					}
				}
				return null;
			};
		}
		// fuzziness is not read here. Elasticsearch would also match terms within that edit
		// distance.
		var op = ((string)opts?["operator"] ?? defaultOperator).ToLowerInvariant();
		var need = op == "and" ? tokens.Count : MinimumShouldMatch(opts?["minimum_should_match"], tokens.Count, 1);
		// Scores here are the boost times the number of matched terms (for a phrase, its length).
		// They are not the BM25 relevance that Elasticsearch computes.
		return c =>
		{
			var values = Values(c, def);
			var hits = tokens.Count(t => values.Any(v => (string)v == t));
			return hits >= need && hits > 0 ? boost * hits : null;
		};
	}
}

/// <summary>query_string: Lucene's query syntax (terms, "phrases", field:term, AND/OR/NOT, +/-, wildcards, parentheses).</summary>
static class QueryString
{
	sealed class Parser
	{
		public string Text;
		public int Pos;
		public EsIndex Index;
		public List<string> Fields;
		public string DefaultOperator;
		public bool Lenient;
	}

	public static Q Compile(JsonObject b, EsIndex ix, double boost)
	{
		// Field boosts after '^' are dropped here. Elasticsearch multiplies that field's score by
		// them.
		var fields = b["fields"] is JsonArray fa ? fa.Select(f => Json.Text(f).Split('^')[0]).ToList()
			: new List<string> { (string)b["default_field"] ?? ix.Setting("query.default_field") ?? "*" };
		var p = new Parser
		{
			Text = Json.Text(b["query"]) ?? "",
			Index = ix,
			Fields = fields,
			DefaultOperator = ((string)b["default_operator"] ?? "or").ToLowerInvariant(),
			Lenient = Json.Bool(b["lenient"]) ?? fields.Any(f => f.Contains('*')),
		};
		var q = ParseClauses(p, false);
		return c => q(c) is double s ? s * boost : null;
	}

	static void SkipWs(Parser p)
	{
		while (p.Pos < p.Text.Length && char.IsWhiteSpace(p.Text[p.Pos]))
		{
			p.Pos++;
		}
	}

	/// <summary>A list of clauses joined as Lucene's classic parser joins them (default operator, AND/OR, +/-/NOT).</summary>
	static Q ParseClauses(Parser p, bool inGroup)
	{
		var clauses = new List<(string occur, Q q)>();
		while (true)
		{
			SkipWs(p);
			if (p.Pos >= p.Text.Length || (inGroup && p.Text[p.Pos] == ')'))
			{
				break;
			}
			string conj = null;
			if (Word(p, "AND") || Word(p, "&&"))
			{
				conj = "and";
			}
			else if (Word(p, "OR") || Word(p, "||"))
			{
				conj = "or";
			}
			SkipWs(p);
			string mod = null;
			if (Word(p, "NOT") || Take(p, '!'))
			{
				mod = "not";
			}
			else if (Take(p, '+'))
			{
				mod = "req";
			}
			else if (Take(p, '-'))
			{
				mod = "not";
			}
			var q = ParseClause(p);
			if (q == null)
			{
				continue;
			}
			if (clauses.Count > 0 && conj == "and" && clauses[^1].occur == "should")
			{
				clauses[^1] = ("must", clauses[^1].q);
			}
			if (clauses.Count > 0 && p.DefaultOperator == "and" && conj == "or" && clauses[^1].occur == "must")
			{
				clauses[^1] = ("should", clauses[^1].q);
			}
			string occur;
			if (p.DefaultOperator == "or")
			{
				occur = mod == "not" ? "must_not" : (conj == "and" || mod == "req") ? "must" : "should";
			}
			else
			{
				occur = mod == "not" ? "must_not" : (conj == "or" && mod == null) ? "should" : "must";
			}
			clauses.Add((occur, q));
		}
		if (clauses.Count == 1 && clauses[0].occur != "must_not")
		{
			return clauses[0].q;
		}
		var must = clauses.Where(c => c.occur == "must").Select(c => c.q).ToList();
		var should = clauses.Where(c => c.occur == "should").Select(c => c.q).ToList();
		var not = clauses.Where(c => c.occur == "must_not").Select(c => c.q).ToList();
		var pureNegative = must.Count == 0 && should.Count == 0 && not.Count > 0;
		return c =>
		{
			double score = 0;
			foreach (var q in must)
			{
				if (q(c) is not double s) return null;
				score += s;
			}
			if (not.Any(q => q(c) != null))
			{
				return null;
			}
			var any = false;
			foreach (var q in should)
			{
				if (q(c) is double s)
				{
					any = true;
					score += s;
				}
			}
			if (should.Count > 0 && must.Count == 0 && !any)
			{
				return null;
			}
			return pureNegative ? 1.0 : score;
		};
	}

	static bool Word(Parser p, string word)
	{
		if (string.CompareOrdinal(p.Text, p.Pos, word, 0, word.Length) == 0 &&
			(p.Pos + word.Length >= p.Text.Length || char.IsWhiteSpace(p.Text[p.Pos + word.Length]) || (word[0] is '&' or '|')))
		{
			p.Pos += word.Length;
			return true;
		}
		return false;
	}

	static bool Take(Parser p, char ch)
	{
		if (p.Pos < p.Text.Length && p.Text[p.Pos] == ch)
		{
			p.Pos++;
			return true;
		}
		return false;
	}

	static Q ParseClause(Parser p, List<string> fields = null)
	{
		SkipWs(p);
		fields ??= p.Fields;
		if (p.Pos >= p.Text.Length)
		{
			return null;
		}
		if (Take(p, '('))
		{
			var saved = p.Fields;
			p.Fields = fields;
			var inner = ParseClauses(p, true);
			p.Fields = saved;
			Take(p, ')');
			SkipBoost(p);
			return inner;
		}
		if (p.Text[p.Pos] == '"')
		{
			var end = p.Pos + 1;
			var sb = new StringBuilder();
			while (end < p.Text.Length && p.Text[end] != '"')
			{
				if (p.Text[end] == '\\' && end + 1 < p.Text.Length)
				{
					end++;
				}
				sb.Append(p.Text[end++]);
			}
			p.Pos = Math.Min(end + 1, p.Text.Length);
			SkipBoost(p);
			var phrase = sb.ToString();
			return Any(p, fields, d => Queries.Match(d, phrase, null, 1, true, p.DefaultOperator, true));
		}
		// a term, raw (escapes kept) and plain (escapes removed)
		var raw = new StringBuilder();
		while (p.Pos < p.Text.Length)
		{
			var ch = p.Text[p.Pos];
			if (ch == '\\' && p.Pos + 1 < p.Text.Length)
			{
				raw.Append(ch).Append(p.Text[p.Pos + 1]);
				p.Pos += 2;
				continue;
			}
			if (char.IsWhiteSpace(ch) || ch is '(' or ')' || (ch == '^' && raw.Length > 0))
			{
				break;
			}
			if (ch == ':' && raw.Length > 0 && p.Pos + 1 < p.Text.Length)
			{
				// field:term
				p.Pos++;
				var field = Unescape(raw.ToString());
				var fieldList = new List<string> { field };
				return ParseClause(p, fieldList);
			}
			raw.Append(ch);
			p.Pos++;
		}
		SkipBoost(p);
		var r = raw.ToString();
		if (r.Length == 0)
		{
			return null;
		}
		var wild = HasWildcard(r);
		if (r == "*")
		{
			if (fields.Count == 1 && fields[0] == "*")
			{
				return _ => 1.0;
			}
			return Any(p, fields, d => c => Queries.Values(c, d).Length > 0 ? 1.0 : null);
		}
		if (wild)
		{
			return Any(p, fields, d => d.IsText || d.Type == "keyword" || d.Path == "_id" ? Queries.Pattern(d, r, 1, true) : (_ => null));
		}
		var term = Unescape(r);
		return Any(p, fields, d => Queries.Match(d, term, null, 1, false, p.DefaultOperator, p.Lenient));
	}

	/// <summary>
	/// A '^' boost, or '~' fuzziness or slop, is skipped without effect here, whereas Elasticsearch
	/// applies it.
	/// </summary>
	static void SkipBoost(Parser p)
	{
		if (Take(p, '^') || Take(p, '~'))
		{
			while (p.Pos < p.Text.Length && (char.IsDigit(p.Text[p.Pos]) || p.Text[p.Pos] == '.'))
			{
				p.Pos++;
			}
		}
	}

	static bool HasWildcard(string raw)
	{
		for (var i = 0; i < raw.Length; i++)
		{
			if (raw[i] == '\\')
			{
				i++;
			}
			else if (raw[i] is '*' or '?')
			{
				return true;
			}
		}
		return false;
	}

	static string Unescape(string raw) => Regex.Replace(raw, @"\\(.)", "$1");

	/// <summary>The best score among the fields (a term over several fields matches when any field does).</summary>
	static Q Any(Parser p, List<string> fields, Func<FieldDef, Q> make)
	{
		var qs = fields.SelectMany(f => Queries.Expand(p.Index, f)).Select(make).ToList();
		return c =>
		{
			double? best = null;
			foreach (var q in qs)
			{
				if (q(c) is double s && (best == null || s > best))
				{
					best = s;
				}
			}
			return best;
		};
	}
}
