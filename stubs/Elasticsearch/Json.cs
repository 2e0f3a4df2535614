// Stand-in for an Elasticsearch 7.17 server, for runs and tests: JSON and date helpers.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ElasticsearchStub;

static class Json
{
	/// <summary>The plain value of a JSON leaf (string, bool, double), or null.</summary>
	public static object Value(JsonNode node)
	{
		if (node is not JsonValue v)
		{
			return null;
		}
		if (v.TryGetValue<string>(out var s))
		{
			return s;
		}
		if (v.TryGetValue<bool>(out var b))
		{
			return b;
		}
		if (v.TryGetValue<JsonElement>(out var e))
		{
			return e.ValueKind switch
			{
				JsonValueKind.Number => e.GetDouble(),
				JsonValueKind.True => true,
				JsonValueKind.False => false,
				JsonValueKind.String => e.GetString(),
				_ => null,
			};
		}
		return double.TryParse(v.ToJsonString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : v.ToJsonString();
	}

	/// <summary>A JSON boolean (or a string "true"/"false"), null when absent.</summary>
	public static bool? Bool(JsonNode node) => Value(node) switch
	{
		bool b => b,
		string s when bool.TryParse(s, out var b) => b,
		_ => null,
	};

	/// <summary>A JSON number (or a string holding one).</summary>
	public static double Num(JsonNode node) => Value(node) switch
	{
		double d => d,
		string s => double.Parse(s, CultureInfo.InvariantCulture),
		bool b => b ? 1 : 0,
		_ => 0,
	};

	/// <summary>A leaf as Elasticsearch reads it as text: a string as is, a number as written in the source.</summary>
	public static string Text(JsonNode node)
	{
		if (node == null)
		{
			return null;
		}
		if (node is JsonValue v && v.TryGetValue<string>(out var s))
		{
			return s;
		}
		if (node is JsonValue e && e.TryGetValue<JsonElement>(out var el) && el.ValueKind == JsonValueKind.String)
		{
			return el.GetString();
		}
		return node.ToJsonString();
	}

	public static string Preview(JsonNode node) => Text(node) is string t && t.Length > 20 ? t.Substring(0, 20) + "..." : Text(node);

	/// <summary>An array's elements (arrays in arrays flattened), or the value itself.</summary>
	public static IEnumerable<JsonNode> Flatten(JsonNode node)
	{
		if (node is JsonArray a)
		{
			foreach (var item in a)
			{
				foreach (var inner in Flatten(item))
				{
					yield return inner;
				}
			}
		}
		else
		{
			yield return node;
		}
	}

	/// <summary>The leaves found under a dotted path, through objects and arrays of objects (keys holding dots are matched too).</summary>
	public static IEnumerable<JsonNode> Find(JsonNode node, string path)
	{
		if (path.Length == 0)
		{
			foreach (var leaf in Flatten(node))
			{
				yield return leaf;
			}
			yield break;
		}
		foreach (var item in Flatten(node))
		{
			if (item is not JsonObject o)
			{
				continue;
			}
			foreach (var (key, value) in o)
			{
				if (key == path)
				{
					foreach (var leaf in Flatten(value))
					{
						yield return leaf;
					}
				}
				else if (path.StartsWith(key + "."))
				{
					foreach (var leaf in Find(value, path.Substring(key.Length + 1)))
					{
						yield return leaf;
					}
				}
			}
		}
	}

	/// <summary>Settings as flat "a.b.c" keys with string values, as Elasticsearch keeps them.</summary>
	public static IEnumerable<(string key, string value)> FlattenSettings(JsonObject obj, string prefix)
	{
		foreach (var (key, value) in obj)
		{
			if (value is JsonObject o)
			{
				foreach (var kv in FlattenSettings(o, prefix + key + "."))
				{
					yield return kv;
				}
			}
			else if (value is JsonArray arr)
			{
				yield return (prefix + key, string.Join(",", arr.Select(Text)));
			}
			else
			{
				yield return (prefix + key, value == null ? null : Text(value));
			}
		}
	}

	/// <summary>Flat "a.b" keys back to nested objects.</summary>
	public static JsonObject Nest(IEnumerable<KeyValuePair<string, string>> flat)
	{
		var root = new JsonObject();
		foreach (var (key, value) in flat.OrderBy(k => k.Key))
		{
			var parts = key.Split('.');
			var o = root;
			for (var i = 0; i < parts.Length - 1; i++)
			{
				if (o[parts[i]] is not JsonObject next)
				{
					o[parts[i]] = next = new JsonObject();
				}
				o = next;
			}
			o[parts[^1]] = value;
		}
		return root;
	}

