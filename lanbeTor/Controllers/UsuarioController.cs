/*
 * Serves user reads, saves and deletions by forwarding each request to a new UsuarioDA, returning
 * results as 200 and any exception message as 409. A second part moves an uploaded file out of a
 * per-upload temporary folder into a configured target folder under a freshly generated name, but
 * only after checking that the source path resolves inside that temporary folder. The public
 * ProcesarDocumento builds the DocumentoSave record and delegates to the private mover only for
 * the two allowed folder keys.
 */
using lanbeTor.DataAccess;
using lanbeTor.Entidades;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using System;

namespace lanbeTor.Controllers
{
    public class UsuarioController : ControllerBase
    {
        #region Constructores
        private IConfiguration _configuration;

        public UsuarioController(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        #endregion

        #region JSON
        [HttpGet]
        public IActionResult LeerUsuarios()
        {
            try
            {
                UsuarioDA dA = new UsuarioDA(_configuration);

                var res = dA.LeerUsuarios(Guid.Empty);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        [HttpGet]
        public IActionResult LeerRelProcsUsuario(Guid idUsuario, int idRol)
        {
            try
            {
                UsuarioDA dA = new UsuarioDA(_configuration);

                var res = dA.LeerRelProcsUsuario(idUsuario, idRol);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        /// <summary>
        /// The query parameters arrive as proceso, idUsuario, idDepartamento, but UsuarioDA
        /// receives idUsuario first and proceso second; keep that mapping when editing either
        /// signature.
        /// </summary>
        [HttpGet]
        public IActionResult LeerRelProcsUsuarioProceso(string proceso, Guid idUsuario, int idDepartamento)
        {
            try
            {
                UsuarioDA dA = new UsuarioDA(_configuration);

                var res = dA.LeerRelProcsUsuarioProceso(idUsuario, proceso, idDepartamento);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        /// <summary>
        /// roles is forwarded as a single string; any splitting or parsing of it happens in
        /// UsuarioDA.
        /// </summary>
        [HttpGet]
        public IActionResult LeerRelProcsUsuarioN(Guid idUsuario, string roles)
        {
            try
            {
                UsuarioDA dA = new UsuarioDA(_configuration);

                var res = dA.LeerRelProcsUsuarioN(idUsuario, roles);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        [HttpPost]
        public IActionResult GuardarUsuario([FromBody] UsuarioDSW proyecto)
        {
            try
            {
                UsuarioDA dA = new UsuarioDA(_configuration);

                var res = dA.ProcesarUsuario(proyecto);

                return new ObjectResult(res) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        /// <summary>
        /// Takes two ids, id and idUsuario, and passes them in that order to
        /// UsuarioDA.EliminarUsuario. That call returns nothing, so success is reported as a
        /// literal true with status 200.
        /// </summary>
        [HttpGet]
        public IActionResult EliminarUsuario(Guid id, Guid idUsuario)
        {
            try
            {
                UsuarioDA dA = new UsuarioDA(_configuration);
                dA.EliminarUsuario(id, idUsuario);

                return new ObjectResult(true) { StatusCode = StatusCodes.Status200OK };
            }
            catch (Exception ex)
            {
                return new ObjectResult(ex.Message) { StatusCode = StatusCodes.Status409Conflict };
            }

        }

        #endregion JSON

        #region Documentos
        /// <summary>
        /// Source is RutaTmp/TmpFolder/OriginalFN; target is the folder for opcion plus a new GUID
        /// with the original extension, so informe.pdf becomes &lt;guid&gt;.pdf. DocSave is reset
        /// to null when the source fails the check or is absent; a failing File.Move throws
        /// instead.
        /// </summary>
        private void ProcesarDocumento(DocumentoSave doc, Guid TmpFolder, string opcion = "RutaDocumentos")
        {
            string pathTemp = System.IO.Path.Combine(_configuration.GetSection("Configuracion")["RutaTmp"], TmpFolder.ToString());
            string carpeta = _configuration.GetSection("Configuracion")[opcion];

            doc.DocSave = Guid.NewGuid().ToString() + System.IO.Path.GetExtension(doc.OriginalFN);
            String destino = System.IO.Path.Combine(carpeta, doc.DocSave);
            String origen = System.IO.Path.Combine(pathTemp, doc.OriginalFN);

            if (!System.IO.Directory.Exists(carpeta))
            {
                System.IO.Directory.CreateDirectory(carpeta);
            }

            // If OriginalFN is rooted, Path.Combine discards pathTemp and returns it directly, and
            // if it contains .. it can point outside; the containment check rejects any result
            // that does not resolve inside pathTemp.
            if (EstaDentroDeCarpeta(origen, pathTemp) && System.IO.File.Exists(origen))
            {
                System.IO.File.Move(origen, destino);
            }
            else
            {
                doc.DocSave = null;
            }

        }

        /// <summary>
        /// Resolves both paths with GetFullPath, so .. segments are applied, then requires ruta to
        /// start with the folder plus one trailing separator. Folder /tmp/a with ruta /tmp/ab/f.txt
        /// fails, as does /tmp/a/../b/f.txt. The comparison is ordinal, hence case-sensitive.
        /// </summary>
        internal static bool EstaDentroDeCarpeta(string ruta, string carpeta)
        {
            string carpetaCompleta = System.IO.Path.GetFullPath(carpeta).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            string rutaCompleta = System.IO.Path.GetFullPath(ruta);

            return rutaCompleta.StartsWith(carpetaCompleta, StringComparison.Ordinal);
        }

        /// <summary>
        /// Any other opcion value returns the record with only OriginalFN set, and no file is
        /// touched.
        /// </summary>
        public Entidades.DocumentoSave ProcesarDocumento(string original, Guid TmpFolder, string opcion = "RutaDocumentos")
        {
            Entidades.DocumentoSave res = new DocumentoSave() { OriginalFN = original };

            // Solo las carpetas de documentos e imágenes reciben ficheros.
            if (opcion == "RutaDocumentos" || opcion == "RutaImagenes")
                ProcesarDocumento(res, TmpFolder, opcion);

            return res;
        }

        #endregion
    }
}
