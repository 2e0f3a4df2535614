// Stand-in for an Elasticsearch 7.17 server, for runs and tests: _search and _count, scrolls, sorting and _source filtering.
using System.Collections.Specialized;
using System.Globalization;
using System.Text.Json.Nodes;

namespace ElasticsearchStub;

/// <summary>A matching document with its score.</summary>
sealed class Hit
{
	public EsIndex Index;
	public Doc Doc;
	public double Score;
	public object[] SortValues;
}

static class Search
{
	/// <summary>The matching documents of every index, or the shard faults when every index failed.</summary>
	public static List<Hit> Match(List<EsIndex> indices, JsonNode query, List<JsonObject> failures)
	{
		var hits = new List<Hit>();
		foreach (var ix in indices)
		{
			try
			{
				var q = Queries.Compile(query, ix);
				foreach (var doc in ix.Ordered)
				{
					var ctx = new Ctx { Index = ix, Doc = doc };
					if (q(ctx) is double score)
					{
						hits.Add(new Hit { Index = ix, Doc = doc, Score = score });
					}
				}
			}
			catch (EsError e) when (failures != null && e.Status == 400 && e.Type != "parsing_exception")
			{
				failures.Add(Failure(ix, e));
			}
		}
		if (failures != null && failures.Count > 0 && failures.Count == indices.Count)
		{
			throw new EsError(400, (string)failures[0]["reason"]["type"], (string)failures[0]["reason"]["reason"], failures[0]["index"]?.ToString(), true);
		}
		return hits;
	}

	public static JsonObject Failure(EsIndex ix, EsError e) => new JsonObject
	{
		["shard"] = 0,
		["index"] = ix.Name,
		["node"] = Server.NodeId,
		["reason"] = new JsonObject { ["type"] = e.Type, ["reason"] = e.Message, ["index_uuid"] = ix.Uuid, ["index"] = ix.Name },
	};

	public static JsonObject Run(string target, JsonObject body, NameValueCollection args)
	{
		body ??= new JsonObject();
		var ignoreUnavailable = args["ignore_unavailable"] == "true";
		var indices = Store.Resolve(target, ignoreUnavailable);
		var explicitClosed = indices.FirstOrDefault(i => i.Closed && target != null && !target.Contains('*') && target.Split(',').Contains(i.Name));
		if (explicitClosed != null && !ignoreUnavailable)
		{
			throw new EsError(400, "index_closed_exception", "closed", explicitClosed.Name);
		}
		indices.RemoveAll(i => i.Closed);
		var query = body["query"];
		var from = args["from"] is string f ? int.Parse(f) : body["from"] is JsonNode fn ? (int)Json.Num(fn) : 0;
		var size = args["size"] is string s ? int.Parse(s) : body["size"] is JsonNode sn ? (int)Json.Num(sn) : 10;
		foreach (var ix in indices)
		{
			if (from + size > ix.MaxResultWindow)
			{
				throw new EsError(400, "illegal_argument_exception", $"Result window is too large, from + size must be less than or equal to: [{ix.MaxResultWindow}] but was [{from + size}]. See the scroll api for a more efficient way to request large data sets. This limit can be set by changing the [index.max_result_window] index level setting.", ix.Name, true);
			}
		}
		var failures = new List<JsonObject>();
		var matched = Match(indices, query, failures);
		var sort = SortSpec(body, args);
		var ok = indices.Where(i => !failures.Any(fl => (string)fl["index"] == i.Name)).ToList();
		foreach (var ix in ok.ToList())
		{
			try
			{
				CheckSort(ix, sort);
			}
			catch (EsError e)
			{
				failures.Add(Failure(ix, e));
				ok.Remove(ix);
			}
		}
		if (indices.Count > 0 && ok.Count == 0)
		{
			throw new EsError(400, (string)failures[0]["reason"]["type"], (string)failures[0]["reason"]["reason"], (string)failures[0]["index"], true);
		}
		matched.RemoveAll(h => !ok.Contains(h.Index));

		JsonObject aggregations = null;
		if ((body["aggs"] ?? body["aggregations"]) is JsonObject aggs)
		{
			aggregations = Aggs.Compute(aggs, matched, args["typed_keys"] == "true");
		}
		Sort(matched, sort);
		var trackScores = Json.Bool(body["track_scores"]) == true;
		var scored = sort == null || sort.Any(x => x.field == "_score") || trackScores;
		// This stub always answers took as 1, whereas Elasticsearch reports the milliseconds the
		// search spent; it also counts each index as exactly one shard, numbered 0.
		var result = new JsonObject
		{
			["took"] = 1,
			["timed_out"] = false,
			["_shards"] = Shards(indices.Count, failures),
		};
		var page = matched.Skip(from).Take(size).ToList();
		result["hits"] = HitsObject(matched, page, body, args, sort, scored);
		if (args["scroll"] != null)
		{
			// a scroll context keeps the rest of the sorted hits for _search/scroll, a page at a time
			var id = Store.NewId(22);
			var rest = matched.Skip(from + size).ToList();
			// A context here lives until it is cleared, and the keep-alive value given in scroll
			// is ignored; Elasticsearch drops a context once its keep-alive passes without a
			// scroll call.
			s_scrolls[id] = () =>
			{
				var next = rest.Take(size).ToList();
				rest.RemoveRange(0, next.Count);
				return new JsonObject { ["_scroll_id"] = id, ["took"] = 1, ["timed_out"] = false, ["_shards"] = Shards(indices.Count), ["hits"] = HitsObject(matched, next, body, args, sort, scored) };
			};
			result["_scroll_id"] = id;
		}
		if (aggregations != null)
		{
			result["aggregations"] = aggregations;
		}
		return result;
	}

