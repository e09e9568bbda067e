/*
 * Turns calls from Blazor pages into HTTP requests against the OData routes under odata/quasator/,
 * and into browser navigations to the export routes under export/quasator/. The one class holds an
 * HttpClient, a NavigationManager and a base Uri that is fixed at construction. Each data method
 * builds a Uri from that base and may add OData query options through Radzen's GetODataUri. It
 * then sends one request and either deserializes the body with Radzen's ReadAsync or returns the
 * raw response. Export methods send no request themselves; they force a full browser load of the
 * export route. The only calls between methods are the Query overloads of the list reads, which
 * forward to their parameter overloads.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Text.Json;
using System.Text;
using System.Text.Encodings.Web;
using Radzen;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Components;
using Quasator.Server;

namespace Quasator.Client
{
    /// <summary>
    /// Client for the OData API under odata/quasator/. Every entity set follows the same pattern: an
    /// Excel and a CSV export, a list read, a create, a delete, a read by key and an update.
    /// Numeric keys are written bare, as in Events(5). String keys are quoted and escaped, as in
    /// AspNetUsers('abc').
    /// </summary>
    public class quasatorService
    {
        /// <summary>
        /// Shared by every request this class sends. It arrives through the constructor and is
        /// never disposed here, so its lifetime belongs to whatever created it.
        /// </summary>
        private readonly HttpClient httpClient;
        /// <summary>
        /// Ends in odata/quasator/ with a trailing slash. Entity paths are joined to it as relative
        /// segments, and that slash is what makes "Events" append to the path instead of replacing
        /// the last segment "quasator".
        /// </summary>
        private readonly Uri baseUri;
        /// <summary>
        /// Used twice: once in the constructor to compute baseUri, and by every export method to
        /// start a forced browser navigation.
        /// </summary>
        private readonly NavigationManager navigationManager;
    
        /// <summary>
        /// Requires a non-null navigationManager, since its BaseUri is read at once. The
        /// configuration argument is accepted, but nothing in the class body reads it.
        /// </summary>
        public quasatorService(NavigationManager navigationManager, HttpClient httpClient, IConfiguration configuration)
        {
            this.httpClient = httpClient;
            this.navigationManager = navigationManager;
            // NavigationManager.BaseUri is the app's absolute base address and ends with a slash,
            // so the two parts join with exactly one separator. For an app served under /app/,
            // every data request goes to /app/odata/quasator/ on the same origin that served the
            // client.
            this.baseUri = new Uri($"{navigationManager.BaseUri}odata/quasator/");
        }

        /// <summary>
        /// The task is already complete when the method returns, because the body only triggers a
        /// navigation and awaits nothing. Awaiting it says nothing about whether the server
        /// produced or delivered the file.
        /// </summary>
        public async System.Threading.Tasks.Task ExportEventsToExcel(Radzen.Query query = null, string fileName = null)
        {
            // forceLoad true makes the browser fetch the URL from the server instead of letting
            // the Blazor router handle it, and that is what lets the response arrive as a
            // download. A null or empty fileName becomes Export; any other name is URL-encoded
            // before it goes between the quotes. When a query is given, query.ToUrl adds its
            // options to the same relative path, so the filter and ordering travel with the export
            // request.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/quasator/events/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/quasator/events/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async System.Threading.Tasks.Task ExportEventsToCSV(Radzen.Query query = null, string fileName = null)
        {
            // Identical to the Excel export except for the csv path segment. The fileName default,
            // the encoding and the handling of a null query are the same.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/quasator/events/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/quasator/events/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }
        /// <summary>
        /// Adapter for callers that hold a Radzen Query object rather than separate option values.
        /// The query itself must not be null, since its properties are read directly.
        /// </summary>
        public async System.Threading.Tasks.Task<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.Event>> GetEvents(Radzen.Query query)
        {
          // A null Filter or OrderBy becomes an empty string, and expand, format and select go in
          // as null. A count is requested only when Top and Skip are both set. Top 10 with Skip 20
          // asks for a count, but Top 10 with no Skip does not, so a pager that needs the total
          // must supply both.
          return await GetEvents(query.Filter ?? "", query.OrderBy ?? "", null, query.Top, query.Skip, query.Top != null && query.Skip != null, null, null);
        }

        /// <summary>
        /// Every option defaults to null, so a call with no arguments asks for the collection with
        /// no options added by the client. Any filter or orderby text goes to GetODataUri as given
        /// and must already be valid OData expression syntax.
        /// </summary>
        public async System.Threading.Tasks.Task<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.Event>> GetEvents(string filter = null, string orderby = null, string expand = null, int? top = null, int? skip = null, bool? count = null, string format = null, string select = null)
        {
            // Relative path with no leading slash. A leading "/" would resolve from the host root
            // and lose odata/quasator/.
            Uri quasatorUri = new Uri(baseUri, $"Events");

            // GetODataUri returns a new Uri with the supplied options appended as OData system
            // query options. Reassigning quasatorUri is what makes the request carry them; without
            // it the bare collection path would be sent.
            quasatorUri = quasatorUri.GetODataUri(filter: filter, top: top, skip: skip, orderby: orderby, expand: expand, select: select, count: count);
            // One GET per call. Nothing here caches, retries or batches, so each call of a list
            // read reaches the server again.
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,  quasatorUri);
            var response = await httpClient.SendAsync(requestMessage);
            // The body is read into an ODataServiceResult: Value carries the returned entities and
            // Count the total, which is only meaningful when a count was requested at step 46 or
            // by the caller.
            return await response.ReadAsync<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.Event>>();
        }

        /// <summary>
        /// Posts to the collection path with no key, since the entity goes in the body rather than
        /// in the URL.
        /// </summary>
        public async System.Threading.Tasks.Task<Quasator.Server.Models.quasator.Event> CreateEvent(Quasator.Server.Models.quasator.Event _event = default(Quasator.Server.Models.quasator.Event))
        {
            Uri quasatorUri = new Uri(baseUri, $"Events");

            var requestMessage = new HttpRequestMessage(HttpMethod.Post, quasatorUri);
            // Serialization goes through Radzen's ODataJsonSerializer, and the content is labelled
            // application/json in UTF-8. The same pair of steps is used by every create and update
            // below.
            requestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(_event), Encoding.UTF8, "application/json");
            var response = await httpClient.SendAsync(requestMessage);
            // Unlike delete and update, create reads the response body back as an entity. The
            // caller therefore gets the record as the server returned it, including any values the
            // server filled in.
            return await response.ReadAsync<Quasator.Server.Models.quasator.Event>();
        }

        /// <summary>
        /// Returns the raw response without reading or checking it, so the caller decides how to
        /// treat a non-success status. With the default id of 0 the request targets Events(0).
        /// </summary>
        public async System.Threading.Tasks.Task<HttpResponseMessage> DeleteEvent(long id = default(long))
        {
            // A long key is written bare inside the parentheses with the current culture's default
            // number format; id 42 gives Events(42) under the base.
            Uri quasatorUri = new Uri(baseUri, $"Events({id})");

            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, quasatorUri);
            return await httpClient.SendAsync(requestMessage);
        }

        /// <summary>
        /// expand comes before id. Passing only a number positionally does not compile because the
        /// first parameter is a string, so callers name id or pass null for expand first.
        /// </summary>
        public async System.Threading.Tasks.Task<Quasator.Server.Models.quasator.Event> GetEventById(string expand = null, long id = default(long))
        {
            Uri quasatorUri = new Uri(baseUri, $"Events({id})");

            // Only expand is attached. Filter, paging and count have no meaning for a
            // single-entity path.
            quasatorUri = quasatorUri.GetODataUri(expand: expand);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,  quasatorUri);
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Quasator.Server.Models.quasator.Event>();
        }

        /// <summary>
        /// Takes the key separately from the entity, so the URL key decides which record is
        /// addressed even if the entity's own key property holds a different value.
        /// </summary>
        public async System.Threading.Tasks.Task<HttpResponseMessage> UpdateEvent(long id = default(long), Quasator.Server.Models.quasator.Event _event = default(Quasator.Server.Models.quasator.Event))
        {
            Uri quasatorUri = new Uri(baseUri, $"Events({id})");

            // PATCH sends the serialized entity as a partial update of the record at that key. How
            // the server treats properties the serializer writes as null is decided on the server
            // side.
            var requestMessage = new HttpRequestMessage(HttpMethod.Patch, quasatorUri);
            requestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(_event), Encoding.UTF8, "application/json");
            // As with delete, the response is returned unread; the caller checks the status and
            // reads any body itself.
            return await httpClient.SendAsync(requestMessage);
        }
        /// <summary>
        /// The export route uses the lower-case set name eventactions, while the OData path below
        /// uses EventActions. Renaming a set means changing both spellings.
        /// </summary>
        public async System.Threading.Tasks.Task ExportEventActionsToExcel(Radzen.Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/quasator/eventactions/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/quasator/eventactions/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async System.Threading.Tasks.Task ExportEventActionsToCSV(Radzen.Query query = null, string fileName = null)
        {
            // Same as the Excel variant apart from the csv segment, with the same fallback name
            // Export when fileName is null or empty.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/quasator/eventactions/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/quasator/eventactions/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }
        public async System.Threading.Tasks.Task<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.EventAction>> GetEventActions(Radzen.Query query)
        {
          // Same mapping as GetEvents(Query): empty strings for missing Filter or OrderBy, and a
          // count only when both Top and Skip are present.
          return await GetEventActions(query.Filter ?? "", query.OrderBy ?? "", null, query.Top, query.Skip, query.Top != null && query.Skip != null, null, null);
        }

        public async System.Threading.Tasks.Task<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.EventAction>> GetEventActions(string filter = null, string orderby = null, string expand = null, int? top = null, int? skip = null, bool? count = null, string format = null, string select = null)
        {
            // No leading slash here either, so the path resolves to odata/quasator/EventActions
            // under the app base.
            Uri quasatorUri = new Uri(baseUri, $"EventActions");

            quasatorUri = quasatorUri.GetODataUri(filter: filter, top: top, skip: skip, orderby: orderby, expand: expand, select: select, count: count);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,  quasatorUri);
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.EventAction>>();
        }

        public async System.Threading.Tasks.Task<Quasator.Server.Models.quasator.EventAction> CreateEventAction(Quasator.Server.Models.quasator.EventAction eventAction = default(Quasator.Server.Models.quasator.EventAction))
        {
            Uri quasatorUri = new Uri(baseUri, $"EventActions");

            var requestMessage = new HttpRequestMessage(HttpMethod.Post, quasatorUri);
            // The eventAction parameter defaults to null; whatever the serializer produces for it
            // is posted unchanged, with no check on the client.
            requestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(eventAction), Encoding.UTF8, "application/json");
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Quasator.Server.Models.quasator.EventAction>();
        }

        public async System.Threading.Tasks.Task<HttpResponseMessage> DeleteEventAction(long id = default(long))
        {
            // The long key is written bare, so EventActions(7) addresses the record with key 7. A
            // negative id is written with its minus sign and sent as is.
            Uri quasatorUri = new Uri(baseUri, $"EventActions({id})");

            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, quasatorUri);
            return await httpClient.SendAsync(requestMessage);
        }

        /// <summary>
        /// Same parameter order as GetEventById: expand first, then the numeric key.
        /// </summary>
        public async System.Threading.Tasks.Task<Quasator.Server.Models.quasator.EventAction> GetEventActionById(string expand = null, long id = default(long))
        {
            Uri quasatorUri = new Uri(baseUri, $"EventActions({id})");

            // Only $expand can be added to a single-record read.
            quasatorUri = quasatorUri.GetODataUri(expand: expand);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,  quasatorUri);
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Quasator.Server.Models.quasator.EventAction>();
        }

        public async System.Threading.Tasks.Task<HttpResponseMessage> UpdateEventAction(long id = default(long), Quasator.Server.Models.quasator.EventAction eventAction = default(Quasator.Server.Models.quasator.EventAction))
        {
            Uri quasatorUri = new Uri(baseUri, $"EventActions({id})");

            // Partial update by PATCH, as for events; the URL key picks the record.
            var requestMessage = new HttpRequestMessage(HttpMethod.Patch, quasatorUri);
            requestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(eventAction), Encoding.UTF8, "application/json");
            // Returns the unread response, so a failed update only shows up in the status code the
            // caller inspects.
            return await httpClient.SendAsync(requestMessage);
        }
        public async System.Threading.Tasks.Task ExportEventFilesToExcel(Radzen.Query query = null, string fileName = null)
        {
            // Lower-case export segment eventfiles matches the EventFiles set used by the OData
            // calls.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/quasator/eventfiles/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/quasator/eventfiles/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async System.Threading.Tasks.Task ExportEventFilesToCSV(Radzen.Query query = null, string fileName = null)
        {
            // CSV counterpart with the same encoding of fileName and the same pass-through of
            // query options through query.ToUrl.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/quasator/eventfiles/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/quasator/eventfiles/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }
        public async System.Threading.Tasks.Task<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.EventFile>> GetEventFiles(Radzen.Query query)
        {
          // The count flag is computed rather than taken from the query: true only when Top and
          // Skip are both non-null.
          return await GetEventFiles(query.Filter ?? "", query.OrderBy ?? "", null, query.Top, query.Skip, query.Top != null && query.Skip != null, null, null);
        }

        public async System.Threading.Tasks.Task<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.EventFile>> GetEventFiles(string filter = null, string orderby = null, string expand = null, int? top = null, int? skip = null, bool? count = null, string format = null, string select = null)
        {
            Uri quasatorUri = new Uri(baseUri, $"EventFiles");

            // GetODataUri receives every list option except format; the named arguments keep each
            // value matched to its option whatever order the signature uses.
            quasatorUri = quasatorUri.GetODataUri(filter: filter, top: top, skip: skip, orderby: orderby, expand: expand, select: select, count: count);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,  quasatorUri);
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.EventFile>>();
        }

        public async System.Threading.Tasks.Task<Quasator.Server.Models.quasator.EventFile> CreateEventFile(Quasator.Server.Models.quasator.EventFile eventFile = default(Quasator.Server.Models.quasator.EventFile))
        {
            Uri quasatorUri = new Uri(baseUri, $"EventFiles");

            var requestMessage = new HttpRequestMessage(HttpMethod.Post, quasatorUri);
            // Same JSON body construction as the other creates, labelled UTF-8 application/json.
            requestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(eventFile), Encoding.UTF8, "application/json");
            var response = await httpClient.SendAsync(requestMessage);
            // The created EventFile is read from the response body and returned to the caller.
            return await response.ReadAsync<Quasator.Server.Models.quasator.EventFile>();
        }

        public async System.Threading.Tasks.Task<HttpResponseMessage> DeleteEventFile(long id = default(long))
        {
            // EventFiles(id) with a bare long; the default id 0 addresses EventFiles(0).
            Uri quasatorUri = new Uri(baseUri, $"EventFiles({id})");

            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, quasatorUri);
            return await httpClient.SendAsync(requestMessage);
        }

        public async System.Threading.Tasks.Task<Quasator.Server.Models.quasator.EventFile> GetEventFileById(string expand = null, long id = default(long))
        {
            Uri quasatorUri = new Uri(baseUri, $"EventFiles({id})");

            // Only expand is applied to the single-record URI.
            quasatorUri = quasatorUri.GetODataUri(expand: expand);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,  quasatorUri);
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Quasator.Server.Models.quasator.EventFile>();
        }

        public async System.Threading.Tasks.Task<HttpResponseMessage> UpdateEventFile(long id = default(long), Quasator.Server.Models.quasator.EventFile eventFile = default(Quasator.Server.Models.quasator.EventFile))
        {
            Uri quasatorUri = new Uri(baseUri, $"EventFiles({id})");

            // PATCH with the full serialized entity as the body.
            var requestMessage = new HttpRequestMessage(HttpMethod.Patch, quasatorUri);
            requestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(eventFile), Encoding.UTF8, "application/json");
            return await httpClient.SendAsync(requestMessage);
        }
        public async System.Threading.Tasks.Task ExportFilesToExcel(Radzen.Query query = null, string fileName = null)
        {
            // Export route for the Files set; as with every export, the call leaves the Blazor
            // router and loads the URL from the server.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/quasator/files/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/quasator/files/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async System.Threading.Tasks.Task ExportFilesToCSV(Radzen.Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/quasator/files/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/quasator/files/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }
        /// <summary>
        /// The Query overload forwards to GetFiles with select and expand left null, so any Select
        /// or Expand on the Query is not sent.
        /// </summary>
        public async System.Threading.Tasks.Task<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.File>> GetFiles(Radzen.Query query)
        {
          return await GetFiles(query.Filter ?? "", query.OrderBy ?? "", null, query.Top, query.Skip, query.Top != null && query.Skip != null, null, null);
        }

        public async System.Threading.Tasks.Task<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.File>> GetFiles(string filter = null, string orderby = null, string expand = null, int? top = null, int? skip = null, bool? count = null, string format = null, string select = null)
        {
            Uri quasatorUri = new Uri(baseUri, $"Files");

            // The options go through GetODataUri; a null option is passed along as null, and an
            // empty string from the Query overload is what reaches GetODataUri when Filter or
            // OrderBy was missing.
            quasatorUri = quasatorUri.GetODataUri(filter: filter, top: top, skip: skip, orderby: orderby, expand: expand, select: select, count: count);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,  quasatorUri);
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.File>>();
        }

        /// <summary>
        /// The @ prefix lets file be used as a plain identifier; it changes nothing at runtime. The
        /// model type is fully qualified throughout, so the name File always means the quasator
        /// model here.
        /// </summary>
        public async System.Threading.Tasks.Task<Quasator.Server.Models.quasator.File> CreateFile(Quasator.Server.Models.quasator.File @file = default(Quasator.Server.Models.quasator.File))
        {
            Uri quasatorUri = new Uri(baseUri, $"Files");

            var requestMessage = new HttpRequestMessage(HttpMethod.Post, quasatorUri);
            // The @file argument is the same parameter with the prefix, serialized like every
            // other entity.
            requestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(@file), Encoding.UTF8, "application/json");
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Quasator.Server.Models.quasator.File>();
        }

        public async System.Threading.Tasks.Task<HttpResponseMessage> DeleteFile(long id = default(long))
        {
            // Files(id) with a bare long key, deleted without a body.
            Uri quasatorUri = new Uri(baseUri, $"Files({id})");

            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, quasatorUri);
            return await httpClient.SendAsync(requestMessage);
        }

        public async System.Threading.Tasks.Task<Quasator.Server.Models.quasator.File> GetFileById(string expand = null, long id = default(long))
        {
            // The key is formatted the same way as in DeleteFile, so a read and a delete with the
            // same id address the same record.
            Uri quasatorUri = new Uri(baseUri, $"Files({id})");

            quasatorUri = quasatorUri.GetODataUri(expand: expand);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,  quasatorUri);
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Quasator.Server.Models.quasator.File>();
        }

        public async System.Threading.Tasks.Task<HttpResponseMessage> UpdateFile(long id = default(long), Quasator.Server.Models.quasator.File @file = default(Quasator.Server.Models.quasator.File))
        {
            Uri quasatorUri = new Uri(baseUri, $"Files({id})");

            var requestMessage = new HttpRequestMessage(HttpMethod.Patch, quasatorUri);
            // PATCH body built from @file; the response is handed back without being read.
            requestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(@file), Encoding.UTF8, "application/json");
            return await httpClient.SendAsync(requestMessage);
        }
        public async System.Threading.Tasks.Task ExportPoliDivsToExcel(Radzen.Query query = null, string fileName = null)
        {
            // Lower-case polidivs export route for the PoliDivs set, with the same Export fallback
            // name.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/quasator/polidivs/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/quasator/polidivs/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async System.Threading.Tasks.Task ExportPoliDivsToCSV(Radzen.Query query = null, string fileName = null)
        {
            // CSV export for PoliDivs, identical in structure to the Excel one.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/quasator/polidivs/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/quasator/polidivs/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }
        public async System.Threading.Tasks.Task<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.PoliDiv>> GetPoliDivs(Radzen.Query query)
        {
          // Same Query mapping as the other sets; a count is requested only with both Top and
          // Skip.
          return await GetPoliDivs(query.Filter ?? "", query.OrderBy ?? "", null, query.Top, query.Skip, query.Top != null && query.Skip != null, null, null);
        }

        public async System.Threading.Tasks.Task<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.PoliDiv>> GetPoliDivs(string filter = null, string orderby = null, string expand = null, int? top = null, int? skip = null, bool? count = null, string format = null, string select = null)
        {
            // Collection path PoliDivs, resolved under the trailing-slash base.
            Uri quasatorUri = new Uri(baseUri, $"PoliDivs");

            quasatorUri = quasatorUri.GetODataUri(filter: filter, top: top, skip: skip, orderby: orderby, expand: expand, select: select, count: count);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,  quasatorUri);
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.PoliDiv>>();
        }

        public async System.Threading.Tasks.Task<Quasator.Server.Models.quasator.PoliDiv> CreatePoliDiv(Quasator.Server.Models.quasator.PoliDiv poliDiv = default(Quasator.Server.Models.quasator.PoliDiv))
        {
            Uri quasatorUri = new Uri(baseUri, $"PoliDivs");

            var requestMessage = new HttpRequestMessage(HttpMethod.Post, quasatorUri);
            // Serialized with ODataJsonSerializer and posted to the collection path.
            requestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(poliDiv), Encoding.UTF8, "application/json");
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Quasator.Server.Models.quasator.PoliDiv>();
        }

        public async System.Threading.Tasks.Task<HttpResponseMessage> DeletePoliDiv(long id = default(long))
        {
            // PoliDivs(id) with the long key written bare.
            Uri quasatorUri = new Uri(baseUri, $"PoliDivs({id})");

            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, quasatorUri);
            return await httpClient.SendAsync(requestMessage);
        }

        public async System.Threading.Tasks.Task<Quasator.Server.Models.quasator.PoliDiv> GetPoliDivById(string expand = null, long id = default(long))
        {
            Uri quasatorUri = new Uri(baseUri, $"PoliDivs({id})");

            // Single-record read with $expand only.
            quasatorUri = quasatorUri.GetODataUri(expand: expand);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,  quasatorUri);
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Quasator.Server.Models.quasator.PoliDiv>();
        }

        public async System.Threading.Tasks.Task<HttpResponseMessage> UpdatePoliDiv(long id = default(long), Quasator.Server.Models.quasator.PoliDiv poliDiv = default(Quasator.Server.Models.quasator.PoliDiv))
        {
            Uri quasatorUri = new Uri(baseUri, $"PoliDivs({id})");

            var requestMessage = new HttpRequestMessage(HttpMethod.Patch, quasatorUri);
            // Partial update of the record named by id.
            requestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(poliDiv), Encoding.UTF8, "application/json");
            return await httpClient.SendAsync(requestMessage);
        }
        public async System.Threading.Tasks.Task ExportPoliDivEntitiesToExcel(Radzen.Query query = null, string fileName = null)
        {
            // The export segment is polidiventities, the lower-case form of the PoliDivEntities
            // set, not of the singular type name PoliDivEntity.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/quasator/polidiventities/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/quasator/polidiventities/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async System.Threading.Tasks.Task ExportPoliDivEntitiesToCSV(Radzen.Query query = null, string fileName = null)
        {
            // CSV variant of the PoliDivEntities export.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/quasator/polidiventities/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/quasator/polidiventities/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }
        public async System.Threading.Tasks.Task<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.PoliDivEntity>> GetPoliDivEntities(Radzen.Query query)
        {
          // Maps the Query exactly as the other list reads do.
          return await GetPoliDivEntities(query.Filter ?? "", query.OrderBy ?? "", null, query.Top, query.Skip, query.Top != null && query.Skip != null, null, null);
        }

        public async System.Threading.Tasks.Task<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.PoliDivEntity>> GetPoliDivEntities(string filter = null, string orderby = null, string expand = null, int? top = null, int? skip = null, bool? count = null, string format = null, string select = null)
        {
            // The plural set name PoliDivEntities is used for both list and keyed paths; the model
            // type stays singular.
            Uri quasatorUri = new Uri(baseUri, $"PoliDivEntities");

            quasatorUri = quasatorUri.GetODataUri(filter: filter, top: top, skip: skip, orderby: orderby, expand: expand, select: select, count: count);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,  quasatorUri);
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.PoliDivEntity>>();
        }

        public async System.Threading.Tasks.Task<Quasator.Server.Models.quasator.PoliDivEntity> CreatePoliDivEntity(Quasator.Server.Models.quasator.PoliDivEntity poliDivEntity = default(Quasator.Server.Models.quasator.PoliDivEntity))
        {
            Uri quasatorUri = new Uri(baseUri, $"PoliDivEntities");

            var requestMessage = new HttpRequestMessage(HttpMethod.Post, quasatorUri);
            // The poliDivEntity argument becomes the JSON body of the POST.
            requestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(poliDivEntity), Encoding.UTF8, "application/json");
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Quasator.Server.Models.quasator.PoliDivEntity>();
        }

        public async System.Threading.Tasks.Task<HttpResponseMessage> DeletePoliDivEntity(long id = default(long))
        {
            // PoliDivEntities(id) with a bare long key.
            Uri quasatorUri = new Uri(baseUri, $"PoliDivEntities({id})");

            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, quasatorUri);
            return await httpClient.SendAsync(requestMessage);
        }

        public async System.Threading.Tasks.Task<Quasator.Server.Models.quasator.PoliDivEntity> GetPoliDivEntityById(string expand = null, long id = default(long))
        {
            Uri quasatorUri = new Uri(baseUri, $"PoliDivEntities({id})");

            // Only $expand is attached for the single read.
            quasatorUri = quasatorUri.GetODataUri(expand: expand);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,  quasatorUri);
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Quasator.Server.Models.quasator.PoliDivEntity>();
        }

        public async System.Threading.Tasks.Task<HttpResponseMessage> UpdatePoliDivEntity(long id = default(long), Quasator.Server.Models.quasator.PoliDivEntity poliDivEntity = default(Quasator.Server.Models.quasator.PoliDivEntity))
        {
            Uri quasatorUri = new Uri(baseUri, $"PoliDivEntities({id})");

            var requestMessage = new HttpRequestMessage(HttpMethod.Patch, quasatorUri);
            // PATCH body from the serialized poliDivEntity; the unread response is returned.
            requestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(poliDivEntity), Encoding.UTF8, "application/json");
            return await httpClient.SendAsync(requestMessage);
        }
        public async System.Threading.Tasks.Task ExportStatusesToExcel(Radzen.Query query = null, string fileName = null)
        {
            // Export route statuses for the Statuses set.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/quasator/statuses/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/quasator/statuses/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async System.Threading.Tasks.Task ExportStatusesToCSV(Radzen.Query query = null, string fileName = null)
        {
            // CSV export of Statuses; a null query sends the bare route with no options.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/quasator/statuses/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/quasator/statuses/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }
        public async System.Threading.Tasks.Task<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.Status>> GetStatuses(Radzen.Query query)
        {
          // A count is requested only when Top and Skip are both set.
          return await GetStatuses(query.Filter ?? "", query.OrderBy ?? "", null, query.Top, query.Skip, query.Top != null && query.Skip != null, null, null);
        }

        public async System.Threading.Tasks.Task<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.Status>> GetStatuses(string filter = null, string orderby = null, string expand = null, int? top = null, int? skip = null, bool? count = null, string format = null, string select = null)
        {
            // Collection path Statuses under the base.
            Uri quasatorUri = new Uri(baseUri, $"Statuses");

            quasatorUri = quasatorUri.GetODataUri(filter: filter, top: top, skip: skip, orderby: orderby, expand: expand, select: select, count: count);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,  quasatorUri);
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.Status>>();
        }

        public async System.Threading.Tasks.Task<Quasator.Server.Models.quasator.Status> CreateStatus(Quasator.Server.Models.quasator.Status status = default(Quasator.Server.Models.quasator.Status))
        {
            Uri quasatorUri = new Uri(baseUri, $"Statuses");

            var requestMessage = new HttpRequestMessage(HttpMethod.Post, quasatorUri);
            // Serializes the status argument as the POST body.
            requestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(status), Encoding.UTF8, "application/json");
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Quasator.Server.Models.quasator.Status>();
        }

        public async System.Threading.Tasks.Task<HttpResponseMessage> DeleteStatus(long id = default(long))
        {
            // Statuses(id) with a bare long key; the default 0 gives Statuses(0).
            Uri quasatorUri = new Uri(baseUri, $"Statuses({id})");

            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, quasatorUri);
            return await httpClient.SendAsync(requestMessage);
        }

        public async System.Threading.Tasks.Task<Quasator.Server.Models.quasator.Status> GetStatusById(string expand = null, long id = default(long))
        {
            Uri quasatorUri = new Uri(baseUri, $"Statuses({id})");

            // Single read of a status with optional $expand.
            quasatorUri = quasatorUri.GetODataUri(expand: expand);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,  quasatorUri);
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Quasator.Server.Models.quasator.Status>();
        }

        public async System.Threading.Tasks.Task<HttpResponseMessage> UpdateStatus(long id = default(long), Quasator.Server.Models.quasator.Status status = default(Quasator.Server.Models.quasator.Status))
        {
            Uri quasatorUri = new Uri(baseUri, $"Statuses({id})");

            var requestMessage = new HttpRequestMessage(HttpMethod.Patch, quasatorUri);
            // PATCH with the serialized status; the response is not read here.
            requestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(status), Encoding.UTF8, "application/json");
            return await httpClient.SendAsync(requestMessage);
        }
        public async System.Threading.Tasks.Task ExportTypeOfActionsToExcel(Radzen.Query query = null, string fileName = null)
        {
            // Export route typeofactions for the TypeOfActions set.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/quasator/typeofactions/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/quasator/typeofactions/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async System.Threading.Tasks.Task ExportTypeOfActionsToCSV(Radzen.Query query = null, string fileName = null)
        {
            // CSV variant, the same apart from the path segment.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/quasator/typeofactions/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/quasator/typeofactions/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }
        public async System.Threading.Tasks.Task<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.TypeOfAction>> GetTypeOfActions(Radzen.Query query)
        {
          // Query mapping as elsewhere: empty strings for a missing filter or ordering.
          return await GetTypeOfActions(query.Filter ?? "", query.OrderBy ?? "", null, query.Top, query.Skip, query.Top != null && query.Skip != null, null, null);
        }

        public async System.Threading.Tasks.Task<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.TypeOfAction>> GetTypeOfActions(string filter = null, string orderby = null, string expand = null, int? top = null, int? skip = null, bool? count = null, string format = null, string select = null)
        {
            // Collection path TypeOfActions.
            Uri quasatorUri = new Uri(baseUri, $"TypeOfActions");

            quasatorUri = quasatorUri.GetODataUri(filter: filter, top: top, skip: skip, orderby: orderby, expand: expand, select: select, count: count);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,  quasatorUri);
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.TypeOfAction>>();
        }

        public async System.Threading.Tasks.Task<Quasator.Server.Models.quasator.TypeOfAction> CreateTypeOfAction(Quasator.Server.Models.quasator.TypeOfAction typeOfAction = default(Quasator.Server.Models.quasator.TypeOfAction))
        {
            Uri quasatorUri = new Uri(baseUri, $"TypeOfActions");

            var requestMessage = new HttpRequestMessage(HttpMethod.Post, quasatorUri);
            // The typeOfAction argument becomes the JSON body.
            requestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(typeOfAction), Encoding.UTF8, "application/json");
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Quasator.Server.Models.quasator.TypeOfAction>();
        }

        public async System.Threading.Tasks.Task<HttpResponseMessage> DeleteTypeOfAction(long id = default(long))
        {
            // TypeOfActions(id) with the long key written bare.
            Uri quasatorUri = new Uri(baseUri, $"TypeOfActions({id})");

            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, quasatorUri);
            return await httpClient.SendAsync(requestMessage);
        }

        public async System.Threading.Tasks.Task<Quasator.Server.Models.quasator.TypeOfAction> GetTypeOfActionById(string expand = null, long id = default(long))
        {
            Uri quasatorUri = new Uri(baseUri, $"TypeOfActions({id})");

            // Only expand applies to this keyed read.
            quasatorUri = quasatorUri.GetODataUri(expand: expand);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,  quasatorUri);
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Quasator.Server.Models.quasator.TypeOfAction>();
        }

        public async System.Threading.Tasks.Task<HttpResponseMessage> UpdateTypeOfAction(long id = default(long), Quasator.Server.Models.quasator.TypeOfAction typeOfAction = default(Quasator.Server.Models.quasator.TypeOfAction))
        {
            Uri quasatorUri = new Uri(baseUri, $"TypeOfActions({id})");

            var requestMessage = new HttpRequestMessage(HttpMethod.Patch, quasatorUri);
            // Partial update sent by PATCH with the serialized typeOfAction.
            requestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(typeOfAction), Encoding.UTF8, "application/json");
            return await httpClient.SendAsync(requestMessage);
        }
        public async System.Threading.Tasks.Task ExportTypeOfEventsToExcel(Radzen.Query query = null, string fileName = null)
        {
            // Export route typeofevents for the TypeOfEvents set.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/quasator/typeofevents/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/quasator/typeofevents/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async System.Threading.Tasks.Task ExportTypeOfEventsToCSV(Radzen.Query query = null, string fileName = null)
        {
            // CSV variant of the TypeOfEvents export.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/quasator/typeofevents/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/quasator/typeofevents/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }
        public async System.Threading.Tasks.Task<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.TypeOfEvent>> GetTypeOfEvents(Radzen.Query query)
        {
          // Same count rule: only when both Top and Skip are supplied.
          return await GetTypeOfEvents(query.Filter ?? "", query.OrderBy ?? "", null, query.Top, query.Skip, query.Top != null && query.Skip != null, null, null);
        }

        public async System.Threading.Tasks.Task<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.TypeOfEvent>> GetTypeOfEvents(string filter = null, string orderby = null, string expand = null, int? top = null, int? skip = null, bool? count = null, string format = null, string select = null)
        {
            // Collection path TypeOfEvents.
            Uri quasatorUri = new Uri(baseUri, $"TypeOfEvents");

            quasatorUri = quasatorUri.GetODataUri(filter: filter, top: top, skip: skip, orderby: orderby, expand: expand, select: select, count: count);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,  quasatorUri);
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.TypeOfEvent>>();
        }

        public async System.Threading.Tasks.Task<Quasator.Server.Models.quasator.TypeOfEvent> CreateTypeOfEvent(Quasator.Server.Models.quasator.TypeOfEvent typeOfEvent = default(Quasator.Server.Models.quasator.TypeOfEvent))
        {
            Uri quasatorUri = new Uri(baseUri, $"TypeOfEvents");

            var requestMessage = new HttpRequestMessage(HttpMethod.Post, quasatorUri);
            // Serializes typeOfEvent as the POST body.
            requestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(typeOfEvent), Encoding.UTF8, "application/json");
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Quasator.Server.Models.quasator.TypeOfEvent>();
        }

        public async System.Threading.Tasks.Task<HttpResponseMessage> DeleteTypeOfEvent(long id = default(long))
        {
            // TypeOfEvents(id) with a bare long key.
            Uri quasatorUri = new Uri(baseUri, $"TypeOfEvents({id})");

            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, quasatorUri);
            return await httpClient.SendAsync(requestMessage);
        }

        public async System.Threading.Tasks.Task<Quasator.Server.Models.quasator.TypeOfEvent> GetTypeOfEventById(string expand = null, long id = default(long))
        {
            Uri quasatorUri = new Uri(baseUri, $"TypeOfEvents({id})");

            // Single read with optional $expand.
            quasatorUri = quasatorUri.GetODataUri(expand: expand);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,  quasatorUri);
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Quasator.Server.Models.quasator.TypeOfEvent>();
        }

        public async System.Threading.Tasks.Task<HttpResponseMessage> UpdateTypeOfEvent(long id = default(long), Quasator.Server.Models.quasator.TypeOfEvent typeOfEvent = default(Quasator.Server.Models.quasator.TypeOfEvent))
        {
            Uri quasatorUri = new Uri(baseUri, $"TypeOfEvents({id})");

            var requestMessage = new HttpRequestMessage(HttpMethod.Patch, quasatorUri);
            // PATCH with the serialized typeOfEvent; the caller reads the returned response.
            requestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(typeOfEvent), Encoding.UTF8, "application/json");
            return await httpClient.SendAsync(requestMessage);
        }
        public async System.Threading.Tasks.Task ExportAspNetUsersToExcel(Radzen.Query query = null, string fileName = null)
        {
            // Export route aspnetusers; the AspNet sets use string keys, but their exports work
            // exactly like the numeric ones.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/quasator/aspnetusers/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/quasator/aspnetusers/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async System.Threading.Tasks.Task ExportAspNetUsersToCSV(Radzen.Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/quasator/aspnetusers/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/quasator/aspnetusers/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }
        public async System.Threading.Tasks.Task<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.AspNetUser>> GetAspNetUsers(Radzen.Query query)
        {
          // Query mapping is unchanged for string-keyed sets, since list reads take no key.
          return await GetAspNetUsers(query.Filter ?? "", query.OrderBy ?? "", null, query.Top, query.Skip, query.Top != null && query.Skip != null, null, null);
        }

        public async System.Threading.Tasks.Task<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.AspNetUser>> GetAspNetUsers(string filter = null, string orderby = null, string expand = null, int? top = null, int? skip = null, bool? count = null, string format = null, string select = null)
        {
            // Collection path AspNetUsers.
            Uri quasatorUri = new Uri(baseUri, $"AspNetUsers");

            quasatorUri = quasatorUri.GetODataUri(filter: filter, top: top, skip: skip, orderby: orderby, expand: expand, select: select, count: count);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,  quasatorUri);
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.AspNetUser>>();
        }

        public async System.Threading.Tasks.Task<Quasator.Server.Models.quasator.AspNetUser> CreateAspNetUser(Quasator.Server.Models.quasator.AspNetUser aspNetUser = default(Quasator.Server.Models.quasator.AspNetUser))
        {
            Uri quasatorUri = new Uri(baseUri, $"AspNetUsers");

            var requestMessage = new HttpRequestMessage(HttpMethod.Post, quasatorUri);
            // The new user is serialized and posted like any other entity.
            requestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(aspNetUser), Encoding.UTF8, "application/json");
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Quasator.Server.Models.quasator.AspNetUser>();
        }

        /// <summary>
        /// id is dereferenced at once, so a null id throws before any request is sent. The default
        /// of null therefore fails unless a value is passed.
        /// </summary>
        public async System.Threading.Tasks.Task<HttpResponseMessage> DeleteAspNetUser(string id = default(string))
        {
            // The key is trimmed, each apostrophe is doubled as OData string literals require, and
            // the result is percent-encoded. For the input " o'k ", trimming gives o'k, doubling
            // gives o''k, and EscapeDataString turns the apostrophes into %27. Doubling has to
            // come before escaping, because once encoded the apostrophes could no longer be found
            // and doubled. A key that really begins or ends with spaces is sent without them.
            Uri quasatorUri = new Uri(baseUri, $"AspNetUsers('{Uri.EscapeDataString(id.Trim().Replace("'", "''"))}')");

            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, quasatorUri);
            return await httpClient.SendAsync(requestMessage);
        }

        /// <summary>
        /// Both parameters are strings and expand comes first, so a positional call with only the
        /// key passes it as expand and leaves id null, which throws at the Trim below. Name the id
        /// argument.
        /// </summary>
        public async System.Threading.Tasks.Task<Quasator.Server.Models.quasator.AspNetUser> GetAspNetUserById(string expand = null, string id = default(string))
        {
            // Uses the same trim, double and escape sequence as the delete, so both address the
            // same record for the same input.
            Uri quasatorUri = new Uri(baseUri, $"AspNetUsers('{Uri.EscapeDataString(id.Trim().Replace("'", "''"))}')");

            // Only $expand is added to the keyed path.
            quasatorUri = quasatorUri.GetODataUri(expand: expand);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,  quasatorUri);
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Quasator.Server.Models.quasator.AspNetUser>();
        }

        public async System.Threading.Tasks.Task<HttpResponseMessage> UpdateAspNetUser(string id = default(string), Quasator.Server.Models.quasator.AspNetUser aspNetUser = default(Quasator.Server.Models.quasator.AspNetUser))
        {
            // The update builds the key exactly as the read and the delete do; the entity body
            // does not change which record is addressed.
            Uri quasatorUri = new Uri(baseUri, $"AspNetUsers('{Uri.EscapeDataString(id.Trim().Replace("'", "''"))}')");

            var requestMessage = new HttpRequestMessage(HttpMethod.Patch, quasatorUri);
            // PATCH with the serialized aspNetUser as the body.
            requestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(aspNetUser), Encoding.UTF8, "application/json");
            return await httpClient.SendAsync(requestMessage);
        }
        public async System.Threading.Tasks.Task ExportAspNetRolesToExcel(Radzen.Query query = null, string fileName = null)
        {
            // Export route aspnetroles for the AspNetRoles set.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/quasator/aspnetroles/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/quasator/aspnetroles/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async System.Threading.Tasks.Task ExportAspNetRolesToCSV(Radzen.Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/quasator/aspnetroles/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/quasator/aspnetroles/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }
        public async System.Threading.Tasks.Task<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.AspNetRole>> GetAspNetRoles(Radzen.Query query)
        {
          // The same Query mapping and count rule as every other list read.
          return await GetAspNetRoles(query.Filter ?? "", query.OrderBy ?? "", null, query.Top, query.Skip, query.Top != null && query.Skip != null, null, null);
        }

        public async System.Threading.Tasks.Task<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.AspNetRole>> GetAspNetRoles(string filter = null, string orderby = null, string expand = null, int? top = null, int? skip = null, bool? count = null, string format = null, string select = null)
        {
            // Collection path AspNetRoles.
            Uri quasatorUri = new Uri(baseUri, $"AspNetRoles");

            quasatorUri = quasatorUri.GetODataUri(filter: filter, top: top, skip: skip, orderby: orderby, expand: expand, select: select, count: count);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,  quasatorUri);
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.AspNetRole>>();
        }

        public async System.Threading.Tasks.Task<Quasator.Server.Models.quasator.AspNetRole> CreateAspNetRole(Quasator.Server.Models.quasator.AspNetRole aspNetRole = default(Quasator.Server.Models.quasator.AspNetRole))
        {
            Uri quasatorUri = new Uri(baseUri, $"AspNetRoles");

            var requestMessage = new HttpRequestMessage(HttpMethod.Post, quasatorUri);
            // The role is serialized and posted to the collection path.
            requestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(aspNetRole), Encoding.UTF8, "application/json");
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Quasator.Server.Models.quasator.AspNetRole>();
        }

        public async System.Threading.Tasks.Task<HttpResponseMessage> DeleteAspNetRole(string id = default(string))
        {
            // The role key goes through the same quoting as user keys: trim, double apostrophes,
            // percent-encode, then wrap in single quotes. A null id throws on Trim.
            Uri quasatorUri = new Uri(baseUri, $"AspNetRoles('{Uri.EscapeDataString(id.Trim().Replace("'", "''"))}')");

            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, quasatorUri);
            return await httpClient.SendAsync(requestMessage);
        }

        /// <summary>
        /// As with users, both parameters are strings and expand is first, so pass the key by name.
        /// </summary>
        public async System.Threading.Tasks.Task<Quasator.Server.Models.quasator.AspNetRole> GetAspNetRoleById(string expand = null, string id = default(string))
        {
            Uri quasatorUri = new Uri(baseUri, $"AspNetRoles('{Uri.EscapeDataString(id.Trim().Replace("'", "''"))}')");

            // Only $expand is attached.
            quasatorUri = quasatorUri.GetODataUri(expand: expand);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,  quasatorUri);
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Quasator.Server.Models.quasator.AspNetRole>();
        }

        public async System.Threading.Tasks.Task<HttpResponseMessage> UpdateAspNetRole(string id = default(string), Quasator.Server.Models.quasator.AspNetRole aspNetRole = default(Quasator.Server.Models.quasator.AspNetRole))
        {
            // Same key construction as the delete and the read.
            Uri quasatorUri = new Uri(baseUri, $"AspNetRoles('{Uri.EscapeDataString(id.Trim().Replace("'", "''"))}')");

            var requestMessage = new HttpRequestMessage(HttpMethod.Patch, quasatorUri);
            // PATCH with the serialized aspNetRole; the response is returned unread.
            requestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(aspNetRole), Encoding.UTF8, "application/json");
            return await httpClient.SendAsync(requestMessage);
        }
        public async System.Threading.Tasks.Task ExportAspNetUserRolesToExcel(Radzen.Query query = null, string fileName = null)
        {
            // Export route aspnetuserroles for the AspNetUserRoles set.
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/quasator/aspnetuserroles/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/quasator/aspnetuserroles/excel(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }

        public async System.Threading.Tasks.Task ExportAspNetUserRolesToCSV(Radzen.Query query = null, string fileName = null)
        {
            navigationManager.NavigateTo(query != null ? query.ToUrl($"export/quasator/aspnetuserroles/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')") : $"export/quasator/aspnetuserroles/csv(fileName='{(!string.IsNullOrEmpty(fileName) ? UrlEncoder.Default.Encode(fileName) : "Export")}')", true);
        }
        public async System.Threading.Tasks.Task<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.AspNetUserRole>> GetAspNetUserRoles(Radzen.Query query)
        {
          // Query mapping as for the other sets.
          return await GetAspNetUserRoles(query.Filter ?? "", query.OrderBy ?? "", null, query.Top, query.Skip, query.Top != null && query.Skip != null, null, null);
        }

        public async System.Threading.Tasks.Task<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.AspNetUserRole>> GetAspNetUserRoles(string filter = null, string orderby = null, string expand = null, int? top = null, int? skip = null, bool? count = null, string format = null, string select = null)
        {
            // Collection path AspNetUserRoles.
            Uri quasatorUri = new Uri(baseUri, $"AspNetUserRoles");

            quasatorUri = quasatorUri.GetODataUri(filter: filter, top: top, skip: skip, orderby: orderby, expand: expand, select: select, count: count);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,  quasatorUri);
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Radzen.ODataServiceResult<Quasator.Server.Models.quasator.AspNetUserRole>>();
        }

        public async System.Threading.Tasks.Task<Quasator.Server.Models.quasator.AspNetUserRole> CreateAspNetUserRole(Quasator.Server.Models.quasator.AspNetUserRole aspNetUserRole = default(Quasator.Server.Models.quasator.AspNetUserRole))
        {
            Uri quasatorUri = new Uri(baseUri, $"AspNetUserRoles");

            var requestMessage = new HttpRequestMessage(HttpMethod.Post, quasatorUri);
            // The new user-role pair is sent in the body; the collection path carries no key.
            requestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(aspNetUserRole), Encoding.UTF8, "application/json");
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Quasator.Server.Models.quasator.AspNetUserRole>();
        }

        /// <summary>
        /// Both userId and roleId are required; either one being null throws on Trim before a
        /// request is made.
        /// </summary>
        public async System.Threading.Tasks.Task<HttpResponseMessage> DeleteAspNetUserRole(string userId = default(string), string roleId = default(string))
        {
            // The composite key uses named parts, UserId='...',RoleId='...', and each part is
            // quoted and escaped on its own. A userId of a'b gives UserId='a%27%27b'. Because the
            // parts are named, their order in the URL does not pick the fields; the names do.
            Uri quasatorUri = new Uri(baseUri, $"AspNetUserRoles(UserId='{Uri.EscapeDataString(userId.Trim().Replace("'", "''"))}',RoleId='{Uri.EscapeDataString(roleId.Trim().Replace("'", "''"))}')");

            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, quasatorUri);
            return await httpClient.SendAsync(requestMessage);
        }

        /// <summary>
        /// Three string parameters in the order expand, userId, roleId, so positional calls are
        /// easy to shift by one; named arguments keep each value in its place.
        /// </summary>
        public async System.Threading.Tasks.Task<Quasator.Server.Models.quasator.AspNetUserRole> GetAspNetUserRoleByUserIdAndRoleId(string expand = null, string userId = default(string), string roleId = default(string))
        {
            // The same two-part key as the delete.
            Uri quasatorUri = new Uri(baseUri, $"AspNetUserRoles(UserId='{Uri.EscapeDataString(userId.Trim().Replace("'", "''"))}',RoleId='{Uri.EscapeDataString(roleId.Trim().Replace("'", "''"))}')");

            // Only $expand is added to the composite-key path.
            quasatorUri = quasatorUri.GetODataUri(expand: expand);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get,  quasatorUri);
            var response = await httpClient.SendAsync(requestMessage);
            return await response.ReadAsync<Quasator.Server.Models.quasator.AspNetUserRole>();
        }

        public async System.Threading.Tasks.Task<HttpResponseMessage> UpdateAspNetUserRole(string userId = default(string), string roleId = default(string), Quasator.Server.Models.quasator.AspNetUserRole aspNetUserRole = default(Quasator.Server.Models.quasator.AspNetUserRole))
        {
            // Both key parts come from the arguments, not from the entity body, so the URL alone
            // decides which pair is patched.
            Uri quasatorUri = new Uri(baseUri, $"AspNetUserRoles(UserId='{Uri.EscapeDataString(userId.Trim().Replace("'", "''"))}',RoleId='{Uri.EscapeDataString(roleId.Trim().Replace("'", "''"))}')");

            var requestMessage = new HttpRequestMessage(HttpMethod.Patch, quasatorUri);
            requestMessage.Content = new StringContent(ODataJsonSerializer.Serialize(aspNetUserRole), Encoding.UTF8, "application/json");
            // The response is returned unread, so the caller checks its status to learn whether
            // the update was accepted.
            return await httpClient.SendAsync(requestMessage);
        }
    }
}
