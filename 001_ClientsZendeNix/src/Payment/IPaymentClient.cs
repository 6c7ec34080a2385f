/*
 * Contract for payment calls: create an operation, cancel, return by sale token and check its
 * result. Each call answers with a RestResponse whose Data holds the service's code and error
 * text.
 */
using Clients.ZendeNix.Models;
using RestSharp;
using Serilog;
using System.Collections.Generic;

namespace Clients.ZendeNix.Payment;

/// <summary>
/// интерфейс интеграции с серсисом ДОБРО
/// </summary>
public interface IPaymentClient
{
    ILogger Logger { get; set; }

    RestClient RestClient { get; set; }

    ZendeNixConfig Settings { get; }

    RestResponse<CancelResponse> Cancel();

    RestResponse<CreateResponse> Create(decimal cost, List<OrderItem> items, List<Staff>? staff = null);

    /// <summary>
    /// Same as the full overload with an empty item list and no staff.
    /// </summary>
    RestResponse<CreateResponse> Create(decimal cost);

    RestResponse<ReturnResponse> Return(string saleToken);

    RestResponse<CheckPaymentResponse> CheckPayment(string saleToken);
}
