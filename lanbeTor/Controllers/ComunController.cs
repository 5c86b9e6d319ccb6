/*
 * Serves a set of shared HTTP endpoints. Each endpoint builds a data-access object from the
 * injected configuration, calls one method on it and wraps the outcome in a reply. Success gives
 * 200 with the result. Any exception gives 409 with its message, and some endpoints also copy that
 * message into a dsError response header. Beyond generic reads and stored-procedure calls, the
 * endpoints fill credential email templates and hand them to dsMail, and forward notification
 * requests to a service built from OneSignal settings. They also store uploaded external documents
 * under a root folder read from the database, and stream files back after checking that the
 * resolved path stays inside its allowed folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using lanbeTor.DataAccess;
using dsCore.Buscador;
using lanbeTor.Entidades;
using Newtonsoft.Json;
using dsCore.Tipos;
using dsCore.Comun;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Primitives;
using lanbeTor.Auxiliares;
using lanbeTor.Utiles;
using Microsoft.AspNetCore.Http;
using System.Linq;

namespace lanbeTor.Controllers
{
    /// <summary>
    /// The JSON content type applies to the ObjectResult replies; the File and Content replies set
    /// their own type.
    /// </summary>
    [Produces("application/json")]
    public class ComunController : Controller
    {
        /// <summary>
        /// Supplied by dependency injection; every action passes it to a new data-access object, so
        /// no data-access instance is shared between requests.
        /// </summary>
        private IConfiguration _configuration;
        public ComunController(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// On failure the message goes both into the 409 body and into the dsError header, so a
        /// caller can read it without parsing the body.
        /// </summary>
        [HttpPost]
        public IActionResult LeerLista([FromBody] CriterioBusqueda criterio)
        {
            ObjectResult objetoRetorno;

            try
            {
                LecturasDA acceso = new LecturasDA(_configuration);
                ResultadoBusqueda res = acceso.LeerLista(criterio);

                objetoRetorno = new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };

            }
            catch (Exception ex)
            {
                objetoRetorno = new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
                Request.HttpContext.Response.Headers.Add("dsError", ex.Message);
            }

            return objetoRetorno;
        }

        /// <summary>
        /// Unlike LeerLista, the body is a JSON string whose text is itself the JSON of an
        /// EntidadBusqueda, so clients send the entity encoded twice; malformed inner text makes
        /// DeserializeObject throw, and the reply becomes 409.
        /// </summary>
        [HttpPost]
        public IActionResult LeerUno([FromBody] string strEntidad)
        {
            ObjectResult objetoRetorno;

            try
            {
                EntidadBusqueda Entidad = JsonConvert.DeserializeObject<EntidadBusqueda>(strEntidad);

                LecturasDA acceso = new LecturasDA(_configuration);
                object res = acceso.LeerUno(Entidad);

                objetoRetorno = new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                objetoRetorno = new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

            return objetoRetorno;
        }

        /// <summary>
        /// Returns whatever ParamUsu SeguridadDA.PruebaConexion yields; any exception it raises
        /// becomes a 409 carrying the message.
        /// </summary>
        [HttpGet]
        public IActionResult PruebaConexion()
        {
            ObjectResult objetoRetorno;

            try
            {
                SeguridadDA acceso = new SeguridadDA(_configuration);
                ParamUsu res = acceso.PruebaConexion();

                objetoRetorno = new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                objetoRetorno = new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

            return objetoRetorno;

        }

        /// <summary>
        /// escalar is not in the body, so it binds from the query string or route and defaults to
        /// false; true routes the call to EjecutarProcedimientoEscalar, false to
        /// EjecutarProcedimientoAlmacenado.
        /// </summary>
        [HttpPost]
        public IActionResult EjecutarProcedimientoObj([FromBody] Procedimiento proc, bool escalar = false)
        {
            ObjectResult objetoRetorno;

            try
            {
                GenericoDA acceso = new GenericoDA(_configuration);
                object res;
                if (escalar)
                {
                    res = acceso.EjecutarProcedimientoEscalar(proc);
                }
                else
                {
                    res = acceso.EjecutarProcedimientoAlmacenado(proc);
                }

                objetoRetorno = new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                objetoRetorno = new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

            return objetoRetorno;
        }

        /// <summary>
        /// Same dispatch as EjecutarProcedimientoObj, but the Procedimiento arrives as a JSON
        /// string inside the body and is deserialized here, as in LeerUno.
        /// </summary>
        [HttpPost]
        public IActionResult EjecutarProcedimiento([FromBody] string strproc, bool escalar = false)
        {
            ObjectResult objetoRetorno;

            try
            {
                Procedimiento Entidad = JsonConvert.DeserializeObject<Procedimiento>(strproc);

                GenericoDA acceso = new GenericoDA(_configuration);
                object res;
                if (escalar)
                {
                    res = acceso.EjecutarProcedimientoEscalar(Entidad);
                }
                else
                {
                    res = acceso.EjecutarProcedimientoAlmacenado(Entidad);
                }

                objetoRetorno = new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                objetoRetorno = new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

            return objetoRetorno;
        }

        [HttpPost]
        public IActionResult EnviarEmailCredenciales([FromBody] Empleado emple)
        {
            ObjectResult objetoRetorno;
            try
            {
                GenericoDA acceso = new GenericoDA(_configuration);
                // A single call returns the mail account and, through out parameters, the body
                // template and the user's name, password and PIN; the DatosEmail output is
                // discarded.
                Cuenta cuenta = acceso.LeerEnviarEmailCredenciales(emple.IdUsuario.ToString(), out DatosEmail _, out string cuerpo, out string user, out string pass, out string pin);

                // A missing account or an empty template stops the request before anything is
                // sent, and the message becomes the 409 body.
                if (cuenta == null)
                {
                    throw new Exception("No se ha configurado ninguna cuenta de correo");
                }
                if (string.IsNullOrEmpty(cuerpo))
                {
                    throw new Exception("No se ha configurado ningún cuerpo de email");
                }

                // A null name part adds nothing but its separating space stays, e.g. Ana, Ruiz and
                // null give "Ana Ruiz ".
                string nombreEmple = emple.Nombre + " " + emple.Apellido1 + " " + emple.Apellido2;

                // The PIN text is only built when a PIN exists; otherwise the #%PIN%# marker is
                // replaced by an empty string.
                string textoPin = "";
                if (!string.IsNullOrEmpty(pin))
                {
                    textoPin = "PIN: " + pin;
                }
                // Each Replace substitutes every occurrence of its marker; a null value removes
                // the marker, and a value that itself contains a later marker would be substituted
                // again by the following Replace.
                cuerpo = cuerpo.Replace("#%Empleado%#", nombreEmple);
                cuerpo = cuerpo.Replace("#%Usuario%#", user);
                cuerpo = cuerpo.Replace("#%Contrasena%#", pass);
                cuerpo = cuerpo.Replace("#%PIN%#", textoPin);
                // #%Enlace%# becomes the Configuracion:RutaAplicacion setting, or an empty string
                // when that setting is absent.
                cuerpo = cuerpo.Replace("#%Enlace%#", _configuration.GetSection("Configuracion")["RutaAplicacion"] ?? "");

                MailEnvio email;

                // The sender is the account's Usuario; there are no attachments and the subject is
                // fixed.
                email = new MailEnvio
                {
                    Cuenta = cuenta,
                    Mail = new Mail
                    {
                        Destinatario = emple.Email,
                        Texto = cuerpo,
                        Remitente = cuenta.Usuario,
                        ListaAdjuntos = new List<AdjuntoMail>(),
                        Asunto = "Credenciales de acceso RRHHH"
                    }
                };
                if (email!=null)
                {
                    // Sending is skipped when the employee has no email address, yet the reply is
                    // still 200.
                    if (!string.IsNullOrEmpty(email.Mail?.Destinatario))
                    {
                        dsMail.EnviarEmail(email);
                    }
                }

                // The reply echoes the employee as received, not anything read from the database.
                objetoRetorno = new ObjectResult(emple) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                objetoRetorno = new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

            return objetoRetorno;
        }

        [HttpPost]
        public IActionResult EnviarEmailCredencialesList([FromBody] List<Empleado> emple)
        {
            ObjectResult objetoRetorno;
            try
            {
                // Only employees with an IdUsuario and a non-empty Email receive a mail; the rest
                // are left out of the data call and the loop.
                var empleados = emple.FindAll(f => f.IdUsuario.HasValue && !string.IsNullOrEmpty(f.Email)).ToList();

                GenericoDA acceso = new GenericoDA(_configuration);
                // One call returns the account, the shared body template and the credentials of
                // every selected user.
                Cuenta cuenta = acceso.LeerEnviarEmailCredencialesList(empleados, out DatosEmail _, out string cuerpoOriginal,out List<UsuarioEmail> listaUsuarios);

                if (cuenta == null)
                {
                    throw new Exception("No se ha configurado ninguna cuenta de correo");
                }
                if (string.IsNullOrEmpty(cuerpoOriginal))
                {
                    throw new Exception("No se ha configurado ningún cuerpo de email");
                }
                string cuerpo = cuerpoOriginal;

                foreach (var empleado in empleados)
                {
                    // Reset to the untouched template each pass; otherwise the markers would
                    // already be replaced with the previous employee's data.
                    cuerpo = cuerpoOriginal;
                    string nombreEmple = empleado.Nombre + " " + empleado.Apellido1 + " " + empleado.Apellido2;

                    // An exception anywhere in the loop ends it with a 409, while mails already
                    // sent to earlier employees stay sent.
                    var usuInfo=listaUsuarios.Find(f => f.IdUsuario == empleado.IdUsuario);
                    string textoPin = "";
                    if (!string.IsNullOrEmpty(usuInfo.PIN))
                    {
                        textoPin = "PIN: " + usuInfo.PIN;
                    }
                    cuerpo = cuerpo.Replace("#%Empleado%#", nombreEmple);
                    cuerpo = cuerpo.Replace("#%Usuario%#", usuInfo.NombreUsuario);
                    cuerpo = cuerpo.Replace("#%Contrasena%#", usuInfo.Password);
                    cuerpo = cuerpo.Replace("#%PIN%#", textoPin);
                    // Same link substitution as the single-employee version, read from
                    // configuration on every pass.
                    cuerpo = cuerpo.Replace("#%Enlace%#", _configuration.GetSection("Configuracion")["RutaAplicacion"] ?? "");

                    MailEnvio email = new MailEnvio
                    {
                        Cuenta = cuenta,
                        Mail = new Mail
                        {
                            Destinatario = empleado.Email,
                            Texto = cuerpo,
                            Remitente = cuenta.Usuario,
                            ListaAdjuntos = new List<AdjuntoMail>(),
                            Asunto = "Credenciales de acceso RRHHH"
                        }
                    };

                    if (email != null)
                    {
                        if (!string.IsNullOrEmpty(email.Mail?.Destinatario))
                        {
                            dsMail.EnviarEmail(email);
                        }
                    }
                }


                // The reply is the list as received, including employees filtered out above, so it
                // does not show who actually got a mail.
                objetoRetorno = new ObjectResult(emple) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                objetoRetorno = new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

            return objetoRetorno;
        }

        /// <summary>
        /// Returns the text GenericoDA.LeerHtmlInicio builds for the given employee id, or 409 with
        /// the message.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> LeerHtmlInicio(int idEmpleado)
        {
            try
            {
                GenericoDA acceso = new GenericoDA(_configuration);
                string res = acceso.LeerHtmlInicio(idEmpleado);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };

            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }

        /// <summary>
        /// Returns the Configuracion object read through GenericoDA, or 409 with the message.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> LeerConfiguracion()
        {                                           
            try
            {
                GenericoDA acceso = new GenericoDA(_configuration);
                Configuracion res  = acceso.LeerConfiguracion();

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }

        /// <summary>
        /// Streams a file from a folder under Configuracion:PathAct; the reply for a bad name or
        /// path is a plain-text 200 "Archivo no encontrado", not an error status.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> DescargarAct(string filename, string ubicacionAct)
        {
            try
            {
                if (filename == null)
                    return Content("Archivo no encontrado");

                string strubiRaiz = _configuration["Configuracion:PathAct"];
                if (string.IsNullOrWhiteSpace(ubicacionAct))
                {
                    // A blank or missing location falls back to Configuracion:UbicaActDef.
                    ubicacionAct = _configuration["Configuracion:UbicaActDef"];
                }
                // Plain string concatenation with no separator added, so the two settings must
                // already join into a valid folder path.
                string dirAct = strubiRaiz + ubicacionAct;
                string path = Path.Combine(dirAct, filename);

                // The first test rejects a location such as ..\otra that resolves outside the
                // root; the second rejects a filename that climbs out of dirAct or is itself an
                // absolute path, since Path.Combine then drops dirAct.
                if (!RutaCompleta(dirAct).StartsWith(RutaCompleta(strubiRaiz), ComparacionRutas()) || !RutaDentroDe(path, dirAct))
                    return Content("Archivo no encontrado");

                // The whole file is buffered in memory before replying.
                var memory = new MemoryStream();
                using (var stream = new FileStream(path, FileMode.Open))
                {
                    await stream.CopyToAsync(memory);
                }
                // Rewound so the response reads from the start instead of from the end left by the
                // copy.
                memory.Position = 0;
                var contentType = GetContentType(path) ?? "application/octet-stream";
                return File(memory, contentType, Path.GetFileName(path));

            }
            catch (Exception ex)
            {
                var retorno = new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
                // As in LeerLista, the message is also exposed in the dsError header.
                Request.HttpContext.Response.Headers.Add("dsError", ex.Message);
                return retorno;
            }
        }
        /// <summary>
        /// Windows paths are compared ignoring case, other systems compare them exactly.
        /// </summary>
        private static StringComparison ComparacionRutas()
        {
            return OperatingSystem.IsWindows() ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
        }
        /// <summary>
        /// Null or empty is treated as the current directory; relative paths resolve against the
        /// process working directory, and ".." segments are collapsed.
        /// </summary>
        private static string RutaCompleta(string ruta)
        {
            return Path.GetFullPath(string.IsNullOrEmpty(ruta) ? "." : ruta);
        }
        /// <summary>
        /// A separator is appended to the base before comparing, so with base /docs/abc,
        /// /docs/abc/x.pdf passes while /docs/abcd/x.pdf fails.
        /// </summary>
        private static bool RutaDentroDe(string ruta, string raiz)
        {
            string baseCompleta = RutaCompleta(raiz);
            if (!baseCompleta.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseCompleta += Path.DirectorySeparatorChar;
            }
            return RutaCompleta(ruta).StartsWith(baseCompleta, ComparacionRutas());
        }
        /// <summary>
        /// The extension is lowercased, so a.PDF maps like a.pdf; an unknown or missing extension
        /// makes the lookup throw, which becomes null and, in the callers,
        /// application/octet-stream.
        /// </summary>
        private string GetContentType(string path)
        {
            var types = GetMimeTypes();
            var ext = Path.GetExtension(path).ToLowerInvariant();
            try
            {
                return types[ext];
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// A new table is built on every call; keys are lowercase and include the dot, matching
        /// what GetContentType looks up.
        /// </summary>
        private Dictionary<string, string> GetMimeTypes()
        {
            return new Dictionary<string, string>
            {
                {".bin", "application/octet-stream"},
                {".zip", "application/zip"},
                {".xml", "application/xml"},
                {".pdf", "application/pdf"},
                {".doc", "application/vnd.ms-word"},
                {".docx", "application/vnd.ms-word"},
                {".xls", "application/vnd.ms-excel"},
                {".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"},
                {".png", "image/png"},
                {".jpg", "image/jpeg"},
                {".jpeg", "image/jpeg"},
                {".gif", "image/gif"},
                {".csv", "text/csv"}
            };
        }

        /// <summary>
        /// Replies with plain text holding the id and the URL generated for this same action.
        /// </summary>
        public IActionResult LeerP(int id)
        {
            CriterioBusqueda criterio = new CriterioBusqueda();
            ObjectResult objetoRetorno;

            try
            {
                string strTest = Url.Action("LeerP");

                return Content(string.Format("See {0} {1}, it's really great.", id, strTest));
            }
            catch (Exception ex)
            {
                objetoRetorno = new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
                Request.HttpContext.Response.Headers.Add("dsError", ex.Message);
            }

            return objetoRetorno;
        }

        /// <summary>
        /// Builds the service from OneSignal:AppId and OneSignal:RestKey on each request and
        /// returns its response to the caller unchanged, or 409 with the message.
        /// </summary>
        [HttpPost]
        public IActionResult EnviarNotificacion([FromBody] Notificacion notificacion)
        {
            try
            {

                var appId = _configuration["OneSignal:AppId"];
                var restApiKey = _configuration["OneSignal:RestKey"];


                var oneService = new OneSignalService(appId, restApiKey);
                var response = oneService.EnviarNotificacion(notificacion);

                return new ObjectResult(response) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };

            }

        }

        /// <summary>
        /// IdMen comes from the query string and is passed unchanged to DeleteNotificacion.
        /// </summary>
        [HttpGet]
        public IActionResult CancelarNotificacion(string IdMen)
        {
            try
            {

                var appId = _configuration["OneSignal:AppId"];
                var restApiKey = _configuration["OneSignal:RestKey"];

                var oneService = new OneSignalService(appId, restApiKey);
                var response = oneService.DeleteNotificacion(IdMen);

                return new ObjectResult(response) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };

            }
        }
        /// <summary>
        /// Expects a multipart form: the first file holds the DocumentoExt as JSON, and a second
        /// file carries the document content when one is stored.
        /// </summary>
        [HttpPost]
        public IActionResult SalvarDocuExt([FromForm]  byte xx)
        {
            DocumentoExt doc = null;
            ObjectResult objetoRetorno = null;

            // A non-form request or a form with no files gets a 409 without trying to read
            // anything.
            if (Request.HasFormContentType && Request.Form.Files.Count > 0)
            {
                try
                {

                    // Leer Json de entidad
                    var jsonFile = Request.Form.Files[0];
                    using (var reader = new StreamReader(jsonFile.OpenReadStream()))
                    {
                        var json = reader.ReadToEnd();
                        doc = JsonConvert.DeserializeObject<DocumentoExt>(json);
                    }
                    // An empty JSON file, or one holding the literal null, yields no document and
                    // gets a 409 with NO DOCUEXT.
                    if (doc==null)
                    {
                        objetoRetorno = new ObjectResult("NO DOCUEXT") { StatusCode = StatusCodes.Status409Conflict };
                        return objetoRetorno;
                    }

                    // A file is stored when the transaction type is consultar, or when it is an
                    // insertion with ArcSus set; any other case only persists the metadata.
                    if (doc.TipoTrans == TTipoTransaccion.consultar || (doc.ArcSus && doc.TipoTrans == TTipoTransaccion.Insercion))
                    {
                        // If the form carries a single file, this index throws and the catch turns
                        // it into a 409.
                        var fileGrid = Request.Form.Files[1];
                        var stream = new MemoryStream();
                        fileGrid.CopyTo(stream);
                        // Rewound so the save helper reads the upload from its beginning.
                        stream.Position = 0;

                        string strDirSave = LeerPathRaiz();

                        // The root folder is created on first use.
                        if (!Directory.Exists(strDirSave))
                        {
                            Directory.CreateDirectory(strDirSave);
                        }

                        // DocSave keeps the name the helper stored the file under, while Documento
                        // is cut to its bare file name, e.g. carpeta/a.pdf becomes a.pdf.
                        string nombreFich = FileHelpers.SalvarEnDiscoConGuid(stream, strDirSave, doc.Documento);
                        doc.DocSave = nombreFich;

                        doc.Documento = Path.GetFileName(doc.Documento);
                    }

                    // The document record is saved through GenericoDA whether or not a file was
                    // stored, and its result is the 200 body.
                    GenericoDA acceso = new GenericoDA(_configuration);
                    var resultado = acceso.SalvarDocuExt(doc);
                    objetoRetorno = new ObjectResult(resultado) { StatusCode = StatusCodes.Status200OK };

                }
                catch (Exception ex)
                {
                    objetoRetorno = new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
                }
            }
            else
            {
                objetoRetorno = new ObjectResult("Numero de Ficheros Incorrecto") { StatusCode = StatusCodes.Status409Conflict };
            }

            return objetoRetorno;
        }

        /// <summary>
        /// Lists the external documents attached to one origin and origin id, or 409 with the
        /// message.
        /// </summary>
        [HttpGet]
        public IActionResult LeerDocumentosExternos(string origen, int idOrigen)
        {
            ObjectResult objetoRetorno;

            try
            {
                GenericoDA acceso = new GenericoDA(_configuration);
                List<DocumentoExt> datos = acceso.LeerDocumentosExternos(origen,idOrigen);

                objetoRetorno = new ObjectResult(datos) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                objetoRetorno = new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };

            }

            return objetoRetorno;
        }

        /// <summary>
        /// Streams a stored document from the root folder; documento is expected to be the stored
        /// name kept in DocSave.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> DescargarDoc(string documento)
        {
            try
            {
                string strDirSave = LeerPathRaiz();

                string path = Path.Combine(strDirSave, documento);

                // Path.Combine drops the root when documento is absolute, so the check runs on the
                // combined full path and rejects anything outside the root.
                if (!RutaDentroDe(path, strDirSave))
                    return Content("Archivo no encontrado");

                var memory = new MemoryStream();
                using (var stream = new FileStream(path, FileMode.Open))
                {
                    await stream.CopyToAsync(memory);
                }
                memory.Position = 0;
                var contentType = GetContentType(path) ?? "application/octet-stream";
                return File(memory, contentType, Path.GetFileName(path));

            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }


        /// <summary>
        /// Deletes a document record through GenericoDA and replies 1 on success.
        /// </summary>
        [HttpGet]
        public IActionResult BorrarDocumento(int idDocumento)
        {
            ObjectResult objetoRetorno;

            try
            {
                GenericoDA acceso = new GenericoDA(_configuration);
                acceso.BorrarDocuExt(idDocumento);

                objetoRetorno = new ObjectResult(1) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                objetoRetorno = new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

            return objetoRetorno;
        }
        /// <summary>
        /// Reads the documents root folder by running a scalar stored procedure with no parameters.
        /// </summary>
        private  string LeerPathRaiz()
        {
            GenericoDA acceso = new GenericoDA(_configuration);

            // Leer Path Documentos
            Procedimiento proc = new Procedimiento
            {
                NombreProcedimiento = "Expedientes.LeerPathDocuExpeGen",
                ListaParametros = new List<ParametroProc>()
            };
            // A result that is not a string becomes null here, and the Replace that follows
            // throws; the callers turn that into a 409.
            string resultRaiz = acceso.EjecutarProcedimientoEscalar(proc) as string;
            // Double quotes are removed and forward slashes become hyphens, e.g. "X/Y" with its
            // quotes gives X-Y.
            resultRaiz =resultRaiz.Replace("\"", "").Replace("/", "-");

            return resultRaiz;

        }
    }
}