	/// <summary>Open scroll contexts by id: each call answers the next page, then empty pages.</summary>
	static readonly Dictionary<string, Func<JsonObject>> s_scrolls = new Dictionary<string, Func<JsonObject>>();

	/// <summary>_search/scroll: the next page of the scroll_id's search; DELETE clears the contexts named.</summary>
	public static JsonObject Scroll(string method, JsonObject body, NameValueCollection args)
	{
		var ids = body?["scroll_id"] is JsonArray list ? list.Select(x => (string)x).ToList() : new List<string> { (string)body?["scroll_id"] ?? args["scroll_id"] };
		if (method == "DELETE")
		{
			// The id _all is only looked up as an ordinary id in this stub, whereas Elasticsearch
			// clears every open scroll context for it.
			var freed = ids.Count(id => id != null && s_scrolls.Remove(id));
			return new JsonObject { ["succeeded"] = true, ["num_freed"] = freed };
		}
		if (ids[0] == null || !s_scrolls.TryGetValue(ids[0], out var next))
		{
			throw new EsError(404, "search_context_missing_exception", $"No search context found for id [{ids[0]}]");
		}
		return next();
	}

	public static JsonObject Shards(int total, List<JsonObject> failures = null)
	{
		var shards = new JsonObject { ["total"] = total, ["successful"] = total - (failures?.Count ?? 0), ["skipped"] = 0, ["failed"] = failures?.Count ?? 0 };
		if (failures != null && failures.Count > 0)
		{
			shards["failures"] = new JsonArray(failures.Select(x => (JsonNode)x).ToArray());
		}
		return shards;
	}

	public static JsonObject HitsObject(List<Hit> all, List<Hit> page, JsonObject body, NameValueCollection args, List<(string field, bool desc, JsonObject opts)> sort, bool scored)
	{
		var track = args["track_total_hits"] ?? Json.Text(body["track_total_hits"]);
		var hits = new JsonObject();
		if (track != "false")
		{
			var limit = track == null ? 10000 : track == "true" ? int.MaxValue : int.Parse(track, CultureInfo.InvariantCulture);
			hits["total"] = new JsonObject { ["value"] = Math.Min(all.Count, limit), ["relation"] = all.Count > limit ? "gte" : "eq" };
		}
		hits["max_score"] = scored && all.Count > 0 ? (float)all.Max(h => h.Score) : null;
		var list = new JsonArray();
		var version = args["version"] == "true" || Json.Bool(body["version"]) == true;
		var seqNo = args["seq_no_primary_term"] == "true" || Json.Bool(body["seq_no_primary_term"]) == true;
		var sourceSpec = SourceSpec(body["_source"], args);
		foreach (var h in page)
		{
			list.Add(HitJson(h, version, seqNo, sourceSpec, sort, scored));
		}
		hits["hits"] = list;
		return hits;
	}

	public static JsonObject HitJson(Hit h, bool version, bool seqNo, (bool on, List<string> inc, List<string> exc) source, List<(string field, bool desc, JsonObject opts)> sort, bool scored)
	{
		var o = new JsonObject { ["_index"] = h.Index.Name, ["_type"] = "_doc", ["_id"] = h.Doc.Id };
		if (version)
		{
			o["_version"] = h.Doc.Version;
		}
		if (seqNo)
		{
			o["_seq_no"] = h.Doc.SeqNo;
			// The primary term is fixed at 1 in this stub; Elasticsearch reports the term of the
			// primary that last wrote the document.
			o["_primary_term"] = 1;
		}
		o["_score"] = scored ? (float)h.Score : null;
		if (source.on)
		{
			o["_source"] = Filter(h.Doc.Source, "", source.inc, source.exc);
		}
		if (sort != null)
		{
			o["sort"] = new JsonArray(h.SortValues.Select((v, i) => SortValueJson(v, h.Index, sort[i])).ToArray());
		}
		return o;
	}

