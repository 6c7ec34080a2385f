// The library's example: one command per use of the library, against the server named in zendenix.json.
// dotnet run --project examples/ZendeNix.Example -- pos | create-pos NAME | staff | pay SUM [TITLE] | check TOKEN | cancel | refund TOKEN
using Clients.ZendeNix.Models;
using Clients.ZendeNix.Payment;
using Clients.ZendeNix.Pos;
using Clients.ZendeNix.StaffClient;
using Clients.ZendeNix.WebSocket;
using Newtonsoft.Json;
using Serilog;
using System.Globalization;

// The settings file is read from the output directory; if it is missing, the program throws before
// any command runs.
var settings = JsonConvert.DeserializeObject<ZendeNixConfig>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "zendenix.json")))!;
// Only errors reach the console, so the output is mostly the printed JSON.
var logger = new LoggerConfiguration().MinimumLevel.Error().WriteTo.Console().CreateLogger();
var payments = new PaymentClient(logger, settings);
var command = args.FirstOrDefault() ?? "";
string Arg(int i) => args.Length > i ? args[i] : "";
void Print(object? value) => Console.WriteLine(JsonConvert.SerializeObject(value, Formatting.Indented));
// Prints the parsed body, or the transport error message when there is no data.
void PrintResponse<T>(RestSharp.RestResponse<T> response) => Print((object?)response.Data ?? response.ErrorMessage);

switch (command)
{
    case "pos":
        Print(new PosClient(logger, settings).GetPosList());
        break;
    case "create-pos":
        Print(new PosClient(logger, settings).CreatePost(Arg(1)));
        break;
    case "staff":
        var staff = new StaffClient(logger, settings).GetStaff();
        Console.WriteLine(staff.Content ?? staff.ErrorMessage);
        break;
    case "pay":
        // Invariant culture makes "12.50" parse the same on every machine.
        var sum = decimal.Parse(Arg(1), CultureInfo.InvariantCulture);
        var items = new List<OrderItem> { new() { Title = args.Length > 2 ? Arg(2) : "Заказ", Amount = 1, Price = sum } };
        var created = payments.Create(sum, items);
        PrintResponse(created);
        // Any code other than Ok stops here, after the response has been printed.
        if (created.Data?.Code != Clients.ZendeNix.Enums.ResponseCode.Ok)
            break;
        Console.WriteLine("Waiting for the guest to pay…");
        // Each message from the socket is printed as JSON, and the client is disposed once
        // PaymentWaiting completes.
        using (var socket = new ZendeNixWebSocketClient(logger))
            await socket.PaymentWaiting(created.Data.DataSocket.WebWocketServer, created.Data.SaleToken, Print);
        break;
    case "check":
        PrintResponse(payments.CheckPayment(Arg(1)));
        break;
    case "cancel":
        PrintResponse(payments.Cancel());
        break;
    case "refund":
        PrintResponse(payments.Return(Arg(1)));
        break;
    default:
        Console.WriteLine("Commands: pos | create-pos NAME | staff | pay SUM [TITLE] | check TOKEN | cancel | refund TOKEN");
        break;
}
