/*
 * Runs the Clients.ZendeNix payment, register, staff and web-socket clients against a
 * ZendeNixServer started on its own loopback port for each test, since xUnit builds a new class
 * instance per test and calls InitializeAsync before it and DisposeAsync after it. Helpers build
 * clients from the shared config, and GuestPays plays the guest's phone, moving an operation from
 * pending (status 1) to paid (3), while a cancel moves it to 4. Several tests pass only if the
 * server's configuration holds the keys, register, limit and staff they expect.
 */
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using Clients.ZendeNix.Enums;
using Clients.ZendeNix.Models;
using Clients.ZendeNix.Payment;
using Clients.ZendeNix.Pos;
using Clients.ZendeNix.StaffClient;
using Clients.ZendeNix.WebSocket;
using Microsoft.AspNetCore.Builder;
using Serilog;
using Xunit;

namespace ZendeNix.Tests;

/// <summary>
/// Each test runs the library's clients against its own instance of the payment service's stand-in.
/// </summary>
public sealed class ClientTests : IAsyncLifetime
{
    /// <summary>
    /// A Serilog logger with no sinks, so whatever the clients log is dropped.
    /// </summary>
    private readonly ILogger _logger = new LoggerConfiguration().CreateLogger();
    /// <summary>
    /// Set in InitializeAsync, which xUnit runs before each test, so the null! start values are
    /// never read.
    /// </summary>
    private WebApplication _server = null!;
    private ZendeNixConfig _config = null!;

    public async Task InitializeAsync()
    {
        // Port 0 lets the system pick a free port, and after StartAsync, Urls holds the address
        // actually bound.
        _server = ZendeNixServer.Build(["--urls", "http://127.0.0.1:0"]);
        await _server.StartAsync();
        // The trailing slash keeps relative paths such as guest/pay under the server root. ApiKey
        // and UserToken must equal the server's ApiKey and UserToken settings, or its middleware
        // answers 401.
        _config = new ZendeNixConfig
        {
            Server = _server.Urls.First() + "/", ApiKey = "local-api-key", UserToken = "local-user-token",
            PayLifetimeInSecond = 60, PosKey = "pos-1"
        };
    }

    public async Task DisposeAsync() => await _server.DisposeAsync();

    /// <summary>
    /// The handler argument lets a test wrap the client's HTTP handler, as the refund retry test
    /// does to count requests.
    /// </summary>
    private PaymentClient Payments(ZendeNixConfig? config = null, Func<HttpMessageHandler, HttpMessageHandler>? handler = null) =>
        new(_logger, config ?? _config, handler);

    /// <summary>
    /// Paths under /guest skip the key check, so no headers are sent. The server binds JSON without
    /// regard to case, so sale_token and tips land in Sale_token and Tips. EnsureSuccessStatusCode
    /// turns a refused payment (404, 409 or 410) into an exception.
    /// </summary>
    private async Task GuestPays(string saleToken, decimal tips)
    {
        using var http = new HttpClient { BaseAddress = new Uri(_config.Server) };
        (await http.PostAsJsonAsync("guest/pay", new { sale_token = saleToken, tips })).EnsureSuccessStatusCode();
    }

    /// <summary>
    /// This blocks on the payment because the tests that call it are synchronous. Once paid, Result
    /// is true, which /return requires.
    /// </summary>
    private string PaidOperation()
    {
        var token = Payments().Create(100).Data!.SaleToken;
        GuestPays(token, 0).Wait();
        return token;
    }

