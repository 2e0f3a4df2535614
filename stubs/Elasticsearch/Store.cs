// Stand-in for an Elasticsearch 7.17 server, for runs and tests: indices, mappings, documents and field values in memory.
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ElasticsearchStub;

/// <summary>An Elasticsearch error reply: HTTP status, error type and reason.</summary>
sealed class EsError : Exception
{
	public readonly int Status;
	public readonly string Type;
	public readonly string Index;
	/// <summary>Set for faults found while a search runs on an index: the reply wraps them in search_phase_execution_exception.</summary>
	public bool ShardFault;

	public EsError(int status, string type, string reason, string index = null, bool shardFault = false) : base(reason)
	{
		Status = status;
		Type = type;
		Index = index;
		ShardFault = shardFault;
	}

	public static EsError NoIndex(string name) => new EsError(404, "index_not_found_exception", $"no such index [{name}]", name);
}

/// <summary>One field as the mapping defines it ("a.keyword" reads its values from "a").</summary>
sealed class FieldDef
{
	public string Path;
	public string SourcePath;
	public string Type;
	public string Analyzer;
	/// <summary>The analysis of a text field (tokens of a value).</summary>
	public Func<string, List<string>> Tokens;
	/// <summary>What a keyword value or a wildcard term becomes before it is stored or compared (a normalizer, or a text analyzer's lower-casing).</summary>
	public Func<string, string> Norm = s => s;
	public string Format;
	public bool Fielddata;
	public bool Searchable = true;
	public int IgnoreAbove = int.MaxValue;
	public double ScalingFactor = 1;
	/// <summary>False when a nested object above it is not copied into its parent.</summary>
	public bool VisibleAtRoot = true;

	public bool IsNumeric => Type is "long" or "integer" or "short" or "byte" or "double" or "float" or "half_float" or "scaled_float" or "unsigned_long";
	public bool IsText => Type is "text" or "match_only_text";
	public bool IsObject => Type is "object" or "nested";
}

sealed class Doc
{
	public string Id;
	public JsonObject Source;
	public long Version;
	public long SeqNo;
	/// <summary>Position in the index: a rewritten document moves to the end, as a reindexed Lucene document does.</summary>
	public long Order;
	public readonly Dictionary<string, (FieldDef def, object[] values)> Cache = new Dictionary<string, (FieldDef, object[])>();
}

sealed class EsIndex
{
	public string Name;
	public string Uuid = Store.NewId(22);
	public long CreationDate = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();
	public JsonObject Mappings = new JsonObject { ["properties"] = new JsonObject() };
	public Dictionary<string, FieldDef> Fields = new Dictionary<string, FieldDef>();
	public readonly Dictionary<string, Doc> Docs = new Dictionary<string, Doc>();
	public readonly Dictionary<string, JsonObject> Aliases = new Dictionary<string, JsonObject>();
	public long SeqNo = -1;
	public long DeletedDocs;
	public bool Closed;

	public int Replicas => int.TryParse(Setting("number_of_replicas"), out var r) ? r : 1;
	public int Shards => int.TryParse(Setting("number_of_shards"), out var s) ? s : 1;
	public int MaxResultWindow => int.TryParse(Setting("max_result_window"), out var m) ? m : 10000;
	public string Setting(string name) => Settings.TryGetValue("index." + name, out var v) ? v : null;

	public IEnumerable<Doc> Ordered => Docs.Values.OrderBy(d => d.Order);

	/// <summary>
	/// An estimate from source length plus 64 bytes per document in this stub; Elasticsearch
	/// reports the size of the stored Lucene files.
	/// </summary>
	public long SizeInBytes => Docs.Values.Sum(d => (long)d.Source.ToJsonString().Length + 64);

	public FieldDef Field(string path) => Fields.TryGetValue(path, out var f) ? f : null;

	/// <summary>Rebuilds the flat field list from the mapping tree.</summary>
	public void Rebuild()
	{
		var fields = new Dictionary<string, FieldDef>();
		Walk(Mappings["properties"] as JsonObject, "", true, fields, Settings);
		Fields = fields;
		foreach (var d in Docs.Values)
		{
			d.Cache.Clear();
		}
	}

