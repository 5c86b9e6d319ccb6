// Stand-in for three outside services the program talks to: an SMTP mail server, Meta's WhatsApp
// Cloud API (graph.facebook.com) and the OneSignal REST API. Listens on 127.0.0.1 only and records
// each mail, WhatsApp message and push it receives as a JSON file so a run can be read back.
// Arguments: <smtpPort> <httpPort> <folder>, defaults 2525 5081 ./.run/registro
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Stubs.Servicios
{
    public static class Servidor
    {
        static string carpeta;
        static int contador;
        static readonly ConcurrentDictionary<string, bool> notificaciones = new ConcurrentDictionary<string, bool>();
        static readonly JsonSerializerOptions opciones = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static void Main(string[] args)
        {
            int puertoSmtp = args.Length > 0 ? int.Parse(args[0]) : 2525;
            int puertoHttp = args.Length > 1 ? int.Parse(args[1]) : 5081;
            carpeta = Path.GetFullPath(args.Length > 2 ? args[2] : "./.run/registro");
            foreach (string sub in new[] { "mail", "whatsapp", "push" })
            {
                Directory.CreateDirectory(Path.Combine(carpeta, sub));
            }
            TcpListener escucha = new TcpListener(IPAddress.Loopback, puertoSmtp);
            escucha.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient cliente = await escucha.AcceptTcpClientAsync();
                    _ = Task.Run(() => SesionSmtp(cliente));
                }
            });
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            WebApplication app = builder.Build();
            app.Urls.Add("http://127.0.0.1:" + puertoHttp);
            // Any version segment and phone number id are accepted; the Cloud API rejects a phone
            // number id it does not know.
            app.MapPost("/{version}/{phoneNumberId}/messages", WhatsApp);
            app.MapPost("/api/v1/notifications", Push);
            app.MapDelete("/api/v1/notifications/{id}", CancelarPush);
            Console.WriteLine("SMTP 127.0.0.1:" + puertoSmtp + ", HTTP 127.0.0.1:" + puertoHttp + ", registro " + carpeta);
            app.Run();
        }

        static void Guardar(string sub, string prefijo, JsonObject registro)
        {
            string nombre = prefijo + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + Interlocked.Increment(ref contador) + ".json";
            File.WriteAllText(Path.Combine(carpeta, sub, nombre), registro.ToJsonString(opciones));
        }

        static async Task<JsonObject> LeerJson(HttpRequest req)
        {
            try
            {
                return JsonNode.Parse(await new StreamReader(req.Body).ReadToEndAsync()) as JsonObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static IResult Json(int estado, JsonNode cuerpo)
        {
            return Results.Text(cuerpo.ToJsonString(opciones), "application/json", Encoding.UTF8, estado);
        }

        static IResult ErrorGraph(int estado, string mensaje, int codigo)
        {
            return Json(estado, new JsonObject { ["error"] = new JsonObject { ["message"] = mensaje, ["type"] = "OAuthException", ["code"] = codigo, ["fbtrace_id"] = Guid.NewGuid().ToString("N") } });
        }

        static async Task<IResult> WhatsApp(HttpRequest req, string phoneNumberId)
        {
            string auth = req.Headers.Authorization.ToString();
            // Any non-empty bearer token is accepted; the Cloud API instead rejects an invalid or
            // expired token with an OAuthException.
            if (!auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) || auth.Substring(7).Trim() == "")
            {
                return ErrorGraph(401, "An access token is required to request this resource.", 104);
            }
            JsonObject cuerpo = await LeerJson(req);
            if (cuerpo == null)
            {
                return ErrorGraph(400, "(#100) Invalid JSON in request body", 100);
            }
            // Only the presence of these two fields is checked; the Cloud API also requires
            // messaging_product to be "whatsapp" and validates the recipient and the message
            // content.
            foreach (string campo in new[] { "messaging_product", "to" })
            {
                if (cuerpo[campo] == null)
                {
                    return ErrorGraph(400, "(#100) The parameter " + campo + " is required.", 100);
                }
            }
            string to = cuerpo["to"].ToString();
            Guardar("whatsapp", "", new JsonObject { ["phoneNumberId"] = phoneNumberId, ["token"] = auth.Substring(7).Trim(), ["body"] = cuerpo });
            return Json(200, new JsonObject
            {
                ["messaging_product"] = "whatsapp",
                ["contacts"] = new JsonArray(new JsonObject { ["input"] = to, ["wa_id"] = to.TrimStart('+') }),
                ["messages"] = new JsonArray(new JsonObject { ["id"] = "wamid." + Guid.NewGuid().ToString("N") })
            });
        }

        // The OneSignal REST key from "Authorization: Basic <key>" or "Key <key>"; null when missing.
        static string ClavePush(HttpRequest req)
        {
            Match m = Regex.Match(req.Headers.Authorization.ToString(), "^(Basic|Key) +(\\S+)", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[2].Value : null;
        }

        const string SinClave = "Please include a case-sensitive header of Authorization: Key <YOUR-REST-API-KEY-HERE> with a valid REST API key.";

        static IResult ErrorPush(int estado, string mensaje)
        {
            return Json(estado, new JsonObject { ["errors"] = new JsonArray(mensaje) });
        }

        static async Task<IResult> Push(HttpRequest req)
        {
            // Any key is accepted, whatever app_id it comes with; OneSignal checks the key against
            // the app.
            string clave = ClavePush(req);
            if (clave == null)
            {
                return ErrorPush(403, SinClave);
            }
            JsonObject cuerpo = await LeerJson(req);
            if (cuerpo == null || string.IsNullOrEmpty(cuerpo["app_id"]?.ToString()))
            {
                return ErrorPush(400, "app_id not found. You may be missing a Content-Type: application/json header.");
            }
            JsonArray ids = cuerpo["include_external_user_ids"] as JsonArray ?? cuerpo["include_aliases"]?["external_id"] as JsonArray;
            string id = Guid.NewGuid().ToString();
            notificaciones[id] = true;
            Guardar("push", "", new JsonObject { ["id"] = id, ["key"] = clave, ["body"] = cuerpo });
            // recipients counts the listed external ids, whereas OneSignal reports the subscribed
            // devices actually reached.
            return Json(200, new JsonObject { ["id"] = id, ["recipients"] = ids == null ? 0 : ids.Count, ["external_id"] = null });
        }

        static IResult CancelarPush(HttpRequest req, string id)
        {
            string clave = ClavePush(req);
            if (clave == null)
            {
                return ErrorPush(403, SinClave);
            }
            // Only ids issued by this process since it started can be cancelled, and app_id is
            // recorded but never checked.
            if (!notificaciones.TryRemove(id, out _))
            {
                return Json(400, new JsonObject { ["errors"] = new JsonArray("Notification not found"), ["success"] = false });
            }
            Guardar("push", "cancel-", new JsonObject { ["id"] = id, ["app_id"] = req.Query["app_id"].ToString(), ["key"] = clave });
            return Json(200, new JsonObject { ["success"] = true });
        }

        static async Task SesionSmtp(TcpClient cliente)
        {
            using (cliente)
            {
                NetworkStream red = cliente.GetStream();
                StreamReader lector = new StreamReader(red, new UTF8Encoding(false));
                StreamWriter w = new StreamWriter(red, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
                string from = null, usuario = null, linea;
                List<string> to = new List<string>();
                await w.WriteLineAsync("220 127.0.0.1 ESMTP Servicios stand-in");
                try
                {
                    while ((linea = await lector.ReadLineAsync()) != null)
                    {
                        string[] p = linea.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                        string verbo = p.Length > 0 ? p[0].ToUpperInvariant() : "";
                        string arg = p.Length > 1 ? p[1].ToUpperInvariant() : "", inicial = p.Length > 2 ? p[2] : null;
                        string respuesta = "250 2.0.0 Ok";
                        switch (verbo)
                        {
                            case "EHLO": respuesta = "250-127.0.0.1\r\n250-AUTH LOGIN PLAIN\r\n250-8BITMIME\r\n250 OK"; break;
                            case "HELO": respuesta = "250 127.0.0.1"; break;
                            // TLS is never offered, so a client that insists on STARTTLS cannot
                            // send mail here.
                            case "STARTTLS": respuesta = "454 4.7.0 TLS not available"; break;
                            case "NOOP": break;
                            case "QUIT": await w.WriteLineAsync("221 2.0.0 Bye"); return;
                            case "RSET": from = null; to.Clear(); break;
                            case "MAIL": from = Direccion(linea); to.Clear(); break;
                            case "RCPT":
                                if (from == null)
                                {
                                    respuesta = "503 5.5.1 Need MAIL first";
                                    break;
                                }
                                to.Add(Direccion(linea));
                                break;
                            // Any user name and password are accepted and the password is never
                            // stored, whereas a real server verifies them.
                            case "AUTH":
                                if (arg != "LOGIN" && arg != "PLAIN")
                                {
                                    respuesta = "504 5.5.4 Unrecognized authentication type";
                                    break;
                                }
                                if (inicial == null)
                                {
                                    await w.WriteLineAsync(arg == "LOGIN" ? "334 VXNlcm5hbWU6" : "334 ");
                                    inicial = await lector.ReadLineAsync();
                                }
                                string[] partes = Base64(inicial).Split('\0');
                                usuario = partes.Length > 1 ? partes[1] : partes[0];
                                if (arg == "LOGIN")
                                {
                                    await w.WriteLineAsync("334 UGFzc3dvcmQ6");
                                    await lector.ReadLineAsync();
                                }
                                respuesta = "235 2.7.0 Authentication successful";
                                break;
                            case "DATA":
                                if (to.Count == 0)
                                {
                                    respuesta = "503 5.5.1 Need RCPT first";
                                    break;
                                }
                                await w.WriteLineAsync("354 End data with <CR><LF>.<CR><LF>");
                                StringBuilder datos = new StringBuilder();
                                while ((linea = await lector.ReadLineAsync()) != null && linea != ".")
                                {
                                    datos.Append(linea.StartsWith(".") ? linea.Substring(1) : linea).Append("\r\n");
                                }
                                string raw = datos.ToString(), id = Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant();
                                Dictionary<string, string> h = Cabeceras(raw, out string cuerpo);
                                JsonArray lista = new JsonArray();
                                to.ForEach(t => lista.Add(t));
                                Guardar("mail", "", new JsonObject
                                {
                                    ["id"] = id, ["from"] = from, ["to"] = lista, ["user"] = usuario,
                                    ["subject"] = h.TryGetValue("Subject", out string asunto) ? DecodificarPalabras(asunto) : null,
                                    ["body"] = Texto(h, cuerpo) ?? "", ["raw"] = raw
                                });
                                from = null;
                                to.Clear();
                                respuesta = "250 2.0.0 Ok: queued as " + id;
                                break;
                            default: respuesta = "502 5.5.2 Command not recognized"; break;
                        }
                        await w.WriteLineAsync(respuesta);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        static string Base64(string s)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(s.Trim()));
        }

        static string Direccion(string resto)
        {
            int a = resto.IndexOf('<'), b = resto.IndexOf('>');
            return a >= 0 && b > a ? resto.Substring(a + 1, b - a - 1) : resto.Substring(resto.IndexOf(':') + 1).Trim().Split(' ')[0];
        }

        // Splits a MIME entity into its (unfolded) headers and body.
        static Dictionary<string, string> Cabeceras(string entidad, out string cuerpo)
        {
            Dictionary<string, string> h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            int fin = entidad.IndexOf("\r\n\r\n");
            string cab = fin < 0 ? entidad : entidad.Substring(0, fin);
            cuerpo = fin < 0 ? "" : entidad.Substring(fin + 4);
            foreach (string l in Regex.Replace(cab, "\r\n[ \t]+", " ").Split("\r\n"))
            {
                int dp = l.IndexOf(':');
                if (dp > 0)
                {
                    h[l.Substring(0, dp).Trim()] = l.Substring(dp + 1).Trim();
                }
            }
            return h;
        }

        static string Parametro(string valor, string nombre)
        {
            Match m = Regex.Match(valor ?? "", nombre + "=\"?([^\";]+)\"?", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value.Trim() : null;
        }

        // Returns the decoded text/html part (else text/plain) of an entity, skipping attachments.
        static string Texto(Dictionary<string, string> h, string cuerpo)
        {
            string tipo = h.TryGetValue("Content-Type", out string ct) ? ct : "text/plain";
            if (h.TryGetValue("Content-Disposition", out string cd) && cd.StartsWith("attachment", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            if (tipo.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
            {
                string limite = "--" + Parametro(tipo, "boundary");
                string plano = null;
                foreach (string parte in cuerpo.Split(limite).Skip(1))
                {
                    if (parte.StartsWith("\r\n"))
                    {
                        Dictionary<string, string> hp = Cabeceras(parte.Substring(2), out string cp);
                        string t = Texto(hp, cp.EndsWith("\r\n") ? cp.Substring(0, cp.Length - 2) : cp);
                        string tp = hp.GetValueOrDefault("Content-Type", "text/plain").ToLowerInvariant();
                        if (t != null && !tp.StartsWith("text/plain"))
                        {
                            return t;
                        }
                        plano ??= t;
                    }
                }
                return plano;
            }
            if (!tipo.StartsWith("text/", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            string cte = h.TryGetValue("Content-Transfer-Encoding", out string e) ? e.ToLowerInvariant() : "";
            byte[] bytes = cte == "base64" ? Convert.FromBase64String(Regex.Replace(cuerpo, "\\s", "")) : cte == "quoted-printable" ? QP(cuerpo, false) : Encoding.UTF8.GetBytes(cuerpo);
            return Codificacion(Parametro(tipo, "charset")).GetString(bytes);
        }

        static Encoding Codificacion(string nombre)
        {
            try
            {
                return nombre == null ? Encoding.UTF8 : Encoding.GetEncoding(nombre);
            }
            catch (ArgumentException)
            {
                return Encoding.UTF8;
            }
        }

        // Quoted-printable (and the Q encoding of RFC 2047 when q is true) to bytes.
        static byte[] QP(string s, bool q)
        {
            MemoryStream ms = new MemoryStream();
            s = q ? s.Replace('_', ' ') : Regex.Replace(s, "=\r\n", "");
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '=' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2]))
                {
                    ms.WriteByte(Convert.ToByte(s.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else
                {
                    byte[] b = Encoding.UTF8.GetBytes(s[i].ToString());
                    ms.Write(b, 0, b.Length);
                }
            }
            return ms.ToArray();
        }

        // RFC 2047: adjacent encoded words of one charset are joined before decoding.
        static string DecodificarPalabras(string valor)
        {
            StringBuilder sb = new StringBuilder();
            MemoryStream pendiente = new MemoryStream();
            string charset = null;
            int pos = 0;
            foreach (Match m in Regex.Matches(valor, "=\\?([^?]+)\\?([BbQq])\\?([^?]*)\\?="))
            {
                string entre = valor.Substring(pos, m.Index - pos);
                if (charset == null || entre.Trim() != "" || !charset.Equals(m.Groups[1].Value, StringComparison.OrdinalIgnoreCase))
                {
                    if (charset != null)
                    {
                        sb.Append(Codificacion(charset).GetString(pendiente.ToArray()));
                        pendiente.SetLength(0);
                    }
                    if (charset == null || entre.Trim() != "")
                    {
                        sb.Append(entre);
                    }
                }
                charset = m.Groups[1].Value;
                byte[] b = m.Groups[2].Value.ToUpperInvariant() == "B" ? Convert.FromBase64String(m.Groups[3].Value) : QP(m.Groups[3].Value, true);
                pendiente.Write(b, 0, b.Length);
                pos = m.Index + m.Length;
            }
            if (charset != null)
            {
                sb.Append(Codificacion(charset).GetString(pendiente.ToArray()));
            }
            return sb.Append(valor.Substring(pos)).ToString();
        }
    }
}
