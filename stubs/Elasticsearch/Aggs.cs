// Stand-in for an Elasticsearch 7.17 server, for runs and tests: aggregations over the matching documents.
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ElasticsearchStub;

static class Aggs
{
	public static JsonObject Compute(JsonObject specs, List<Hit> hits, bool typedKeys)
	{
		var result = new JsonObject();
		foreach (var (name, node) in specs)
		{
			if (node is not JsonObject spec)
			{
				continue;
			}
			var kind = spec.Select(kv => kv.Key).FirstOrDefault(k => k is not ("aggs" or "aggregations" or "meta"));
			if (kind == null)
			{
				throw new EsError(400, "parsing_exception", $"Missing definition for aggregation [{name}]");
			}
			var body = spec[kind] as JsonObject ?? new JsonObject();
			var subs = (spec["aggs"] ?? spec["aggregations"]) as JsonObject;
			var (prefix, value) = One(kind, body, subs, hits, typedKeys);
			if (spec["meta"] is JsonObject meta)
			{
				value["meta"] = meta.DeepClone();
			}
			result[typedKeys ? prefix + "#" + name : name] = value;
		}
		return result;
	}

	/// <summary>The field's definition in the first index that maps it.</summary>
	static FieldDef Def(List<Hit> hits, string field) => hits.Select(h => h.Index).Distinct().Select(ix => Queries.FieldOf(ix, field)).FirstOrDefault(d => d != null);

	static List<object> ValuesOf(Hit h, string field)
	{
		var def = Queries.FieldOf(h.Index, field);
		if (def == null)
		{
			return new List<object>();
		}
		Search.CheckDocValues(def, h.Index);
		return Queries.Values(new Ctx { Index = h.Index, Doc = h.Doc }, def).ToList();
	}

	static List<object> ValuesOrMissing(Hit h, string field, JsonNode missing)
	{
		var v = ValuesOf(h, field);
		if (v.Count == 0 && missing != null)
		{
			var def = Def(new List<Hit> { h }, field);
			v.Add(def == null ? Json.Text(missing) : Queries.QueryValue(def, missing));
		}
		return v;
	}

	static (string, JsonObject) One(string kind, JsonObject b, JsonObject subs, List<Hit> hits, bool typedKeys)
	{
		if (b["script"] != null)
		{
			// Elasticsearch runs an aggregation's script, but this stub rejects any aggregation
			// that has one.
			throw new EsError(400, "illegal_argument_exception", "scripts are not run by this Elasticsearch stand-in");
		}
		var field = (string)b["field"];
		var def = field == null ? null : Def(hits, field);
		switch (kind)
		{
			case "terms":
				return Terms(b, subs, hits, typedKeys, field, def);
			case "min":
			case "max":
			case "avg":
			case "sum":
			case "stats":
			{
				if (def != null && !(def.IsNumeric || def.Type is "date" or "boolean"))
				{
					throw new EsError(400, "illegal_argument_exception", $"Field [{field}] of type [{def.Type}] is not supported for aggregation [{kind}]", null, true);
				}
				var nums = hits.SelectMany(h => ValuesOrMissing(h, field, b["missing"])).OfType<double>().ToList();
				var isDate = def?.Type is "date";
				JsonNode V(double? v) => v == null ? null : JsonValue.Create(v.Value);
				var o = new JsonObject();
				void AsString(string key, double? v)
				{
					if (isDate && v != null)
					{
						o[key] = Dates.Format((long)v.Value, (string)b["format"] ?? def.Format);
					}
				}
				double? min = nums.Count > 0 ? nums.Min() : null, max = nums.Count > 0 ? nums.Max() : null, avg = nums.Count > 0 ? nums.Average() : null;
				var sum = nums.Sum();
				switch (kind)
				{
					case "min": o["value"] = V(min); AsString("value_as_string", min); break;
					case "max": o["value"] = V(max); AsString("value_as_string", max); break;
					case "avg": o["value"] = V(avg); AsString("value_as_string", avg); break;
					case "sum": o["value"] = sum; AsString("value_as_string", sum); break;
					default:
						o["count"] = nums.Count; o["min"] = V(min); o["max"] = V(max); o["avg"] = V(avg); o["sum"] = sum;
						AsString("min_as_string", min); AsString("max_as_string", max); AsString("avg_as_string", avg); AsString("sum_as_string", sum);
						break;
				}
				return (kind, o);
			}
			case "date_histogram":
				return (kind, DateHistogram(b, subs, hits, typedKeys, field, def));
			// Only terms, min, max, avg, sum, stats and date_histogram are handled. Other types
			// that Elasticsearch supports, such as histogram or cardinality, fail here as unknown.
			default:
				throw new EsError(400, "parsing_exception", $"Unknown aggregation type [{kind}]");
		}
	}

