/*
 * Client of the Vendon service: HTTP + JSON with the API token as bearer, against the base address
 * of the setting "zenlera.Vending.Schnittstelle" / "BaseAddress" (set by the opener) or the one given.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace zenlera.Vending.Vendon.API
{
    public class MachineResponse
    {
        public List<Machine.Machine> Result { get; set; }
    }

    public class ProductsInMachineResponse
    {
        public ObservableCollection<Machine.Product> Result { get; set; }
    }

    public class Client
    {
        public static string DefaultBaseAddress { get; set; }

        private readonly string token;
        private readonly string baseAddress;

        public Client(string _Token, string _BaseAddress = null)
        {
            token = _Token;
            baseAddress = _BaseAddress ?? DefaultBaseAddress;
        }

        public MachineResponse GetMachineResponse()
        {
            return get<MachineResponse>("machines");
        }

        public ProductsInMachineResponse GetProductsInMachineResponse(long _MachineId)
        {
            return get<ProductsInMachineResponse>("machines/" + _MachineId + "/products");
        }

        private T get<T>(string _Path)
        {
            if (string.IsNullOrWhiteSpace(baseAddress))
                throw new InvalidOperationException("Keine Vendon-Adresse hinterlegt");

            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;
                client.Headers[HttpRequestHeader.Accept] = "application/json";
                // WebClient wirft bei jedem Status außer 2xx eine WebException
                string body = client.DownloadString(baseAddress.TrimEnd('/') + "/" + _Path);
                return JsonConvert.DeserializeObject<T>(body);
            }
        }
    }
}