	static JsonNode SortValueJson(object v, EsIndex ix, (string field, bool desc, JsonObject opts) s)
	{
		if (s.field == "_score")
		{
			return JsonValue.Create((float)(double)v);
		}
		if (s.field == "_doc")
		{
			return JsonValue.Create((long)(double)v);
		}
		var def = ix.Field(s.field);
		var type = def?.Type ?? (string)s.opts?["unmapped_type"];
		if (v == null)
		{
			return def != null && (def.IsNumeric || def.Type is "date" or "boolean") ? JsonValue.Create(s.desc ? long.MinValue : long.MaxValue) : null;
		}
		if (v is double d)
		{
			return type is "double" or "float" or "half_float" or "scaled_float" ? JsonValue.Create(d) : JsonValue.Create((long)d);
		}
		return JsonValue.Create((string)v);
	}

	public static (bool on, List<string> inc, List<string> exc) SourceSpec(JsonNode spec, NameValueCollection args)
	{
		var inc = new List<string>();
		var exc = new List<string>();
		if (args["_source"] is string a)
		{
			if (a == "false")
			{
				return (false, inc, exc);
			}
			if (a != "true")
			{
				inc.AddRange(a.Split(','));
			}
		}
		if (args["_source_includes"] is string ai)
		{
			inc.AddRange(ai.Split(','));
		}
		if (args["_source_excludes"] is string ae)
		{
			exc.AddRange(ae.Split(','));
		}
		switch (spec)
		{
			case JsonValue v when Json.Value(v) is bool b:
				return (b, inc, exc);
			case JsonValue v:
				inc.Add(Json.Text(v));
				break;
			case JsonArray arr:
				inc.AddRange(arr.Select(Json.Text));
				break;
			case JsonObject o:
				inc.AddRange(Json.Flatten(o["includes"] ?? o["include"]).Where(x => x != null).Select(Json.Text));
				exc.AddRange(Json.Flatten(o["excludes"] ?? o["exclude"]).Where(x => x != null).Select(Json.Text));
				break;
		}
		return (true, inc, exc);
	}

	/// <summary>The part of a _source that the include/exclude patterns keep (a pattern that takes an object takes all under it).</summary>
	public static JsonObject Filter(JsonObject src, string prefix, List<string> inc, List<string> exc)
	{
		if (inc.Count == 0 && exc.Count == 0)
		{
			return (JsonObject)src.DeepClone();
		}
		var result = new JsonObject();
		foreach (var (key, value) in src)
		{
			var path = prefix + key;
			if (exc.Any(p => Wildcard.Match(p, path)))
			{
				continue;
			}
			var taken = inc.Count == 0 || inc.Any(p => Wildcard.Match(p, path));
			var below = taken ? new List<string>() : inc;
			if (value is JsonObject o)
			{
				var inner = Filter(o, path + ".", below, exc);
				if (inner.Count > 0 || taken)
				{
					result[key] = inner;
				}
			}
			else if (value is JsonArray arr && arr.Any(x => x is JsonObject))
			{
				var items = new JsonArray();
				foreach (var item in arr)
				{
					if (item is JsonObject io)
					{
						var inner = Filter(io, path + ".", below, exc);
						if (inner.Count > 0 || taken)
						{
							items.Add(inner);
						}
					}
					else if (taken)
					{
						items.Add(item?.DeepClone());
					}
				}
				if (items.Count > 0 || taken)
				{
					result[key] = items;
				}
			}
			else if (taken)
			{
				result[key] = value?.DeepClone();
			}
		}
		return result;
	}

	/// <summary>Sort clauses as (field, descending, options); null when the search sorts by score only.</summary>
	public static List<(string field, bool desc, JsonObject opts)> SortSpec(JsonObject body, NameValueCollection args)
	{
		var list = new List<(string, bool, JsonObject)>();
		if (args["sort"] is string s)
		{
			foreach (var part in s.Split(','))
			{
				var bits = part.Split(':');
				list.Add((bits[0], bits.Length > 1 ? bits[1] == "desc" : bits[0] == "_score", null));
			}
		}
		foreach (var item in Json.Flatten(body?["sort"]))
		{
			if (item == null)
			{
				continue;
			}
			if (item is JsonValue)
			{
				var f = Json.Text(item);
				list.Add((f, f == "_score", null));
				continue;
			}
			foreach (var (field, spec) in (JsonObject)item)
			{
				var opts = spec as JsonObject;
				var order = opts != null ? (string)opts["order"] : Json.Text(spec);
				list.Add((field, order == null ? field == "_score" : order == "desc", opts));
			}
		}
		return list.Count == 0 ? null : list;
	}