	static JsonObject Bucket(JsonObject bucket, JsonObject subs, List<Hit> hits, bool typedKeys)
	{
		if (subs != null)
		{
			foreach (var (k, v) in Compute(subs, hits, typedKeys).ToList())
			{
				bucket[k] = v?.DeepClone();
			}
		}
		return bucket;
	}

	static (string, JsonObject) Terms(JsonObject b, JsonObject subs, List<Hit> hits, bool typedKeys, string field, FieldDef def)
	{
		var size = b["size"] is JsonNode sn ? (int)Json.Num(sn) : 10;
		var minDocCount = b["min_doc_count"] is JsonNode mn ? (int)Json.Num(mn) : 1;
		var groups = new Dictionary<object, List<Hit>>();
		foreach (var h in hits)
		{
			foreach (var v in ValuesOrMissing(h, field, b["missing"]).Distinct())
			{
				if (!Included(b, v))
				{
					continue;
				}
				if (!groups.TryGetValue(v, out var list))
				{
					groups[v] = list = new List<Hit>();
				}
				list.Add(h);
			}
		}
		var prefix = def == null ? "sterms" : def.IsNumeric && def.Type is "double" or "float" or "half_float" or "scaled_float" ? "dterms" : def.IsNumeric || def.Type is "date" or "boolean" ? "lterms" : "sterms";
		var buckets = groups.Where(g => g.Value.Count >= minDocCount).Select(g => (key: g.Key, hits: g.Value, obj: Bucket(new JsonObject(), subs, g.Value, typedKeys))).ToList();
		// order: by count (default), by key, or by a single-value sub-aggregation
		var orders = new List<(string by, bool desc)>();
		foreach (var o in Json.Flatten(b["order"]))
		{
			if (o is JsonObject oo)
			{
				foreach (var (k, v) in oo)
				{
					orders.Add((k, Json.Text(v) == "desc"));
				}
			}
		}
		if (orders.Count == 0)
		{
			orders.Add(("_count", true));
		}
		if (!orders.Any(o => o.by is "_key" or "_term"))
		{
			orders.Add(("_key", false));
		}
		buckets.Sort((x, y) =>
		{
			foreach (var (by, desc) in orders)
			{
				int c;
				if (by == "_count")
				{
					c = x.hits.Count.CompareTo(y.hits.Count);
				}
				else if (by is "_key" or "_term")
				{
					c = Queries.Compare(x.key, y.key);
				}
				else
				{
					c = Nullable.Compare(SubValue(x.obj, by), SubValue(y.obj, by));
				}
				if (c != 0)
				{
					return desc ? -c : c;
				}
			}
			return 0;
		});
		var shown = buckets.Take(size).ToList();
		var list2 = new JsonArray();
		foreach (var (key, bh, obj) in shown)
		{
			var bucket = new JsonObject();
			if (key is double d)
			{
				bucket["key"] = prefix == "dterms" ? JsonValue.Create(d) : JsonValue.Create((long)d);
				if (def?.Type == "date")
				{
					bucket["key_as_string"] = Dates.Format((long)d, (string)b["format"] ?? def.Format);
				}
				else if (def?.Type == "boolean")
				{
					bucket["key_as_string"] = d != 0 ? "true" : "false";
				}
			}
			else
			{
				bucket["key"] = (string)key;
			}
			bucket["doc_count"] = bh.Count;
			foreach (var (k, v) in obj.ToList())
			{
				obj.Remove(k);
				bucket[k] = v;
			}
			list2.Add(bucket);
		}
		// This is fixed at 0 in this stub. Elasticsearch reports an error bound gathered from the
		// shards, which can be nonzero when an index has several.
		return (prefix, new JsonObject
		{
			["doc_count_error_upper_bound"] = 0,
			["sum_other_doc_count"] = buckets.Skip(size).Sum(x => x.hits.Count),
			["buckets"] = list2,
		});
	}