	static void Walk(JsonObject props, string prefix, bool visible, Dictionary<string, FieldDef> into, Dictionary<string, string> settings)
	{
		if (props == null)
		{
			return;
		}
		foreach (var (name, node) in props)
		{
			var m = node as JsonObject;
			if (m == null)
			{
				continue;
			}
			var path = prefix + name;
			var type = (string)m["type"] ?? "object";
			var def = Make(path, path, type, m, settings);
			def.VisibleAtRoot = visible;
			into[path] = def;
			if (m["fields"] is JsonObject subs)
			{
				foreach (var (sub, snode) in subs)
				{
					if (snode is JsonObject sm)
					{
						var sd = Make(path + "." + sub, path, (string)sm["type"] ?? "keyword", sm, settings);
						sd.VisibleAtRoot = visible;
						into[sd.Path] = sd;
					}
				}
			}
			if (def.IsObject)
			{
				var inParent = type != "nested" || Json.Bool(m["include_in_parent"]) == true || Json.Bool(m["include_in_root"]) == true;
				Walk(m["properties"] as JsonObject, path + ".", visible && inParent, into, settings);
			}
		}
	}

	static FieldDef Make(string path, string source, string type, JsonObject m, Dictionary<string, string> settings)
	{
		var def = new FieldDef
		{
			Path = path,
			SourcePath = source,
			Type = type,
			Analyzer = (string)m["analyzer"] ?? "standard",
			Format = (string)m["format"],
			Fielddata = Json.Bool(m["fielddata"]) ?? false,
			Searchable = Json.Bool(m["index"]) ?? Json.Bool(m["enabled"]) ?? true,
			IgnoreAbove = m["ignore_above"] is JsonNode ia ? (int)Json.Num(ia) : int.MaxValue,
			ScalingFactor = m["scaling_factor"] is JsonNode sf ? Json.Num(sf) : 1,
		};
		if (def.IsText)
		{
			def.Tokens = Analysis.Analyzer(settings, def.Analyzer, out var norm);
			def.Norm = norm;
		}
		else if ((string)m["normalizer"] is string normalizer)
		{
			def.Norm = Analysis.Normalizer(settings, normalizer);
		}
		return def;
	}

	/// <summary>Adds the fields of a new document to the mapping (dynamic mapping) and checks its values against the mapped types.</summary>
	public void MapDocument(JsonObject source, string id)
	{
		var changed = false;
		MapObject(source, Mappings, "", id, ref changed);
		if (changed)
		{
			Rebuild();
		}
	}

	void MapObject(JsonObject obj, JsonObject mapping, string prefix, string id, ref bool changed)
	{
		var dynamic = ((string)Json.Value(mapping["dynamic"])?.ToString())?.ToLowerInvariant() ?? "true";
		if (mapping["properties"] is not JsonObject props)
		{
			mapping["properties"] = props = new JsonObject();
		}
		foreach (var (key, value) in obj)
		{
			var path = prefix + key;
			foreach (var leaf in Json.Flatten(value))
			{
				if (leaf == null)
				{
					continue;
				}
				if (props[key] is JsonObject m)
				{
					var type = (string)m["type"] ?? "object";
					if (leaf is JsonObject child)
					{
						if (type != "object" && type != "nested")
						{
							throw new EsError(400, "mapper_parsing_exception", $"failed to parse field [{path}] of type [{type}] in document with id '{id}'. Preview of field's value: '{Json.Preview(leaf)}'");
						}
						if (Json.Bool(m["enabled"]) != false)
						{
							MapObject(child, m, path + ".", id, ref changed);
						}
					}
					else if (type == "object" || type == "nested")
					{
						throw new EsError(400, "mapper_parsing_exception", $"object mapping for [{path}] tried to parse field [{key}] as object, but found a concrete value");
					}
					else
					{
						var def = Field(path);
						if (def != null && Parse(def, leaf, out _) == false)
						{
							throw new EsError(400, "mapper_parsing_exception", $"failed to parse field [{path}] of type [{type}] in document with id '{id}'. Preview of field's value: '{Json.Preview(leaf)}'");
						}
					}
				}
				else if (dynamic == "strict")
				{
					throw new EsError(400, "strict_dynamic_mapping_exception", $"mapping set to strict, dynamic introduction of [{key}] within [{(prefix == "" ? "_doc" : prefix.TrimEnd('.'))}] is not allowed");
				}
				else if (dynamic == "true")
				{
					props[key] = m = Guess(leaf);
					changed = true;
					if (leaf is JsonObject child)
					{
						MapObject(child, m, path + ".", id, ref changed);
					}
				}
			}
		}
	}

