/*
 * Typed REST client for one resource URL: each method appends a path or query to ApiUrl and calls
 * the inherited WebApi methods, so authentication and error handling come from there. Reads and
 * TotalRows(string) throw on a failed status, while create, update and delete get default values
 * back. The R overloads let the response shape differ from T.
 */
using Pritarix.Standard.Azure.Models;
using Microsoft.WindowsAzure.MobileServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Pritarix.Standard.Azure.Services
{
    public class WebApiTable<T> : WebApi
    {
        private string _apiUrl = null;
        public string ApiUrl { get => _apiUrl; set => _apiUrl = value; }

        /// <summary>
        /// The methods below add "/", "/{id}" or "/Count" to ApiUrl themselves; e.g. with ApiUrl
        /// ".../items", ReadAsync(7) requests ".../items/7".
        /// </summary>
        public WebApiTable(string apiUrl, IAuthenticationBaseService authenticationBaseService) : base(authenticationBaseService)
        {
            ApiUrl = apiUrl;
        }

        public async Task<T> CreateAsync(T instance)
        {
            try
            {
                T returned;
                // A null instance is posted to ApiUrl itself with an empty body, any other to
                // ApiUrl plus a trailing slash as JSON; a failed status gives default(T).
                if (instance == null)
                    returned = await PostHttpStringContent<T, T>(ApiUrl, instance);
                else
                    returned = await PostHttpStringContent<T, T>(ApiUrl + "/", instance);
                return returned;
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public async Task<R> CreateAsync<R>(T instance)
        {
            try
            {
                R returned;
                if (instance == null)
                    returned = await PostHttpStringContent<T, R>(ApiUrl, instance);
                else
                    returned = await PostHttpStringContent<T, R>(ApiUrl + "/", instance);
                return returned;
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public async Task<T> UpdateAsync(T instance)
        {
            try
            {
                T returned;
                // No id goes in the path; the instance travels only in the JSON body.
                returned = await PutHttpStringContent<T, T>(ApiUrl + "/", instance);
                return returned;
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public async Task<R> UpdateAsync<R>(T instance)
        {
            try
            {
                R returned;
                returned = await PutHttpStringContent<T, R>(ApiUrl + "/", instance);
                return returned;
            }
            catch (Exception exc)
            {
                throw;
            }
        }
        public async Task<T> ReadAsync(int id)
        {
            try
            {
                T returned;
                // The id is formatted into the path, e.g. 7 gives ApiUrl/7; a non-success status
                // such as 404 throws.
                returned = await GetHttpStringContent<T>(ApiUrl + string.Format("/{0}",id));
                return returned;
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public async Task<R> ReadAsync<R>(string query = "")
        {
            try
            {
                R returned;
                // The query is appended verbatim with no separator, so it carries its own leading
                // "/" or "?"; e.g. "?top=5" gives ApiUrl?top=5, and the empty default requests
                // ApiUrl alone.
                returned = await GetHttpStringContent<R>(ApiUrl + query);
                return returned;
            }
            catch (Exception exc)
            {
                throw;
            }
        }


        public async Task<ICollection<T>> ReadAllAsync(string query = "")
        {
            try
            {
                ICollection<T> returned;
                // Expects a JSON array in the body; Json.NET fills the ICollection<T> interface
                // with a concrete list.
                returned = await GetHttpStringContent<ICollection<T>>(ApiUrl + query);
                return returned;
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public async Task<ICollection<R>> ReadAllAsync<R>(string query = "")
        {
            try
            {
                ICollection<R> returned;
                returned = await GetHttpStringContent<ICollection<R>>(ApiUrl + query);
                return returned;
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public async Task<IEnumerable<T>> ReadAllAsyncAsIEnumerable(string query = "")
        {
            IEnumerable<T> returned = null;
            try
            {
                ICollection<T> result;
                result = await GetHttpStringContent<ICollection<T>>(ApiUrl+query);
                // Returns the same collection object typed as IEnumerable<T>, without copying it.
                returned = result;
                return returned;
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public async Task<IEnumerable<R>> ReadAllAsyncAsIEnumerable<R>(string query = "")
        {
            IEnumerable<R> returned = null;
            try
            {
                ICollection<R> result;
                result = await GetHttpStringContent<ICollection<R>>(ApiUrl+query);
                returned = result;
                return returned;
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public async Task<IEnumerable<T>> ReadAllAsyncAsIEnumerable(IQueryable<T> query)
        {
            try
            {
                // Makes no HTTP call: it enumerates the caller's queryable and completes
                // synchronously despite the async signature.
                return query.AsEnumerable();
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public async Task<bool> DeleteAsync(int id)
        {
            try
            {
                T returned;
                returned = await DeleteHttpStringContent<T, T>(ApiUrl+string.Format("/{0}",id));
                // True only when the reply deserializes to a non-null T; a failed status yields
                // default(T), which for a reference type reads as false.
                return returned != null;
            }
            catch (Exception exc)
            {
                throw;
            }
        }


        public async Task<long> TotalRows(string queryString = "")
        {
            try
            {
                long returned;
                // Requests ApiUrl/Count plus the optional query and parses the body as a number;
                // e.g. body 42 gives 42.
                returned = await GetHttpStringContent<long>(ApiUrl + "/Count" + queryString);
                return returned;
            }
            catch (Exception exc)
            {
                throw;
            }
        }
        public async Task<long> TotalRows(Expression<Func<T, bool>> predicate)
        {
            try
            {
                // Downloads the full collection with no server-side filter, then counts in memory;
                // e.g. 10 fetched items of which 3 match the predicate return 3.
                var result = await ReadAllAsyncAsIEnumerable();
                var queryable = result.AsQueryable();
                return queryable.Count(predicate);
            }
            catch (Exception exc)
            {
                throw;
            }
        }
    }
}