    [Fact]
    public async Task Create_with_items_and_staff_then_check_follows_the_payment()
    {
        var items = new List<OrderItem> { new() { Title = "Чай", Amount = 2, Price = 50 } };
        var staff = new List<Staff> { new() { Name = "Анна", Phone = "79990000001" } };
        var created = Payments().Create(100, items, staff).Data!;
        Assert.Equal(ResponseCode.Ok, created.Code);
        Assert.False(string.IsNullOrEmpty(created.QrKey));
        Assert.StartsWith("ws://", created.DataSocket.WebWocketServer);

        // Before the guest pays, the server reports status 1 and a null result.
        var pending = Payments().CheckPayment(created.SaleToken).Data!;
        Assert.Equal((1, (bool?)null), (pending.Status, pending.Result));

        await GuestPays(created.SaleToken, 15);
        var paid = Payments().CheckPayment(created.SaleToken).Data!;
        Assert.Equal((3, (bool?)true), (paid.Status, paid.Result));
        // Tips count in the total only once Result is true: 100 + 15 gives 115.
        Assert.Equal((100m, 15m, 115m), (paid.DataPay.StartCost, paid.DataPay.Tips, paid.DataPay.TotalCost));
    }

    [Fact]
    public void Create_for_a_sum_alone_and_its_errors_come_back_as_data()
    {
        Assert.Equal(ResponseCode.Ok, Payments().Create(10).Data!.Code);

        // The server refuses a cost of 0 with HTTP 400 and CodeError 403. The test expects the
        // body to be read into Data anyway.
        var zero = Payments().Create(0);
        Assert.False(zero.IsSuccessful);
        Assert.Equal(ResponseCodeError.InvalidRequestParameters, zero.Data!.CodeError);

        // An unknown token gets 404 with code 0 and CodeError 101.
        var unknown = Payments().CheckPayment("unknown").Data!;
        Assert.Equal((ResponseCode.Error, ResponseCodeError.OperationNotFound), (unknown.Code, unknown.CodeError));
    }

    [Fact]
    public void A_wrong_key_or_token_is_refused()
    {
        // The api-key header is checked first, so this gets CodeError 401. A wrong user token gets
        // 401 with CodeError 402, and the test checks only that status.
        var wrongKey = Payments(new ZendeNixConfig { Server = _config.Server, ApiKey = "x", UserToken = _config.UserToken }).Create(10).Data!;
        Assert.Equal(ResponseCodeError.InvalidKey, wrongKey.CodeError);
        var wrongToken = new PosClient(_logger, new ZendeNixConfig { Server = _config.Server, ApiKey = _config.ApiKey, UserToken = "x" }).GetPos();
        Assert.Equal(HttpStatusCode.Unauthorized, wrongToken.StatusCode);
    }

    [Fact]
    public void Cancel_ends_the_pending_operation_once()
    {
        var token = Payments().Create(10).Data!.SaleToken;
        // The server cancels the newest pending operation of the register, here the only one,
        // setting status 4 and result false.
        Assert.Equal(ResponseCode.Ok, Payments().Cancel().Data!.Code);
        Assert.Equal((4, (bool?)false), (Payments().CheckPayment(token).Data!.Status, Payments().CheckPayment(token).Data!.Result));

        // With nothing pending left, the second cancel gets 404 and CodeError 101.
        Assert.Equal(ResponseCodeError.OperationNotFound, Payments().Cancel().Data!.CodeError);
    }

    [Fact]
    public void Refund_of_a_paid_operation_succeeds_once()
    {
        var token = PaidOperation();
        Assert.Equal(ResponseCode.Ok, Payments().Return(token).Data!.Code);
        // The first refund marks the operation as returned, so the second gets 409 with CodeError
        // 103.
        Assert.Equal(ResponseCodeError.OperationInReturnStatus, Payments().Return(token).Data!.CodeError);
    }

    [Fact]
    public void Refund_of_an_unpaid_operation_is_tried_three_times_then_refused()
    {
        var token = Payments().Create(10).Data!.SaleToken;
        var counter = new CountingHandler();
        // The client hands its inner handler to this lambda, and the returned counter wraps it, so
        // every request passes through CountingHandler.SendAsync.
        var refund = Payments(handler: inner => { counter.InnerHandler = inner; return counter; }).Return(token);
        // An unpaid operation gets 404 on every request, and the test expects exactly three
        // requests to have reached the handler.
        Assert.Equal(ResponseCodeError.OperationNotFound, refund.Data!.CodeError);
        Assert.Equal(3, counter.Requests);
    }