	/// <summary>Deep equality of two JSON trees.</summary>
	public static bool Same(JsonNode a, JsonNode b) => JsonNode.DeepEquals(a, b);

	/// <summary>Merges a partial document into a document (objects merged key by key, everything else replaced).</summary>
	public static void MergeDoc(JsonObject into, JsonObject from)
	{
		foreach (var (key, value) in from)
		{
			if (value is JsonObject o && into[key] is JsonObject existing)
			{
				MergeDoc(existing, o);
			}
			else
			{
				into[key] = value?.DeepClone();
			}
		}
	}
}

/// <summary>Date parsing and formatting in Elasticsearch's formats and date math.</summary>
static class Dates
{
	public const string DefaultFormat = "strict_date_optional_time||epoch_millis";

	static readonly Regex Iso = new Regex(@"^(?<y>[+-]?\d{4,9})(-(?<M>\d{1,2})(-(?<d>\d{1,2})([T ](?<h>\d{1,2})(:(?<m>\d{1,2})(:(?<s>\d{1,2})([.,](?<f>\d{1,9}))?)?)?)?)?)?(?<z>Z|[+-]\d{2}(:?\d{2})?)?$", RegexOptions.Compiled);

	public static bool TryParse(string text, string format, out long ms)
	{
		ms = 0;
		if (text == null)
		{
			return false;
		}
		foreach (var f in (format ?? DefaultFormat).Split("||"))
		{
			if (TryOne(text.Trim(), f.Trim(), out ms))
			{
				return true;
			}
		}
		return false;
	}

