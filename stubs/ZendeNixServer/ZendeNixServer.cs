// Stand-in for the QR payment service that Clients.ZendeNix calls: the same paths and JSON,
// kept in memory. POST /guest/pay stands for the guest's phone paying an operation.
using System.Net.WebSockets;
using System.Text.Json;

public record Register(string Name, string Key);

public record StaffMember(string Name, string Phone);

public record CreateRequest(decimal Cost, int Duration, string? Key);

public record KeyRequest(string? Key, string? Name, string? Sale_token, decimal Tips);

public class Operation
{
    public string SaleToken = Guid.NewGuid().ToString("N");
    public string QrKey = Guid.NewGuid().ToString("N")[..16];
    public required string Register;
    public decimal Cost;
    public DateTime Expires;
    public short Status = 1;
    public bool? Result;
    public bool Returned;
    public decimal Tips;
    public readonly TaskCompletionSource Ended = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public object DataPay => new
    {
        start_cost = Cost, cost = Cost, tips = Tips, cashback_spend = 0m, cashback_client = 0m, eqv = 0m,
        total_cost = Result == true ? Cost + Tips : 0m
    };

    public object State => new { sale_token = SaleToken, status = Status, result = Result, data_pay = DataPay };

    public void End(bool result)
    {
        Status = result ? (short)3 : (short)4;
        Result = result;
        Ended.TrySetResult();
    }
}

public static class ZendeNixServer
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
        var app = builder.Build();
        var config = app.Configuration;
        var registers = config.GetSection("Registers").Get<List<Register>>() ?? [];
        var staff = config.GetSection("Staff").Get<List<StaffMember>>() ?? [];
        var operations = new List<Operation>();
        var gate = new object();

        static IResult Fail(int status, int codeError, string error) =>
            Results.Json(new { code = 0, CodeError = codeError, error }, statusCode: status);
        static IResult Ok(object body) => Results.Json(body);

        app.Use(async (context, next) =>
        {
            var path = context.Request.Path.Value ?? "";
            if (path.StartsWith("/guest") || path == "/ws")
                await next();
            else if (context.Request.Headers["api-key"] != config["ApiKey"])
                await Fail(401, 401, "Ключ не найден").ExecuteAsync(context);
            else if (context.Request.Headers["user-token"] != config["UserToken"])
                await Fail(401, 402, "Не найдена касса: неверный токен пользователя").ExecuteAsync(context);
            else
                await next();
        });

        app.MapPost("/api/s1/operation/create", (CreateRequest body, HttpRequest request) =>
        {
            if (body.Cost <= 0)
                return Fail(400, 403, "Сумма операции должна быть больше нуля");
            lock (gate)
            {
                var register = body.Key is null ? registers.FirstOrDefault() : registers.Find(r => r.Key == body.Key);
                if (register is null)
                    return Fail(404, 411, "Касса не найдена");
                var operation = new Operation
                {
                    Register = register.Key, Cost = body.Cost,
                    Expires = body.Duration > 0 ? DateTime.UtcNow.AddSeconds(body.Duration) : DateTime.MaxValue
                };
                operations.Add(operation);
                return Ok(new
                {
                    code = 1, CodeError = 0, qrKey = operation.QrKey, sale_token = operation.SaleToken,
                    data_socket = new
                    {
                        socket_server = request.Host.Value, web_socket_server = $"ws://{request.Host}/ws",
                        access_token = operation.SaleToken
                    }
                });
            }
        });

        app.MapPost("/api/s1/operation/cancel", (KeyRequest body) =>
        {
            lock (gate)
            {
                var key = body.Key ?? registers.FirstOrDefault()?.Key;
                var operation = operations.LastOrDefault(o => o.Register == key && o.Status == 1);
                if (operation is null)
                    return Fail(404, 101, "Нет ожидающей операции на кассе");
                operation.End(false);
                return Ok(new { code = 1, CodeError = 0 });
            }
        });

        app.MapPost("/api/s1/operation/return", (KeyRequest body) =>
        {
            lock (gate)
            {
                var operation = operations.Find(o => o.SaleToken == body.Sale_token);
                if (operation is null || operation.Result != true)
                    return Fail(404, 101, "Операция не найдена или не оплачена");
                if (operation.Returned)
                    return Fail(409, 103, "Операция уже в возврате");
                operation.Returned = true;
                return Ok(new { code = 1, CodeError = 0 });
            }
        });

        app.MapGet("/operation/result", (string? sale_token) =>
        {
            lock (gate)
            {
                var operation = operations.Find(o => o.SaleToken == sale_token);
                return operation is null
                    ? Fail(404, 101, "Операция не найдена")
                    : Ok(new { code = 1, CodeError = 0, sale_token = operation.SaleToken, status = operation.Status, result = operation.Result, data_pay = operation.DataPay });
            }
        });

        app.MapGet("/api/s1/accounts", () =>
        {
            lock (gate)
                return Ok(registers.Select(r => new { name = r.Name, key = r.Key, active = true }).ToList());
        });

        app.MapPost("/api/s1/account/create", (KeyRequest body) =>
        {
            if (string.IsNullOrWhiteSpace(body.Name))
                return Fail(400, 403, "Не указано имя кассы");
            lock (gate)
            {
                if (registers.Count >= config.GetValue("RegisterLimit", 1))
                    return Fail(409, 412, "Достигнут лимит кол-ва создания касс");
                var register = new Register(body.Name, Guid.NewGuid().ToString("N")[..20]);
                registers.Add(register);
                return Ok(new { name = register.Name, key = register.Key, active = true });
            }
        });

        app.MapGet("/api/s1/staff", () => Ok(staff.Select(s => new { name = s.Name, phone = s.Phone })));

        app.MapPost("/guest/pay", (KeyRequest body) =>
        {
            lock (gate)
            {
                var operation = operations.Find(o => o.SaleToken == body.Sale_token);
                if (operation is null || operation.Status == 4)
                    return Fail(404, 101, "Операция не найдена или отменена");
                if (operation.Status == 3)
                    return Fail(409, 102, "Списание по данной операции уже выполнено");
                if (DateTime.UtcNow > operation.Expires)
                {
                    operation.End(false);
                    return Fail(410, 101, "Время операции истекло");
                }
                operation.Tips = body.Tips;
                operation.End(true);
                return Ok(new { code = 1, CodeError = 0, data_pay = operation.DataPay });
            }
        });

        app.UseWebSockets();
        app.Map("/ws", async context =>
        {
            if (!context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                return;
            }
            using var socket = await context.WebSockets.AcceptWebSocketAsync();
            var buffer = new byte[1024];
            var received = await socket.ReceiveAsync(buffer, context.RequestAborted);
            var token = JsonDocument.Parse(buffer.AsMemory(0, received.Count)).RootElement.GetProperty("sale_token").GetString();
            Operation? operation;
            lock (gate)
                operation = operations.Find(o => o.SaleToken == token);
            if (operation is not null)
            {
                await operation.Ended.Task.WaitAsync(context.RequestAborted);
                var message = JsonSerializer.SerializeToUtf8Bytes(operation.State);
                await socket.SendAsync(message, WebSocketMessageType.Text, true, context.RequestAborted);
            }
            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, operation is null ? "unknown sale_token" : "done", CancellationToken.None);
        });

        return app;
    }
}