	static readonly Regex IsoDate = new Regex(@"^\d{4}-\d{2}-\d{2}(T\d{2}(:\d{2}(:\d{2}([.,]\d{1,9})?)?)?)?(Z|[+-]\d{2}(:?\d{2})?)?$", RegexOptions.Compiled);
	static readonly Regex SlashDate = new Regex(@"^\d{4}/\d{2}/\d{2}( \d{2}:\d{2}:\d{2})?( [+-]\d{4})?$", RegexOptions.Compiled);

	/// <summary>The mapping Elasticsearch gives a field on first sight of a value.</summary>
	static JsonObject Guess(JsonNode leaf)
	{
		if (leaf is JsonObject)
		{
			return new JsonObject { ["properties"] = new JsonObject() };
		}
		var v = leaf.AsValue();
		if (v.TryGetValue<string>(out var s))
		{
			if (IsoDate.IsMatch(s) || SlashDate.IsMatch(s))
			{
				return new JsonObject { ["type"] = "date" };
			}
			return new JsonObject
			{
				["type"] = "text",
				["fields"] = new JsonObject { ["keyword"] = new JsonObject { ["type"] = "keyword", ["ignore_above"] = 256 } },
			};
		}
		if (v.TryGetValue<bool>(out _))
		{
			return new JsonObject { ["type"] = "boolean" };
		}
		var raw = v.ToJsonString();
		return new JsonObject { ["type"] = raw.IndexOfAny(new[] { '.', 'e', 'E' }) >= 0 ? "float" : "long" };
	}

	/// <summary>The values a field holds for a document: strings (keyword, text tokens) or numbers (numbers, dates as epoch milliseconds, booleans as 0/1).</summary>
	public object[] Values(Doc doc, FieldDef def)
	{
		if (doc.Cache.TryGetValue(def.Path, out var c) && ReferenceEquals(c.def, def))
		{
			return c.values;
		}
		var values = ValuesIn(doc.Source, def);
		doc.Cache[def.Path] = (def, values);
		return values;
	}

	static object[] ValuesIn(JsonObject obj, FieldDef def)
	{
		var list = new List<object>();
		foreach (var leaf in Json.Find(obj, def.SourcePath))
		{
			if (leaf == null || leaf is JsonObject)
			{
				continue;
			}
			if (def.IsText)
			{
				list.AddRange(def.Tokens(Json.Text(leaf)));
			}
			else if (Parse(def, leaf, out var value) == true)
			{
				list.Add(value);
			}
		}
		return list.ToArray();
	}

	/// <summary>Parses one JSON value for a field: true with the value, false when it does not fit the type, null when it is not indexed.</summary>
	public static bool? Parse(FieldDef def, JsonNode leaf, out object value)
	{
		value = null;
		var text = Json.Text(leaf);
		if (def.IsNumeric)
		{
			if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var d))
			{
				return false;
			}
			value = Numeric(def, d);
			return true;
		}
		switch (def.Type)
		{
			case "date":
			case "date_nanos":
				if (!Dates.TryParse(text, def.Format, out var ms))
				{
					return false;
				}
				value = (double)ms;
				return true;
			case "boolean":
				if (text is "true" or "false" or "")
				{
					value = text == "true" ? 1.0 : 0.0;
					return true;
				}
				return false;
			default:
				if (text.Length > def.IgnoreAbove)
				{
					return null;
				}
				value = def.Norm(text);
				return true;
		}
	}

	/// <summary>A number as the field type stores it (float precision, whole numbers for integer types).</summary>
	public static double Numeric(FieldDef def, double d) => def.Type switch
	{
		"long" or "integer" or "short" or "byte" or "unsigned_long" => Math.Truncate(d),
		"float" => (float)d,
		"half_float" => (double)(Half)d,
		"scaled_float" => Math.Round(d * def.ScalingFactor) / def.ScalingFactor,
		_ => d,
	};
}

