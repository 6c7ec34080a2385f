/*
 * Contract for listing the cash desks on the account and creating a new one by name.
 */
using Clients.ZendeNix.Models;
using RestSharp;
using System.Collections.Generic;

namespace Clients.ZendeNix.Pos
{
    /// <summary>
    /// работа с кассами
    /// </summary>
    public interface IPosClient
    {
        List<PosData>? GetPosList();

        RestResponse<List<PosData>> GetPos();

        PosData? CreatePost(string posName);
    }
}