	public static void CheckSort(EsIndex ix, List<(string field, bool desc, JsonObject opts)> sort)
	{
		foreach (var (field, _, opts) in sort ?? new())
		{
			if (field is "_score" or "_doc" or "_id" or "_index")
			{
				continue;
			}
			var def = ix.Field(field);
			if (def == null || def.IsObject)
			{
				if (def == null && opts?["unmapped_type"] != null)
				{
					continue;
				}
				throw new EsError(400, "query_shard_exception", $"No mapping found for [{field}] in order to sort on", ix.Name, true);
			}
			CheckDocValues(def, ix);
		}
	}

	public static void CheckDocValues(FieldDef def, EsIndex ix)
	{
		if (def.IsText && !def.Fielddata)
		{
			throw new EsError(400, "illegal_argument_exception", $"Text fields are not optimised for operations that require per-document field data like aggregations and sorting, so these operations are disabled by default. Please use a keyword field instead. Alternatively, set fielddata=true on [{def.Path}] in order to load field data by uninverting the inverted index. Note that this can use significant memory.", ix.Name, true);
		}
	}

	/// <summary>Sorts hits: by the sort clauses (missing values last unless told otherwise), ties in index order.</summary>
	public static void Sort(List<Hit> hits, List<(string field, bool desc, JsonObject opts)> sort)
	{
		var indexOrder = hits.Select(h => h.Index.Name).Distinct().OrderBy(n => n, StringComparer.Ordinal).Select((n, i) => (n, i)).ToDictionary(x => x.n, x => x.i);
		if (sort == null)
		{
			hits.Sort((a, b) =>
			{
				var c = b.Score.CompareTo(a.Score);
				return c != 0 ? c : Tie(a, b, indexOrder);
			});
			return;
		}
		foreach (var h in hits)
		{
			h.SortValues = sort.Select(s => SortValue(h, s)).ToArray();
		}
		hits.Sort((a, b) =>
		{
			var c = CompareSortValues(a, b.SortValues, sort);
			return c != 0 ? c : Tie(a, b, indexOrder);
		});
	}

	static int Tie(Hit a, Hit b, Dictionary<string, int> indexOrder)
	{
		var c = indexOrder[a.Index.Name].CompareTo(indexOrder[b.Index.Name]);
		return c != 0 ? c : a.Doc.Order.CompareTo(b.Doc.Order);
	}

	static object SortValue(Hit h, (string field, bool desc, JsonObject opts) s)
	{
		if (s.field == "_score")
		{
			return h.Score;
		}
		if (s.field == "_doc")
		{
			return (double)h.Doc.Order;
		}
		var def = Queries.FieldOf(h.Index, s.field);
		var values = def == null ? Array.Empty<object>() : Queries.Values(new Ctx { Index = h.Index, Doc = h.Doc }, def);
		if (values.Length == 0)
		{
			var missing = s.opts?["missing"];
			return missing == null || Json.Text(missing) is "_last" or "_first" ? null : def == null ? Json.Text(missing) : Queries.QueryValue(def, missing);
		}
		var mode = (string)s.opts?["mode"] ?? (s.desc ? "max" : "min");
		if (values[0] is double)
		{
			var ds = values.Cast<double>().ToList();
			return mode switch { "max" => ds.Max(), "sum" => ds.Sum(), "avg" => ds.Average(), "median" => ds.OrderBy(x => x).ElementAt(ds.Count / 2), _ => ds.Min() };
		}
		var ss = values.Cast<string>().OrderBy(x => x, StringComparer.Ordinal).ToList();
		return mode == "max" ? ss[^1] : ss[0];
	}

	static int CompareSortValues(Hit a, object[] other, List<(string field, bool desc, JsonObject opts)> sort)
	{
		for (var i = 0; i < sort.Count && i < other.Length; i++)
		{
			var x = a.SortValues[i];
			var y = other[i] is bool bo ? (bo ? 1.0 : 0.0) : other[i];
			var first = Json.Text(sort[i].opts?["missing"]) == "_first";
			int c;
			if (x == null || y == null)
			{
				c = x == null && y == null ? 0 : (x == null) ^ first ? 1 : -1;
				if (c != 0)
				{
					return c;
				}
				continue;
			}
			if (x is double && y is string ys && double.TryParse(ys, NumberStyles.Float, CultureInfo.InvariantCulture, out var yd))
			{
				y = yd;
			}
			c = Queries.Compare(x, y);
			if (c != 0)
			{
				return sort[i].desc ? -c : c;
			}
		}
		return 0;
	}

	public static JsonObject Count(string target, JsonObject body, NameValueCollection args)
	{
		var indices = Store.Resolve(target, args["ignore_unavailable"] == "true", includeClosed: false);
		var failures = new List<JsonObject>();
		var hits = Match(indices, body?["query"], failures);
		return new JsonObject { ["count"] = hits.Count, ["_shards"] = Shards(indices.Count, failures) };
	}
}
