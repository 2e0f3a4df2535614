/*
 * Wraps Nest's IElasticClient with search helpers that scope every query to one index and to the
 * document type of T, by AND-ing a term on DocType with the caller's query. Write helpers refresh
 * the index, so changes are searchable when they return. A second group talks to the cluster over
 * a plain HttpClient, using the first node's URI and the client's basic credentials, and
 * SearchAllDocuments uses the PUT helper to widen the result window. The rest are small utilities:
 * invariant-culture formatting, SHA-256 hashing, Base64-wrapped JSON with one serializer setup,
 * and numeric type checks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using AspNetCore.Identity.ElasticSearch;
using Elasticsearch.Net;
using Evritor.Reviewer.Common.EsMigration;
using Nest;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Evritor.Reviewer.Data.ElasticSearch
{
    public static class ElasticSearchExtentions
    {
        public static async Task<IReadOnlyCollection<T>> SearchDocument<T>(this IElasticClient elastic, string index) where T : class, IBaseRecord
        {
            if (elastic == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // Returns at most one document of its type (Take(1)). The collection is empty when
            // the index holds none.
            return (await elastic.SearchAsync<T>(s => s.Index(index).Query(x => x.Term(d => d.DocType, ESExtensions.GetDocType<T>())).Take(1)).ConfigureAwait(false)).Documents;
        }

        /// <summary>
        /// Lets callers pass a lambda that builds extra clauses; its result is combined with the
        /// DocType term by &amp;&amp;, so both must match.
        /// </summary>
        public delegate QueryContainer ElasticQuery<T>(QueryContainerDescriptor<T> descriptor) where T : class;

        /// <summary>
        /// No Size is set, so the server's default page size caps how many documents come back.
        /// </summary>
        public static async Task<IReadOnlyCollection<T>> SearchDocuments<T>(this IElasticClient elastic, string index, 
            ElasticQuery<T> query) where T : class, IBaseRecord
        {
            if (elastic == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            return (await elastic.SearchAsync<T>(s => s
                .Index(index)
                .Query(x => x.Term(d => d.DocType, ESExtensions.GetDocType<T>()) && query(x))).ConfigureAwait(false)).Documents;
        }

        public static async Task<IReadOnlyCollection<T>> SearchDocuments<T>(this IElasticClient elastic, string index,
            ElasticQuery<T> query, int size) where T : class, IBaseRecord
        {
            if (elastic == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            return (await elastic.SearchAsync<T>(s => s
                .Index(index)
                .Query(x => x.Term(d => d.DocType, ESExtensions.GetDocType<T>()) && query(x)).Size(size)).ConfigureAwait(false)).Documents;
        }

        /// <summary>
        /// Callers add sort fields here; the sort order decides which documents fall inside the
        /// requested size.
        /// </summary>
        public delegate IPromise<IList<ISort>> ElasticSort<T>(SortDescriptor<T> descripter) where T : class;

        public static async Task<IReadOnlyCollection<T>> SearchDocuments<T>(this IElasticClient elastic, string index,
            ElasticQuery<T> query, ElasticSort<T> sort, int size) where T : class, IBaseRecord
        {
            if (elastic == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            return (await elastic.SearchAsync<T>(s => s
                .Index(index)
                .Query(x => x.Term(d => d.DocType, ESExtensions.GetDocType<T>()) && query(x))
                .Sort(x => sort(x))
                .Size(size)).ConfigureAwait(false)).Documents;
        }

        /// <summary>
        /// Returns every match, even beyond the server's result window. The first search fetches up
        /// to size hits and counts every match, not only the 10000 the server counts by default. If
        /// Total is larger, the index's max_result_window is raised to Total, and the search runs
        /// again with Size = Total. For example, size 100 and Total 25000 set the
        /// window to 25000 and then ask for 25000 hits. The settings change stays on the index
        /// after the call.
        /// </summary>
        public static async Task<IReadOnlyCollection<T>> SearchAllDocuments<T>(this IElasticClient elastic, string index,
            ElasticQuery<T> query, ElasticSort<T> sort, int size)
            where T : class, IBaseRecord
        {
            if (elastic == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            var result = await elastic.SearchAsync<T>(s => s
                .Index(index)
                .Query(x => x.Term(d => d.DocType, ESExtensions.GetDocType<T>()) && query(x))
                .Sort(x => sort(x))
                .Size(size)
                .TrackTotalHits()).ConfigureAwait(false);

            var esQuery = result;

            // When every match fitted in the first page (for example size 100 and Total 80), the
            // first results are returned and the index settings stay untouched.
            if (esQuery.Total <= size)
            {
                return esQuery.Documents;
            }

            var query2 = "/" + index + "/_settings";
            // Total is inserted as a plain number into a JSON body built by concatenation.
            var data2 = "{\"index\" : {\"max_result_window\" : " + esQuery.Total.ToString() + " } }";

            // The response is read as object and not inspected, so the second search runs whatever
            // the settings call returned.
            await elastic.LowPutQuery<object>(query2, data2).ConfigureAwait(false);

            return (await elastic.SearchAsync<T>(s => s
                .Index(index)
                .Query(x => x.Term(d => d.DocType, ESExtensions.GetDocType<T>()) && query(x))
                .Sort(x => sort(x))
                .Size(Convert.ToInt32(esQuery.Total))).ConfigureAwait(false)).Documents;
        }

        public static async Task<bool> DocumentExists<T>(this IElasticClient elastic, string index, 
            ElasticQuery<T> query) where T : class, IBaseRecord
        {
            if (elastic == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // Size(1) keeps the transfer to a single hit; the result is true when at least one
            // document matched.
            return (await elastic.SearchAsync<T>(s => s.Index(index).Query(x => x.Term(d => d.DocType, ESExtensions.GetDocType<T>()) && query(x)).Size(1)).ConfigureAwait(false)).Documents.Any();
        }

        public static async Task<T> RetrieveDocument<T>(this IElasticClient elastic, string index, 
            ElasticQuery<T> query) where T : class, IBaseRecord
        {
            if (elastic == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // Gives null when nothing matches; with no sort, which match comes first is left to
            // the server's scoring.
            return (await elastic.SearchAsync<T>(s => s.Index(index).Query(x => x.Term(d => d.DocType, ESExtensions.GetDocType<T>()) && query(x)).Size(1)).ConfigureAwait(false)).Documents.FirstOrDefault();
        }

        public static async Task<T> RetrieveDocument<T>(this IElasticClient elastic, string index,
            ElasticQuery<T> query, ElasticSort<T> sort) where T : class, IBaseRecord
        {
            if (elastic == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // The sort is applied before the single hit is taken, so sorting a date field
            // descending returns the newest match.
            return (await elastic.SearchAsync<T>(s => s.Index(index).Query(x => x.Term(d => d.DocType, ESExtensions.GetDocType<T>()) && query(x)).Size(1).Sort(x => sort(x))).ConfigureAwait(false)).Documents.FirstOrDefault();
        }

        public static async Task<IHit<T>> RetrieveHit<T>(this IElasticClient elastic, string index,
            ElasticQuery<T> query) where T : class, IBaseRecord
        {
            if (elastic == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // Returns the hit wrapper, which carries the id and index metadata along with the
            // source; null when nothing matches.
            return (await elastic.SearchAsync<T>(s => s.Index(index).Query(x => x.Term(d => d.DocType, ESExtensions.GetDocType<T>()) && query(x)).Size(1)).ConfigureAwait(false)).Hits.FirstOrDefault();
        }

        public static async Task<IReadOnlyCollection<IHit<T>>> RetrieveHits<T>(this IElasticClient elastic, string index,
           ElasticQuery<T> query) where T : class, IBaseRecord
        {
            if (elastic == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // No Size is set, so at most the server's default page of hits is returned.
            return (await elastic.SearchAsync<T>(s => s.Index(index).Query(x => x.Term(d => d.DocType, ESExtensions.GetDocType<T>()) && query(x))).ConfigureAwait(false)).Hits;
        }

        /// <summary>
        /// T only names the document type for the request; document is sent as a partial document
        /// merged into the stored one, and Refresh.True makes the change visible to the next
        /// search.
        /// </summary>
        public static async Task UpdateDocument<T>(this IElasticClient elastic, string documentId, string index, 
            object document) where T : class
        {
            if (elastic == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            await elastic.UpdateAsync<T, object>(documentId, d => d
                .Index(index)
                .Doc(document)
                .Refresh(Refresh.True)
            ).ConfigureAwait(false);
        }

        public static async Task UpdateDocument<T1, T2>(this IElasticClient elastic, string documentId, string index, 
            T2 document) where T1 : class where T2 : class
        {
            if (elastic == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            await elastic.UpdateAsync<T1, T2>(documentId, d => d
                .Index(index)
                .Doc(document)
                .Refresh(Refresh.True)
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// The document id comes from the document itself through Nest's id inference, and the
        /// response is returned so callers can check the result.
        /// </summary>
        public static async Task<IndexResponse> InsertDocument<T>(this IElasticClient elastic, string index, T document) where T : class
        {
            if (elastic == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            return await elastic.IndexAsync(document, i => i
                .Index(index)
                .Refresh(Refresh.True)
            ).ConfigureAwait(false);
        }

        public static async Task<DeleteResponse> DeleteDocument<T>(this IElasticClient elastic, string index,
            T document) where T : class
        {
            if (elastic == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // DocumentPath is built from the document, so the id is inferred the same way as when
            // the document was inserted.
            return await elastic.DeleteAsync(new DocumentPath<T>(document), i => i
                .Index(index)
                .Refresh(Refresh.True)
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Sets the Authorization header only when a username exists; a null password still formats
        /// as "user:" before Base64 encoding. Every request asks for a JSON reply.
        /// </summary>
        private static void LowAuth(IElasticClient elastic, HttpClient client)
        {
            var user = elastic.ConnectionSettings.BasicAuthenticationCredentials?.Username;
            var pass = elastic.ConnectionSettings.BasicAuthenticationCredentials?.Password?.CreateString();

            if (!string.IsNullOrEmpty(user)) client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(ASCIIEncoding.ASCII.GetBytes(string.Format("{0}:{1}", user, pass))));

            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        public static async Task<T> LowGetQuery<T>(this IElasticClient elastic, string query)
        {
            if (elastic == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            var url = string.Empty;

            try
            {
                // Any failure while reading the first node leaves url empty, and the request then
                // depends on query alone.
                url = elastic.ConnectionSettings.ConnectionPool.Nodes.FirstOrDefault().Uri.ToString();
            }
            catch
            {
            }

            // Plain concatenation, so query must be exactly the text that follows the node URI.
            var urlQuery = url + query;

            using (var client = new HttpClient())
            {
                LowAuth(elastic, client);

                // The body is parsed without checking the HTTP status, so an error reply is
                // deserialized into T like any other JSON.
                return JsonConvert.DeserializeObject<T>(await (await client.GetAsync(new Uri(urlQuery)).ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false));
            }
        }

        public static async Task<T> LowPostQuery<T>(this IElasticClient elastic, string query, string data = "")
        {
            if (elastic == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            var url = string.Empty;

            try
            {
                url = elastic.ConnectionSettings.ConnectionPool.Nodes.FirstOrDefault().Uri.ToString();
            }
            catch
            {
            }

            using (var client = new HttpClient())
            {
                LowAuth(elastic, client);
                // The query is resolved against this base address; a query starting with "/"
                // replaces any path the node URI carries.
                client.BaseAddress = new Uri(url);

                StringContent content = null;

                // Null or empty data sends the request with no body.
                if (!string.IsNullOrEmpty(data))
                {
                    content = new StringContent(data, Encoding.UTF8, "application/json");
                }

                return JsonConvert.DeserializeObject<T>(await (await client.PostAsync(query, content).ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false));
            }
        }

        /// <summary>
        /// Used by SearchAllDocuments to send the index settings body.
        /// </summary>
        public static async Task<T> LowPutQuery<T>(this IElasticClient elastic, string query, string data = "")
        {
            if (elastic == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            var url = string.Empty;

            try
            {
                url = elastic.ConnectionSettings.ConnectionPool.Nodes.FirstOrDefault().Uri.ToString();
            }
            catch
            {
            }

            using (var client = new HttpClient())
            {
                LowAuth(elastic, client);
                client.BaseAddress = new Uri(url);

                StringContent content = null;

                if (!string.IsNullOrEmpty(data))
                {
                    content = new StringContent(data, Encoding.UTF8, "application/json");
                }

                return JsonConvert.DeserializeObject<T>(await (await client.PutAsync(query, content).ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false));
            }
        }

        public static string ToStringOrEmpty(this IConvertible convertableValue)
        {
            // Null gives an empty string, and invariant formatting keeps 1.5 as "1.5" on a machine
            // whose locale uses a decimal comma.
            return convertableValue?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
        }

        public static string ToHash(this string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            using (SHA256 sha256 = SHA256.Create())
            {
                // Two bytes per char copied raw from the UTF-16 string, so "ab" hashes 4 bytes and
                // the digest differs from one over UTF-8 bytes of the same text. The 32-byte
                // digest always encodes to 44 Base64 characters.
                byte[] bytes = new Byte[value.Length * sizeof(char)];

                Buffer.BlockCopy(value.ToCharArray(), 0, bytes, 0, bytes.Length);

                return Convert.ToBase64String(sha256.ComputeHash(bytes));
            }
        }

        public static string SerializeToBase64(this object value, bool indent = false)
        {
            // Writes camelCase property names, leaves dictionary keys unchanged and uses the date
            // format from GetSettings. UTF-8 keeps non-ASCII text; ASCII-only text gives the same
            // bytes as before.
            var serializedValue = JsonConvert.SerializeObject(value, indent ? Formatting.Indented : Formatting.None, GetSettings());

            return Convert.ToBase64String(Encoding.UTF8.GetBytes(serializedValue));
        }

        public static T DeserializeFromBase64<T>(this string encodedData)
        {
            // Reverses SerializeToBase64 with the same settings; text that isn't valid Base64
            // makes Convert.FromBase64String throw FormatException.
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(Convert.FromBase64String(encodedData)), GetSettings());
        }

        private class CamelCaseExceptDictionaryKeysResolver : CamelCasePropertyNamesContractResolver
        {
            protected override JsonDictionaryContract CreateDictionaryContract(Type objectType)
            {
                var contract = base.CreateDictionaryContract(objectType);
                // Dictionary keys pass through unchanged, so a key "MyKey" stays as is while a
                // property MyKey is written as "myKey".
                contract.DictionaryKeyResolver = propertyName => propertyName;
                return contract;
            }
        }

        /// <summary>
        /// A new settings object is built per call; the date format writes milliseconds and the UTC
        /// offset, and reading uses the same pattern.
        /// </summary>
        private static JsonSerializerSettings GetSettings()
        {
            return new JsonSerializerSettings
            {
                ContractResolver = new CamelCaseExceptDictionaryKeysResolver(),
                DateFormatString = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffzzz"
            };
        }

        public static bool IsNumericType(this object o)
        {
            if (o == null) return false;

            var objectType = o.GetType();
            
            // Enum values report their underlying type's code, so they count as numeric; Char,
            // Boolean and String do not.
            switch (Type.GetTypeCode(objectType))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                    return true;
                default:
                    return false;
            }
        }

        public static double? NumericValue(this object o)
        {
            if (o == null) return null;

            // Types not listed, including Byte and SByte, fall to the default branch and return
            // null.
            switch (Type.GetTypeCode(o.GetType()))
            {
                case TypeCode.UInt16:
                    return Convert.ToDouble((ushort)o);
                case TypeCode.UInt32:
                    return Convert.ToDouble((uint)o);
                case TypeCode.UInt64:
                    return Convert.ToDouble((ulong)o);
                case TypeCode.Int16:
                    var result = (short)o;
                    // The short is widened to int by the addition and then to double on return,
                    // with no loss.
                    return 0 + result;
                case TypeCode.Int32:
                    return 0 + (int)o;
                case TypeCode.Int64:
                    // Int64 and UInt64 values beyond 2^53 in magnitude are rounded to the nearest
                    // double.
                    return 0 + (long)o;
                case TypeCode.Decimal:
                    return Convert.ToDouble((decimal)o);
                case TypeCode.Double:
                    return (double)o;
                case TypeCode.Single:
                    return Convert.ToDouble((float)o);
                default:
                    return null;
            }
        }
    }
}