/// <summary>All indices and snapshots of the node.</summary>
static class Store
{
	public static readonly object Lock = new object();
	public static readonly Dictionary<string, EsIndex> Indices = new Dictionary<string, EsIndex>();
	public static readonly Dictionary<string, JsonObject> Repositories = new Dictionary<string, JsonObject>();
	public static readonly Dictionary<string, Dictionary<string, Snapshot>> Snapshots = new Dictionary<string, Dictionary<string, Snapshot>>();
	static long s_order;
	static readonly Random s_random = new Random();

	public sealed class Snapshot
	{
		public string Name, Uuid;
		public long Start, End;
		public List<string> Indices = new();
	}

	public static long NextOrder() => ++s_order;

	public static string NewId(int length)
	{
		const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-_";
		var sb = new StringBuilder(length);
		lock (s_random)
		{
			for (var i = 0; i < length; i++)
			{
				sb.Append(chars[s_random.Next(chars.Length)]);
			}
		}
		return sb.ToString();
	}

	public static void CheckName(string name)
	{
		if (name.ToLowerInvariant() != name)
		{
			throw new EsError(400, "invalid_index_name_exception", $"Invalid index name [{name}], must be lowercase", name);
		}
		if (name.StartsWith("_") || name.StartsWith("-") || name.StartsWith("+") || name.IndexOfAny(new[] { ' ', '"', '*', '\\', '<', '>', '|', ',', '/', '?', '#', ':' }) >= 0)
		{
			throw new EsError(400, "invalid_index_name_exception", $"Invalid index name [{name}], must not start with '_', '-', or '+' and must not contain \\, /, *, ?, \", <, >, |, ' ', ',', #, :", name);
		}
	}

	/// <summary>Creates an index from a create-index body (settings, mappings, aliases).</summary>
	public static EsIndex Create(string name, JsonObject body)
	{
		CheckName(name);
		if (Indices.ContainsKey(name))
		{
			throw new EsError(400, "resource_already_exists_exception", $"index [{name}/{Indices[name].Uuid}] already exists", name);
		}
		if (Indices.Values.Any(i => i.Aliases.ContainsKey(name)))
		{
			throw new EsError(400, "invalid_index_name_exception", $"Invalid index name [{name}], already exists as alias", name);
		}
		var index = new EsIndex { Name = name };
		index.Settings["index.number_of_shards"] = "1";
		index.Settings["index.number_of_replicas"] = "1";
		if (body?["settings"] is JsonObject settings)
		{
			PutSettings(index, settings);
		}
		if (body?["mappings"] is JsonObject mappings)
		{
			PutMapping(index, mappings);
		}
		if (body?["aliases"] is JsonObject aliases)
		{
			foreach (var (alias, def) in aliases)
			{
				index.Aliases[alias] = def as JsonObject ?? new JsonObject();
			}
		}
		index.Rebuild();
		Indices[name] = index;
		return index;
	}

	public static void PutSettings(EsIndex index, JsonObject settings)
	{
		foreach (var (key, value) in Json.FlattenSettings(settings, ""))
		{
			var k = key.StartsWith("index.") ? key : "index." + key;
			if (value == null)
			{
				index.Settings.Remove(k);
			}
			else
			{
				index.Settings[k] = value;
			}
		}
	}