	static double? SubValue(JsonObject bucket, string path)
	{
		var parts = path.Split('.', 2);
		var agg = bucket.FirstOrDefault(kv => kv.Key == parts[0] || kv.Key.EndsWith("#" + parts[0])).Value as JsonObject;
		var v = agg?[parts.Length > 1 ? parts[1] : "value"];
		return v == null ? null : Json.Num(v);
	}

	static bool Included(JsonObject b, object v)
	{
		var text = v is double d ? d.ToString(CultureInfo.InvariantCulture) : (string)v;
		bool Test(JsonNode spec) => spec is JsonArray arr ? arr.Any(x => Json.Text(x) == text || Json.Value(x) is double xd && v is double vd && xd == vd) : Regex.IsMatch(text, "^(?:" + Json.Text(spec) + ")$");
		// An include given as an object (partition and num_partitions) is ignored in this stub.
		// Elasticsearch returns only that partition's terms.
		if (b["include"] is JsonNode inc && inc is not JsonObject && !Test(inc))
		{
			return false;
		}
		return !(b["exclude"] is JsonNode exc && Test(exc));
	}

	static readonly Dictionary<string, string> Units = new()
	{
		["1m"] = "minute", ["minute"] = "minute", ["1h"] = "hour", ["hour"] = "hour", ["1d"] = "day", ["day"] = "day",
		["1w"] = "week", ["week"] = "week", ["1M"] = "month", ["month"] = "month", ["1q"] = "quarter", ["quarter"] = "quarter",
		["1y"] = "year", ["year"] = "year", ["1s"] = "second", ["second"] = "second",
	};

	static double FixedMs(string text)
	{
		var m = Regex.Match(text ?? "", @"^(\d+(?:\.\d+)?)(ms|s|m|h|d)$");
		if (!m.Success)
		{
			throw new EsError(400, "illegal_argument_exception", $"failed to parse setting [date_histogram.fixedInterval] with value [{text}] as a time value: unit is missing or unrecognized");
		}
		var n = double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
		return n * m.Groups[2].Value switch { "ms" => 1, "s" => 1000, "m" => 60000, "h" => 3600000, _ => 86400000 };
	}

