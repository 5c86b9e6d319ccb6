/*
 * Sends and deletes push notifications through OneSignal's REST API, using the app id and REST key
 * given to the constructor. Both public calls build a request, and Enviar adds the Basic
 * authorization header, sends it synchronously on one HttpClient shared by all instances, and
 * returns the body text for Newtonsoft to deserialize; a non-success status throws an Exception
 * carrying that text.
 */
using lanbeTor.Entidades;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace lanbeTor.Auxiliares
{
    /// <summary>
    /// Envía y cancela notificaciones push por la API REST de OneSignal.
    /// </summary>
    public class OneSignalService
    {
        /// <summary>Dirección base de la API (ajuste OneSignal:Url).</summary>
        public static string UrlBase = "https://onesignal.com/api/v1/";
        private static readonly HttpClient _http = new HttpClient();
        private readonly string _appId;
        private readonly string _restApiKey;

        public OneSignalService(string appId, string restApiKey)
        {
            _appId = appId;
            _restApiKey = restApiKey;
        }

        /// <summary>
        /// Envía el asunto y el mensaje a los empleados de IdsEmpsEnviar (su id externo).
        /// </summary>
        public RespuestaOS EnviarNotificacion(Notificacion notificacion)
        {
            // Ids are split on commas, trimmed and empty ones dropped, so "3, ,7" targets external
            // ids 3 and 7; heading and text go only under the en language key.
            var cuerpo = new
            {
                app_id = _appId,
                headings = new { en = notificacion.Asunto },
                contents = new { en = notificacion.Mensaje },
                include_external_user_ids = (notificacion.IdsEmpsEnviar ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries),
                data = new { notificacion.nombre_app }
            };
            var peticion = new HttpRequestMessage(HttpMethod.Post, UrlBase + "notifications")
            {
                Content = new StringContent(JsonConvert.SerializeObject(cuerpo), Encoding.UTF8, "application/json")
            };
            return JsonConvert.DeserializeObject<RespuestaOS>(Enviar(peticion));
        }

        public RespuestaBorrar DeleteNotificacion(string idMensaje)
        {
            // Both ids are URL-escaped, and a null one becomes an empty string.
            var peticion = new HttpRequestMessage(HttpMethod.Delete, UrlBase + "notifications/" + Uri.EscapeDataString(idMensaje ?? "") + "?app_id=" + Uri.EscapeDataString(_appId ?? ""));
            return JsonConvert.DeserializeObject<RespuestaBorrar>(Enviar(peticion));
        }

        private string Enviar(HttpRequestMessage peticion)
        {
            peticion.Headers.Authorization = new AuthenticationHeaderValue("Basic", _restApiKey);
            using (HttpResponseMessage respuesta = _http.Send(peticion))
            {
                // Blocks on the read, so the whole call runs synchronously on the caller's thread.
                string texto = respuesta.Content.ReadAsStringAsync().Result;
                if (!respuesta.IsSuccessStatusCode)
                    throw new Exception(texto);
                return texto;
            }
        }
    }
}
