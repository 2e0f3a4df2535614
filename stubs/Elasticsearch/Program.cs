// Stand-in for an Elasticsearch 7.17 server, for runs and tests: HTTP on 127.0.0.1 (port from the command line, 9200 by default), everything kept in memory; _reindex also from a remote server, _sql through SQLite (Sql.cs).
using System.Collections.Specialized;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ElasticsearchStub;

static class Server
{
	public const string Version = "7.17.5";
	public const string ClusterName = "elasticsearch";
	/// <summary>
	/// A new node id and cluster UUID are made at each start, while Elasticsearch keeps both across
	/// restarts in its data path.
	/// </summary>
	public static readonly string NodeId = Store.NewId(22);
	static readonly string s_nodeName = Environment.MachineName;
	static readonly string s_clusterUuid = Store.NewId(22);
	static readonly DateTime s_started = DateTime.UtcNow;
	static readonly JsonSerializerOptions s_output = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	static async Task Main(string[] args)
	{
		var port = args.Length > 0 ? int.Parse(args[0]) : 9200;
		var listener = new HttpListener();
		listener.Prefixes.Add($"http://127.0.0.1:{port}/");
		listener.Prefixes.Add($"http://localhost:{port}/");
		listener.Start();
		Console.WriteLine($"Elasticsearch stand-in {Version} listening on http://127.0.0.1:{port}/");
		while (true)
		{
			var context = await listener.GetContextAsync().ConfigureAwait(false);
			_ = Task.Run(() => Handle(context));
		}
	}

	sealed class Reply
	{
		public int Status = 200;
		public JsonNode Json;
		public string Text;
	}

	static void Handle(HttpListenerContext context)
	{
		var request = context.Request;
		Reply reply;
		try
		{
			string body;
			using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			var segments = request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
			var args = new NameValueCollection(request.QueryString);
			if (args["format"] == null && request.AcceptTypes?.Any(a => a.Contains("json")) == true)
			{
				// the _cat APIs answer in the format the Accept header asks for
				args["format"] = "json";
			}
			// All routing runs under the single Store.Lock, so requests are handled one at a time,
			// unlike Elasticsearch, which serves them concurrently.
			lock (Store.Lock)
			{
				reply = Route(request.HttpMethod, segments, args, body);
			}
		}
		catch (EsError e)
		{
			reply = new Reply { Status = e.Status, Json = ErrorJson(e) };
		}
		catch (JsonException e)
		{
			reply = new Reply { Status = 400, Json = ErrorJson(new EsError(400, "x_content_parse_exception", "Failed to parse request body: " + e.Message)) };
		}
		catch (Exception e)
		{
			Console.Error.WriteLine(e);
			reply = new Reply { Status = 500, Json = ErrorJson(new EsError(500, "exception", e.Message)) };
		}
		try
		{
			var response = context.Response;
			response.StatusCode = reply.Status;
			response.Headers["X-elastic-product"] = "Elasticsearch";
			var text = reply.Text ?? reply.Json?.ToJsonString(s_output) ?? "";
			response.ContentType = reply.Text != null ? "text/plain; charset=UTF-8" : "application/json; charset=UTF-8";
			var bytes = request.HttpMethod == "HEAD" ? Array.Empty<byte>() : Encoding.UTF8.GetBytes(text);
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}
		catch (Exception e) when (e is HttpListenerException or IOException or ObjectDisposedException)
		{
			// the client went away
		}
	}

	static JsonObject ErrorJson(EsError e)
	{
		var cause = new JsonObject { ["type"] = e.Type, ["reason"] = e.Message };
		if (e.Index != null)
		{
			cause["index_uuid"] = Store.Indices.TryGetValue(e.Index, out var ix) ? ix.Uuid : "_na_";
			cause["index"] = e.Index;
		}
		JsonObject error;
		if (e.ShardFault)
		{
			error = new JsonObject
			{
				["root_cause"] = new JsonArray(cause.DeepClone()),
				["type"] = "search_phase_execution_exception",
				["reason"] = "all shards failed",
				["phase"] = "query",
				["grouped"] = true,
				["failed_shards"] = new JsonArray(new JsonObject { ["shard"] = 0, ["index"] = e.Index, ["node"] = NodeId, ["reason"] = cause.DeepClone() }),
			};
			if (e.Type == "illegal_argument_exception")
			{
				error["caused_by"] = cause.DeepClone();
			}
		}
		else
		{
			error = new JsonObject { ["root_cause"] = new JsonArray(cause.DeepClone()) }.Merge(cause);
		}
		return new JsonObject { ["error"] = error, ["status"] = e.Status };
	}

	static JsonObject Merge(this JsonObject first, JsonObject rest)
	{
		foreach (var (k, v) in rest.ToList())
		{
			rest.Remove(k);
			first[k] = v;
		}
		return first;
	}

	static JsonObject Parse(string body) => string.IsNullOrWhiteSpace(body) ? null : JsonNode.Parse(body) as JsonObject ?? throw new EsError(400, "parse_exception", "request body must be a JSON object");

	static Reply Ok(JsonNode json, int status = 200) => new Reply { Status = status, Json = json };

	static Reply Acknowledged() => Ok(new JsonObject { ["acknowledged"] = true });

	static Reply NoHandler(string method, string[] segs) => new Reply { Status = 400, Json = new JsonObject { ["error"] = $"no handler found for uri [/{string.Join("/", segs)}] and method [{method}]", ["status"] = 400 } };

