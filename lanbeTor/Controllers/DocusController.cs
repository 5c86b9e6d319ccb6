/*
 * Serves generated report files and one fixed image. VisualizarDocumento and
 * VisualizarConsultaTiemposEmpleado ask ImpresionDA to generate a report, get a file path back and
 * hand it to GetInforme, which streams the file as a PDF. ImpresionDA is built per request from
 * the configuration and a print-type code, which comes from the query or is fixed to "T" for the
 * time query. GetInforme is also an action in its own right, so its folder check applies both to
 * internal calls and to paths that clients send directly.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace lanbeTor.Controllers
{
    public class DocusController : ControllerBase
    {
        private IConfiguration _configuration;
        private IWebHostEnvironment HostEnvironment { get; }

        public DocusController(IConfiguration configuration, IWebHostEnvironment hostEnvironment)
        {
            HostEnvironment = hostEnvironment;
            _configuration = configuration;
        }

        [HttpGet]
        public async Task<IActionResult> GetPicture1()
        {
            // The path is relative to the content root. If the file is absent, PhysicalPath is
            // null and the read throws, and with no try block here that exception leaves the
            // action unhandled.
            var fileInfo = HostEnvironment.ContentRootFileProvider.GetFileInfo("Docus/1.jpg");
            byte[] bytes = await System.IO.File.ReadAllBytesAsync(fileInfo.PhysicalPath);
            return File(bytes, "image/jpeg");
        }

        [HttpGet]
        public async Task<IActionResult> VisualizarDocumento(int id, string impreso)
        {
            try
            {
                string path;
                string respuesta;
                DataAccess.ImpresionDA impresion = new DataAccess.ImpresionDA(_configuration, impreso);
                path = impresion.Imprimir(id, out respuesta);

                return await GetInforme(path);
            }
            catch (System.Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }

        [HttpPost]
        public async Task<IActionResult> VisualizarConsultaTiemposEmpleado([FromBody] List<Entidades.DatosCalendarioJornada> tiempos)
        {
            string impreso = "T";
            DataAccess.ImpresionDA impresionDA = new DataAccess.ImpresionDA(_configuration, impreso);
            string respuesta = null;
            string path = impresionDA.ImprimirConsultaTiemposEmpleado(tiempos, out respuesta);

            return await GetInforme(path);
        }

        [HttpGet]
        public IActionResult ObtenerPathDocumento(int id, string impreso)
        {
            try
            {
                string path;
                string respuesta;
                DataAccess.ImpresionDA impresion = new DataAccess.ImpresionDA(_configuration, impreso);
                path = impresion.Imprimir(id, out respuesta);

                // Returns the text Imprimir writes to its out parameter, not the generated path,
                // which this action discards.
                return new ObjectResult(respuesta) { StatusCode = StatusCodes.Status200OK };
            }
            catch (System.Exception error)
            {
                return new ObjectResult(error.Message) { StatusCode = StatusCodes.Status409Conflict };
            }
        }

        [HttpGet]
        public async Task<IActionResult> GetInforme(string path)
        {
            try
            {
                // Solo se entregan los informes de la carpeta donde se generan.
                if (!UsuarioController.EstaDentroDeCarpeta(path, _configuration.GetSection("Impresion")["destinoInformes"]))
                    throw new FileNotFoundException("El informe no está en la carpeta de informes", path);
                var memory = new MemoryStream();
                using (var stream = new FileStream(path, FileMode.Open))
                    await stream.CopyToAsync(memory);

                memory.Position = 0;
                // FileMode.Open throws FileNotFoundException when the file is gone; like a failed
                // folder check, that ends in the catch below, and the File result disposes this
                // stream after writing it.
                var fichero = new FileStream(path, FileMode.Open);
                return File(fichero, "application/pdf");
            }
            catch (System.Exception error)
            {
                // Unlike the other actions, the body here is the whole exception object, not just
                // its message.
                return new ObjectResult(error) { StatusCode = StatusCodes.Status409Conflict };
            }
        }
    }
}