	/// <summary>Merges a mapping body ({properties, dynamic, ...}) into the index's mapping.</summary>
	public static void PutMapping(EsIndex index, JsonObject mapping)
	{
		// a mapping given under a type name (NEST 6 style) is taken as the type-less mapping
		if (mapping["properties"] == null && mapping.Count == 1 && mapping.First().Value is JsonObject typed && typed["properties"] != null)
		{
			mapping = typed;
		}
		Merge(index.Mappings, mapping.DeepClone().AsObject());
		index.Rebuild();
	}

	static void Merge(JsonObject into, JsonObject from)
	{
		foreach (var (key, value) in from.ToList())
		{
			// A field given again with another type simply replaces the old mapping in this stub;
			// Elasticsearch refuses to change a mapped type with illegal_argument_exception.
			if (value is JsonObject o && into[key] is JsonObject existing && key != "type")
			{
				Merge(existing, o);
			}
			else
			{
				from.Remove(key);
				into[key] = value;
			}
		}
	}

	/// <summary>Index names for an index expression: names, aliases, wildcards, comma lists, "_all".</summary>
	public static List<EsIndex> Resolve(string expression, bool ignoreUnavailable = false, bool allowNoIndices = true, bool includeClosed = true)
	{
		// allowNoIndices is ignored here, so a wildcard matching nothing gives an empty list;
		// Elasticsearch with allow_no_indices=false answers index_not_found_exception.
		var result = new List<EsIndex>();
		if (string.IsNullOrEmpty(expression) || expression == "_all" || expression == "*")
		{
			result.AddRange(Indices.Values.OrderBy(i => i.Name));
		}
		else
		{
			foreach (var part in expression.Split(','))
			{
				var exclude = part.StartsWith("-") && result.Count > 0;
				var p = exclude ? part.Substring(1) : part;
				List<EsIndex> found;
				if (p.Contains('*'))
				{
					found = Indices.Values.Where(i => Wildcard.Match(p, i.Name) || i.Aliases.Keys.Any(a => Wildcard.Match(p, a))).OrderBy(i => i.Name).ToList();
				}
				else if (Indices.TryGetValue(p, out var one))
				{
					found = new List<EsIndex> { one };
				}
				else
				{
					found = Indices.Values.Where(i => i.Aliases.ContainsKey(p)).OrderBy(i => i.Name).ToList();
					if (found.Count == 0 && !ignoreUnavailable)
					{
						throw EsError.NoIndex(p);
					}
				}
				if (exclude)
				{
					result.RemoveAll(found.Contains);
				}
				else
				{
					result.AddRange(found.Where(f => !result.Contains(f)));
				}
			}
		}
		if (!includeClosed)
		{
			result.RemoveAll(i => i.Closed);
		}
		return result;
	}

	/// <summary>The index that a write to <paramref name="name"/> goes to, created when missing.</summary>
	public static EsIndex ForWrite(string name)
	{
		if (Indices.TryGetValue(name, out var index))
		{
			if (index.Closed)
			{
				throw new EsError(400, "index_closed_exception", "closed", name);
			}
			return index;
		}
		var aliased = Indices.Values.Where(i => i.Aliases.ContainsKey(name)).ToList();
		if (aliased.Count == 1)
		{
			return aliased[0];
		}
		if (aliased.Count > 1)
		{
			var write = aliased.Where(i => Json.Bool(i.Aliases[name]["is_write_index"]) == true).ToList();
			if (write.Count == 1)
			{
				return write[0];
			}
			throw new EsError(400, "illegal_argument_exception", $"no write index is defined for alias [{name}]. The write index may be explicitly disabled using is_write_index=false or the alias points to multiple indices without one being designated as a write index");
		}
		return Create(name, null);
	}