	static Reply Route(string method, string[] s, NameValueCollection args, string body)
	{
		if (s.Length == 0)
		{
			return Ok(RootInfo());
		}
		var head = s[0];
		// "_all" names every index where an index name goes
		if (head.StartsWith("_") && head != "_all")
		{
			switch (head)
			{
				case "_cluster" when s.Length >= 2 && s[1] == "health":
					return Health(s.Length > 2 ? s[2] : null, args["wait_for_status"]);
				case "_cat":
					return Cat(s, args);
				case "_nodes":
					return Ok(NodesStats());
				case "_stats":
					return Ok(Stats(null));
				case "_mapping":
					return Ok(GetMapping(null));
				case "_settings":
					return method == "PUT" ? PutSettings(null, Parse(body)) : Ok(GetSettings(null));
				case "_refresh":
				case "_flush":
				case "_forcemerge":
					return Ok(new JsonObject { ["_shards"] = ShardCount(Store.Resolve(null)) });
				case "_snapshot":
					return Snapshot(method, s, args, Parse(body));
				case "_bulk":
					return Ok(Bulk(null, body, args));
				case "_mget":
					return Ok(MultiGet(null, Parse(body), args));
				case "_search" when s.Length > 1 && s[1] == "scroll":
					return Ok(Search.Scroll(method, Parse(body), args));
				case "_search":
					return Ok(Search.Run(null, Parse(body), args));
				case "_count":
					return Ok(Search.Count(null, Parse(body), args));
				case "_reindex":
					return Ok(Reindex(Parse(body)));
				case "_sql" when s.Length == 1:
					return Ok(Sql.Query(Parse(body)));
			}
			return NoHandler(method, s);
		}

		// index-level APIs
		if (s.Length == 1)
		{
			switch (method)
			{
				case "PUT":
				{
					var ix = Store.Create(head, Parse(body));
					return Ok(new JsonObject { ["acknowledged"] = true, ["shards_acknowledged"] = true, ["index"] = ix.Name });
				}
				case "DELETE":
				{
					var list = Store.Resolve(head, args["ignore_unavailable"] == "true");
					foreach (var ix in list)
					{
						Store.Indices.Remove(ix.Name);
					}
					return Acknowledged();
				}
				case "HEAD":
					return Store.Resolve(head, true).Count > 0 && (head.Contains('*') || head.Split(',').All(n => Store.Indices.ContainsKey(n) || Store.Indices.Values.Any(i => i.Aliases.ContainsKey(n)))) ? Ok(null) : Ok(null, 404);
				case "GET":
				{
					var result = new JsonObject();
					foreach (var ix in Store.Resolve(head))
					{
						result[ix.Name] = new JsonObject
						{
							["aliases"] = new JsonObject(ix.Aliases.Select(a => new KeyValuePair<string, JsonNode>(a.Key, a.Value.DeepClone()))),
							["mappings"] = MappingOf(ix),
							["settings"] = SettingsOf(ix),
						};
					}
					return Ok(result);
				}
			}
			return NoHandler(method, s);
		}

		var api = s[1];
		var id = s.Length > 2 ? s[2] : null;
		switch (api)
		{
			case "_doc" when method is "PUT" or "POST":
			case "_create" when method is "PUT" or "POST":
				return IndexDoc(head, id, Parse(body) ?? throw new EsError(400, "action_request_validation_exception", "Validation Failed: 1: source is missing;"), api == "_create" || args["op_type"] == "create", args);
			case "_doc" when id != null && method is "GET" or "HEAD":
				return GetDoc(head, id, args);
			case "_doc" when id != null && method == "DELETE":
				return DeleteDoc(head, id, args);
			case "_update" when id != null:
				return UpdateDoc(head, id, Parse(body), args);
			case "_bulk":
				return Ok(Bulk(head, body, args));
			case "_mget":
				return Ok(MultiGet(head, Parse(body), args));
			case "_search":
				return Ok(Search.Run(head, Parse(body), args));
			case "_count":
				return Ok(Search.Count(head, Parse(body), args));
			case "_delete_by_query":
				return Ok(DeleteByQuery(head, Parse(body), args));
			case "_refresh":
			case "_flush":
			case "_forcemerge":
				return Ok(new JsonObject { ["_shards"] = ShardCount(Store.Resolve(head, args["ignore_unavailable"] == "true")) });
			case "_open":
			case "_close":
			{
				var list = Store.Resolve(head, args["ignore_unavailable"] == "true");
				var closed = new JsonObject();
				foreach (var ix in list)
				{
					ix.Closed = api == "_close";
					closed[ix.Name] = new JsonObject { ["closed"] = true };
				}
				var r = new JsonObject { ["acknowledged"] = true, ["shards_acknowledged"] = true };
				if (api == "_close")
				{
					r["indices"] = closed;
				}
				return Ok(r);
			}
			case "_mapping":
				if (method is "PUT" or "POST")
				{
					foreach (var ix in Store.Resolve(head))
					{
						Store.PutMapping(ix, Parse(body) ?? new JsonObject());
					}
					return Acknowledged();
				}
				return Ok(GetMapping(head));
			case "_settings":
				return method == "PUT" ? PutSettings(head, Parse(body)) : Ok(GetSettings(head));
			case "_stats":
				return Ok(Stats(head));
		}
		return NoHandler(method, s);
	}