    [Fact]
    public async Task Web_socket_wait_gets_the_payment_result()
    {
        var created = Payments().Create(40).Data!;
        var results = new List<OnPayCallbackResponce>();
        using var socket = new ZendeNixWebSocketClient(_logger);
        // The server holds the socket until the operation ends, then sends its state once. If the
        // guest has already paid, the completed Ended task lets it reply at once.
        var waiting = socket.PaymentWaiting(created.DataSocket.WebWocketServer, created.SaleToken, results.Add);
        await Task.Delay(300);
        await GuestPays(created.SaleToken, 5);
        // WaitAsync throws TimeoutException after 10 seconds, so a missing reply fails the test
        // instead of hanging it.
        await waiting.WaitAsync(TimeSpan.FromSeconds(10));

        var result = Assert.Single(results);
        // Once paid, the total is the cost plus tips: 40 + 5 = 45.
        Assert.Equal((created.SaleToken, true, 45m), (result.SaleToken, result.Result, result.DataPay.TotalCost));
        Assert.False(RxWebSocketEvent.IsDisconnectedEvent.Value);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task A_wait_ended_without_a_reply_raises_the_disconnect_flag_without_a_callback(bool closeConnection)
    {
        var created = Payments().Create(40).Data!;
        var called = false;
        using var socket = new ZendeNixWebSocketClient(_logger);
        // For a sale token it doesn't know, the stand-in sends a close frame instead of a reply.
        var waiting = socket.PaymentWaiting(created.DataSocket.WebWocketServer, closeConnection ? created.SaleToken : "unknown", _ => called = true);
        await Task.Delay(300);
        // With a known token, the server would wait for a payment that never comes, so only the
        // client's own close ends the wait.
        if (closeConnection)
            socket.CloseConnection();
        await waiting.WaitAsync(TimeSpan.FromSeconds(10));

        Assert.False(called);
        Assert.True(RxWebSocketEvent.IsDisconnectedEvent.Value);
    }

    [Fact]
    public void Registers_are_listed_and_created_up_to_the_limit()
    {
        var pos = new PosClient(_logger, _config);
        // The test expects the configuration to hold a single register with key pos-1.
        Assert.Equal("pos-1", Assert.Single(pos.GetPosList()!).PosKey);
        Assert.Equal("Бар", pos.CreatePost("Бар")!.PosName);
        Assert.NotNull(pos.CreatePost("Зал"));
        // The server refuses once the register count reaches RegisterLimit. With one configured
        // register and two created, this null holds only if RegisterLimit is 3.
        Assert.Null(pos.CreatePost("Терраса"));
        Assert.Equal(3, pos.GetPosList()!.Count);
    }

    [Fact]
    public void Without_a_server_the_register_list_is_empty()
    {
        // Binding and then releasing a listener gives a port with nothing listening, so the
        // connection is refused. The test expects an empty list rather than null or an exception.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var pos = new PosClient(_logger, new ZendeNixConfig { Server = $"http://127.0.0.1:{port}/", ApiKey = "k", UserToken = "t" });
        Assert.Empty(pos.GetPosList()!);
    }

    [Fact]
    public void Staff_are_listed()
    {
        var staff = new StaffClient(_logger, _config).GetStaff();
        Assert.True(staff.IsSuccessful);
        // The server writes lower-case name and phone keys, which Newtonsoft matches to Staff's
        // properties without regard to case. The expected order is that of the Staff section in
        // the server's configuration.
        Assert.Equal(["Анна", "Иван"], Newtonsoft.Json.JsonConvert.DeserializeObject<List<Staff>>(staff.Content!)!.Select(s => s.Name));
    }

    private sealed class CountingHandler : DelegatingHandler
    {
        public int Requests;

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Interlocked keeps the count exact even if requests overlap on several threads.
            Interlocked.Increment(ref Requests);
            return base.SendAsync(request, cancellationToken);
        }
    }
}
