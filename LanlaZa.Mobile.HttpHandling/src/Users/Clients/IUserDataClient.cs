/*
 * Declares a disposable client that fetches a list of DataService entries asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanlaZa.Mobile.HttpHandling.Users.Dto;

namespace LanlaZa.Mobile.HttpHandling.Users.Clients
{
    public interface IUserDataClient : IDisposable
    {
        Task<List<DataService>> GetDataServices();
    }
}