	static JsonObject RootInfo() => new JsonObject
	{
		["name"] = s_nodeName,
		["cluster_name"] = ClusterName,
		["cluster_uuid"] = s_clusterUuid,
		["version"] = new JsonObject
		{
			["number"] = Version,
			["build_flavor"] = "default",
			["build_type"] = "tar",
			["build_hash"] = "stand-in",
			["build_date"] = "2022-06-23T22:48:22.213520Z",
			["build_snapshot"] = false,
			["lucene_version"] = "8.11.1",
			["minimum_wire_compatibility_version"] = "6.8.0",
			["minimum_index_compatibility_version"] = "6.0.0-beta1",
		},
		["tagline"] = "You Know, for Search",
	};

	static JsonObject ShardCount(List<EsIndex> list)
	{
		var total = list.Sum(i => i.Shards * (1 + i.Replicas));
		var ok = list.Sum(i => i.Shards);
		return new JsonObject { ["total"] = total, ["successful"] = ok, ["failed"] = 0 };
	}

	static JsonObject WriteShards(EsIndex ix) => new JsonObject { ["total"] = 1 + ix.Replicas, ["successful"] = 1, ["failed"] = 0 };

	static readonly string[] s_statusRank = { "green", "yellow", "red" };

	/// <summary>Cluster health; a wait for a status the node cannot reach (green with replicas on one node) times out at once with 408.</summary>
	static Reply Health(string target, string waitFor = null)
	{
		List<EsIndex> list;
		try
		{
			list = Store.Resolve(target);
		}
		catch (EsError)
		{
			list = null;
		}
		var open = (list ?? new List<EsIndex>()).Where(i => !i.Closed).ToList();
		var primaries = open.Sum(i => i.Shards);
		var unassigned = open.Sum(i => i.Shards * i.Replicas);
		var status = list == null ? "red" : unassigned > 0 ? "yellow" : "green";
		var total = primaries + unassigned;
		var timedOut = list == null || (waitFor != null && Array.IndexOf(s_statusRank, status) > Array.IndexOf(s_statusRank, waitFor.ToLowerInvariant()));
		return Ok(new JsonObject
		{
			["cluster_name"] = ClusterName,
			["status"] = status,
			["timed_out"] = timedOut,
			["number_of_nodes"] = 1,
			["number_of_data_nodes"] = 1,
			["active_primary_shards"] = primaries,
			["active_shards"] = primaries,
			["relocating_shards"] = 0,
			["initializing_shards"] = 0,
			["unassigned_shards"] = unassigned,
			["delayed_unassigned_shards"] = 0,
			["number_of_pending_tasks"] = 0,
			["number_of_in_flight_fetch"] = 0,
			["task_max_waiting_in_queue_millis"] = 0,
			["active_shards_percent_as_number"] = total == 0 ? 100.0 : 100.0 * primaries / total,
		}, timedOut ? 408 : 200);
	}

	static string Bytes(long n, string unit)
	{
		if (unit == "b")
		{
			return n.ToString();
		}
		string[] units = { "b", "kb", "mb", "gb", "tb" };
		double v = n;
		var u = 0;
		while (v >= 1024 && u < units.Length - 1)
		{
			v /= 1024;
			u++;
		}
		return u == 0 ? $"{n}b" : v.ToString(v >= 100 ? "0" : "0.#", System.Globalization.CultureInfo.InvariantCulture) + units[u];
	}

	static Reply Cat(string[] s, NameValueCollection args)
	{
		var what = s.Length > 1 ? s[1] : "";
		var rows = new List<JsonObject>();
		switch (what)
		{
			case "indices":
				foreach (var ix in Store.Resolve(s.Length > 2 ? s[2] : null))
				{
					var open = !ix.Closed;
					rows.Add(new JsonObject
					{
						["health"] = ix.Replicas > 0 ? "yellow" : "green",
						["status"] = open ? "open" : "close",
						["index"] = ix.Name,
						["uuid"] = ix.Uuid,
						["pri"] = ix.Shards.ToString(),
						["rep"] = ix.Replicas.ToString(),
						["docs.count"] = open ? ix.Docs.Count.ToString() : null,
						["docs.deleted"] = open ? ix.DeletedDocs.ToString() : null,
						["creation.date"] = ix.CreationDate.ToString(),
						["creation.date.string"] = DateTimeOffset.FromUnixTimeMilliseconds(ix.CreationDate).UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'"),
						["store.size"] = open ? Bytes(ix.SizeInBytes, args["bytes"]) : null,
						["pri.store.size"] = open ? Bytes(ix.SizeInBytes, args["bytes"]) : null,
					});
				}
				break;
			// Of the _cat APIs only indices is served; any other, such as _cat/health or
			// _cat/nodes, answers "no handler" with 400, whereas Elasticsearch serves them.
			default:
				return NoHandler("GET", s);
		}
		var columns = args["h"]?.Split(',') ?? new[] { "health", "status", "index", "uuid", "pri", "rep", "docs.count", "docs.deleted", "store.size", "pri.store.size" };
		if (args["s"] is string sortBy)
		{
			var key = sortBy.Split(':')[0];
			var desc = sortBy.EndsWith(":desc");
			// Rows sort by the column's text, so numeric columns such as docs.count order as
			// strings ("10" before "9"), whereas Elasticsearch sorts them by value.
			rows = (desc ? rows.OrderByDescending(r => (string)r[key]) : rows.OrderBy(r => (string)r[key])).ToList();
		}
		var picked = rows.Select(r => new JsonObject(columns.Select(c => new KeyValuePair<string, JsonNode>(c, r[c]?.DeepClone())))).ToList();
		if (args["format"] == "json")
		{
			return Ok(new JsonArray(picked.Select(p => (JsonNode)p).ToArray()));
		}
		var table = new List<string[]>();
		if (args["v"] == "true" || args.GetValues(null)?.Contains("v") == true)
		{
			table.Add(columns);
		}
		table.AddRange(picked.Select(p => columns.Select(c => (string)p[c] ?? "").ToArray()));
		var widths = columns.Select((c, i) => table.Count == 0 ? 0 : table.Max(r => r[i].Length)).ToArray();
		var sb = new StringBuilder();
		foreach (var r in table)
		{
			sb.AppendLine(string.Join(" ", r.Select((v, i) => v.PadRight(widths[i]))).TrimEnd());
		}
		return new Reply { Text = sb.ToString() };
	}

