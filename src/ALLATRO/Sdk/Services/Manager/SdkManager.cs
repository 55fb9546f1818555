using ALLATRO.Sdk.Services.Interfaces;
using BestHTTP;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ALLATRO.Sdk.Services.Manager
{
    /// <summary>
    /// Keeps the SDK's services by type and builds the requests to the ad server, whose address
    /// comes from the Sdk/settings resource.
    /// </summary>
    public class SdkManager
    {
        static SdkManager instance;
        Dictionary<ServiceType, IG2Service> services = new Dictionary<ServiceType, IG2Service>();
        public string serverUrl;

        public static SdkManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SdkManager();
                    JsonConvert.PopulateObject((Resources.Load("Sdk/settings") as TextAsset).text, instance);
                }
                return instance;
            }
        }

        public void RegisterService(ServiceType type, IG2Service service)
        {
            services[type] = service;
        }

        public void UnregisterService(ServiceType type, IG2Service service)
        {
            if (services.ContainsKey(type) && services[type] == service)
            {
                services.Remove(type);
            }
        }

        /// <summary>
        /// False, with no request, while no server address is set.
        /// </summary>
        public bool PrepareRequest(string path, HTTPMethods method, OnRequestFinishedDelegate callback, out HTTPRequest request)
        {
            request = null;
            if (string.IsNullOrEmpty(serverUrl))
            {
                return false;
            }
            request = new HTTPRequest(new Uri(serverUrl + path), method, callback);
            return true;
        }
    }
}