	/// <summary>Stores a document (index or create), returning the stored document and whether it was new.</summary>
	public static (Doc doc, bool created) Put(EsIndex index, string id, JsonObject source, bool createOnly, long? ifSeqNo = null, long? ifPrimaryTerm = null)
	{
		id ??= NewId(20);
		if (Encoding.UTF8.GetByteCount(id) > 512)
		{
			throw new EsError(400, "illegal_argument_exception", $"id [{id}] is too long, must be no longer than 512 bytes but was: {Encoding.UTF8.GetByteCount(id)}");
		}
		index.Docs.TryGetValue(id, out var old);
		if (old != null && createOnly)
		{
			throw new EsError(409, "version_conflict_engine_exception", $"[{id}]: version conflict, document already exists (current version [{old.Version}])", index.Name);
		}
		CheckSeqNo(index, id, old, ifSeqNo, ifPrimaryTerm);
		index.MapDocument(source, id);
		var doc = new Doc { Id = id, Source = source, Version = (old?.Version ?? 0) + 1, SeqNo = ++index.SeqNo, Order = NextOrder() };
		index.Docs[id] = doc;
		if (old != null)
		{
			index.DeletedDocs++;
		}
		return (doc, old == null);
	}

	public static void CheckSeqNo(EsIndex index, string id, Doc old, long? ifSeqNo, long? ifPrimaryTerm)
	{
		if (ifSeqNo == null && ifPrimaryTerm == null)
		{
			return;
		}
		if (old == null)
		{
			throw new EsError(409, "version_conflict_engine_exception", $"[{id}]: version conflict, required seqNo [{ifSeqNo}], primary term [{ifPrimaryTerm}] but no document was found", index.Name);
		}
		// The primary term is always 1 in this stub, so any other value conflicts; in
		// Elasticsearch it rises when a primary fails over.
		if (old.SeqNo != ifSeqNo || ifPrimaryTerm != 1)
		{
			throw new EsError(409, "version_conflict_engine_exception", $"[{id}]: version conflict, required seqNo [{ifSeqNo}], primary term [{ifPrimaryTerm}]. current document has seqNo [{old.SeqNo}] and primary term [1]", index.Name);
		}
	}

	public static Doc Remove(EsIndex index, string id)
	{
		if (!index.Docs.Remove(id, out var old))
		{
			index.SeqNo++;
			return null;
		}
		old.SeqNo = ++index.SeqNo;
		old.Version++;
		index.DeletedDocs++;
		return old;
	}
}