	static JsonObject DocStats(IEnumerable<EsIndex> list) => new JsonObject
	{
		["docs"] = new JsonObject { ["count"] = list.Sum(i => i.Docs.Count), ["deleted"] = list.Sum(i => i.DeletedDocs) },
		["store"] = new JsonObject { ["size_in_bytes"] = list.Sum(i => i.SizeInBytes), ["reserved_in_bytes"] = 0 },
		["indexing"] = new JsonObject { ["index_total"] = list.Sum(i => i.SeqNo + 1), ["index_time_in_millis"] = 0, ["index_current"] = 0, ["delete_total"] = list.Sum(i => i.DeletedDocs) },
	};

	static JsonObject Stats(string target)
	{
		var list = Store.Resolve(target).Where(i => !i.Closed).ToList();
		var indices = new JsonObject();
		foreach (var ix in list)
		{
			indices[ix.Name] = new JsonObject
			{
				["uuid"] = ix.Uuid,
				["health"] = ix.Replicas > 0 ? "yellow" : "green",
				["status"] = "open",
				["primaries"] = DocStats(new[] { ix }),
				["total"] = DocStats(new[] { ix }),
			};
		}
		return new JsonObject
		{
			["_shards"] = ShardCount(list),
			["_all"] = new JsonObject { ["primaries"] = DocStats(list), ["total"] = DocStats(list) },
			["indices"] = indices,
		};
	}

	static TimeSpan s_cpuBefore;
	static DateTime s_cpuSince = Process.GetCurrentProcess().StartTime.ToUniversalTime();

	/// <summary>The process's use of all processors in percent since the previous node stats request (since its start the first time).</summary>
	static int CpuPercent(Process process)
	{
		var (cpu, now) = (process.TotalProcessorTime, DateTime.UtcNow);
		var wall = (now - s_cpuSince).TotalMilliseconds * Environment.ProcessorCount;
		var percent = wall <= 0 ? 0 : (int)Math.Round(100 * (cpu - s_cpuBefore).TotalMilliseconds / wall);
		(s_cpuBefore, s_cpuSince) = (cpu, now);
		return Math.Min(percent, 100);
	}

	static JsonObject NodesStats()
	{
		var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		var gc = GC.GetGCMemoryInfo();
		var heapUsed = GC.GetTotalMemory(false);
		var heapMax = gc.TotalAvailableMemoryBytes;
		var process = Process.GetCurrentProcess();
		long fsTotal = 0, fsFree = 0, fsAvailable = 0;
		try
		{
			var drive = new DriveInfo(AppContext.BaseDirectory);
			fsTotal = drive.TotalSize;
			fsFree = drive.TotalFreeSpace;
			fsAvailable = drive.AvailableFreeSpace;
		}
		catch (Exception e) when (e is IOException or UnauthorizedAccessException or ArgumentException)
		{
		}
		var all = Store.Indices.Values.Where(i => !i.Closed).ToList();
		var memTotal = gc.TotalAvailableMemoryBytes;
		var memUsed = gc.MemoryLoadBytes;
		return new JsonObject
		{
			["_nodes"] = new JsonObject { ["total"] = 1, ["successful"] = 1, ["failed"] = 0 },
			["cluster_name"] = ClusterName,
			["nodes"] = new JsonObject
			{
				[NodeId] = new JsonObject
				{
					["timestamp"] = now,
					["name"] = s_nodeName,
					["transport_address"] = "127.0.0.1:9300",
					["host"] = "127.0.0.1",
					["ip"] = "127.0.0.1:9300",
					["roles"] = new JsonArray("data", "ingest", "master"),
					["indices"] = DocStats(all),
					["os"] = new JsonObject
					{
						["timestamp"] = now,
						["mem"] = new JsonObject
						{
							["total_in_bytes"] = memTotal,
							["free_in_bytes"] = memTotal - memUsed,
							["used_in_bytes"] = memUsed,
							["free_percent"] = memTotal == 0 ? 0 : (int)(100 * (memTotal - memUsed) / memTotal),
							["used_percent"] = memTotal == 0 ? 0 : (int)(100 * memUsed / memTotal),
						},
					},
					["process"] = new JsonObject
					{
						["timestamp"] = now,
						["cpu"] = new JsonObject { ["percent"] = CpuPercent(process), ["total_in_millis"] = (long)process.TotalProcessorTime.TotalMilliseconds },
						["mem"] = new JsonObject { ["total_virtual_in_bytes"] = process.VirtualMemorySize64 },
					},
					["jvm"] = new JsonObject
					{
						["timestamp"] = now,
						["uptime_in_millis"] = (long)(DateTime.UtcNow - s_started).TotalMilliseconds,
						["mem"] = new JsonObject
						{
							["heap_used_in_bytes"] = heapUsed,
							["heap_used_percent"] = heapMax == 0 ? 0 : (int)(100 * heapUsed / heapMax),
							["heap_committed_in_bytes"] = gc.HeapSizeBytes,
							["heap_max_in_bytes"] = heapMax,
							["non_heap_used_in_bytes"] = 0,
							["non_heap_committed_in_bytes"] = 0,
						},
					},
					["fs"] = new JsonObject
					{
						["timestamp"] = now,
						["total"] = new JsonObject { ["total_in_bytes"] = fsTotal, ["free_in_bytes"] = fsFree, ["available_in_bytes"] = fsAvailable },
					},
				},
			},
		};
	}