	static bool TryOne(string text, string format, out long ms)
	{
		ms = 0;
		switch (format)
		{
			case "epoch_millis":
				if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var em) && Regex.IsMatch(text, @"^-?\d+(\.\d+)?$"))
				{
					ms = (long)Math.Floor(em);
					return true;
				}
				return false;
			case "epoch_second":
				if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var es) && Regex.IsMatch(text, @"^-?\d+(\.\d+)?$"))
				{
					ms = (long)Math.Floor(es * 1000);
					return true;
				}
				return false;
		}
		// Every named format with an underscore is parsed here as an ISO date. Elasticsearch reads
		// each named format by its own pattern, for example basic_date as yyyyMMdd.
		if (format.Contains('_') || format == "date")
		{
			var m = Iso.Match(text);
			if (!m.Success || (format.StartsWith("strict_date_optional_time") && !m.Groups["y"].Value.All(char.IsDigit)))
			{
				return false;
			}
			try
			{
				int G(string n, int dflt) => m.Groups[n].Success ? int.Parse(m.Groups[n].Value, CultureInfo.InvariantCulture) : dflt;
				var frac = m.Groups["f"].Success ? m.Groups["f"].Value.PadRight(3, '0').Substring(0, 3) : "0";
				var offset = TimeSpan.Zero;
				if (m.Groups["z"].Success && m.Groups["z"].Value != "Z")
				{
					var z = m.Groups["z"].Value.Replace(":", "");
					offset = new TimeSpan(int.Parse(z.Substring(1, 2)), z.Length > 3 ? int.Parse(z.Substring(3, 2)) : 0, 0);
					if (z[0] == '-')
					{
						offset = -offset;
					}
				}
				var dto = new DateTimeOffset(G("y", 1970), G("M", 1), G("d", 1), G("h", 0), G("m", 0), G("s", 0), int.Parse(frac), offset);
				ms = dto.ToUnixTimeMilliseconds();
				return true;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}
		if (DateTime.TryParseExact(text, JavaToNet(format), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var dt))
		{
			ms = new DateTimeOffset(dt, TimeSpan.Zero).ToUnixTimeMilliseconds();
			return true;
		}
		return false;
	}

	static string JavaToNet(string java) => java.Replace("SSS", "fff").Replace("Z", "zzz").Replace("XXX", "zzz").Replace("uuuu", "yyyy").Replace("a", "tt");

	/// <summary>A date as the first of the field's formats writes it.</summary>
	public static string Format(long ms, string format)
	{
		var f = (format ?? DefaultFormat).Split("||")[0].Trim();
		var dto = DateTimeOffset.FromUnixTimeMilliseconds(ms);
		switch (f)
		{
			case "epoch_millis":
				return ms.ToString(CultureInfo.InvariantCulture);
			case "epoch_second":
				return (ms / 1000).ToString(CultureInfo.InvariantCulture);
		}
		// Every such format is written as yyyy-MM-ddTHH:mm:ss.SSSZ in UTC, whereas Elasticsearch
		// prints each named format by its own pattern.
		if (f.Contains('_') || f == "date")
		{
			return dto.UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
		}
		return dto.UtcDateTime.ToString(JavaToNet(f).Replace("zzz", "'Z'"), CultureInfo.InvariantCulture);
	}

	static readonly Regex MathPart = new Regex(@"([+-])(\d+)([yMwdhHms])|/([yMwdhHms])", RegexOptions.Compiled);

	/// <summary>A range bound: a date in the field's format, "now", or date math ("now-1d/d", "2020-01-01||+1M"), rounded up for lte/gt when it ends with a rounding.</summary>
	public static long ParseBound(string text, string format, string timeZone, bool roundUp)
	{
		string anchor, math;
		if (text.StartsWith("now"))
		{
			anchor = null;
			math = text.Substring(3);
		}
		else
		{
			var sep = text.IndexOf("||", StringComparison.Ordinal);
			var isMath = sep >= 0 && (sep + 2 >= text.Length || "+-/".Contains(text[sep + 2]));
			anchor = isMath ? text.Substring(0, sep) : text;
			math = isMath ? text.Substring(sep + 2) : "";
		}
		DateTimeOffset t;
		if (anchor == null)
		{
			t = DateTimeOffset.UtcNow;
		}
		else
		{
			if (!TryParse(anchor, format, out var ms))
			{
				throw new EsError(400, "parse_exception", $"failed to parse date field [{anchor}] with format [{format ?? DefaultFormat}]");
			}
			t = DateTimeOffset.FromUnixTimeMilliseconds(ms);
			var tz = Zone(timeZone);
			if (tz != null && !Regex.IsMatch(anchor, @"(Z|[+-]\d{2}:?\d{2})$") && !Regex.IsMatch(anchor, @"^-?\d+$"))
			{
				t = new DateTimeOffset(t.UtcDateTime.Ticks, tz.GetUtcOffset(t.UtcDateTime));
			}
		}
		// Date math parts that do not fit the pattern are skipped silently here. Elasticsearch
		// rejects them with a parse error.
		foreach (Match m in MathPart.Matches(math))
		{
			if (m.Groups[4].Success)
			{
				t = Round(t, m.Groups[4].Value[0], roundUp);
			}
			else
			{
				var n = int.Parse(m.Groups[2].Value) * (m.Groups[1].Value == "-" ? -1 : 1);
				t = m.Groups[3].Value[0] switch
				{
					'y' => t.AddYears(n),
					'M' => t.AddMonths(n),
					'w' => t.AddDays(7 * n),
					'd' => t.AddDays(n),
					'h' or 'H' => t.AddHours(n),
					'm' => t.AddMinutes(n),
					_ => t.AddSeconds(n),
				};
			}
		}
		return t.ToUnixTimeMilliseconds();
	}

	static DateTimeOffset Round(DateTimeOffset t, char unit, bool up)
	{
		var d = t.DateTime;
		DateTime start, next;
		switch (unit)
		{
			case 'y': start = new DateTime(d.Year, 1, 1); next = start.AddYears(1); break;
			case 'M': start = new DateTime(d.Year, d.Month, 1); next = start.AddMonths(1); break;
			case 'w': start = d.Date.AddDays(-(((int)d.DayOfWeek + 6) % 7)); next = start.AddDays(7); break;
			case 'd': start = d.Date; next = start.AddDays(1); break;
			case 'h': case 'H': start = new DateTime(d.Year, d.Month, d.Day, d.Hour, 0, 0); next = start.AddHours(1); break;
			case 'm': start = new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, 0); next = start.AddMinutes(1); break;
			default: start = new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second); next = start.AddSeconds(1); break;
		}
		return new DateTimeOffset(up ? next.AddMilliseconds(-1) : start, t.Offset);
	}

	public static TimeZoneInfo Zone(string id)
	{
		if (string.IsNullOrEmpty(id))
		{
			return null;
		}
		var m = Regex.Match(id, @"^(UTC|GMT)?([+-])(\d{1,2}):?(\d{2})?$");
		if (m.Success)
		{
			var off = new TimeSpan(int.Parse(m.Groups[3].Value), m.Groups[4].Success ? int.Parse(m.Groups[4].Value) : 0, 0);
			return TimeZoneInfo.CreateCustomTimeZone(id, m.Groups[2].Value == "-" ? -off : off, id, id);
		}
		return id is "Z" or "UTC" or "GMT" ? TimeZoneInfo.Utc : TimeZoneInfo.FindSystemTimeZoneById(id);
	}
}