/// <summary>Text analysis: the built-in analyzers (standard: Unicode word segmentation and lower case), custom analyzers and normalizers from the index settings.</summary>
static class Analysis
{
	/// <summary>An analyzer by name, with the normalizing part of it (what its filters do to a single term).</summary>
	public static Func<string, List<string>> Analyzer(Dictionary<string, string> settings, string name, out Func<string, string> normalize)
	{
		string Get(string key) => settings != null && settings.TryGetValue($"index.analysis.analyzer.{name}.{key}", out var v) ? v : null;
		var type = Get("type") ?? (Get("tokenizer") != null ? "custom" : name);
		string tokenizer;
		string[] filters;
		switch (type)
		{
			case "custom":
				tokenizer = Get("tokenizer") ?? "standard";
				filters = (Get("filter") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
				break;
			case "keyword":
				tokenizer = "keyword";
				filters = Array.Empty<string>();
				break;
			case "whitespace":
				tokenizer = "whitespace";
				filters = Array.Empty<string>();
				break;
			case "simple":
			// The stop analyzer removes no stop words in this stub, unlike Elasticsearch, whose
			// default drops English stop words.
			case "stop":
				tokenizer = "letter";
				filters = new[] { "lowercase" };
				break;
			// Any other built-in name, such as english, analyzes as standard here, without the
			// stemming Elasticsearch applies.
			default:
				tokenizer = "standard";
				filters = new[] { "lowercase" };
				break;
		}
		var norm = Filters(settings, filters);
		normalize = norm;
		return text => Tokenize(tokenizer, text).Select(norm).Where(t => t.Length > 0).ToList();
	}

	public static Func<string, string> Normalizer(Dictionary<string, string> settings, string name)
	{
		if (settings != null && settings.TryGetValue($"index.analysis.normalizer.{name}.filter", out var f))
		{
			return Filters(settings, f.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
		}
		return Filters(settings, new[] { name });
	}

	static Func<string, string> Filters(Dictionary<string, string> settings, string[] filters)
	{
		return term =>
		{
			foreach (var f in filters)
			{
				var kind = settings != null && settings.TryGetValue($"index.analysis.filter.{f}.type", out var t) ? t : f;
				// Any filter kind other than these four, such as stemmer or stop, leaves the term
				// unchanged in this stub, while Elasticsearch applies it.
				term = kind switch
				{
					"lowercase" => term.ToLowerInvariant(),
					"uppercase" => term.ToUpperInvariant(),
					"trim" => term.Trim(),
					"asciifolding" => Fold(term),
					_ => term,
				};
			}
			return term;
		};
	}

	static string Fold(string text)
	{
		var sb = new StringBuilder();
		foreach (var ch in text.Normalize(NormalizationForm.FormD))
		{
			if (CharUnicodeInfo.GetUnicodeCategory(ch) != UnicodeCategory.NonSpacingMark)
			{
				sb.Append(ch);
			}
		}
		return sb.ToString().Normalize(NormalizationForm.FormC);
	}

	static IEnumerable<string> Tokenize(string tokenizer, string text) => tokenizer switch
	{
		"keyword" => new[] { text },
		"whitespace" => text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries),
		"letter" => Regex.Split(text, @"[^\p{L}]+").Where(t => t.Length > 0),
		"lowercase" => Regex.Split(text, @"[^\p{L}]+").Where(t => t.Length > 0).Select(t => t.ToLowerInvariant()),
		_ => Standard(text),
	};

	static bool Word(char c) => char.IsLetterOrDigit(c) || c == '_' || char.GetUnicodeCategory(c) is UnicodeCategory.NonSpacingMark or UnicodeCategory.SpacingCombiningMark;

	static bool Ideograph(char c) => (c >= 0x3040 && c <= 0x30FF) || (c >= 0x3400 && c <= 0x9FFF) || (c >= 0xF900 && c <= 0xFAFF) || (c >= 0xAC00 && c <= 0xD7AF);

	/// <summary>Tokens as Lucene's standard tokenizer cuts them (word characters, joined across a dot or apostrophe between letters and a dot or comma between digits), at most 255 characters.</summary>
	static List<string> Standard(string text)
	{
		var tokens = new List<string>();
		var i = 0;
		while (i < text.Length)
		{
			var c = text[i];
			if (Ideograph(c))
			{
				tokens.Add(c.ToString());
				i++;
				continue;
			}
			if (!Word(c))
			{
				i++;
				continue;
			}
			var start = i;
			while (i < text.Length)
			{
				if (Word(text[i]) && !Ideograph(text[i]))
				{
					i++;
				}
				else if (i + 1 < text.Length && i > start && Joins(text[i - 1], text[i], text[i + 1]))
				{
					i += 2;
				}
				else
				{
					break;
				}
			}
			var token = text.Substring(start, i - start);
			for (var p = 0; p < token.Length; p += 255)
			{
				tokens.Add(token.Substring(p, Math.Min(255, token.Length - p)));
			}
		}
		return tokens;
	}

	static bool Joins(char before, char mid, char after)
	{
		if (char.IsLetter(before) && char.IsLetter(after))
		{
			return mid is '.' or '\'' or '’' or ':';
		}
		if (char.IsDigit(before) && char.IsDigit(after))
		{
			return mid is '.' or ',' or ';' or '\'';
		}
		return false;
	}

	/// <summary>What a wildcard or prefix term becomes before it is compared with a field's terms.</summary>
	public static string Normalize(FieldDef def, string term) => def == null ? term : def.Norm(term);
}

static class Wildcard
{
	/// <summary>Matches '*' (any run) and '?' (one character).</summary>
	public static bool Match(string pattern, string text, bool ignoreCase = false)
	{
		var rx = "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
		return Regex.IsMatch(text, rx, (ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None) | RegexOptions.Singleline | RegexOptions.CultureInvariant);
	}
}