	static JsonNode MappingOf(EsIndex ix) => ix.Mappings["properties"] is JsonObject p && p.Count == 0 && ix.Mappings.Count == 1 ? new JsonObject() : ix.Mappings.DeepClone();

	static JsonObject SettingsOf(EsIndex ix)
	{
		var flat = ix.Settings.ToDictionary(k => k.Key, k => k.Value);
		flat["index.creation_date"] = ix.CreationDate.ToString();
		flat["index.uuid"] = ix.Uuid;
		flat["index.version.created"] = "7170599";
		flat["index.provided_name"] = ix.Name;
		if (ix.Closed)
		{
			flat["index.verified_before_close"] = "true";
		}
		return Json.Nest(flat);
	}

	static JsonObject GetMapping(string target)
	{
		var result = new JsonObject();
		foreach (var ix in Store.Resolve(target))
		{
			result[ix.Name] = new JsonObject { ["mappings"] = MappingOf(ix) };
		}
		return result;
	}

	static JsonObject GetSettings(string target)
	{
		var result = new JsonObject();
		foreach (var ix in Store.Resolve(target))
		{
			result[ix.Name] = new JsonObject { ["settings"] = SettingsOf(ix) };
		}
		return result;
	}

	static Reply PutSettings(string target, JsonObject body)
	{
		foreach (var ix in Store.Resolve(target))
		{
			Store.PutSettings(ix, body ?? new JsonObject());
		}
		return Acknowledged();
	}

	static JsonObject SnapshotInfo(Store.Snapshot snap) => new JsonObject
	{
		["snapshot"] = snap.Name,
		["uuid"] = snap.Uuid,
		["version_id"] = 7170599,
		["version"] = Version,
		["indices"] = new JsonArray(snap.Indices.Select(i => (JsonNode)i).ToArray()),
		["data_streams"] = new JsonArray(),
		["include_global_state"] = true,
		["state"] = "SUCCESS",
		["start_time"] = DateTimeOffset.FromUnixTimeMilliseconds(snap.Start).UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'"),
		["start_time_in_millis"] = snap.Start,
		["end_time"] = DateTimeOffset.FromUnixTimeMilliseconds(snap.End).UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'"),
		["end_time_in_millis"] = snap.End,
		["duration_in_millis"] = snap.End - snap.Start,
		["failures"] = new JsonArray(),
		["shards"] = new JsonObject { ["total"] = snap.Indices.Count, ["failed"] = 0, ["successful"] = snap.Indices.Count },
	};