	/// <summary>date_histogram: buckets by rounded date (calendar or fixed interval, time zone, offset), empty buckets filled between the first and last (and the extended bounds) when min_doc_count is 0.</summary>
	static JsonObject DateHistogram(JsonObject b, JsonObject subs, List<Hit> hits, bool typedKeys, string field, FieldDef def)
	{
		string calendar = null;
		double interval = 0;
		var ci = (string)b["calendar_interval"];
		var fi = (string)b["fixed_interval"];
		var legacy = (string)b["interval"];
		if (ci != null)
		{
			calendar = Units.TryGetValue(ci, out var u) ? u : throw new EsError(400, "illegal_argument_exception", $"The supplied interval [{ci}] could not be parsed as a calendar interval.");
		}
		else if (fi != null)
		{
			interval = FixedMs(fi);
		}
		else if (legacy != null)
		{
			if (Units.TryGetValue(legacy, out var u))
			{
				calendar = u;
			}
			else
			{
				interval = FixedMs(legacy);
			}
		}
		else
		{
			throw new EsError(400, "illegal_argument_exception", "Invalid interval specified, must be non-null and non-empty");
		}
		var offset = b["offset"] is JsonNode on ? (Json.Value(on) is double od ? od : FixedMs(Json.Text(on).TrimStart('+'))) : 0;
		var zone = Dates.Zone((string)b["time_zone"]);
		var minDocCount = b["min_doc_count"] is JsonNode mn ? (int)Json.Num(mn) : 0;

		double Local(double ms) => zone == null ? 0 : zone.GetUtcOffset(DateTimeOffset.FromUnixTimeMilliseconds((long)ms)).TotalMilliseconds;
		double Key(double v)
		{
			var local = v + Local(v) - offset;
			double k;
			if (calendar == null)
			{
				k = Math.Floor(local / interval) * interval;
			}
			else
			{
				var d = DateTimeOffset.FromUnixTimeMilliseconds((long)local).UtcDateTime;
				DateTime r = calendar switch
				{
					"second" => new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second),
					"minute" => new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, 0),
					"hour" => new DateTime(d.Year, d.Month, d.Day, d.Hour, 0, 0),
					"day" => d.Date,
					"week" => d.Date.AddDays(-(((int)d.DayOfWeek + 6) % 7)),
					"month" => new DateTime(d.Year, d.Month, 1),
					"quarter" => new DateTime(d.Year, (d.Month - 1) / 3 * 3 + 1, 1),
					_ => new DateTime(d.Year, 1, 1),
				};
				k = new DateTimeOffset(r, TimeSpan.Zero).ToUnixTimeMilliseconds();
			}
			k += offset;
			return k - Local(k - Local(v));
		}
		double Next(double key)
		{
			if (calendar == null)
			{
				return key + interval;
			}
			var local = key + Local(key) - offset;
			var d = DateTimeOffset.FromUnixTimeMilliseconds((long)local).UtcDateTime;
			var next = calendar switch
			{
				"second" => d.AddSeconds(1),
				"minute" => d.AddMinutes(1),
				"hour" => d.AddHours(1),
				"day" => d.AddDays(1),
				"week" => d.AddDays(7),
				"month" => d.AddMonths(1),
				"quarter" => d.AddMonths(3),
				_ => d.AddYears(1),
			};
			var nk = new DateTimeOffset(next, TimeSpan.Zero).ToUnixTimeMilliseconds() + offset;
			return nk - Local(nk - Local(key));
		}

		var groups = new SortedDictionary<double, List<Hit>>();
		foreach (var h in hits)
		{
			foreach (var k in ValuesOrMissing(h, field, b["missing"]).OfType<double>().Select(Key).Distinct())
			{
				if (!groups.TryGetValue(k, out var list))
				{
					groups[k] = list = new List<Hit>();
				}
				list.Add(h);
			}
		}
		if (minDocCount == 0)
		{
			double? lo = groups.Count > 0 ? groups.Keys.First() : null, hi = groups.Count > 0 ? groups.Keys.Last() : null;
			if (b["extended_bounds"] is JsonObject eb)
			{
				double Bound(JsonNode n, bool up) => def != null && Json.Value(n) is string ? (double)Queries.QueryValue(def, n, up, (string)b["format"]) : Json.Num(n);
				if (eb["min"] != null)
				{
					var m = Key(Bound(eb["min"], false));
					lo = lo == null ? m : Math.Min(lo.Value, m);
				}
				if (eb["max"] != null)
				{
					var m = Key(Bound(eb["max"], true));
					hi = hi == null ? m : Math.Max(hi.Value, m);
				}
			}
			if (lo != null && hi != null)
			{
				for (var k = lo.Value; k <= hi.Value; k = Next(k))
				{
					if (!groups.ContainsKey(k))
					{
						groups[k] = new List<Hit>();
					}
				}
			}
		}
		var format = (string)b["format"] ?? (def?.Type == "date" ? def.Format : null);
		var buckets = new JsonArray();
		// Only a descending _key order is read here. Elasticsearch can also order date_histogram
		// buckets by _count or by a sub-aggregation, which this stub ignores.
		var desc = b["order"] is JsonObject order && order.Any(kv => kv.Key == "_key" && Json.Text(kv.Value) == "desc");
		foreach (var (key, list) in desc ? groups.Reverse() : groups)
		{
			if (list.Count < minDocCount)
			{
				continue;
			}
			var text = Dates.Format((long)(key + Local(key)), format);
			if (zone != null && Local(key) != 0 && text.EndsWith("Z"))
			{
				var off = TimeSpan.FromMilliseconds(Local(key));
				text = text.Substring(0, text.Length - 1) + (off < TimeSpan.Zero ? "-" : "+") + off.ToString(@"hh\:mm");
			}
			var bucket = new JsonObject { ["key_as_string"] = text, ["key"] = (long)key, ["doc_count"] = list.Count };
			buckets.Add(Bucket(bucket, subs, list, typedKeys));
		}
		return new JsonObject { ["buckets"] = buckets };
	}
}
