/*
 * Contract for fetching the staff list as an untyped RestResponse, whose Content the caller
 * parses.
 */
using Clients.ZendeNix.Models;
using RestSharp;
using Serilog;

namespace Clients.ZendeNix.StaffClient
{
    /// <summary>
    /// интерфейс интеграции с серсисом ДОБРО
    /// </summary>
    public interface IStaffClient
    {
        ILogger Logger { get; set; }

        RestClient RestClient { get; set; }

        ZendeNixConfig Settings { get; }

        RestResponse GetStaff();
    }
}