	/// <summary>Snapshot repositories and snapshots, recorded in memory (name, indices, times) so that callers get Elasticsearch's replies; no data is written.</summary>
	static Reply Snapshot(string method, string[] s, NameValueCollection args, JsonObject body)
	{
		var repo = s.Length > 1 ? s[1] : null;
		if (s.Length <= 2)
		{
			if (method is "PUT" or "POST" && repo != null)
			{
				// A repository is recorded without any check of its type or settings;
				// Elasticsearch verifies an fs repository's location against path.repo and refuses
				// one outside it.
				Store.Repositories[repo] = new JsonObject { ["type"] = body?["type"]?.DeepClone() ?? "fs", ["settings"] = body?["settings"]?.DeepClone() ?? new JsonObject() };
				Store.Snapshots.TryAdd(repo, new Dictionary<string, Store.Snapshot>());
				return Acknowledged();
			}
			if (method == "DELETE" && repo != null)
			{
				return Store.Repositories.Remove(repo) ? Acknowledged() : throw new EsError(404, "repository_missing_exception", $"[{repo}] missing");
			}
			var repos = Store.Repositories.Where(r => repo == null || repo == "_all" || Wildcard.Match(repo, r.Key)).ToList();
			if (repo != null && repo != "_all" && repos.Count == 0)
			{
				throw new EsError(404, "repository_missing_exception", $"[{repo}] missing");
			}
			return Ok(new JsonObject(repos.Select(r => new KeyValuePair<string, JsonNode>(r.Key, r.Value.DeepClone()))));
		}
		if (!Store.Repositories.ContainsKey(repo))
		{
			throw new EsError(404, "repository_missing_exception", $"[{repo}] missing");
		}
		var snaps = Store.Snapshots[repo];
		var name = s[2];
		switch (method)
		{
			case "PUT":
			case "POST":
			{
				if (snaps.ContainsKey(name))
				{
					throw new EsError(400, "invalid_snapshot_name_exception", $"[{repo}:{name}] Invalid snapshot name [{name}], snapshot with the same name already exists");
				}
				var expr = body?["indices"] is JsonNode n ? string.Join(",", Json.Flatten(n).Select(Json.Text)) : null;
				var snap = new Store.Snapshot { Name = name, Uuid = Store.NewId(22), Start = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
				snap.Indices.AddRange(Store.Resolve(expr, Json.Bool(body?["ignore_unavailable"]) == true).Select(ix => ix.Name));
				snap.End = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
				snaps[name] = snap;
				if (args["wait_for_completion"] == "true")
				{
					return Ok(new JsonObject { ["snapshot"] = SnapshotInfo(snap) });
				}
				return Ok(new JsonObject { ["accepted"] = true });
			}
			case "DELETE":
				return snaps.Remove(name) ? Acknowledged() : throw new EsError(404, "snapshot_missing_exception", $"[{repo}:{name}] is missing");
			default:
			{
				var found = snaps.Values.Where(x => name == "_all" || name.Split(',').Any(n => Wildcard.Match(n, x.Name))).OrderBy(x => x.Start).ToList();
				if (found.Count == 0 && name != "_all" && !name.Contains('*'))
				{
					throw new EsError(404, "snapshot_missing_exception", $"[{repo}:{name}] is missing");
				}
				return Ok(new JsonObject { ["snapshots"] = new JsonArray(found.Select(x => (JsonNode)SnapshotInfo(x)).ToArray()), ["total"] = found.Count, ["remaining"] = 0 });
			}
		}
	}

	static long? LongArg(NameValueCollection args, string name) => args[name] is string v ? long.Parse(v) : null;

	static JsonObject WriteResult(EsIndex ix, Doc doc, string result, NameValueCollection args)
	{
		var o = new JsonObject
		{
			["_index"] = ix.Name,
			["_type"] = "_doc",
			["_id"] = doc.Id,
			["_version"] = doc.Version,
			["result"] = result,
		};
		if (args["refresh"] is "true" or "")
		{
			o["forced_refresh"] = true;
		}
		o["_shards"] = result == "noop" ? new JsonObject { ["total"] = 0, ["successful"] = 0, ["failed"] = 0 } : WriteShards(ix);
		o["_seq_no"] = doc.SeqNo;
		o["_primary_term"] = 1;
		return o;
	}

	static Reply IndexDoc(string target, string id, JsonObject source, bool createOnly, NameValueCollection args)
	{
		var ix = Store.ForWrite(target);
		var (doc, created) = Store.Put(ix, id, source, createOnly, LongArg(args, "if_seq_no"), LongArg(args, "if_primary_term"));
		return Ok(WriteResult(ix, doc, created ? "created" : "updated", args), created ? 201 : 200);
	}

	static EsIndex ForRead(string target)
	{
		var list = Store.Resolve(target);
		if (list.Count != 1)
		{
			throw new EsError(400, "illegal_argument_exception", $"alias [{target}] has more than one index associated with it, can't execute a single index op");
		}
		if (list[0].Closed)
		{
			throw new EsError(400, "index_closed_exception", "closed", list[0].Name);
		}
		return list[0];
	}

	static JsonObject DocJson(EsIndex ix, Doc doc, (bool on, List<string> inc, List<string> exc) source)
	{
		var o = new JsonObject { ["_index"] = ix.Name, ["_type"] = "_doc", ["_id"] = doc.Id, ["_version"] = doc.Version, ["_seq_no"] = doc.SeqNo, ["_primary_term"] = 1, ["found"] = true };
		if (source.on)
		{
			o["_source"] = Search.Filter(doc.Source, "", source.inc, source.exc);
		}
		return o;
	}

	static Reply GetDoc(string target, string id, NameValueCollection args)
	{
		var ix = ForRead(target);
		if (!ix.Docs.TryGetValue(id, out var doc))
		{
			return Ok(new JsonObject { ["_index"] = ix.Name, ["_type"] = "_doc", ["_id"] = id, ["found"] = false }, 404);
		}
		return Ok(DocJson(ix, doc, Search.SourceSpec(null, args)));
	}

	static Reply DeleteDoc(string target, string id, NameValueCollection args)
	{
		var ix = ForRead(target);
		ix.Docs.TryGetValue(id, out var current);
		Store.CheckSeqNo(ix, id, current, LongArg(args, "if_seq_no"), LongArg(args, "if_primary_term"));
		var old = Store.Remove(ix, id);
		if (old == null)
		{
			return Ok(WriteResult(ix, new Doc { Id = id, Version = 1, SeqNo = ix.SeqNo }, "not_found", args), 404);
		}
		return Ok(WriteResult(ix, old, "deleted", args));
	}

	/// <summary>Applies an update body (doc, doc_as_upsert, upsert) to a document; no scripts are run.</summary>
	static (Doc doc, string result, int status) Update(string target, string id, JsonObject body, NameValueCollection args)
	{
		if (body == null)
		{
			throw new EsError(400, "action_request_validation_exception", "Validation Failed: 1: script or doc is missing;");
		}
		if (body["script"] != null)
		{
			throw new EsError(400, "illegal_argument_exception", "scripts are not run by this Elasticsearch stand-in");
		}
		var partial = body["doc"] as JsonObject;
		if (partial == null)
		{
			throw new EsError(400, "action_request_validation_exception", "Validation Failed: 1: script or doc is missing;");
		}
		var ix = Store.ForWrite(target);
		if (!ix.Docs.TryGetValue(id, out var old))
		{
			JsonObject insert = Json.Bool(body["doc_as_upsert"]) == true ? (JsonObject)partial.DeepClone() : body["upsert"] is JsonObject up ? (JsonObject)up.DeepClone() : null;
			if (insert == null)
			{
				throw new EsError(404, "document_missing_exception", $"[_doc][{id}]: document missing", ix.Name);
			}
			var (created, _) = Store.Put(ix, id, insert, true);
			return (created, "created", 201);
		}
		Store.CheckSeqNo(ix, id, old, LongArg(args, "if_seq_no"), LongArg(args, "if_primary_term"));
		var merged = (JsonObject)old.Source.DeepClone();
		Json.MergeDoc(merged, partial);
		if (Json.Bool(body["detect_noop"]) != false && Json.Same(merged, old.Source))
		{
			return (old, "noop", 200);
		}
		var (doc, _) = Store.Put(ix, id, merged, false);
		return (doc, "updated", 200);
	}

	static Reply UpdateDoc(string target, string id, JsonObject body, NameValueCollection args)
	{
		var (doc, result, status) = Update(target, id, body, args);
		var ix = Store.ForWrite(target);
		return Ok(WriteResult(ix, doc, result, args), status);
	}

	static JsonObject MultiGet(string target, JsonObject body, NameValueCollection args)
	{
		var docs = new JsonArray();
		var requests = new List<(string index, string id, JsonNode source)>();
		if (body?["docs"] is JsonArray list)
		{
			requests.AddRange(list.OfType<JsonObject>().Select(d => (Json.Text(d["_index"]) ?? target, Json.Text(d["_id"]), d["_source"])));
		}
		if (body?["ids"] is JsonArray ids)
		{
			requests.AddRange(ids.Select(i => (target, Json.Text(i), (JsonNode)null)));
		}
		if (requests.Count == 0)
		{
			throw new EsError(400, "action_request_validation_exception", "Validation Failed: 1: no documents to get;");
		}
		foreach (var (index, id, source) in requests)
		{
			if (index == null)
			{
				throw new EsError(400, "action_request_validation_exception", "Validation Failed: 1: index is missing for doc 0;");
			}
			try
			{
				var ix = ForRead(index);
				docs.Add(ix.Docs.TryGetValue(id, out var doc)
					? DocJson(ix, doc, Search.SourceSpec(source, args))
					: new JsonObject { ["_index"] = ix.Name, ["_type"] = "_doc", ["_id"] = id, ["found"] = false });
			}
			catch (EsError e)
			{
				docs.Add(new JsonObject { ["_index"] = index, ["_type"] = "_doc", ["_id"] = id, ["error"] = ErrorJson(e)["error"].DeepClone() });
			}
		}
		return new JsonObject { ["docs"] = docs };
	}

	static JsonObject Bulk(string target, string body, NameValueCollection args)
	{
		// The body is split into lines without requiring the final newline that Elasticsearch
		// demands at the end of a bulk body.
		var lines = body.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
		var items = new JsonArray();
		var errors = false;
		for (var i = 0; i < lines.Count; i++)
		{
			var action = JsonNode.Parse(lines[i]) as JsonObject;
			if (action == null || action.Count != 1)
			{
				throw new EsError(400, "illegal_argument_exception", $"Malformed action/metadata line [{i + 1}], expected START_OBJECT or END_OBJECT but found [{lines[i]}]");
			}
			var (op, metaNode) = action.First();
			var meta = metaNode as JsonObject ?? new JsonObject();
			var index = Json.Text(meta["_index"]) ?? target;
			var id = Json.Text(meta["_id"]);
			JsonObject source = null;
			if (op != "delete")
			{
				if (++i >= lines.Count)
				{
					throw new EsError(400, "action_request_validation_exception", "Validation Failed: 1: source is missing;");
				}
				source = JsonNode.Parse(lines[i]) as JsonObject;
			}
			JsonObject item;
			try
			{
				if (index == null)
				{
					throw new EsError(400, "action_request_validation_exception", "Validation Failed: 1: index is missing;");
				}
				switch (op)
				{
					case "index":
					case "create":
					{
						var ix = Store.ForWrite(index);
						// if_primary_term from the action metadata is not read here and null is
						// passed instead, while Elasticsearch applies it to the write.
						var (doc, created) = Store.Put(ix, id, source, op == "create" || Json.Text(meta["op_type"]) == "create", meta["if_seq_no"] is JsonNode sqn ? (long)Json.Num(sqn) : null, null);
						item = WriteResult(ix, doc, created ? "created" : "updated", args);
						item["status"] = created ? 201 : 200;
						break;
					}
					case "update":
					{
						var (doc, result, status) = Update(index, id, source, args);
						item = WriteResult(Store.ForWrite(index), doc, result, args);
						item["status"] = status;
						break;
					}
					case "delete":
					{
						var ix = Store.Resolve(index).Single();
						var old = Store.Remove(ix, id);
						item = WriteResult(ix, old ?? new Doc { Id = id, Version = 1, SeqNo = ix.SeqNo }, old == null ? "not_found" : "deleted", args);
						item["status"] = old == null ? 404 : 200;
						break;
					}
					default:
						throw new EsError(400, "illegal_argument_exception", $"Malformed action/metadata line [{i + 1}], expected one of [create, delete, index, update] but found [{op}]");
				}
			}
			catch (EsError e)
			{
				errors = true;
				var err = (JsonObject)ErrorJson(e)["error"].DeepClone();
				err.Remove("root_cause");
				item = new JsonObject { ["_index"] = index, ["_type"] = "_doc", ["_id"] = id, ["status"] = e.Status, ["error"] = err };
			}
			items.Add(new JsonObject { [op] = item });
		}
		// took is fixed at 1 millisecond here and in ByQueryAnswer, rather than the measured time
		// Elasticsearch reports.
		return new JsonObject { ["took"] = 1, ["errors"] = errors, ["items"] = items };
	}

	static JsonObject DeleteByQuery(string target, JsonObject body, NameValueCollection args)
	{
		if (body?["query"] == null)
		{
			throw new EsError(400, "action_request_validation_exception", "Validation Failed: 1: query is missing;");
		}
		var indices = Store.Resolve(target, args["ignore_unavailable"] == "true", includeClosed: false);
		var failures = new List<JsonObject>();
		var hits = Search.Match(indices, body?["query"], failures);
		var maxDocs = args["max_docs"] is string md ? long.Parse(md) : body?["max_docs"] is JsonNode mn ? (long)Json.Num(mn) : long.MaxValue;
		var done = 0L;
		foreach (var h in hits.Take((int)Math.Min(maxDocs, int.MaxValue)))
		{
			Store.Remove(h.Index, h.Doc.Id);
			done++;
		}
		var scrollSize = args["scroll_size"] is string ss ? int.Parse(ss) : 1000;
		return ByQueryAnswer(done, new JsonObject { ["deleted"] = done }, (done + scrollSize - 1) / scrollSize, failures);
	}

	/// <summary>The answer of _delete_by_query and _reindex: how many documents, what was done to them, in how many batches, the failures.</summary>
	static JsonObject ByQueryAnswer(long total, JsonObject counts, long batches, List<JsonObject> failures)
	{
		return new JsonObject { ["took"] = 1, ["timed_out"] = false, ["total"] = total }.Merge(counts).Merge(new JsonObject
		{
			["batches"] = batches,
			["version_conflicts"] = 0,
			["noops"] = 0,
			["retries"] = new JsonObject { ["bulk"] = 0, ["search"] = 0 },
			["throttled_millis"] = 0,
			["requests_per_second"] = -1.0,
			["throttled_until_millis"] = 0,
			["failures"] = new JsonArray(failures.Select(f => (JsonNode)f).ToArray()),
		});
	}

	static readonly HttpClient s_http = new HttpClient();

	/// <summary>A request to another server; an error it answers is thrown as it gave it.</summary>
	static JsonObject Remote(HttpMethod method, string url, JsonObject body)
	{
		using var response = s_http.Send(new HttpRequestMessage(method, url) { Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json") });
		var json = JsonNode.Parse(response.Content.ReadAsStream()) as JsonObject;
		if (!response.IsSuccessStatusCode)
		{
			throw new EsError((int)response.StatusCode, Json.Text(json?["error"]?["type"]) ?? "status_exception", Json.Text(json?["error"]?["reason"] ?? json?["error"]), Json.Text(json?["error"]?["index"]));
		}
		return json;
	}

	/// <summary>The documents of an index of a remote server, read through its _search and scrolls, a page of size at a time.</summary>
	static List<(string id, JsonObject source)> RemoteDocs(string host, string index, int size, JsonNode query)
	{
		var docs = new List<(string, JsonObject)>();
		var page = Remote(HttpMethod.Post, $"{host}/{Uri.EscapeDataString(index)}/_search?scroll=5m", new JsonObject { ["size"] = size, ["query"] = query ?? new JsonObject { ["match_all"] = new JsonObject() } });
		var scroll = new JsonObject { ["scroll"] = "5m", ["scroll_id"] = page["_scroll_id"]?.DeepClone() };
		while (page["hits"]?["hits"] is JsonArray hits && hits.Count > 0)
		{
			docs.AddRange(hits.Select(h => (Json.Text(h["_id"]), (JsonObject)h["_source"].DeepClone())));
			page = Remote(HttpMethod.Post, $"{host}/_search/scroll", scroll);
		}
		Remote(HttpMethod.Delete, $"{host}/_search/scroll", scroll);
		return docs;
	}

	/// <summary>_reindex: the source index's documents, from source.remote.host (the lock let go while it answers) or else from this node, written under their ids into dest.index.</summary>
	static JsonObject Reindex(JsonObject body)
	{
		var source = body?["source"];
		var index = string.Join(",", Json.Flatten(source?["index"]).Where(x => x != null).Select(Json.Text));
		var dest = Json.Text(body?["dest"]?["index"]);
		if (index == "" || dest == null)
		{
			throw new EsError(400, "action_request_validation_exception", "Validation Failed: 1: index must be specified;");
		}
		var size = source["size"] is JsonNode sn ? (int)Json.Num(sn) : 1000;
		List<(string id, JsonObject source)> docs;
		// Only source.remote.host is read: the remote username, password, headers and timeouts are
		// ignored. No reindex.remote.whitelist check is made, whereas Elasticsearch refuses a host
		// that is not on that list.
		if (Json.Text(source["remote"]?["host"]) is string host)
		{
			Monitor.Exit(Store.Lock);
			try
			{
				docs = RemoteDocs(host.TrimEnd('/'), index, size, source["query"]?.DeepClone());
			}
			finally
			{
				Monitor.Enter(Store.Lock);
			}
		}
		else
		{
			// Documents are copied under their ids only; max_docs, conflicts, dest.op_type and a
			// script in the body are not read, though Elasticsearch applies them.
			docs = Search.Match(Store.Resolve(index, includeClosed: false), source["query"], null).Select(h => (h.Doc.Id, (JsonObject)h.Doc.Source.DeepClone())).ToList();
		}
		long created = 0, updated = 0;
		var failures = new List<JsonObject>();
		foreach (var (id, doc) in docs)
		{
			try
			{
				if (Store.Put(Store.ForWrite(dest), id, doc, false).created)
				{
					created++;
				}
				else
				{
					updated++;
				}
			}
			catch (EsError e)
			{
				failures.Add(new JsonObject { ["index"] = dest, ["type"] = "_doc", ["id"] = id, ["cause"] = new JsonObject { ["type"] = e.Type, ["reason"] = e.Message }, ["status"] = e.Status });
			}
		}
		return ByQueryAnswer(docs.Count, new JsonObject { ["updated"] = updated, ["created"] = created, ["deleted"] = 0 }, (docs.Count + size - 1) / size, failures);
	}
}
