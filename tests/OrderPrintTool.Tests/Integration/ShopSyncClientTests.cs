/*
 * Checks ShopSyncClient's request building, envelope reading, error mapping and retry against a
 * local HttpMessageHandler that answers from a fixed list of replies. Client builds a new client
 * over that handler and the shared _requests list, so each test can read back exactly what the
 * client sent. Replies are given in order, and once the list runs out the last one repeats.
 */
using System.Net;
using System.Text;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;
using Ixnezo.Application.rennovia.Common.Integration;
using Ixnezo.Application.rennovia.Common.Integration.Configuration;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.OrderItems;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Orders;
using Xunit;

namespace OrderPrintTool.Tests.Integration;

/// <summary>The shop client's own rules, against a local handler that plays the shop.</summary>
public sealed class ShopSyncClientTests
{
    /// <summary>
    /// ReplyHandler fills this in send order and reads each body as a string at send time, so a
    /// resent request shows up as a second entry with its own body.
    /// </summary>
    private readonly List<(HttpRequestMessage Request, string? Body)> _requests = new();

    // As 004 builds it (options, default retry policy), on an HttpClient over the local handler.
    private ShopSyncClient Client(params (HttpStatusCode Status, string Body)[] replies) =>
        new(new ShopApiOptions { BaseUrl = new Uri("http://shop.test/wp-json/pmnf-sync-api/v1/"), ApiKey = "k-1" },
            new HttpClient(new ReplyHandler(replies, _requests)), retryPolicy: new DefaultRetryPolicy());

    [Fact]
    public async Task PagedListIsReadThroughTheEnvelopeWithTheApiKey()
    {
        using var client = Client((HttpStatusCode.OK,
            """{"ok":true,"value":[{"wpId":1001,"status":"processing","invoice":{"fName":"Anna"}}],"errors":[]}"""));

        // Paging(1, 100) is expected on the wire as page=2, so the first argument counts from zero
        // and goes out shifted by one; the status filter becomes a query parameter.
        var result = await client.Orders.GetAsync(new Paging(1, 100), new OrderListQueryDto { Status = "processing" });

        var order = Assert.Single(result.Values);
        Assert.Equal((1001L, "processing", "Anna"), (order.WpId, order.Status, order.Invoice!.FName));
        var request = Assert.Single(_requests).Request;
        // The expected path keeps BaseUrl's whole path, so the request URI is built under that
        // base and not at the host root.
        Assert.Equal("/wp-json/pmnf-sync-api/v1/orders?page=2&page_size=100&status=processing", request.RequestUri!.PathAndQuery);
        Assert.Equal("k-1", Assert.Single(request.Headers.GetValues(ShopSyncClient.ApiKeyHeader)));
    }

    /// <summary>
    /// Two ways to a failed result: an error envelope with a non-success status, and a success
    /// status whose body is not JSON. Each must give exactly one error carrying the expected code.
    /// </summary>
    [Theory]
    [InlineData(HttpStatusCode.Conflict, """{"ok":false,"errors":[{"code":2009,"message":"taken","level":"Warning"}]}""", 5009)]
    [InlineData(HttpStatusCode.OK, "<html>Maintenance</html>", 5510)]
    public async Task ErrorReplyBecomesTheMappedCode(HttpStatusCode status, string body, int expectedCode)
    {
        using var client = Client((status, body));

        var result = await client.Health.PingAsync();

        Assert.False(result.IsSuccess);
        Assert.Equal(expectedCode, Assert.Single(result.Errors).Code);
    }

    [Fact]
    public async Task RetriedPutSendsItsBodyAgain()
    {
        // The first reply is a 500 error envelope and the second a success, so the result can only
        // succeed if the default retry policy sends the PUT again.
        using var client = Client((HttpStatusCode.InternalServerError, """{"ok":false,"errors":[]}"""),
            (HttpStatusCode.OK, """{"ok":true,"value":{"wpId":5101,"printStatus":"in-print"}}"""));

        var result = await client.OrderItems.UpdateAsync(1001, 5101, new OrderItemUpdateDto { PrintStatus = "in-print" });

        Assert.Equal("in-print", result.Value!.PrintStatus);
        // Both recorded sends must carry the same serialized body, with the DTO's property name
        // PrintStatus kept as it is.
        Assert.Equal(["""{"PrintStatus":"in-print"}""", """{"PrintStatus":"in-print"}"""], _requests.Select(r => r.Body));
        Assert.Equal("/wp-json/pmnf-sync-api/v1/orders/1001/items/5101", _requests[1].Request.RequestUri!.AbsolutePath);
    }

    private sealed class ReplyHandler((HttpStatusCode Status, string Body)[] replies,
        List<(HttpRequestMessage Request, string? Body)> requests) : HttpMessageHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
        {
            // The body is read here, while the request still holds its content, so the assertions
            // can check it after the call has returned.
            requests.Add((request, request.Content is null ? null : await request.Content.ReadAsStringAsync(ct)));
            // requests.Count already includes this request, so the first send takes replies[0].
            // With two replies, a third send gives Min(3, 2) - 1 = 1 and repeats the last reply.
            var (status, body) = replies[Math.Min(requests.Count, replies.Length) - 1];
            return new HttpResponseMessage(status) { Content = new StringContent(body, Encoding.UTF8, "application/json") };
        }
    }
}
