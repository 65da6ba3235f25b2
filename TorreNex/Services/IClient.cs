/*
 * Asynchronous contract for the app's server calls. It covers login, closest-store lookups by
 * coordinates, and pushing records, logs and pictures. It also covers registration and company
 * membership, update checks and sync-down queries, policy retrieval, password reset, and asset
 * picture fetches. Push calls report outcomes as SyncResult lists or a single SyncResultCode.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TorreNex.Models;
using TorreNex.Helper;
using TorreNex.Services.RestResponse;
using Plugin.Connectivity;
using Newtonsoft.Json.Converters;
using Torrenex.Services;
using TorreNex.ViewModels;

namespace TorreNex.Services
{
    public interface IClient
    {
        Task<InitialResponse> Login(string email, string password);

        Task<Stores> GetClosestStore(double lat, double lng, Type universe, int projectId);

        Task<Stores> GetClosestStoreM(double lat, double lng, Type universe, int projectId);

        /// <summary>
        /// Only ISync types are accepted, so each element carries the picture, sqliteid and status
        /// fields that interface declares.
        /// </summary>
        Task<List<SyncResult>> Put_Elements<T>(List<T> elements) where T : ISync; 

        Task<List<SyncResult>> Put_Log(string log);

        Task<SyncResultCode> Put_Picture(PictureCaptures picture, StreamContent image);

		Task<RegistrationResponse> Register_User(NewUser _newUser);

		Task<AddCompanyResponse> AddUserCompany(string _companyCode);

		Task<RestResponse<T>> GetCompanyUsers<T>();

        Task<Boolean> CheckForUpdates();

        Task<RestResponse<T>> Get_All<T>(LastSyncDown lastSync);

        Task<bool> UpdateSync();

        Task<bool> DeleteTimeStamp();

		Task<RestResult> PasswordReset(string email);

        Task<Policy_Response> GetPolicy();

		Task<RestResponse<Contents>> GetPolicy<Contents>(LastSyncDown lastSync);

		Task<QuickSyncResponse> GetUpdates();

        /// <summary>
        /// qrCode defaults to an empty string, so callers may pass only elementId.
        /// </summary>
        Task<string> Get_Asset_Picture(string elementId, string qrCode = "");
    }
}
