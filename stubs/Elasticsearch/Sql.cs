// Stand-in for an Elasticsearch 7.17 server, for runs and tests: the SQL API (_sql), its statements run by SQLite in memory on a table of the documents.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace ElasticsearchStub;

static class Sql
{
	static readonly Regex From = new Regex(@"\bFROM\s+(""(?<name>(?:[^""]|"""")+)""|(?<name>[^\s,;()]+))", RegexOptions.IgnoreCase | RegexOptions.Compiled);

	static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

	/// <summary>_sql: the statement run as given on one table, named as its FROM target, holding the fields of that index's (or pattern's) documents, nested objects as dotted names; the columns typed as the mapping names them, at most fetch_size rows.</summary>
	public static JsonObject Query(JsonObject body)
	{
		var statement = Json.Text(body?["query"]) ?? throw new EsError(400, "action_request_validation_exception", "Validation Failed: 1: one of [query] or [cursor] is required;");
		var fetchSize = body["fetch_size"] is JsonNode f ? (int)Json.Num(f) : 1000;
		var fields = new List<FieldDef>();
		using var db = new SqliteConnection("Data Source=:memory:");
		db.Open();
		var from = From.Match(statement);
		if (from.Success)
		{
			var target = from.Groups["name"].Value.Replace("\"\"", "\"");
			var indices = Store.Resolve(target, true, includeClosed: false);
			if (indices.Count == 0)
			{
				throw new EsError(400, "verification_exception", $"Found 1 problem\nline 1:{from.Groups["name"].Index + 1}: Unknown index [{target}]");
			}
			fields = indices.SelectMany(ix => ix.Fields.Values).Where(d => !d.IsObject && d.Path == d.SourcePath && d.VisibleAtRoot).GroupBy(d => d.Path, StringComparer.OrdinalIgnoreCase).Select(g => g.First()).ToList();
			Load(db, target, fields, indices);
		}
		try
		{
			using var command = db.CreateCommand();
			command.CommandText = statement;
			using var reader = command.ExecuteReader();
			if (reader.FieldCount == 0)
			{
				throw new EsError(400, "parsing_exception", $"line 1:1: mismatched input [{statement.Split(' ')[0]}] expecting {{SELECT, DESCRIBE, SHOW}}");
			}
			var rows = new List<object[]>();
			while (rows.Count < fetchSize && reader.Read())
			{
				var row = new object[reader.FieldCount];
				reader.GetValues(row);
				rows.Add(row);
			}
			var types = Enumerable.Range(0, reader.FieldCount).Select(i => fields.FirstOrDefault(d => string.Equals(d.Path, reader.GetName(i), StringComparison.OrdinalIgnoreCase)) is FieldDef def
				? (def.Type is "date" or "date_nanos" ? "datetime" : def.Type)
				: rows.Select(r => r[i]).FirstOrDefault(v => v is not DBNull) switch { long => "long", double => "double", string => "keyword", _ => "null" }).ToList();
			return new JsonObject
			{
				["columns"] = new JsonArray(types.Select((t, i) => (JsonNode)new JsonObject { ["name"] = reader.GetName(i), ["type"] = t }).ToArray()),
				["rows"] = new JsonArray(rows.Select(r => (JsonNode)new JsonArray(r.Select((v, i) => Value(v, types[i])).ToArray())).ToArray()),
			};
		}
		catch (SqliteException e)
		{
			throw new EsError(400, e.Message.Contains("syntax error") || e.Message.Contains("incomplete input") ? "parsing_exception" : "verification_exception", e.Message);
		}
	}

	/// <summary>The table: a column for each field (integer, real or text as its type stores it; SQLite's names ignore case, so of two fields differing in case only the first), a row for each document with the document's first value of each field.</summary>
	static void Load(SqliteConnection db, string table, List<FieldDef> fields, List<EsIndex> indices)
	{
		using var transaction = db.BeginTransaction();
		using var create = db.CreateCommand();
		create.Transaction = transaction;
		create.CommandText = $"CREATE TABLE {Quote(table)} ({string.Join(", ", fields.Select(d => Quote(d.Path) + (d.Type is "boolean" or "long" or "integer" or "short" or "byte" or "unsigned_long" ? " INTEGER" : d.IsNumeric ? " REAL" : " TEXT")))})";
		create.ExecuteNonQuery();
		using var insert = db.CreateCommand();
		insert.Transaction = transaction;
		insert.CommandText = $"INSERT INTO {Quote(table)} VALUES ({string.Join(", ", fields.Select((_, i) => "$p" + i))})";
		foreach (var ix in indices)
		{
			foreach (var doc in ix.Ordered)
			{
				insert.Parameters.Clear();
				for (var i = 0; i < fields.Count; i++)
				{
					insert.Parameters.AddWithValue("$p" + i, Cell(ix.Field(fields[i].Path) ?? fields[i], doc) ?? DBNull.Value);
				}
				insert.ExecuteNonQuery();
			}
		}
		transaction.Commit();
	}

	/// <summary>A document's first value of a field: a number (booleans 1 or 0), a date as ISO text, anything else as its text.</summary>
	static object Cell(FieldDef def, Doc doc)
	{
		var leaf = Json.Find(doc.Source, def.SourcePath).FirstOrDefault(x => x is JsonValue);
		if (leaf == null || !(def.IsNumeric || def.Type is "date" or "date_nanos" or "boolean"))
		{
			return Json.Text(leaf);
		}
		if (EsIndex.Parse(def, leaf, out var value) != true)
		{
			return null;
		}
		return def.Type is "date" or "date_nanos" ? Dates.Format((long)(double)value, null) : value;
	}

	static JsonNode Value(object v, string type) => v switch
	{
		DBNull => null,
		long l when type == "boolean" => JsonValue.Create(l != 0),
		long l => JsonValue.Create(l),
		double d => JsonValue.Create(d),
		_ => JsonValue.Create(v.ToString()),
	};
}
